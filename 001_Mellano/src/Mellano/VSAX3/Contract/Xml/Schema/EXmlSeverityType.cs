using System;

namespace Mellano.VSAX3.Contract.Xml.Schema
{
	/// <summary>
	/// Определяет степень важности отдельных элементов при проверке
	/// </summary>
	[Serializable]
	public enum EXmlSeverityType
	{
		/// <summary>
		/// Проверяются все элементы
		/// </summary>
		All = 0,

		/// <summary>
		/// Проверяются только предупреждении
		/// </summary>
		Warning = 1,

		/// <summary>
		/// Проверяются только ошибки
		/// </summary>
		Error = 2
	}
}
