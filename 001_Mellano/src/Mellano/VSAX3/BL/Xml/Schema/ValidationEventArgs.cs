/*
 * Event data for one validation message: severity, text, an optional schema exception and an XPath
 * filled in after construction.
 */
using System;
using System.Xml.Schema;

namespace Mellano.VSAX3.BL.Xml.Schema
{
    public class ValidationEventArgs : EventArgs
    {
        /// <summary>
        /// Chains with string.Empty so Message is empty, not null, when only an exception is given.
        /// </summary>
        public ValidationEventArgs(XmlSeverityType severity, XmlSchemaValidationException exception) : this(severity, string.Empty, exception)
        {
        }

        public ValidationEventArgs(XmlSeverityType severity, string message, XmlSchemaValidationException exception) : this(severity, message)
        {
            Exception = exception;
        }

        public ValidationEventArgs(XmlSeverityType severity, string message)
        {
            Message = message;
            Severity = severity;
        }

        /// <summary>
        /// Only XPath has a public setter; every constructor leaves it null.
        /// </summary>
        public string XPath { get; set; }

        public XmlSchemaValidationException Exception { get; private set; }

        public string Message { get; private set; }

        public XmlSeverityType Severity { get; private set; }
    }
}
