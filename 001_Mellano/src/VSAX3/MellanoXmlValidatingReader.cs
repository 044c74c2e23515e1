/*
 * Adapts the IXmlValidatingReader contract onto MellanoXmlValidator. Validate resets the shared
 * handler, builds validator settings from ValidatingType and ErrorCounter, runs one validation and
 * copies every returned error into the handler, where callers read them through ErrorHandler. The
 * input stream is kept so that Close can close it later; Validate itself leaves it open.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions;
using Mellano.VSAX3.Contract.Xml.Schema;

namespace VSAX3 {
    /// <summary>
    /// Проверка в старом API: работу выполняет MellanoXmlValidator, его ошибки передаются в ErrorHandler.
    /// </summary>
    public class MellanoXmlValidatingReader : IXmlValidatingReader {
        /// <summary>
        /// One handler for the life of the reader, so ErrorHandler always returns the same object,
        /// refilled by each Validate.
        /// </summary>
        private readonly VsaxErrorHandler _errorHandler = new VsaxErrorHandler();
        private Stream _input;

        public EVsaxValidateType ValidatingType { get; set; }
        /// <summary>
        /// Лимит ошибок; 0 - без ограничения.
        /// </summary>
        public ushort ErrorCounter { get; set; }
        public IVsaxErrorHandler ErrorHandler { get { return _errorHandler; } }

        public void Validate(Stream xml, string name, XmlSchemaSet schemas) {
            // Without this, errors of the previous call would stay in the list.
            _errorHandler.Clear();
            _input = xml;
            try {
                // Only SaxSchematronUsch selects FormatAndLogic; every other ValidatingType value
                // means schema-only checking.
                var settings = new MellanoXmlValidatorSettings {
                    ValidatingType = ValidatingType == EVsaxValidateType.SaxSchematronUsch
                        ? EValidateType.FormatAndLogic
                        : EValidateType.Format,
                    ErrorsLimit = ErrorCounter,
                    Settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = schemas }
                };
                var result = new MellanoXmlValidator(settings).Validate(new Tuple<Stream, string>(xml, name));
                foreach (var error in result.Errors)
                    _errorHandler.PushValidatingError(new ErrorsStruct {
                        XPath = error.XPath, ErrorCode = error.ErrorCode, ErrorText = error.Message
                    });
            }
            catch (Exception ex) {
                // Recorded before rethrowing, so the caller gets the exception and also finds
                // HasSysError set with its message.
                _errorHandler.PushSystemError(ex.Message);
                throw;
            }
        }

        public void Close() {
            // Closes the stream of the last Validate call only; before any call it does nothing.
            if (_input != null) _input.Close();
        }
    }
}
