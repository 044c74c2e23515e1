using System.IO;
using System.Xml.Schema;

namespace VSAX3 {
    /// <summary>
    /// Проверка документа по набору схем; найденные ошибки читаются через ErrorHandler.
    /// </summary>
    public interface IXmlValidatingReader {
        void Validate(Stream xml, string name, XmlSchemaSet schemas);
        IVsaxErrorHandler ErrorHandler { get; }
        void Close();
    }
}
