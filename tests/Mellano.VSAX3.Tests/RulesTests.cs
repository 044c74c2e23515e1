/*
 * Checks that rules.xsd drives two stages: schema validation first, then the rule asserts and
 * reports carried in its annotations, whose errors come after the schema errors. Tests reach the
 * validator in two ways: in process through Validate, or through the command-line runner
 * TestFolder.Run, which returns the error elements it writes. Settings is shared with the other
 * test classes. The functions object on the settings can be swapped to make a rule function fail.
 * The last test turns the schema into a stylesheet and only checks that the stylesheet loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions;
using Mellano.VSAX3.BL.Functions;
using Mellano.VSAX3.BL.Xml.Schema.Schematron;
using Mellano.VSAX3.Contract.Xml.Schema;
using Xunit;

namespace Mellano.VSAX3.Tests
{
    public class RulesTests
    {
        private static readonly string Rules = Path.Combine(TestFolder.Data, "rules.xsd");

        /// <summary>
        /// Adds the one schema under the empty target namespace, so it applies to documents without
        /// a namespace. limit defaults to 100 and goes to ErrorsLimit. ServicesTests also reuses
        /// the inner Settings property as a plain schema-validating XmlReaderSettings.
        /// </summary>
        internal static MellanoXmlValidatorSettings Settings(string xsd, EValidateType type, ushort limit = 100)
        {
            var schemas = new XmlSchemaSet();
            schemas.Add("", xsd);
            return new MellanoXmlValidatorSettings
            {
                ValidatingType = type,
                ErrorsLimit = limit,
                Settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = schemas }
            };
        }

        /// <summary>
        /// Sends an in-memory string as UTF-8 with format and logic checks both on. name is passed
        /// as the input's file name. The documents here carry ИдФайл="in", and the first test
        /// expects no file-name error with this default.
        /// </summary>
        private static IVResult Validate(string xml, string name = "in")
        {
            return new MellanoXmlValidator(Settings(Rules, EValidateType.FormatAndLogic))
                .Validate(new Tuple<string, string, System.Text.Encoding>(xml, name, System.Text.Encoding.UTF8));
        }

        [Fact]
        public void BrokenAssertAndFiringReportFollowTheSchemaErrors()
        {
            // Док 1 passes and Док 4 passes. Док 2 has Код 01 with Сумма 0. Док 3 has Код 02 and
            // no Сумма, and two rules hit it. Док 5 has Код 03, which the schema rejects.
            var result = Validate(
                "<Файл ИдФайл=\"in\">" +
                "<Док Код=\"01\" Сумма=\"10\" Номер=\"1\"/>" +
                "<Док Код=\"01\" Сумма=\"0\" Номер=\"2\"/>" +
                "<Док Код=\"02\" Номер=\"3\"/>" +
                "<Док Код=\"02\" Сумма=\"0\" Номер=\"4\"/>" +
                "<Док Код=\"03\" Сумма=\"5\"/>" +
                "</Файл>");

            var errors = result.Errors;
            // The schema error on Док 5 comes first even though Док 5 is the last element. The
            // rule errors follow in document order.
            Assert.Equal(new[] { "/Файл[1]/Док[5]/@Код", "/Файл[1]/Док[2]/@Сумма", "/Файл[1]/Док[3]", "/Файл[1]/Док[3]" },
                errors.Select(e => e.XPath));
            Assert.Equal("0300300001", errors[0].ErrorCode);
            // The broken assert reports the attribute it points at and that attribute's value. It
            // also reports the identifying attribute Номер with value 2, a critical code, and a
            // message that contains the actual code and amount.
            var assert = errors[1];
            Assert.Equal("0400400002", assert.ErrorCode);
            Assert.Equal("Сумма", assert.Name);
            Assert.Equal("0", assert.Value);
            Assert.Equal("Номер", assert.IdDocName);
            Assert.Equal("2", assert.IdDocValue);
            Assert.Equal("2", assert.CriticalCode);
            Assert.Equal("Для кода 01 сумма 0 должна быть больше нуля", assert.Message);
            // This rule has no error code, so ErrorCode is empty. It targets the element itself,
            // so Name is the element name.
            Assert.Equal("", errors[2].ErrorCode);
            Assert.Equal("Док", errors[2].Name);
            Assert.Equal("Для кода 02 нет суммы", errors[2].Message);
            Assert.Equal("Документ 3", errors[3].Message);
        }

        [Fact]
        public void GetFileNameSeesTheInputNameOrTheNameAfterThePlus()
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml", "<Файл ИдФайл=\"in\"><Док Код=\"01\" Сумма=\"1\"/></Файл>");
            var output = folder.FilePath("out.xml");

            // With the plain path, the file name in.xml agrees with ИдФайл="in", so no error is
            // written.
            Assert.Empty(TestFolder.Run(TestFolder.TestXml, input, Rules, output, "100", "0"));
            // Adding +other.xml to the input path makes the rules see other.xml as the file name,
            // so the ИдФайл rule fails exactly once.
            var error = Assert.Single(TestFolder.Run(TestFolder.TestXml, input + "+other.xml", Rules, output, "100", "0"));

            Assert.Equal("ИдФайл", error.GetAttribute("name"));
            Assert.Equal("/Файл[1]/@ИдФайл", error.GetAttribute("xpath"));
            Assert.Equal("0400400001", error.GetAttribute("errorcode"));
            Assert.Equal("Имя файла other.xml не совпадает с ИдФайл", error.GetAttribute("message"));
        }

        [Fact]
        public void StructuralSchemaErrorStopsTheRules()
        {
            // A Док without Код is a structural schema error. Only that one error may appear, so
            // neither the ИдФайл mismatch nor the amount rule may run after it.
            var result = Validate("<Файл ИдФайл=\"другой\"><Док Сумма=\"0\"/></Файл>");

            Assert.Equal("/Файл[1]/Док[1]", Assert.Single(result.Errors).XPath);
            Assert.Equal("0300300001", result.Errors[0].ErrorCode);
        }

        [Fact]
        public void ErrorLimitOneStopsTheRulesAfterOne()
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml", "<Файл ИдФайл=\"другой\"><Док Код=\"02\"/></Файл>");

            // The document breaks the file-name rule and also has a Код 02 Док without Сумма. With
            // limit "1", only the file-name rule's error comes back.
            var error = Assert.Single(TestFolder.Run(TestFolder.TestXml, input, Rules, folder.FilePath("out.xml"), "1", "0"));

            Assert.Equal("0400400001", error.GetAttribute("errorcode"));
        }

        /// <summary>
        /// The file-name function always throws here, to check that a failing rule function ends
        /// the whole check.
        /// </summary>
        private sealed class FailingFunctions : EvreniaFunctions
        {
            public override string getFileName()
            {
                throw new IOException("Диск недоступен");
            }
        }

        [Fact]
        public void AFailingRuleFunctionFailsTheCheck()
        {
            var settings = Settings(Rules, EValidateType.FormatAndLogic);
            settings.Functions = new FailingFunctions();

            var error = Assert.ThrowsAny<Exception>(() => new MellanoXmlValidator(settings)
                .Validate(Tuple.Create(System.Text.Encoding.UTF8.GetBytes("<Файл ИдФайл=\"in\"><Док Код=\"01\" Сумма=\"1\"/></Файл>"), "in")));
            // The IOException may arrive wrapped, so the test looks at the innermost exception.
            Assert.IsType<IOException>(error.GetBaseException());
        }

        [Fact]
        public void CreateFromGivesAStylesheetThatLoads()
        {
            XmlSchema schema;
            using (var reader = XmlReader.Create(Rules))
                schema = XmlSchema.Read(reader, null);

            // XsltSettings(true, false) enables document() and disables script. Load throws if the
            // generated stylesheet is not valid XSLT, and that is the only check.
            using (var xsl = SchSchemaService.CreateFrom(schema, new XsltSettings(true, false)))
            using (var reader = XmlReader.Create(xsl))
                new XslCompiledTransform().Load(reader);
        }
    }
}
