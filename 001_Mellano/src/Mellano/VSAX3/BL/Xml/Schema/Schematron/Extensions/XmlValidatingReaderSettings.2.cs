namespace Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions
{
    using System;
    using System.Xml;
    using System.Xml.Xsl;

    public sealed class XmlValidatingReaderSettings
        : BL.Xml.Schema.XmlValidatingReaderSettings, ICloneable
    {
        internal XmlValidatingReaderSettings()
        {
            AllowXPath = true;
            XmlUrlResolver = new XmlUrlResolver();
            // Allows the document() function but not embedded script in the generated stylesheet.
            XsltSettings = new XsltSettings(true, false);
            XsltArgumentList = new XsltArgumentList();
        }

        public XmlValidatingReaderSettings(Tuple<string, object> function) : this()
        {
            // Item1 is the namespace URI the stylesheet uses to call the extension object's
            // methods.
            XsltArgumentList.AddExtensionObject(function.Item1, function.Item2);
        }

        public event ValidationEventHandler ValidationEventHandlerLogic;

        internal void OnValidationError(object o, ValidationEventArgs e)
        {
            if (ValidationEventHandlerLogic != null) ValidationEventHandlerLogic(o, e);
            else if (e.Severity == System.Xml.Schema.XmlSeverityType.Error) throw e.Exception;
        }


        public bool CloseInput { get; set; }
        /// <summary>
        /// 0 means no limit on rule-set messages.
        /// </summary>
        public int ErrorsLimit { get; set; }
        public XmlUrlResolver XmlUrlResolver { get; set; }
        public XsltSettings XsltSettings { get; set; }
        public XsltArgumentList XsltArgumentList { get; set; }

        /// <summary>
        /// A shallow copy: reference members and event subscribers are shared with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
