using System.Collections.Generic;
using Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions;

namespace Mellano.VSAX3.Contract.Xml.Schema
{
	/// <summary>
	/// Результат проверки Xml-документа
	/// </summary>
	public interface IVResult
	{
		/// <summary>
		/// Успешность выполнения операции
		/// </summary>
		bool IsSuccess { get; }

		/// <summary>
		/// Коллекция сообщений об ошибках
		/// </summary>
		IList<IVError> Errors { get; }
	}
}
