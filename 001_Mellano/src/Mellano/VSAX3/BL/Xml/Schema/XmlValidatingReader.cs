/*
 * A reader that queues schema validation events raised during a read and dispatches them when that
 * read returns. The handler stores each event with the node's name, value and a local XPath
 * fragment. Read then sets the reader's XPath on each queued event, passes it to the settings'
 * OnValidationError and clears the queue. Cancellation is checked before every read and again
 * before dispatching.
 */
using Mellano.VSAX3.BF.Xml.Schema;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace Mellano.VSAX3.BL.Xml.Schema
{
    public class XmlValidatingReader : XmlTextReader
    {
        protected readonly XmlValidatingReaderSettings ValidatingSettings;
        /// <summary>
        /// Created on first access. Read touches it on every call, so the list exists after the
        /// first read.
        /// </summary>
        readonly Lazy<List<ValidationEventArgs>> _errors = new Lazy<List<ValidationEventArgs>>();

        public XmlValidatingReader(XmlReader xmlReader, XmlValidatingReaderSettings settings)
            : base(xmlReader, settings.Settings)
        {
            ValidatingSettings = settings;
            // Writes the reader's own XmlReaderSettings back into the caller's settings object.
            // Later users of that object, such as ValidateLogic reading the schema set, then see
            // the reader's settings.
            ValidatingSettings.Settings = Settings;
            
        }

        protected override void XmlReaderSettings_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            var name = string.Empty; var value = string.Empty; var xPath = string.Empty;
            var xmlReader = sender as XmlReader;
            // When the sender is not an XmlReader, name, value and XPath stay empty strings.
            if (xmlReader != null) GetValuesFromXmlReader(xmlReader, out name, out value, out xPath);
            var exvsax = new XmlSchemaValidationException(args.Message, args.Exception, args.Exception.LineNumber, args.Exception.LinePosition, name, value, xPath);

            _errors.Value.Add(new Mellano.VSAX3.BL.Xml.Schema.ValidationEventArgs(args.Severity, exvsax));
        }

        public override bool Read()
        {
            if (ValidatingSettings.ShouldCancel())
                throw new Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions.ValidationCancelledException("Произошла остановка программы по требованию администратора.");

            bool read;

            // With AllowXPath off, the wrapped reader is advanced directly instead of through the
            // base Read.
            if (ValidatingSettings.AllowXPath)
                read = base.Read();
            else
                read = XmlReader.Read();

            if (_errors.Value.Count != 0)
            {
                if (ValidatingSettings.ShouldCancel())
                    throw new Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions.ValidationCancelledException("Произошла остановка программы по требованию администратора.");

                foreach (var e in _errors.Value)
                {
                    e.XPath = XPath;
                    // With no subscriber, the first Error-severity event is thrown out of Read.
                    ValidatingSettings.OnValidationError(this, e);
                }
                _errors.Value.Clear();
            }
            return read;
        }

        private static void GetValuesFromXmlReader(XmlReader reader, out string name, out string value, out string localxpath)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Attribute:
                    // For an attribute id="5", this gives the XPath "/@id", the name "id" and the
                    // value "5".
                    localxpath = string.Format("/@{0}", reader.Name);
                    name = reader.Name;
                    value = reader.Value;
                    break;
                case XmlNodeType.Text:
                    localxpath = "/text()";
                    value = reader.Value;
                    //Здесь перемещаем курсор на элемент, чтобы предупреждения (с указанием элемента) занимали своё место
                    //Потом возвращаем курсор обратно, чтобы нормально пробежать по документу
                    reader.MoveToElement();
                    name = reader.Name;
                    reader.MoveToContent();
                    break;
                default:
                    localxpath = string.Empty;
                    name = reader.Name;
                    value = reader.Value;
                    break;
            }
        }
    }
}
