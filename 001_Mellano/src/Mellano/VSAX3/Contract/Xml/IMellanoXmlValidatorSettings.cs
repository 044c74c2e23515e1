using Mellano.VSAX3.BL.Functions;
using Mellano.VSAX3.Contract.Xml.Schema;
using System;
using System.Xml;

namespace Mellano.VSAX3.Contract.Xml
{
	/// <summary>
	/// Интерфейс настроек пользовательского режима проверки ПФ
	/// </summary>
	public interface IMellanoXmlValidatorSettings
	{
		/// <summary>
		/// Методы валидации
		/// </summary>
		EvreniaFunctions Functions { get; }

		/// <summary>
		/// Опция определяет какие проверки выполнять в случае выбора/внедрения триггера
		/// </summary>
		EValidateType ValidatingType { get; }

		/// <summary>
		/// Лимит ошибок
		/// </summary>
		ushort ErrorsLimit { get; }

		/// <summary>
		/// Параметры проверки
		/// </summary>
		XmlReaderSettings Settings { get; }

		/// <summary>
		/// Уровень важности ошибки
		/// </summary>
		EXmlSeverityType SeverityType { get; }

		/// <summary>
		/// Простоявлять признак расширения схемы
		/// </summary>
		bool DirsCheck { get; }

		/// <summary>
		/// Описывает путь к директории со схемами
		/// </summary>
		Uri DataDirectory { get; }

		/// <summary>
		/// Наименование фрагмента проверяемого документа
		/// </summary>
		string ElementName { get; }

		/// <summary>
		/// Порядковый пормер фрагмента проверяемого документа
		/// </summary>
		int ElementNum { get; }

		/// <summary>
		/// Функция проверки отмены валидации.
		/// </summary>
		Func<bool> ShouldCancel { get; }
	}
}
