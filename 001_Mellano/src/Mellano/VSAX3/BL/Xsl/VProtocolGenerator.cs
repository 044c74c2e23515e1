/*
 * Produces a validation protocol as XML, either from a result's error list or from a single error
 * text, and saves it as an XML file or as HTML. Each XML variant is written into a MemoryStream
 * with a stylesheet processing instruction and returned rewound. The file writers call these
 * builders and copy the stream out, and the HTML writers pass the XML and a stylesheet read from
 * beside the application to TransformService. Nothing is shared between calls.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Mellano.VSAX3.Contract.Xml.Schema;
using Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions;
using Mellano.VSAX3.Properties;

namespace Mellano.VSAX3.BL.Xsl
{
    public static class VProtocolGenerator
    {
        /// <summary>
        /// Writes a root element with program name, version, file name and error count, then one
        /// detail element per error with its codes, XPath, value, document identifiers and message.
        /// </summary>
        public static MemoryStream CreateVProtocolFrom(IVResult input, string sXmlFileName, Encoding encoding)
        {
            var stream = new MemoryStream();
            // CloseOutput is false so disposing the writer leaves the MemoryStream open for the
            // caller.
            var settings = new XmlWriterSettings { CloseOutput = false, Indent = true, Encoding = encoding };
            using (XmlWriter xw = XmlWriter.Create(stream, settings))
            {
                xw.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"Протокол.xsl\"");
                xw.WriteStartElement("Файл");
                xw.WriteAttributeString("НаимПрог", "Модуль контроля кроссплатформенный");
                xw.WriteAttributeString("ВерсПрог", Mellano.VSAX3.Properties.AssemblyInfoHelper.AssemblyVersion);
                xw.WriteAttributeString("ИмяОбрабФайла", sXmlFileName);

                // The count skips errors whose code is 9910000000, though they still get detail
                // elements: three errors, one with that code, give a count of 2 and three detail
                // elements.
                int errorCount = 0;
                foreach (Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions.IVError error in input.Errors)
                {
                    if (!string.Equals(error.ErrorCode, "9910000000"))
                    {
                        errorCount += 1;
                    }
                }


                xw.WriteAttributeString("КолОш", errorCount.ToString());
                if (input.Errors.Count != 0)
                {
                    foreach (IVError error in input.Errors)
                    { 
                        xw.WriteStartElement("СвПоОшибке");
                        xw.WriteAttributeString("КодСерьезн", error.CriticalCode);
                        xw.WriteAttributeString("КодОшибки", error.ErrorCode);
                        xw.WriteAttributeString("ПолОшЭл", error.XPath);
                        xw.WriteAttributeString("ЗнЭлем", error.Value);
                        xw.WriteAttributeString("ИдДокНаим", error.IdDocName);
                        xw.WriteAttributeString("ИдДокЗнач", error.IdDocValue);
                        xw.WriteStartElement("ТекстОш");
                        // CDATA keeps markup characters in the message as written instead of
                        // escaping them.
                        xw.WriteCData(error.Message);
                        xw.WriteEndElement();
                        xw.WriteEndElement();
                    }
                }
                xw.WriteEndElement();
                xw.WriteEndDocument();
                xw.Flush();
                xw.Close();
            }
            // The writer leaves the position at the end; rewinding lets the caller read or copy
            // from the start.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Формирование Протокола xml на малейшей критикал ошибке, не дающей продолжать дальнейшую возможность проверки
        /// </summary>
        /// <param name="input">описание ошибки</param>
        /// <param name="sXmlFileName">имя обрабатываемого файла</param>
        /// <param name="encoding">кодировка xml-протокола</param>
        /// <returns></returns>
        public static MemoryStream CreateVProtocolFrom(string input, string sXmlFileName, Encoding encoding)
        {

            // Builds a protocol for a failure that stopped checking: the root gets the file name
            // and the fixed code 0000000001, no count or program attributes, and a single detail
            // element whose attributes are empty and whose text is the given message.
            var stream = new MemoryStream();
            var settings = new XmlWriterSettings { CloseOutput = false, Indent = true, Encoding = encoding };
            using (XmlWriter xw = XmlWriter.Create(stream, settings))
            {
                xw.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"Протокол.xsl\"");
                xw.WriteStartElement("Файл");
                xw.WriteAttributeString("ИмяОбрабФайла", sXmlFileName);
                xw.WriteAttributeString("КодОшОб", "0000000001");
                xw.WriteStartElement("СвПоОшибке");
                xw.WriteAttributeString("КодСерьезн", "");
                xw.WriteAttributeString("КодОшибки", "");
                xw.WriteAttributeString("ПолОшЭл", "");
                xw.WriteAttributeString("ЗнЭлем", "");
                xw.WriteAttributeString("ИдДокНаим", "");
                xw.WriteAttributeString("ИдДокЗнач", "");
                xw.WriteStartElement("ТекстОш");
                xw.WriteCData(input);
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndDocument();
                xw.Flush();
                xw.Close();
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Writes Protocol to File
        /// </summary>
        /// <param name="result"></param>
        /// <param name="path"></param>
        /// <param name="inputname"></param>
        /// <param name="sXmlType"></param>
        public static void WriteProtocolToFile(IVResult result, string path, string inputname, string sXmlType)
        {

            // The file name comes from inputname alone, and FileMode.Create overwrites any earlier
            // protocol for the same input in that folder.
            string filename = string.Format("Протокол_{0}.xml", inputname);

            var outputFile = System.IO.Path.Combine(path, filename);
            // Always encodes UTF-8; the returned stream is already at position 0, so CopyTo writes
            // the whole document.
            using (MemoryStream mstrm = CreateVProtocolFrom(result, inputname, Encoding.UTF8))
            {

                using (var stream = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
                {

                    mstrm.CopyTo(stream);

                }
            }
        }

        /// <summary>
        /// Here result is the error text itself, passed to the single-error protocol builder.
        /// </summary>
        public static void WriteProtocolToFile(string result, string path, string inputname, string sXmlType)
        {

            string filename = string.Format("Протокол_{0}.xml", inputname);
            var outputFile = System.IO.Path.Combine(path, filename);
            using (MemoryStream mstrm = CreateVProtocolFrom(result, inputname, Encoding.UTF8))
            {

                using (var stream = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
                {

                    mstrm.CopyTo(stream);

                }
            }
        }
        /// <summary>
        /// Overlay, jsut for comprehensibility.Writes Protocol to protocol.xml
        /// </summary>
        /// <param name="result"></param>
        /// <param name="path"></param>
        /// <param name="inputName"></param>
        /// <param name="sXmlType">Puge</param>
        /// <returns></returns>
        public static string WriteProtocolToHTML(IVResult result, string path, string inputName, string sXmlType)
        {
            // Writes the protocol as HTML into path and returns the full path of the written file.
            string fileName = string.Format("Протокол_{0}.html", inputName);
            var outputFile = System.IO.Path.Combine(path, fileName);
            MemoryStream transformed;
            // The stylesheet is read from Content/Протокол.xsl under the application base
            // directory; a missing file throws before anything is written.
            using (MemoryStream sourceXSL = new MemoryStream(System.IO.File.ReadAllBytes(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Content/Протокол.xsl"))))
            {
                using (MemoryStream sourceXML = CreateVProtocolFrom(result, inputName, Encoding.UTF8))
                {
                    transformed = TransformService.Transform(sourceXML, sourceXSL, new XsltSettings());
                }
            }
            transformed.Position = 0;
            using (var stream = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                transformed.CopyTo(stream);
            }
            return outputFile; // видимо в патхе имя файла на выходе
        }

        /// <summary>
        /// Unlike the overload above, result is a path to an existing XML file and xslName a
        /// stylesheet path relative to the application base directory.
        /// </summary>
        public static string WriteProtocolToHTML(string result, string path, string inputName, string xslName)
        {
            string fileName = string.Format("Протокол_{0}.html", inputName);
            var outputFile = System.IO.Path.Combine(path, fileName);
            MemoryStream transformed;
            using (MemoryStream sourceXSL = new MemoryStream(System.IO.File.ReadAllBytes(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, xslName))))
            {
                using (MemoryStream sourceXML = new MemoryStream(System.IO.File.ReadAllBytes(result)))
                {
                    transformed = TransformService.Transform(sourceXML, sourceXSL, new XsltSettings());
                }
            }

            transformed.Position = 0;

            using (var stream = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {

                transformed.CopyTo(stream);
            }
            // The source XML is deleted only after the HTML is written, so a failed read,
            // transform or write throws first and leaves it in place.
            if (File.Exists(result))
            {
                File.Delete(result);
            }

            return outputFile;
        }
    }
}
