/*
 * Defines the XmlSerializer shape of an error list: a root Errors element holding one Error
 * element per item, each with its fields as attributes and its text as element content.
 */
using System;
using System.Xml.Serialization;

namespace Mellano.VSAX3.Contract.Xml.Schema.Schematron
{
    [Serializable]
    [XmlRoot(ElementName = "Errors", IsNullable = false)]
    public class VErrors
    {
        [Serializable]
        [XmlRoot(ElementName = "Error")]
        public class Error
        {
            /// <summary>
            /// The property is XPath but the attribute is FullPath; only the attribute name affects
            /// the XML.
            /// </summary>
            [XmlAttribute("FullPath")]
            public string XPath { get; set; }
            [XmlAttribute("CriticalCode")]
            public string CriticalCode { get; set; }
            [XmlAttribute("ErrorCode")]
            public string ErrorCode { get; set; }
            [XmlAttribute("Name")]
            public string Name { get; set; }
            [XmlAttribute("Value")]
            public string Value { get; set; }
            [XmlAttribute("IdDocName")]
            public string IdDocName { get; set; }
            [XmlAttribute("IdDocValue")]
            public string IdDocValue { get; set; }
            [XmlText]
            public string Text { get; set; }

            /// <summary>
            /// XmlSerializer omits attributes whose value is null, so these defaults make every
            /// attribute appear, empty if unset.
            /// </summary>
            public Error()
            {
                XPath = string.Empty;
                CriticalCode = string.Empty;
                ErrorCode = string.Empty;
                Name = string.Empty;
                Value = string.Empty;
                IdDocName = string.Empty;
                IdDocValue = string.Empty;
                Text = string.Empty;
            }

        }
        /// <summary>
        /// No wrapper element: items sit directly under Errors, and a null array writes none.
        /// </summary>
        [XmlElement("Error")]
        public Error[] Errors { get; set; }
    }
}
