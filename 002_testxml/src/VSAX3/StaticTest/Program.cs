/*
 * Validates an XML file against an XSD schema and writes what the validator reports into a small
 * XML report. Command-line arguments give the input, the schema, the report path, an error counter
 * and a mode flag. An empty report is saved first. The validator's errors then become error
 * elements under the report root, and any exception adds a fatalerror element instead. The report
 * is saved last, whatever happened in between.
 */
using System;
using System.Linq;
using VSAX3;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using VSAX3.StaticTest;

namespace VSAX3.StaticTest
{
    class Program
    {
        static void Main(string[] args)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\" encoding=\"windows-1251\"?><report></report>");
            // All five arguments are read before the try block, so a missing one or a non-numeric
            // count throws here and no report file is written at all.
            String pathTest = args[0];
            String pathSchema = args[1];
            String pathResult = args[2];
            UInt16 countEr = UInt16.Parse(args[3]); // количество ошибок
            // Only the exact string "1" selects SaxSchematronUsch (FOFF); any other value selects
            // MellanoSax (SIAS).
            Boolean Mode = args[4] == "1"; // FOFF SIAS(default)
            // This copy holds only the empty report root and is written before validation starts.
            doc.Save(pathResult + ".net");
            FileStream instream = null;
            try
            {
                instream = new FileStream(pathTest, FileMode.Open, FileAccess.Read);
                XmlSchemaSet xsdcol = new XmlSchemaSet();
                xsdcol.Add("", pathSchema);                               
                MellanoXmlValidatingReader vr = new MellanoXmlValidatingReader();
                vr.ValidatingType = Mode ? EVsaxValidateType.SaxSchematronUsch: EVsaxValidateType.MellanoSax;
                vr.ErrorCounter = countEr;
                IXmlValidatingReader ivr = vr;
                ivr.Validate(instream, Path.GetFileName(pathTest), xsdcol);
                IVsaxErrorHandler er = ivr.ErrorHandler;
               
                // Each reported error becomes one element, and name, linenumber and lineposition
                // are always written as empty strings; only xpath, errorcode and message carry
                // data.
                foreach (ErrorsStruct er1 in er.Errors)
                {
                    XmlElement error = doc.CreateElement("error");
                    error.Attributes.Append(doc.CreateAttribute("name"));
                    error.Attributes["name"].Value = "";
                    error.Attributes.Append(doc.CreateAttribute("xpath"));
                    error.Attributes["xpath"].Value = er1.XPath;
                    error.Attributes.Append(doc.CreateAttribute("linenumber"));
                    error.Attributes["linenumber"].Value ="" ;
                    error.Attributes.Append(doc.CreateAttribute("lineposition"));
                    error.Attributes["lineposition"].Value ="" ;
                    error.Attributes.Append(doc.CreateAttribute("errorcode"));
                    error.Attributes["errorcode"].Value =er1.ErrorCode;
                    error.Attributes.Append(doc.CreateAttribute("message"));
                    error.Attributes["message"].Value = er1.ErrorText;
                    // ChildNodes[0] is the XML declaration, so index 1 is the report element.
                    doc.ChildNodes[1].AppendChild(error);
                }
                ivr.Close();
            }
            catch (Exception ex)
            {
                XmlElement error = doc.CreateElement("fatalerror");
                error.Attributes.Append(doc.CreateAttribute("message"));
                error.Attributes["message"].Value = ex.Message;
                error.Attributes.Append(doc.CreateAttribute("source"));
                error.Attributes["source"].Value = ex.Source;
                error.Attributes.Append(doc.CreateAttribute("stacktrace"));
                error.Attributes["stacktrace"].Value = ex.StackTrace;
                // An exception can end the error loop partway, so errors already appended stay in
                // the report beside the fatalerror.
                doc.ChildNodes[1].AppendChild(error);
            }
            finally
            {
                // Runs on both paths, closing the input stream whether or not validation threw.
                if (instream != null) instream.Close();
            }
            doc.Save(pathResult);
        }
    }
}
