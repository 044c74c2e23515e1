/*
 * Runs the command-line validator through TestFolder.Run against schema.xsd and inspects the error
 * elements it writes. The tests check element names, XPath, line positions, error codes and
 * messages. They also cover the error limit, a missing input file, and a schema folder where each
 * namespace is checked against its own file.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Mellano.VSAX3.Tests
{
    public class TestXmlProgramTests
    {
        /// <summary>
        /// Док 1 is valid. Док 2 breaks an enumeration with Код 99, and Док 3 has the non-numeric
        /// Сумма "1x". The newlines and indentation matter because line positions are checked.
        /// </summary>
        private const string TwoBadValues =
            "<Файл>\n  <Док Код=\"01\" Сумма=\"10\"/>\n  <Док Код=\"99\"/>\n  <Док Код=\"02\" Сумма=\"1x\"/>\n</Файл>";

        [Fact]
        public void SchemaErrorsAreReportedWithXPathCodeAndRussianMessage()
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml", TwoBadValues);
            var output = folder.FilePath("out.xml");

            var errors = TestFolder.Run(TestFolder.TestXml, input, Path.Combine(TestFolder.Data, "schema.xsd"), output, "100", "0");

            var empty = new XmlDocument();
            // The file at the output path plus ".net" is also written. For this input, its root
            // has no children.
            empty.Load(output + ".net");
            Assert.Empty(empty.DocumentElement.ChildNodes);
            Assert.Equal(2, errors.Length);
            Assert.All(errors, e => Assert.Equal("error", e.Name));
            Assert.Equal("Код", errors[0].GetAttribute("name"));
            Assert.Equal("/Файл[1]/Док[2]/@Код", errors[0].GetAttribute("xpath"));
            Assert.Equal("4", errors[0].GetAttribute("linenumber"));
            // Position 8 is the column where Код starts: two spaces and "<Док " take columns 1 to
            // 7.
            Assert.Equal("8", errors[0].GetAttribute("lineposition"));
            Assert.Equal("0300300001", errors[0].GetAttribute("errorcode"));
            Assert.Contains("значение '99'", errors[0].GetAttribute("message"));
            Assert.Contains("Сбой ограничения Enumeration", errors[0].GetAttribute("message"));
            Assert.Equal("/Файл[1]/Док[3]/@Сумма", errors[1].GetAttribute("xpath"));
            Assert.Contains("Число записывается только цифрами", errors[1].GetAttribute("message"));
        }

        [Fact]
        public void ErrorLimitOneGivesOneError()
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml", TwoBadValues);

            var errors = TestFolder.Run(TestFolder.TestXml, input, Path.Combine(TestFolder.Data, "schema.xsd"), folder.FilePath("out.xml"), "1", "0");

            // With limit "1", only the first error in document order is kept.
            Assert.Equal("/Файл[1]/Док[2]/@Код", Assert.Single(errors).GetAttribute("xpath"));
        }

        [Fact]
        public void MissingInputGivesFatalError()
        {
            var folder = new TestFolder();

            // none.xml is never written, so the result is a single fatalerror element whose
            // message names the file.
            var errors = TestFolder.Run(TestFolder.TestXml, folder.FilePath("none.xml"), Path.Combine(TestFolder.Data, "schema.xsd"), folder.FilePath("out.xml"), "100", "0");

            Assert.Equal("fatalerror", Assert.Single(errors).Name);
            Assert.Contains("none.xml", errors[0].GetAttribute("message"));
        }

        [Fact]
        public void SchemaFolderChecksEachNamespaceAgainstItsFile()
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml",
                "<Файл xmlns=\"urn:a\" Версия=\"x\"><Док xmlns=\"urn:b\" Сумма=\"y\"/></Файл>");

            // The schema argument is the data folder followed by "/+". The extra argument pairs
            // namespaces with file names, separated by semicolons: urn:a with a.xsd and urn:b with
            // b.xsd.
            var errors = TestFolder.Run(TestFolder.TestXml, input, TestFolder.Data + "/+", folder.FilePath("out.xml"), "100", "0",
                "urn:a;a.xsd;urn:b;b.xsd");

            // Two schema errors come first, one from each namespace's schema. A rule message on
            // Док follows them.
            Assert.Equal(new[] { "/Файл[1]/@Версия", "/Файл[1]/Док[1]/@Сумма", "/Файл[1]/Док[1]" },
                System.Array.ConvertAll(errors, e => e.GetAttribute("xpath")));
            Assert.Equal("Сумма должна быть больше нуля", errors[2].GetAttribute("message"));
        }
    }
}
