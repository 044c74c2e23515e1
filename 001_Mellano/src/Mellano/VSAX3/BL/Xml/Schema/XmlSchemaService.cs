using System.IO;
using System.Xml.Schema;

namespace Mellano.VSAX3.BL.Xml.Schema
{
    /// <summary>
    /// Serializes an XmlSchema into memory so it can be read again as a stream.
    /// </summary>
    internal static class XmlSchemaService
    {
        /// <summary>
        /// Преобразует XMLSchema в поток MemoryStream
        /// </summary>
        /// <param name="pXmlSchema">XmlSchema Объект</param>
        /// <returns>Stream: из XMLSchema</returns>
        public static Stream XmlSchema2Stream(XmlSchema pXmlSchema)
        {
            var _outStream = new MemoryStream();

            // A null schema gives an empty stream rather than an exception.
            if (pXmlSchema == null)
            return _outStream;

            pXmlSchema.Write(_outStream);
            // Rewinds the stream after writing so the reader starts at the beginning.
            _outStream.Position = 0;
            return _outStream;
        }
    }
}
