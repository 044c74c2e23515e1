using System.Xml.Schema;

namespace Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions
{
    /// <summary>
    /// Data Transfer Object for holding smart information about errors which occur during Schematron Validation.
    /// </summary>
    [System.Serializable]
    public class VError : IVError
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VError()
        {
            // The error name associated with this exception.
            Name = string.Empty;
            // The value against which the assertion/reporting ws applied.
            Value = string.Empty;
            // The XPath of the element in which the assertion/Reporting failed.
            XPath = string.Empty;
            // The line number of the offending element.
            LineNumber = -1;
            // The line position of the offending element.
            LinePosition = -1;
            // The message for the failed assertion/Reporting.
            Message = string.Empty;

            // The identification, code and severity fields start empty, not null, because the
            // protocol writer passes them straight to WriteAttributeString.
            IdDocName = string.Empty;

            IdDocValue = string.Empty;

            ErrorCode = string.Empty;

            CriticalCode = string.Empty;
        }
        
        /// <summary>
        /// Gets error name
        /// </summary>
        /// <value>Error name</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets error value
        /// </summary>
        /// <value>Error value</value>
        public string Value { get; set; }

        /// <summary>
        /// Gets actual Xpath of error node.
        /// </summary>
        /// <value>Full Xpath of error node</value>
        public string XPath { get; set; }

        /// <summary>
        /// Gets line number of error node.
        /// </summary>
        /// <value>Line number of error node</value>
        public int LineNumber { get; set; }

        /// <summary>
        /// Gets line position of error node.
        /// </summary>
        /// <value>Line position of error node</value>
        public int LinePosition { get; set; }

        /// <summary>
        /// Gets error message
        /// </summary>
        /// <value>Error message</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets error
        /// </summary>
        /// <value>Error</value>
        public string IdDocName { get; set; }

        /// <summary>
        /// Gets error node value
        /// </summary>
        /// <value>Error node value</value>
        public string IdDocValue { get; set; }

        /// <summary>
        /// Gets error node code for uslovii
        /// </summary>
        /// <value>Error node value for uslovii</value>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Gets error node code for uslovii
        /// </summary>
        /// <value>Error node value for uslovii</value>
        public string CriticalCode { get; set; }

        /// <summary>
        /// Error severity
        /// </summary>
        public XmlSeverityType SeverityType { get; set; }
    }
}
