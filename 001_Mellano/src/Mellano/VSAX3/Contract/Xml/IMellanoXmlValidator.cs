using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Mellano.VSAX3.Contract.Xml.Schema;

namespace Mellano.VSAX3.Contract.Xml
{
	/// <summary>
	/// Обработчик Xml-документа с целью проверки его валидностив на основе Xsd-схемы
	/// </summary>
	[ComVisible(true)]
	[Guid("466C9548-2377-4762-972A-FA76F50736FC")]
	public interface IMellanoXmlValidator
	{
		#region Методы

		/// <summary>
		/// Выполнить проверку указанного документа
		/// </summary>
		/// <param name="pXmlFile">Файл Xml-документа</param>
		/// <returns>Интерфейсная сущность результата проверки</returns>
		[ComVisible(false)]
		IVResult Validate(Uri pXmlFile);

		/// <summary>
		/// The string in each tuple names the document in error reports, since a stream or byte
		/// array carries no name of its own.
		/// </summary>
		[ComVisible(false)]
		IVResult Validate(Tuple<Stream, string> pXmlContent);

		/// <summary>
		/// Here the first string is the content and the Encoding says how to turn it into bytes;
		/// the second string is the name.
		/// </summary>
		[ComVisible(false)]
		IVResult Validate(Tuple<string, string, Encoding> pXmlContent);

		[ComVisible(false)]
		IVResult Validate(Tuple<byte[], string> pXmlContent);

		/// <summary>
		/// Выполнить проверку указанного документа
		/// </summary>
		/// <param name="pXmlFiles">Файл Xml-документа</param>
		/// <returns>Коллекция Интерфейсной сущности результата проверки</returns>
		[ComVisible(false)]
		List<IVResult> Validate(List<Uri> pXmlFiles);

		/// <summary>
		/// Batch overloads return one result per input, so callers can pair results with inputs by
		/// index.
		/// </summary>
		[ComVisible(false)]
		List<IVResult> Validate(List<Tuple<string, string, Encoding>> pXmlFiles);

		[ComVisible(false)]
		List<IVResult> Validate(List<Tuple<byte[], string>> pXmlFiles);

		[ComVisible(false)]
		List<IVResult> Validate(List<Tuple<Stream, string>> pXmlFiles);

		/// <summary>
		/// Состояние проверки
		/// </summary>
		[ComVisible(true)]
		bool IsValid { get; }
		#endregion

		#region Для COM
		/// <summary>
		/// Полная проверка файла на основе схемы
		/// </summary>
		/// <param name="xml">Ссылка на файл документа</param>
		/// <param name="xsd">Ссылка на файл схемы</param>
		/// <returns>Разобранный список ошибок</returns>
		[ComVisible(true)]
		string ValidateUri(string xml, string xsd);

		/// <summary>
		/// Полная проверка файла на основе схемы с учетом фрагментарности
		/// </summary>
		/// <param name="xml">Ссылка на файл документа</param>
		/// <param name="xsd">Ссылка на файл схемы</param>
		/// <param name="fragmentName">Наименование фрагмента</param>
		/// <param name="fragmentId">Идентификатор фрагмента</param>
		/// <returns>Разобранный список ошибок</returns>
		[ComVisible(true)]
		string ValidateUriFragmentary(string xml, string xsd, string fragmentName, string fragmentId);

		/// <summary>
		/// Полная проверка файла на основе схемы с учетом расширений схемы
		/// </summary>
		/// <param name="xml">Ссылка на файл документа</param>
		/// <param name="xsd">Ссылка на файл схемы</param>
		/// <returns>Разобранный список ошибок</returns>
		[ComVisible(true)]
		string ValidateUriExtended(string xml, string xsd, string dirs);
		#endregion

		#region API для работы именно с байтами

		/// <summary>
		/// Полная проверка файла на основе схемы
		/// </summary>
		/// <param name="xml">Контент документа</param>
		/// <param name="xmlName">Имя документа, используемое для справки об ошибках</param>
		/// <param name="xsd">Ссылка на файл схемы</param>
		/// <returns>Разобранный список ошибок</returns>
		[ComVisible(true)]
		string ValidateByte(byte[] xml, string xmlName, string xsd);

		/// <summary>
		/// Полная проверка файла на основе схемы с учетом фрагментарности
		/// </summary>
		/// <param name="xml">Ссылка на файл документа</param>
		/// <param name="xmlName">Имя документа, используемое для справки об ошибках</param>
		/// <param name="xsd">Ссылка на файл схемы</param>
		/// <param name="fragmentName">Наименование фрагмента</param>
		/// <param name="fragmentId">Идентификатор фрагмента</param>
		/// <returns>Разобранный список ошибок</returns>
		[ComVisible(true)]
		string ValidateByteFragmentary(byte[] xml, string xmlName, string xsd, string fragmentName, string fragmentId);

		/// <summary>
		/// Полная проверка файла на основе схемы с учетом расширений схемы
		/// </summary>
		/// <param name="xml">Ссылка на файл документа</param>
		/// <param name="xmlName">Имя документа, используемое для справки об ошибках</param>
		/// <param name="xsd">Ссылка на файл схемы</param>
		/// <returns>Разобранный список ошибок</returns>
		[ComVisible(true)]
		string ValidateByteExtended(byte[] xml, string xmlName, string xsd, string dirs);

		#endregion
	}
}
