using System.Xml.Schema;

namespace Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions
{
	/// <summary>
	/// Ошибка обработки
	/// </summary>
	public interface IVError
	{
		#region Свойства

		/// <summary>
		/// Наименование элемента с ошибкой
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Значение элемента с ошибкой
		/// </summary>
		string Value { get; }

		/// <summary>
		/// Путь к элементу, содержащему ошибку
		/// </summary>
		string XPath { get; set; }

		/// <summary>
		/// Строка в проверяемом документе с ошибкой
		/// </summary>
		int LineNumber { get; }

		/// <summary>
		/// Позиция относительно начала строки проверяемого документа с ошибкой
		/// </summary>
		int LinePosition { get; }

		/// <summary>
		/// Сообщение об ошибке
		/// </summary>
		string Message { get; }

		/// <summary>
		/// Наименование внутернего документа с ошибкой
		/// </summary>
		string IdDocName { get; }

		/// <summary>
		/// Идентификатор внутернего документа с ошибкой
		/// </summary>
		string IdDocValue { get; }

		/// <summary>
		/// Контрольное соотношение
		/// </summary>
		string ErrorCode { get; }

		/// <summary>
		/// Контрольное соотношение описание
		/// </summary>
		string CriticalCode { get; }

		/// <summary>
		/// Тип ошибки
		/// </summary>
		XmlSeverityType SeverityType { get; }

		#endregion
	}
}
