namespace Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions
{
	/// <summary>
	/// Обработчик события оповещения о ненормальных ситуациях в ходе проверки.
	/// </summary>
	/// <param name="sender">Источник события</param>
	/// <param name="args">Аргументы события</param>
	public delegate void ValidationEventHandler(object sender, ValidationEventArgs args);
}
