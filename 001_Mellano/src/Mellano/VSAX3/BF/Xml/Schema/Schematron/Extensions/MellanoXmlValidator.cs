/*
 * Checks XML documents against an XSD schema and then against logic rules served by an
 * extension-functions object, returning either result objects or a rendered protocol text. The COM
 * entry points build settings from a schema path through CreateValidatorSettings and wrap the
 * input in a stream. They then call Validate(Tuple<Stream, string>) on a second, configured
 * instance, copy the outcome into IsValid and render it through VProtocolGenerator. The other
 * Validate overloads only turn files, strings or byte arrays into the same stream-and-name pair.
 * The core Validate can first cut the document down to one top-level child with FragmentaryCheck,
 * then run a schema pass and a logic pass over the same stream, rewinding it between passes, so
 * the stream must be seekable.
 */
using Mellano.VSAX3.BL.Functions;
using Mellano.VSAX3.BL.Xml.Schema;
using Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions;
using Mellano.VSAX3.BL.Xsl;
using Mellano.VSAX3.Contract.Xml;
using Mellano.VSAX3.Contract.Xml.Schema;
using Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using Mellano.VSAX3.Properties;

namespace Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions
{
    [ComVisible(true)]
    [Guid("F59937F4-88C9-47BF-9A60-E616D0A68A4C")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions.MellanoXmlValidator")]
    public sealed class MellanoXmlValidator : IMellanoXmlValidator
    {
        /// <summary>
        /// Supplies schemas, error limit, severity filter, validation type, fragment selection,
        /// data directory, cancel callback and extension functions to the core Validate. The
        /// parameterless constructor leaves it unset; the COM entry points never read it and always
        /// validate through a new instance built with its own settings.
        /// </summary>
        private readonly IMellanoXmlValidatorSettings _settings;

        /// <summary>
        /// Written by the COM entry points after each run: true only when the inner result has no
        /// collected errors and IsSuccess is set. The core Validate resets it to false at start but
        /// never sets it to true itself.
        /// </summary>
        [ComVisible(true)]
        public bool IsValid { get; private set; }
        public string DataBaseFolder { get; set; }
        /// <summary>
        /// Keeps the given settings object as is, without copying it, so later changes by the
        /// caller are seen by Validate.
        /// </summary>
        public MellanoXmlValidator(IMellanoXmlValidatorSettings settings)
        {
            _settings = settings;
            IsValid = false;
        }

        /// <summary>
        /// Used for COM activation, where no settings can be passed; validation then goes through
        /// the string-returning entry points.
        /// </summary>
        public MellanoXmlValidator()
        {
            IsValid = false;
        }

        [ComVisible(true)]
        public string ValidateUri(string xml, string xsd)
        {
            if (!File.Exists(xml))
                throw new Exception(VSAX3.Properties.Resources.WrongPathToXml);
            // Путь к схеме меняет текущую папку процесса, поэтому относительный путь разрешается до этого.
            xml = Path.GetFullPath(xml);
            // The inner instance gets the schema's settings with FormatAndLogic and no error
            // limit; this instance only receives the IsValid flag.
            var validate = new MellanoXmlValidator(CreateValidatorSettings(xsd));
            using (var stream = File.OpenRead(xml))
            {
                // The file name without extension becomes the document name handed to the
                // extension functions and to the protocol.
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(stream.Name);
                var vResult = validate.Validate(new Tuple<Stream, string>(stream, fileNameWithoutExtension));
                // IsSuccess stays false when an XmlException was caught inside Validate (that path
                // also adds one error), so a malformed file gives false here even though it yields
                // a protocol.
                IsValid = vResult.Errors.Count == 0 && vResult.IsSuccess;
                // The protocol is produced as a UTF-8 stream and read back with the same encoding
                // into the returned string; both streams are disposed before the file stream
                // closes.
                using (var generateVResult = VProtocolGenerator.CreateVProtocolFrom(vResult, fileNameWithoutExtension,
                    Encoding.UTF8))
                {
                    using (var reader = new StreamReader(generateVResult, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Validates one chosen top-level child of the root instead of the whole document, through
        /// the fragment mode of the core Validate.
        /// </summary>
        [ComVisible(true)]
        public string ValidateUriFragmentary(string xml, string xsd, string fragmentName, string fragmentId)
        {
            if (!File.Exists(xml))
                throw new Exception(VSAX3.Properties.Resources.WrongPathToXml);
            // Путь к схеме меняет текущую папку процесса, поэтому относительный путь разрешается до этого.
            xml = Path.GetFullPath(xml);
            var settings = CreateValidatorSettings(xsd);
            settings.ElementName = fragmentName;
            // Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for null;
            // 0 turns fragment mode off, because Validate needs a non-zero ElementNum.
            settings.ElementNum = Convert.ToInt32(fragmentId);
            var validate = new MellanoXmlValidator(settings);
            using (var stream = File.OpenRead(xml))
            {
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(stream.Name);
                var vResult = validate.Validate(new Tuple<Stream, string>(stream, fileNameWithoutExtension));
                IsValid = vResult.Errors.Count == 0 && vResult.IsSuccess;
                using (var generateVResult = VProtocolGenerator.CreateVProtocolFrom(vResult, fileNameWithoutExtension,
                    Encoding.UTF8))
                {
                    using (var reader = new StreamReader(generateVResult, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Like ValidateUri, but also gives the extension functions a data directory and turns
        /// directory checks on when one is known.
        /// </summary>
        [ComVisible(true)]
        public string ValidateUriExtended(string xml, string xsd, string dirs)
        {
            if (!File.Exists(xml))
                throw new Exception(VSAX3.Properties.Resources.WrongPathToXml);
            // Путь к схеме меняет текущую папку процесса, поэтому относительный путь разрешается до этого.
            xml = Path.GetFullPath(xml);
            var settings = CreateValidatorSettings(xsd);

            // The fallback folder is the user's roaming application-data folder combined with a
            // folder name taken from the resources.
            var appDataDir = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                , VSAX3.Properties.Resources.AppDataDir);
            // An empty dirs argument is replaced by the fallback folder only when that folder
            // exists on disk.
            if (string.IsNullOrEmpty(dirs))
            {
                if (Directory.Exists(appDataDir))
                {
                    dirs = appDataDir;
                }
            }
            // DataDirectory is always set here. Example: dirs is empty and the fallback folder is
            // missing, so DirsCheck is false and DataDirectory still points at the missing folder.
            // A relative dirs value makes the Uri constructor throw UriFormatException.
            settings.DirsCheck = !string.IsNullOrEmpty(dirs);
            settings.DataDirectory = string.IsNullOrEmpty(dirs)
                ? new Uri(appDataDir)
                : new Uri(dirs);
            var validate = new MellanoXmlValidator(settings);
            using (var stream = File.OpenRead(xml))
            {
                var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(stream.Name);
                var vResult = validate.Validate(new Tuple<Stream, string>(stream, fileNameWithoutExtension));
                IsValid = vResult.Errors.Count == 0 && vResult.IsSuccess;
                using (var generateVResult = VProtocolGenerator.CreateVProtocolFrom(vResult, fileNameWithoutExtension,
                    Encoding.UTF8))
                {
                    using (var reader = new StreamReader(generateVResult, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Validates XML held in memory; xmlName is used only for its file name without extension,
        /// so no file needs to exist under that name.
        /// </summary>
        [ComVisible(true)]
        public string ValidateByte(byte[] xml, string xmlName, string xsd)
        {
            var validate = new MellanoXmlValidator(CreateValidatorSettings(xsd));
            using (var stream = new MemoryStream(xml))
            {
                var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(xmlName);
                var vResult = validate.Validate(new Tuple<Stream, string>(stream, fileNameWithoutExtension));
                IsValid = vResult.Errors.Count == 0 && vResult.IsSuccess;
                using (var generateVResult = VProtocolGenerator.CreateVProtocolFrom(vResult, fileNameWithoutExtension,
                    Encoding.UTF8))
                {
                    using (var reader = new StreamReader(generateVResult, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// In-memory counterpart of ValidateUriFragmentary, with the same parsing of fragmentId.
        /// </summary>
        [ComVisible(true)]
        public string ValidateByteFragmentary(byte[] xml, string xmlName, string xsd, string fragmentName, string fragmentId)
        {
            var settings = CreateValidatorSettings(xsd);
            settings.ElementName = fragmentName;
            settings.ElementNum = Convert.ToInt32(fragmentId);
            var validate = new MellanoXmlValidator(settings);
            using (var stream = new MemoryStream(xml))
            {
                var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(xmlName);
                var vResult = validate.Validate(new Tuple<Stream, string>(stream, fileNameWithoutExtension));
                IsValid = vResult.Errors.Count == 0 && vResult.IsSuccess;
                using (var generateVResult = VProtocolGenerator.CreateVProtocolFrom(vResult, fileNameWithoutExtension,
                    Encoding.UTF8))
                {
                    using (var reader = new StreamReader(generateVResult, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ValidateUriExtended there is no fallback folder: DataDirectory is assigned only
        /// when dirs is non-empty, and DirsCheck is false otherwise.
        /// </summary>
        [ComVisible(true)]
        public string ValidateByteExtended(byte[] xml, string xmlName, string xsd, string dirs)
        {
            var settings = CreateValidatorSettings(xsd);
            settings.DirsCheck = !string.IsNullOrEmpty(dirs);
            if (settings.DirsCheck) settings.DataDirectory = new Uri(dirs);
            var validate = new MellanoXmlValidator(settings);
            using (var stream = new MemoryStream(xml))
            {
                var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(xmlName);
                var vResult = validate.Validate(new Tuple<Stream, string>(stream, fileNameWithoutExtension));
                IsValid = vResult.Errors.Count == 0 && vResult.IsSuccess;
                using (var generateVResult = VProtocolGenerator.CreateVProtocolFrom(vResult, fileNameWithoutExtension,
                    Encoding.UTF8))
                {
                    using (var reader = new StreamReader(generateVResult, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the file at the URI's local path; the document name comes from the URI path
        /// without extension, and the stream is closed once the result is returned.
        /// </summary>
        [ComVisible(false)]
        public IVResult Validate(Uri pXmlFile)
        {
            using (var stream = File.OpenRead(pXmlFile.LocalPath))
            {
                return Validate(new Tuple<Stream, string>(stream,
                    System.IO.Path.GetFileNameWithoutExtension(pXmlFile.AbsolutePath)));
            }
        }


        /// <summary>
        /// Validates the files one after another and returns results in input order; an error while
        /// opening any file ends the whole call with that exception and no partial list.
        /// </summary>
        [ComVisible(false)]
        public List<IVResult> Validate(List<Uri> pXmlFiles)
        {
            var result = new List<IVResult>();
            foreach (var uri in pXmlFiles)
            {
                using (var stream = File.OpenRead(uri.LocalPath))
                {
                    result.Add(Validate(new Tuple<Stream, string>(stream,
                        System.IO.Path.GetFileNameWithoutExtension(uri.AbsolutePath))));
                }
            }
            return result;
        }

        /// <summary>
        /// Item1 is the XML text, Item2 the document name, Item3 the encoding used to turn the text
        /// into bytes before reading.
        /// </summary>
        [ComVisible(false)]
        public IVResult Validate(Tuple<string, string, Encoding> pXmlContent)
        {
            using (var stream = new MemoryStream(pXmlContent.Item3.GetBytes(pXmlContent.Item1)))
            {
                return Validate(new Tuple<Stream, string>(stream, pXmlContent.Item2));
            }
        }

        /// <summary>
        /// Each string is encoded and validated in turn; results keep the input order.
        /// </summary>
        [ComVisible(false)]
        public List<IVResult> Validate(List<Tuple<string/*content*/, string/*name*/, Encoding>> pXmlFiles)
        {
            var result = new List<IVResult>();
            foreach (var tuple in pXmlFiles)
            {
                using (var stream = new MemoryStream(tuple.Item3.GetBytes(tuple.Item1)))
                {
                    result.Add(Validate(new Tuple<Stream, string>(stream, tuple.Item2)));
                }
            }
            return result;
        }

        /// <summary>
        /// Item1 holds the XML bytes and Item2 the document name; the bytes are read through a
        /// MemoryStream that is not copied.
        /// </summary>
        [ComVisible(false)]
        public IVResult Validate(Tuple<byte[], string> pXmlContent)
        {
            using (var stream = new MemoryStream(pXmlContent.Item1))
            {
                return Validate(new Tuple<Stream, string>(stream, pXmlContent.Item2));
            }
        }

        /// <summary>
        /// Each byte array is validated in turn; results keep the input order.
        /// </summary>
        [ComVisible(false)]
        public List<IVResult> Validate(List<Tuple<byte[], string>> pXmlFiles)
        {
            var result = new List<IVResult>();
            foreach (var tuple in pXmlFiles)
            {
                using (var stream = new MemoryStream(tuple.Item1))
                {
                    result.Add(Validate(new Tuple<Stream, string>(stream, tuple.Item2)));
                }
            }
            return result;
        }

        /// <summary>
        /// The streams are neither opened nor disposed here, so the caller owns them, and each must
        /// be seekable because the core Validate rewinds it.
        /// </summary>
        [ComVisible(false)]
        public List<IVResult> Validate(List<Tuple<Stream, string>> pXmlFiles)
        {
            return pXmlFiles.Select(pXmlFile => Validate(new Tuple<Stream, string>(pXmlFile.Item1, pXmlFile.Item2))).ToList();
        }

        /// <summary>
        /// Runs the whole check for one stream and name. Schema and logic errors reach the result
        /// through two event handlers that share the severity filter and the error limit. IsSuccess
        /// is set only when the selected pass finishes without an XmlException.
        /// </summary>
        [ComVisible(false)]
        public IVResult Validate(Tuple<Stream, string> pXmlContent)
        {
            IsValid = false;
            var result = new VResult();
            try
            {
                // Fragment mode needs a non-blank element name and a non-zero position; the input
                // stream is then replaced by a new in-memory document, while the name is kept.
                if (!string.IsNullOrWhiteSpace(_settings.ElementName) && _settings.ElementNum != 0)
                {
                    pXmlContent = new Tuple<System.IO.Stream, string>(FragmentaryCheck(pXmlContent.Item1), pXmlContent.Item2);
                }
                // A functions object supplied in the settings is reused and overwritten with this
                // document's name, data folder and check flag, so it holds the values of the last
                // document validated.
                if (_settings.Functions != null)
                {
                    _settings.Functions.XmlFileName = pXmlContent.Item2;
                    _settings.Functions.DataDirectory = _settings.DataDirectory.LocalPath;
                    _settings.Functions.DirsCheck = _settings.DirsCheck;
                }
                // Without a supplied object, a new default extension-functions object gets the
                // same three values.
                var extensionObject = _settings.Functions != null ? _settings.Functions : new EvreniaFunctions()
                {
                    XmlFileName = pXmlContent.Item2,
                    DataDirectory = _settings.DataDirectory.LocalPath,
                    DirsCheck = _settings.DirsCheck
                };
                // The extension object is paired with its namespace URI and handed to the reader
                // settings in that form.
                var extensionObjects = new Tuple<string, object>(
                                        "http://www.evreniaware.ru/schematron-extensions", extensionObject);
                // Schemas, error limit and cancel callback travel to the validating readers
                // through these reader settings.
                var xmlValidatingReaderSettings = new Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions.XmlValidatingReaderSettings(extensionObjects)
                {
                    Settings = _settings.Settings,
                    ErrorsLimit = _settings.ErrorsLimit,
                    ShouldCancel = _settings.ShouldCancel
                };
                // Handles schema errors: every such error gets the same fixed error code, and the
                // path and message are the event's parts joined to the exception's parts.
                xmlValidatingReaderSettings.ValidationEventHandler += (sender, arg) =>
                {
                    // ErrorsLimit 0 means no limit. With a limit of 50, once 50 errors are stored
                    // every further event is dropped before any filtering.
                    if (_settings.ErrorsLimit != 0 && result.Errors.Count >= _settings.ErrorsLimit) return;
                    var vError = new VError
                    {
                        Name = arg.Exception.Name,
                        Value = arg.Exception.Value,
                        XPath = arg.XPath + arg.Exception.XPath,
                        Message = arg.Message + arg.Exception.Message,
                        ErrorCode = "0300300001",
                        LineNumber = arg.Exception.LineNumber,
                        LinePosition = arg.Exception.LinePosition,
                        SeverityType = arg.Severity
                    };

                    // All stores every error, Error and Warning store only errors of that
                    // severity, and an undefined filter value throws ArgumentOutOfRangeException
                    // from inside the handler.
                    switch (_settings.SeverityType)
                    {
                        case EXmlSeverityType.All:
                            result.Errors.Add(vError);
                            break;
                        case EXmlSeverityType.Error:
                            if (vError.SeverityType == XmlSeverityType.Error) result.Errors.Add(vError);
                            break;
                        case EXmlSeverityType.Warning:
                            if (vError.SeverityType == XmlSeverityType.Warning) result.Errors.Add(vError);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                };
                // Handles logic-rule errors; unlike the schema handler, the error code,
                // document-id fields and critical code come from the event itself.
                xmlValidatingReaderSettings.ValidationEventHandlerLogic += (sender, arg) =>
                {
                    if (_settings.ErrorsLimit != 0 && result.Errors.Count >= _settings.ErrorsLimit) return;
                    var vError = new VError
                    {
                        Name = arg.Exception.Name,
                        Value = arg.Exception.Value,
                        XPath = arg.XPath + arg.Exception.XPath,
                        Message = arg.Message + arg.Exception.Message,
                        ErrorCode = arg.ErrorCode,
                        LineNumber = arg.Exception.LineNumber,
                        LinePosition = arg.Exception.LinePosition,
                        IdDocName = arg.IdDocName,
                        IdDocValue = arg.IdDocValue,
                        CriticalCode = arg.CriticalCode,
                        SeverityType = arg.Severity
                    };
                    switch (_settings.SeverityType)
                    {
                        case EXmlSeverityType.All:
                            result.Errors.Add(vError);
                            break;
                        case EXmlSeverityType.Error:
                            if (vError.SeverityType == XmlSeverityType.Error) result.Errors.Add(vError);
                            break;
                        case EXmlSeverityType.Warning:
                            if (vError.SeverityType == XmlSeverityType.Warning) result.Errors.Add(vError);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                };
                // Stays true while the document counts as structurally valid; false sends it to
                // the detailed error-collecting pass.
                var formatValidate = true;
                switch (_settings.ValidatingType)
                {
                    // A quick schema pass first, then a detailed pass only if the quick one
                    // failed, and finally the logic pass unless structural errors were found.
                    case EValidateType.FormatAndLogic:
                        // A plain reader with schema validation and no event handler throws on the
                        // first schema error, so this pass only answers whether the document
                        // conforms.
                        var xmlReaderSettings = new XmlReaderSettings()
                        {
                            Schemas = xmlValidatingReaderSettings.Settings.Schemas,
                            ValidationType = ValidationType.Schema
                        };
                        using (var xmlValidate = XmlReader.Create(pXmlContent.Item1, xmlReaderSettings))
                        {
                            try
                            {
                                while (xmlValidate.Read())
                                {
                                    // The cancel callback is polled on every node, so a long
                                    // document can be stopped part-way.
                                    if (_settings.ShouldCancel())
                                    {
                                        throw new ValidationCancelledException(
                                            "Произошла остановка программы по требованию администратора.");
                                    }
                                }
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // The whole method returns null instead of a result in this case.
                                return null;
                            }
                            catch (XmlException ee)
                            {
                                // Well-formedness errors go on to the outer catch, which records
                                // the message as a single error and leaves IsSuccess false.
                                throw ee;
                            }
                            catch (ValidationCancelledException ee)
                            {
                                // Cancellation is not caught anywhere in this method and reaches
                                // the caller.
                                throw ee;
                            }
                            catch (Exception)
                            {
                                // Any other exception, such as a schema violation, marks the
                                // document for the detailed pass.
                                formatValidate = false;
                            }
                            finally
                            {
                                // The stream is rewound in every case so that the next pass reads
                                // from the start.
                                pXmlContent.Item1.Position = 0;
                            }
                        }
                        if (!formatValidate)
                        {
                            try
                            {
                                formatValidate = true;
                                // This reader reports schema errors through the handlers instead
                                // of throwing, and reading stops early once the error limit is
                                // reached.
                                using (var xmlValidatingReader = new Mellano.VSAX3.BL.Xml.Schema.XmlValidatingReader(XmlReader.Create(pXmlContent.Item1), xmlValidatingReaderSettings))
                                {
                                    while (xmlValidatingReader.Read())
                                    {
                                        if (_settings.ErrorsLimit != 0 && result.Errors.Count >= _settings.ErrorsLimit) break;
                                    }
                                }
                                // formatValidate stays true only if every collected message
                                // contains at least one of the three phrases; the third phrase is
                                // matched after lower-casing. Example: three errors that all
                                // contain the second phrase leave it true, and a single error with
                                // none of the phrases makes it false.
                                foreach (VError error in result.Errors)
                                {
                                    if (!error.Message.Contains("Сбой ограничения") && !error.Message.Contains("не является") &&
                                        !error.Message.ToLower().Contains("значение"))
                                    {
                                        formatValidate = false;
                                    }
                                }
                            }
                            catch (XmlException ee)
                            {
                                throw ee;
                            }
                            catch (ValidationCancelledException ee)
                            {
                                throw ee;
                            }
                            catch (Exception)
                            {
                                formatValidate = false;
                            }
                        }
                        // Leaving the switch here still sets IsSuccess below; only errors that are
                        // all of the value kind let the logic pass run.
                        if (result.Errors.Count > 0 && !formatValidate) break;
                        pXmlContent.Item1.Position = 0;
                        // The logic reader starts from the beginning of the stream with AllowXPath
                        // turned off on the shared reader settings.
                        xmlValidatingReaderSettings.AllowXPath = false;
                        using (var logicReader = new Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions.XmlValidatingReader(pXmlContent.Item1, xmlValidatingReaderSettings))
                        {
                            logicReader.ValidateLogic();
                        }
                        break;
                    // Schema check only: the same quick pass, and on failure a detailed pass that
                    // collects errors without classifying them and without any logic pass.
                    case EValidateType.Format:
                        var formatSettings = new XmlReaderSettings()
                        {
                            Schemas = xmlValidatingReaderSettings.Settings.Schemas,
                            ValidationType = ValidationType.Schema
                        };
                        using (var xmlValidate = XmlReader.Create(pXmlContent.Item1, formatSettings))
                        {
                            try
                            {
                                while (xmlValidate.Read())
                                {
                                    if (_settings.ShouldCancel())
                                    {
                                        throw new ValidationCancelledException(
                                            "Произошла остановка программы по требованию администратора.");
                                    }
                                }
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                return null;
                            }
                            catch (XmlException ee)
                            {
                                throw ee;
                            }
                            catch (ValidationCancelledException ee)
                            {
                                throw ee;
                            }
                            catch (Exception)
                            {
                                formatValidate = false;
                            }
                            finally
                            {
                                pXmlContent.Item1.Position = 0;
                            }
                        }
                        if (!formatValidate)
                        {
                            using (var xmlValidatingReader = new Mellano.VSAX3.BL.Xml.Schema.XmlValidatingReader(XmlReader.Create(pXmlContent.Item1), xmlValidatingReaderSettings))
                            {
                                while (xmlValidatingReader.Read())
                                {
                                    if (_settings.ErrorsLimit != 0 && result.Errors.Count >= _settings.ErrorsLimit) break;
                                }
                            }
                        }
                        break;
                    default:
                        // An undefined validation type is not caught here, because the outer catch
                        // handles only XmlException, so it reaches the caller.
                        throw new ArgumentOutOfRangeException();
                }
                // Set even when errors were collected; callers combine it with the error count to
                // judge validity.
                result.IsSuccess = true;

                // The cut-down document holds only the chosen element under that name, so its
                // paths read Name[1]. Example: ElementName Item and ElementNum 3 turn Item[1] into
                // Item[3] in every stored path.
                if (!string.IsNullOrEmpty(_settings.ElementName) && _settings.ElementNum != 0)
                {
                    var prev = _settings.ElementName + "[1]";
                    var curr = _settings.ElementName + "[" + _settings.ElementNum + "]";
                    foreach (var error in result.Errors)
                    {
                        error.XPath = error.XPath.Replace(prev, curr);
                    }
                }
            }
            catch (XmlException ex)
            {
                var vError = new VError();
                vError.Message = ex.Message;
                result.Errors.Add(vError);
            }
            return result;
        }
        #region NEW
        /// <summary>
        /// Rebuilds the document as text, keeping the root, the ElementNum-th depth-1 element named
        /// ElementName with all its content, and the other depth-1 elements with their element
        /// descendants. Text, CDATA, comments, processing instructions and entity references are
        /// copied only while iter equals ElementNum. Example: R holding H(x), I(a), I(b), I(c) with
        /// position 2 gives R holding an empty H and I(b).
        /// </summary>
        public Stream FragmentaryCheck(Stream xmlStream)
        {
            var tagNameValue = _settings.ElementName;
            var iterationValue = _settings.ElementNum;
            var iter = 0;
            var DepthIter = 0;
            // The resolver is cleared so that external resources named in the document are never
            // fetched while reading.
            var xmlTextReader = new XmlTextReader(xmlStream);
            xmlTextReader.XmlResolver = null;
            StringBuilder sb = new StringBuilder();
            // Stays UTF-8 unless an XML declaration is read, so the output bytes match the
            // declaration that is copied.
            var encoding = Encoding.UTF8;

            if (xmlTextReader.NameTable != null)
            {
                // Adding the name to the reader's name table gives the same string instance the
                // reader reports, which is then compared with the element names.
                var tagName = xmlTextReader.NameTable.Add(tagNameValue);

                while (xmlTextReader.Read())
                {
                    switch (xmlTextReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // The root element is always copied, with its attributes, including
                            // namespace declarations, and with each attribute value escaped.
                            if (xmlTextReader.Depth == 0)
                            {
                                var isEmpty = xmlTextReader.IsEmptyElement;
                                if (xmlTextReader.HasAttributes)
                                {
                                    sb.Append("<" + xmlTextReader.Name);
                                    while (xmlTextReader.MoveToNextAttribute())
                                    {
                                        sb.Append(string.Format(" {0}= \"{1}\"", xmlTextReader.Name, SecurityElement.Escape(xmlTextReader.Value)));
                                    }
                                    sb.Append(isEmpty ? "/>\n" : ">\n");
                                }
                                else
                                {
                                    sb.Append("<" + xmlTextReader.Name + (isEmpty ? "/>\n" : ">\n"));
                                }
                            }
                            else
                            {
                                if (xmlTextReader.Depth == 1)
                                {
                                    // Counts each depth-1 element with the chosen name; only the
                                    // one whose count equals ElementNum is written.
                                    if (xmlTextReader.Name == tagName)
                                    {
                                        iter++;
                                        if (iter == iterationValue)
                                        {
                                            var isEmpty = xmlTextReader.IsEmptyElement;
                                            if (xmlTextReader.HasAttributes)
                                            {
                                                sb.Append("<" + xmlTextReader.Name);
                                                while (xmlTextReader.MoveToNextAttribute())
                                                {
                                                    sb.Append(string.Format(" {0}= \"{1}\"", xmlTextReader.Name, SecurityElement.Escape(xmlTextReader.Value)));
                                                }
                                                sb.Append(isEmpty ? "/>\n" : ">\n");
                                            }
                                            else
                                            {
                                                sb.Append("<" + xmlTextReader.Name + (isEmpty ? "/>\n" : ">\n"));
                                            }
                                            if (isEmpty)
                                            {
                                                // An empty chosen element has no end tag to close
                                                // the output, so the counter moves past ElementNum
                                                // at once and later text is not copied.
                                                iter++;//закрываем ветку вывода
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Depth-1 elements with other names are kept. DepthIter
                                        // counts those that are open, so that their descendants
                                        // and end tags are written as well.
                                        if (xmlTextReader.HasAttributes)
                                        {
                                            DepthIter++;
                                            sb.Append("<" + xmlTextReader.Name);
                                            var isEmpty = xmlTextReader.IsEmptyElement;
                                            while (xmlTextReader.MoveToNextAttribute())
                                            {
                                                sb.Append(string.Format(" {0}= \"{1}\"", xmlTextReader.Name, SecurityElement.Escape(xmlTextReader.Value)));
                                            }
                                            if (isEmpty)
                                            {
                                                sb.Append("/>\n");
                                                DepthIter--;//если элемент пустой и имеет аттрибуты, то после закрытия элемента
                                                //счетчик должен возвращается к первоначальному значению.
                                            }
                                            else
                                            {
                                                sb.Append(">\n");
                                            }
                                        }
                                        else
                                        {
                                            DepthIter++;//счетчик нужен для закрытия элементов с пустыми аттрибутами.
                                            if (xmlTextReader.IsEmptyElement)
                                            {
                                                sb.Append("<" + xmlTextReader.Name + "/>\n");
                                                DepthIter--;//если пустой, уменьшаем счетчик
                                            }
                                            else
                                            {
                                                sb.Append("<" + xmlTextReader.Name + ">\n");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Deeper elements are written while inside the chosen element
                                    // or inside an open element of another name; descendants of
                                    // the chosen name's other occurrences are skipped.
                                    if ((iter == iterationValue) || (DepthIter > 0))
                                    {
                                        var isEmpty = xmlTextReader.IsEmptyElement;
                                        if (xmlTextReader.HasAttributes)
                                        {
                                            sb.Append("<" + xmlTextReader.Name);
                                            while (xmlTextReader.MoveToNextAttribute())
                                            {
                                                sb.Append(string.Format(" {0}= \"{1}\"", xmlTextReader.Name, SecurityElement.Escape(xmlTextReader.Value)));
                                            }
                                            sb.Append(isEmpty ? "/>\n" : ">\n");
                                        }
                                        else
                                        {
                                            sb.Append("<" + xmlTextReader.Name + (isEmpty ? "/>\n" : ">\n"));
                                        }
                                    }
                                }
                            }
                            break;
                        case XmlNodeType.Text:
                            // Text is escaped again because the reader returns it unescaped.
                            if (iter == iterationValue) sb.Append(SecurityElement.Escape(xmlTextReader.Value));
                            break;
                        case XmlNodeType.CDATA:
                            if (iter == iterationValue) sb.Append(string.Format("<![CDATA[{0}]]>", xmlTextReader.Value));
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            if (iter == iterationValue) sb.Append(string.Format("<?{0} {1}?> \n", xmlTextReader.Name, xmlTextReader.Value));
                            break;
                        case XmlNodeType.Comment:
                            if (iter == iterationValue) sb.Append(string.Format("<!--{0}--> \n", xmlTextReader.Value));
                            break;
                        case XmlNodeType.XmlDeclaration:
                            // The declaration is always copied, and the reader's detected encoding
                            // is kept for the final byte conversion.
                            encoding = xmlTextReader.Encoding;
                            sb.Append(string.Format("<?{0} {1}?> \n", xmlTextReader.Name, xmlTextReader.Value));
                            break;
                        case XmlNodeType.DocumentType:
                            if (iter == iterationValue) sb.Append(string.Format("<!DOCTYPE {0} [{1}]", xmlTextReader.Name, xmlTextReader.Value));
                            break;
                        case XmlNodeType.EntityReference:
                            if (iter == iterationValue) sb.Append(xmlTextReader.Name);
                            break;
                        case XmlNodeType.EndElement:
                            // The root end tag is always written, which keeps the output
                            // well-formed whatever was skipped.
                            if (xmlTextReader.Depth == 0)//если первый элемент, закрываем его.
                            {
                                sb.Append(string.Format("</{0}> \n", xmlTextReader.Name));
                            }
                            else
                            {
                                if (xmlTextReader.Depth == 1)
                                {
                                    // A depth-1 end tag with DepthIter above zero belongs to a
                                    // kept element of another name; writing it lowers the counter
                                    // again.
                                    if (DepthIter > 0)
                                    {
                                        sb.Append(string.Format("</{0}> \n", xmlTextReader.Name));
                                        DepthIter--;//если аттрибуты, закрываем элемент и уменьшаем счетчик
                                    }
                                    else
                                    {
                                        if (iter == iterationValue)//если совпали имена и порядковый номер,
                                            //выводи str пока не закроется ветвь
                                        {
                                            sb.Append(string.Format("</{0}> \n", xmlTextReader.Name));
                                        }
                                    }
                                }
                                else
                                {
                                    // Deeper end tags follow the same rule as their start tags, so
                                    // every written start tag gets its closing tag.
                                    if ((DepthIter > 0) || (iter == iterationValue))
                                    {
                                        sb.Append(string.Format("</{0}> \n", xmlTextReader.Name));
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            // No matching depth-1 element means the element name is wrong; fewer matches than
            // ElementNum means the position is wrong. Example: three matches and position 5 give
            // the second exception.
            if (iter == 0)
            {
                throw new FragmentaryException("Неверно указано наименование элемента.");
            }
            else if (iter < iterationValue)
            {
                throw new FragmentaryException("Неверно указан порядковый номер элемента.");
            }
            var res = sb.ToString();
            // The result is a new seekable MemoryStream, as the later passes need, encoded with
            // the encoding taken from the declaration.
            return new MemoryStream(encoding.GetBytes(res));
        }
        #endregion
        /// <summary>
        /// Loads and compiles the schema at xsd into a schema set and wraps it in settings with the
        /// defaults used by every COM entry point.
        /// </summary>
        private MellanoXmlValidatorSettings CreateValidatorSettings(string xsd)
        {
            if (!File.Exists(xsd)) throw new Exception(Resources.WrongPathToXsd);
            xsd = Path.GetFullPath(xsd);
            // Changes the current directory of the whole process to the schema's folder, and the
            // change lasts after this method returns; this is why callers resolve the XML path
            // beforehand.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(xsd));
            // Includes and imports are resolved through a URL resolver that sends the current
            // user's default credentials.
            var schemaSet = new XmlSchemaSet
            {
                XmlResolver = new XmlUrlResolver()
                {
                    Credentials = CredentialCache.DefaultCredentials
                }
            };
            XmlSchema schema;
            // The schema is parsed once, without resolving anything, only to learn its target
            // namespace.
            using (var schemaReader = new XmlTextReader(xsd) { XmlResolver = null })
            {
                schema = XmlSchema.Read(schemaReader, null);
            }
            // The set loads the schema from its full path under that namespace, resolving any
            // includes and imports relative to it.
            schemaSet.Add(schema.TargetNamespace, xsd);
            schemaSet.Add(null, xsd);
            // Compiling here makes schema errors surface from this method, before any document is
            // read.
            schemaSet.Compile();
            var settings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema,
                Schemas = schemaSet
            };
            // Other settings keep their defaults; ErrorsLimit 0 means that errors are collected
            // without limit.
            var result = new MellanoXmlValidatorSettings
            {
                ValidatingType = EValidateType.FormatAndLogic,
                ErrorsLimit = 0,
                Settings = settings
            };
            return result;
        }
    }
}
