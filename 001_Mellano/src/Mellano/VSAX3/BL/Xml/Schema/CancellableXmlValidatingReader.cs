/*
 * Extends the framework's stream-based XmlTextReader so that each Read first consults the supplied
 * settings and aborts with a ValidationCancelledException when cancellation is requested.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions;

namespace Mellano.VSAX3.BL.Xml.Schema
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal class CancellableXmlValidatingReader : System.Xml.XmlTextReader
    {
        private XmlValidatingReaderSettings settings;
        public CancellableXmlValidatingReader(Stream xmlContent, XmlValidatingReaderSettings _settings)
            : base(xmlContent)
        {
            settings = _settings;
        }

        public override bool Read()
        {
            // Checked before each read, so cancellation takes effect at the next node and the
            // exception escapes the caller's read loop.
            if (settings.ShouldCancel())
            {
                throw new ValidationCancelledException("Произошла остановка программы по требованию администратора.");
            }
           return base.Read();
        }
    }
}
