/*
 * Validates an XML file against XSD schemas and the Mellano validator's format and logic checks,
 * then writes the results as an XML report. Main builds an empty report, parses the arguments,
 * loads either one schema or a set of namespace-mapped schemas from a directory, and runs the
 * validator. Each validation error becomes an error element under the report root. Any exception
 * inside the try becomes a fatalerror element instead. The report is saved whether or not
 * validation succeeds.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using Mellano.VSAX3.BF;
using Mellano.VSAX3.BL;
using Mellano.VSAX3.BL.Functions;
using Mellano.VSAX3.Contract;
using Mellano.VSAX3.Contract.Xml;
using Mellano.VSAX3.Contract.Xml.Schema;
using Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions;
using Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions;


namespace testxml
{
    class Program
    {
        /// <summary>
        /// Arguments are: input file with an optional "+name for getFileName", a schema file or a
        /// directory followed by '+', the output path, the error limit, a flag, and in directory
        /// mode a namespace-to-file list.
        /// </summary>
        static void Main(string[] args)
        {
            XmlDocument config = new XmlDocument();
            // The document's child nodes are the XML declaration and then the report element, so
            // the report root is ChildNodes[1] further down.
            config.LoadXml("<?xml version=\"1.0\" encoding=\"windows-1251\"?><report></report>");
            string XmlFile = args[0];
            string FunctionsFileName = "";
            // Splits at the first '+', so "a.xml+f.xml" gives input "a.xml" and "f.xml" as the
            // name that getFileName returns. A trailing '+' leaves no functions.
            if (XmlFile.Contains("+"))
            {
                var index = XmlFile.IndexOf("+");
                FunctionsFileName = XmlFile.Substring(index + 1);
                XmlFile = XmlFile.Substring(0, index);
            }
            
            string XmlSchema = args[1];
            string OutXml = args[2];
            // This parse sits outside the try, so a non-numeric value or one over 65535 ends the
            // program without writing the final report.
            ushort ErrorsLimit = ushort.Parse(args[3]);
            bool ErrorOptimization = args[4] == "1";

            // The empty report is saved as a separate file before the input is opened.
            config.Save(OutXml + ".net");
            Tuple<Stream, string> input = null;
            try
            {
                input = new Tuple<Stream, string>(new FileStream(XmlFile, FileMode.Open, FileAccess.Read), Path.GetFileNameWithoutExtension(XmlFile));
                XmlSchemaSet schemas = new XmlSchemaSet();

                // An empty schema argument throws here, which is inside the try and so is recorded
                // as a fatalerror.
                if (XmlSchema[XmlSchema.Length - 1] == '+')
                {
                    var dirname = XmlSchema.Substring(0, XmlSchema.Length - 1);
                    var mapping = args[5].Split(';');
                    // Reads pairs of namespace and file name, e.g. "schemas/+" with "urn:a;a.xsd"
                    // adds namespace "urn:a" from "schemas/a.xsd". The directory and file name are
                    // joined without a separator, and an odd-length list fails on the last pair.
                    for (int i = 0; i < mapping.Length; i += 2)
                    {
                        schemas.Add(mapping[i], dirname + mapping[i + 1]);
                    }
                }
                else
                {

                    schemas.Add("", XmlSchema);
                }

                XmlReaderSettings settings = new XmlReaderSettings();

                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = schemas;

                MellanoXmlValidatorSettings validatorSettings = new MellanoXmlValidatorSettings()
                { ValidatingType = EValidateType.FormatAndLogic, ErrorsLimit = ErrorsLimit, Settings = settings };

                // Custom functions are attached only when a name followed the '+' in the input
                // argument.
                if (FunctionsFileName.Length > 0)
                {
                    validatorSettings.Functions = new MyEvreniaFunctions(FunctionsFileName);
                }



                var valres = new MellanoXmlValidator(validatorSettings).Validate(input);
                foreach (IVError err in valres.Errors)
                {
                    XmlElement error = config.CreateElement("error");
                    error.Attributes.Append(config.CreateAttribute("name"));
                    error.Attributes["name"].Value = err.Name;

                    error.Attributes.Append(config.CreateAttribute("xpath"));
                    error.Attributes["xpath"].Value = err.XPath;

                    error.Attributes.Append(config.CreateAttribute("linenumber"));
                    error.Attributes["linenumber"].Value = $"{err.LineNumber}";

                    error.Attributes.Append(config.CreateAttribute("lineposition"));
                    error.Attributes["lineposition"].Value = $"{err.LinePosition}";

                    error.Attributes.Append(config.CreateAttribute("errorcode"));
                    error.Attributes["errorcode"].Value = err.ErrorCode;

                    error.Attributes.Append(config.CreateAttribute("message"));
                    error.Attributes["message"].Value = err.Message;



                    // Errors are appended in the order the validator returns them.
                    config.ChildNodes[1].AppendChild(error);
                }

            }
            catch (Exception ex)
            {
                // Error elements appended before the exception stay in the report, so the report
                // can hold both kinds.
                XmlElement error = config.CreateElement("fatalerror");

                error.Attributes.Append(config.CreateAttribute("message"));
                error.Attributes["message"].Value = ex.Message;
                
                error.Attributes.Append(config.CreateAttribute("source"));
                error.Attributes["source"].Value = ex.Source;

                error.Attributes.Append(config.CreateAttribute("stacktrace"));
                error.Attributes["stacktrace"].Value = ex.StackTrace;


                config.ChildNodes[1].AppendChild(error);
            }
            finally
            {
                // Input stays null if opening the file threw, so only a stream that was actually
                // opened is closed.
                if (input != null) input.Item1.Close();
            }
            config.Save(OutXml);
        }
    }

    /// <summary>
    /// Supplies getFileName with the name taken from the input argument, in place of the base
    /// implementation.
    /// </summary>
    public class MyEvreniaFunctions : EvreniaFunctions
    {
        public string fileName;
        public MyEvreniaFunctions(string fileName)
        {
            this.fileName = fileName;
        }

        public override string getFileName()
        {
            return fileName;
        }
    }
}
