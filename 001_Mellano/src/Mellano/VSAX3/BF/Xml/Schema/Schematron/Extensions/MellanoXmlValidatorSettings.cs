/*
 * Mutable settings object handed to the validator through the read-only settings interface. The
 * constructor fills in defaults, so a caller only assigns what it wants to change.
 */
using Mellano.VSAX3.BL.Functions;
using Mellano.VSAX3.Contract.Xml;
using Mellano.VSAX3.Contract.Xml.Schema;
using System;
using System.IO;
using System.Xml;

namespace Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions
{
	public sealed class MellanoXmlValidatorSettings : IMellanoXmlValidatorSettings
	{
		public MellanoXmlValidatorSettings()
		{
			ErrorsLimit = 100;
			ElementName = "";
			ElementNum = 0;
			// Schema data directory defaults to an App_Data folder under the application's base
			// directory.
			DataDirectory = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"));
			// Default never requests cancellation, so ShouldCancel can be invoked without a null
			// check.
			ShouldCancel = () => false;
		}
		/// <summary>
		/// Методы валидации
		/// </summary>
		public EvreniaFunctions Functions { get; set; }
		public EValidateType ValidatingType { get; set; }
		public ushort ErrorsLimit { get; set; }
		public XmlReaderSettings Settings { get; set; }
		public EXmlSeverityType SeverityType { get; set; }
		public bool DirsCheck { get; set; }
		public Uri DataDirectory { get; set; }
		public string ElementName { get; set; }
		public int ElementNum { get; set; }
		public Func<bool> ShouldCancel { get; set; }
	}
}
