/*
 * COM-registered contract for checking several related XML reports against each other. Being
 * internal, in .NET it is reachable only from this assembly or its friend assemblies.
 */
using Mellano.VSAX3.Contract.Xml.Schema;
using System;
using System.Runtime.InteropServices;

namespace Mellano.VSAX3.Contract.Xml
{
	[ComVisible(true)]
	[Guid("6D01BBEE-248A-4A4D-89BA-D6FA259E6427")]
	internal interface IMellanoXmlCrossFileValidator
	{
		[ComVisible(true)]
		bool IsValid { get; }

		/// <summary>
		/// Overloads that return IVResult are hidden from COM. COM clients use the string-returning
		/// ValidateCrossFile methods, which also take an xsdSchema argument.
		/// </summary>
		[ComVisible(false)]
		IVResult ValidateRsv6Ndfl4Fss(string xmlRsv, string xml6Ndfl, string xml4Fss);

		[ComVisible(false)]
		IVResult Validate6Ndfl2Ndfl(string xml6Ndfl, string xml2Ndfl);

		[ComVisible(false)]
		IVResult ValidateRsv6Ndfl4Fss(string xmlNds);

		[ComVisible(true)]
		string ValidateCrossFileRsv6Ndfl4Fss(string xmlRsv, string xml6Ndfl, string xml4Fss, string xsdSchema);

		[ComVisible(true)]
		string ValidateCrossFile6Ndfl2Ndfl(string xml6Ndfl, string xml2Ndfl, string xsdSchema);
	}
}
