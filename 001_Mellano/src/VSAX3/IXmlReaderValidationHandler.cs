/*
 * Collects schema validation events; the handler matches ValidationEventHandler's signature and
 * feeds XmlErrors and the found flag.
 */
using System.Collections.Generic;
using System.Xml.Schema;

namespace VSAX3 {
    interface IXmlReaderValidationHandler {
        List<XmlReaderError> XmlErrors { get; }
        bool XmlValidationErrorFound { get; }
        void XmlReaderValidationEventHandler(object sender, ValidationEventArgs e);
    }
}
