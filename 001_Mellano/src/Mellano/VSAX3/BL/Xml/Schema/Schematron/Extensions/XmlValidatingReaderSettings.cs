/*
 * Runs Schematron rules embedded in XSD schemas once ordinary reading reaches the end of the
 * document, and reports each rule failure as a validation error. XmlValidatingReader keeps the raw
 * stream. When Read first reaches EOF, ValidateLogic takes every schema in the reader settings
 * that declares both the Schematron and the extensions namespaces. It turns each schema into a
 * stylesheet through SchSchemaService, rewinds the stream and transforms the document again into
 * an Errors element. SerializeSchematronErrors turns that output into VErrors objects, and each
 * entry goes to the settings' handler as a ValidationEventArgs. The stream must be seekable, since
 * it is reread once per rule schema.
 */
using System.Xml.Xsl;
using Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions;

namespace Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Xml.Xsl;
    using Mellano.VSAX3.Contract.Xml.Schema.Schematron;
    using Exception = System.Exception;
    using XmlSchemaValidationException = Mellano.VSAX3.BL.Xml.Schema.XmlSchemaValidationException;

    static class SerializeSchematronErrors
    {
        public static T ParseXmlErrors<T>(Stream pXmlStream) where T : class
        {
            T serializableErrors;
            // ConformanceLevel.Document needs a single root, which the Errors element written by
            // ValidateLogic supplies. The reader is created with default settings, so disposing it
            // leaves the stream to its owner.
            var xmlReaderSettings = new XmlReaderSettings {ConformanceLevel = ConformanceLevel.Document};
            using (var xr = XmlReader.Create(pXmlStream, xmlReaderSettings))
            {
                var ser = new XmlSerializer(typeof(T));
                serializableErrors = ser.Deserialize(xr) as T;
            }

            return serializableErrors;
        }
    }

    /// <summary>
    /// Adds four rule-specific strings to the base arguments. Every constructor calls Initialize,
    /// so they start empty rather than null. ValidateLogic fills them through an object
    /// initializer, which runs after the constructor.
    /// </summary>
    public sealed class ValidationEventArgs : Mellano.VSAX3.BL.Xml.Schema.ValidationEventArgs
    {
        public ValidationEventArgs(XmlSeverityType severity, XmlSchemaValidationException exception)
            : base(severity, exception)
        {
            Initialize();
        }

        public ValidationEventArgs(XmlSeverityType severity, String message, XmlSchemaValidationException exception)
            : base(severity, message, exception)
        {
            Initialize();
        }

        public ValidationEventArgs(XmlSeverityType severity, String message)
            : base(severity, message)
        {
            Initialize();
        }

        private void Initialize()
        {
            IdDocName = string.Empty;
            IdDocValue = string.Empty;
            ErrorCode = string.Empty;
            CriticalCode = string.Empty;
        }

        public String IdDocName { get; set; }
        public String IdDocValue { get; set; }
        public String ErrorCode { get; set; }
        public String CriticalCode { get; set; }
    }

    public class XmlValidatingReader : Mellano.VSAX3.BL.Xml.Schema.XmlValidatingReader
    {
        protected readonly Stream XmlContent;
        /// <summary>
        /// A shallow copy of the caller's settings made in the private constructor. Event handlers
        /// subscribed before construction are copied with it; handlers added to the caller's object
        /// later are not seen. The argument list, resolver and cancel callback are shared with the
        /// caller.
        /// </summary>
        protected readonly XmlValidatingReaderSettings Settings;

        public XmlValidatingReader(Uri content, XmlValidatingReaderSettings settings)
            : this(File.OpenRead(content.LocalPath), settings)
        {
            // The constructor chain has already cloned the settings, so setting CloseInput here
            // changes only this reader's copy. The stream this constructor opened is then closed
            // on dispose. The Stream constructor keeps the caller's CloseInput value.
            Settings.CloseInput = true;
        }

        public XmlValidatingReader(String content, Encoding encoding, XmlValidatingReaderSettings settings)
            : this(new MemoryStream(encoding.GetBytes(content)), settings)
        {
            Settings.CloseInput = true;
        }

        public XmlValidatingReader(Stream content, XmlValidatingReaderSettings settings)
            : this(XmlReader.Create(content), settings)
        {
            // Every public constructor passes through here, so XmlContent always holds the stream
            // the base reader was built on.
            XmlContent = content;
        }

        XmlValidatingReader(XmlReader xmlReader, XmlValidatingReaderSettings settings)
            : base(xmlReader, settings)
        {
            Settings = settings.Clone() as XmlValidatingReaderSettings;
        }

        public override bool Read()
        {
            var eof = EOF;
            bool read = base.Read();
            // ValidateLogic runs once, when a read reaches EOF; it needs the whole stream, which
            // it rereads from the start.
            if (EOF && !eof)
                ValidateLogic();
            return read;
        }

        /// <summary>
        /// Public, so it can also be called directly. Each call reruns all matching rule schemas
        /// from the start of the stream.
        /// </summary>
        public void ValidateLogic()
        {
            var schematronSchemas = Settings.Settings.Schemas.Schemas()
                .Cast<XmlSchema>()
                .Where(HasLogicControl);

            foreach (var schema in schematronSchemas)
                using (var xslTargetStream = new MemoryStream())
                {
                    var lineNumber = 0;
                    var linePosition = 0; //Схематрон хуёвый, обработка слетает на самом первом элементе - запоминаем позицию для его обработки
                    VErrors oSchErrs; //Результат обработки схематрона в объектном виде

                    // The generated stylesheet is read through an XmlTextReader for loading. Both
                    // readers are disposed before the results are parsed below.
                    using (var xslSource = SchSchemaService.CreateFrom(schema, Settings.XsltSettings))
                    using (var target = new XmlTextReader(xslSource))
                    {
                        XmlContent.Position = 0;
                        // A second reader on the same rewound stream and the same settings feeds
                        // the transform. The reader this object exposes is left at EOF.
                        var xmlValidatingReader = new CancellableXmlValidatingReader(XmlContent, Settings);
                        var xsl = new XslCompiledTransform();
                        var errcounter = 0;
                        var limitReached = false;
                        // Runs for each xsl:message in the transform. Cancellation is checked
                        // before the limit. With ErrorsLimit 3, messages one to three raise
                        // errcounter to 3, and the fourth throws and stops the transform. An
                        // ErrorsLimit of 0 never throws.
                        System.Xml.Xsl.XsltMessageEncounteredEventHandler messageHandler = delegate
                                                                                           {
                                                                                               if (Settings.ShouldCancel()) throw new Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions.ValidationCancelledException("Произошла остановка программы по требованию администратора.");
                                                                                               if (errcounter == Settings.ErrorsLimit && Settings.ErrorsLimit != 0)
                                                                                               { limitReached = true; throw new Exception(); }
                                                                                               errcounter++;
                                                                                           };
                        // The handler is added to the shared argument list for this pass only and
                        // removed after the transform, so it counts this schema's messages alone.
                        Settings.XsltArgumentList.XsltMessageEncountered += messageHandler;
                        // The XsltSettings built by the settings constructor allow document() and
                        // forbid scripts. The resolver resolves the stylesheet's external
                        // references.
                        xsl.Load(target, Settings.XsltSettings, Settings.XmlUrlResolver);

                        // Every error from this schema is reported at the line and position of the
                        // document element, since the rule output carries no position of its own.
                        xmlValidatingReader.MoveToContent();
                        lineNumber = xmlValidatingReader.LineNumber;
                        linePosition = xmlValidatingReader.LinePosition;

                        using (var resultWriter = XmlWriter.Create(xslTargetStream, new XmlWriterSettings()))
                        {
                            // Wrapping the transform output in one Errors element gives a single
                            // root, so it parses as one document.
                            resultWriter.WriteStartElement("Errors");
                            // The limit stops the transform by throwing; swallowing that keeps the
                            // partial output, and the Errors element is still closed so the result
                            // stays well formed. A cancellation or a real failure goes to the caller.
                            try
                            {
                                xsl.Transform(xmlValidatingReader, Settings.XsltArgumentList, resultWriter);
                            }
                            catch (Exception)
                            {
                                if (!limitReached) throw;
                            }
                            finally
                            {
                                Settings.XsltArgumentList.XsltMessageEncountered -= messageHandler;
                            }

                            resultWriter.WriteEndElement();
                        }

                        xslTargetStream.Position = 0;

                        GC.Collect();
                    }
                    // Parsed after the source and target readers are disposed. Only
                    // xslTargetStream, owned by the enclosing using, is still open.
                    oSchErrs = SerializeSchematronErrors.ParseXmlErrors<VErrors>(xslTargetStream);
                    // A schema whose rules give no errors is passed over; the remaining rule
                    // schemas are still checked.
                    if (oSchErrs == null) continue;
                    if (oSchErrs.Errors == null) continue;

                    foreach (var err in oSchErrs.Errors)
                    {
                        // With no inner exception, the Message of this exception returns err.Text,
                        // or the base message when err.Text is empty.
                        XmlSchemaValidationException schematronEx = new XmlSchemaValidationException(err.Text, null, lineNumber, linePosition, err.Name, err.Value, err.XPath);

                        ValidationEventArgs eventArgs = new ValidationEventArgs(XmlSeverityType.Error, schematronEx) { CriticalCode = err.CriticalCode, ErrorCode = err.ErrorCode, IdDocName = err.IdDocName, IdDocValue = err.IdDocValue };
                        // If nothing subscribed to ValidationEventHandlerLogic on the copied
                        // settings, the first rule error is thrown here. The remaining errors and
                        // schemas are then skipped.
                        Settings.OnValidationError(this, eventArgs);
                    }
                }
        } 


        /// <summary>
        /// Both namespaces must be declared on the schema, in any order. A schema with only the
        /// Schematron namespace is not run.
        /// </summary>
        private static bool HasLogicControl(XmlSchemaObject schema)
        {
            var schematronFound = false;
            var extensionsFound = false;
            foreach (var ns in schema.Namespaces.ToArray())
            {
                if (ns.Namespace == "http://purl.oclc.org/dsdl/schematron")
                {
                    schematronFound = true; //встретился namespace схематрона
                    continue;
                }
                   
                if (ns.Namespace == "http://www.evreniaware.ru/schematron-extensions")
                {
                    extensionsFound = true; //встретился namespace наших функций
                    continue;
                }
            }

            return schematronFound && extensionsFound;
        }

        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the stream only when this reader's copy of the settings has CloseInput set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && XmlContent != null && Settings.CloseInput)
                XmlContent.Close();
            base.Dispose(disposing);
        }
    }

    public sealed class XmlValidatingReaderSettings
        : BL.Xml.Schema.XmlValidatingReaderSettings, ICloneable
    {
        /// <summary>
        /// Defaults: XPath handling on, a plain XmlUrlResolver, XSLT with document() enabled and
        /// scripts disabled, and an empty argument list. ErrorsLimit stays 0, which means no limit.
        /// </summary>
        internal XmlValidatingReaderSettings()
        {
            AllowXPath = true;
            XmlUrlResolver = new XmlUrlResolver();
            XsltSettings = new XsltSettings(true, false);
            XsltArgumentList = new XsltArgumentList();
        }

        public XmlValidatingReaderSettings(Tuple<string, object> function) : this()
        {
            // Registers one extension object under the namespace URI given in Item1. The
            // transforms in ValidateLogic can then call its methods.
            XsltArgumentList.AddExtensionObject(function.Item1, function.Item2);
        }

        public event ValidationEventHandler ValidationEventHandlerLogic;

        /// <summary>
        /// Rule errors go to this event, kept apart from the base ValidationEventHandler used for
        /// schema errors. With no subscriber, an Error is thrown and a Warning is dropped.
        /// </summary>
        internal void OnValidationError(object o, ValidationEventArgs e)
        {
            if (ValidationEventHandlerLogic != null) ValidationEventHandlerLogic(o, e);
            else if (e.Severity == System.Xml.Schema.XmlSeverityType.Error) throw e.Exception;
        }


        public bool CloseInput { get; set; }
        public int ErrorsLimit { get; set; }
        public XmlUrlResolver XmlUrlResolver { get; set; }
        public XsltSettings XsltSettings { get; set; }
        public XsltArgumentList XsltArgumentList { get; set; }

        /// <summary>
        /// MemberwiseClone copies references only, so the clone shares the argument list, resolver,
        /// XsltSettings, reader settings and callbacks.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
