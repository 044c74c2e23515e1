/*
 * Holds the reader settings, an XPath switch, a cancellation callback and a validation event.
 * OnValidationError passes an event to subscribers. With none subscribed, an Error is thrown and a
 * Warning is dropped.
 */
using System.Xml;

namespace Mellano.VSAX3.BL.Xml.Schema
{
    public class XmlValidatingReaderSettings
    {
        public XmlReaderSettings Settings { get; set; }
        public bool AllowXPath { get; set; }
        /// <summary>
        /// Read invokes this on every call without a null check, so it must be set before reading.
        /// </summary>
        public System.Func<bool> ShouldCancel { get; set; }
        
        public event ValidationEventHandler ValidationEventHandler;

        internal void OnValidationError(object o, ValidationEventArgs e)
        {
            if (ValidationEventHandler != null) ValidationEventHandler(o, e);
            else if (e.Severity == System.Xml.Schema.XmlSeverityType.Error) throw e.Exception;
        }
    }
}
