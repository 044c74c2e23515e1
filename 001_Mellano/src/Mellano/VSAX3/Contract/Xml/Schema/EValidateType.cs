using System;

namespace Mellano.VSAX3.Contract.Xml.Schema
{
	/// <summary>
	/// Тип проверки
	/// </summary>
	[Serializable]
	public enum EValidateType
	{
		/// <summary>
		/// Выполнять полную проверку(Схемы и тектонические ошибки)
		/// </summary>
		FormatAndLogic = 0,

		/// <summary>
		/// Выполнять только Схемные проверки
		/// </summary>
		Format = 1
	}
}
