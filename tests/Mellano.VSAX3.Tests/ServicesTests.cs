/*
 * Tests the helper services one at a time. These are: an XSLT transform over streams, schema
 * annotation lookup through XmlReader.SchemaInfo, copying inputs into a temp folder, the
 * XmlTextReader that tracks XPath, and the reader that runs the rules after the schema. Inputs are
 * built in memory through Text. The schema-based tests reuse rules.xsd and the settings helper
 * from RulesTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Mellano.VSAX3.BL.CrossFile;
using Mellano.VSAX3.BL.Functions;
using Mellano.VSAX3.BL.Xml.Schema;
using Mellano.VSAX3.BL.Xsl;
using Mellano.VSAX3.Contract.Xml.Schema;
using Xunit;
using RulesReader = Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions.XmlValidatingReader;
using RulesReaderSettings = Mellano.VSAX3.BL.Xml.Schema.Schematron.Extensions.XmlValidatingReaderSettings;

namespace Mellano.VSAX3.Tests
{
    public class ServicesTests
    {
        private static Stream Text(string text)
        {
            // The stream starts at position 0, so a reader sees the text from its first byte.
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void TransformServiceRunsTheStylesheet()
        {
            const string xsl = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                               "<xsl:template match=\"/a\"><b><xsl:value-of select=\"count(c)\"/></b></xsl:template></xsl:stylesheet>";

            var output = TransformService.Transform(Text("<a><c/><c/></a>"), Text(xsl), new XsltSettings());

            // EndsWith allows for an XML declaration before the result. count(c) over the two c
            // children gives 2.
            Assert.EndsWith("<b>2</b>", new StreamReader(output).ReadToEnd());
        }

        [Fact]
        public void SchemaInfoServiceGivesTheAnnotationsOfTheElement()
        {
            var settings = RulesTests.Settings(Path.Combine(TestFolder.Data, "rules.xsd"), EValidateType.Format).Settings;
            using (var reader = XmlReader.Create(Text("<Файл><Док Код=\"01\" Сумма=\"1\"/></Файл>"), settings))
            {
                // MoveToContent puts the reader on Файл, so SchemaInfo describes the root. Index 1
                // of its appinfo list is a rule pattern, and its documentation is a single string.
                reader.MoveToContent();
                Assert.StartsWith("<sch:pattern", SchemaInfoService.GetAppInfo(reader.SchemaInfo)[1]);
                Assert.Equal(new List<string> { "Файл обмена" }, SchemaInfoService.GetDocumentation(reader.SchemaInfo));

                reader.Read();
                Assert.Equal("Док", reader.Name);
                // Док has no annotations, so both lookups return null, not empty lists.
                Assert.Null(SchemaInfoService.GetAppInfo(reader.SchemaInfo));
                Assert.Null(SchemaInfoService.GetDocumentation(reader.SchemaInfo));

                reader.MoveToAttribute("Сумма");
                // An attribute's schema info carries its own documentation, separate from its
                // element's.
                Assert.Equal(new List<string> { "Сумма документа" }, SchemaInfoService.GetDocumentation(reader.SchemaInfo));
            }
        }

        [Fact]
        public void FileCopyServiceCopiesToTheTempFolderAndDeletesIt()
        {
            var folder = new TestFolder();
            File.WriteAllText(folder.FilePath("1.xml"), "<a/>");
            File.WriteAllText(folder.FilePath("2.xml"), "<b/>");

            // Each file is copied under the name given as the second tuple item. The returned path
            // is the copy of the first file, inside the VSAX3 folder under the system temp path.
            var main = FileCopyService.CopyToTempPath(new List<Tuple<string, string>>
                { Tuple.Create(folder.FilePath("1.xml"), "a.xml"), Tuple.Create(folder.FilePath("2.xml"), "b.xml") });

            var temp = Path.Combine(Path.GetTempPath(), "VSAX3");
            Assert.Equal(Path.Combine(temp, "a.xml"), main);
            Assert.Equal("<b/>", File.ReadAllText(Path.Combine(temp, "b.xml")));
            // DeleteTempPath removes the whole folder, not just the copied files.
            FileCopyService.DeleteTempPath(temp);
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void XmlTextReaderNumbersRepeatedSiblingsAndRestartsUnderANewParent()
        {
            // The index counts siblings with the same name under one parent. The second b gets
            // [2], while c under d restarts at [1] because its parent is new.
            var reader = new Mellano.VSAX3.BL.Xml.XmlTextReader(XmlReader.Create(Text("<a><b/><b><c/></b><d><c/></d></a>")));
            var paths = new List<string>();
            while (reader.Read())
                if (reader.NodeType == XmlNodeType.Element) paths.Add(reader.XPath);

            Assert.Equal(new[] { "/a[1]", "/a[1]/b[1]", "/a[1]/b[2]", "/a[1]/b[2]/c[1]", "/a[1]/d[1]", "/a[1]/d[1]/c[1]" }, paths);
            // After the end of input, Path is "a/", which is all this assertion pins down.
            Assert.Equal("a/", reader.Path);
        }

        [Fact]
        public void RulesReaderReportsSchemaErrorsThenTheRulesAtTheEnd()
        {
            // The functions object is registered under a namespace URI, through which rule
            // expressions can call it. ErrorsLimit 3 matches the three errors expected per run.
            var settings = new RulesReaderSettings(Tuple.Create("http://www.evreniaware.ru/schematron-extensions", (object)new EvreniaFunctions()))
            {
                Settings = RulesTests.Settings(Path.Combine(TestFolder.Data, "rules.xsd"), EValidateType.Format).Settings,
                ShouldCancel = () => false,
                ErrorsLimit = 3
            };
            var reported = new List<string>();
            // Schema errors come through ValidationEventHandler and rule errors through
            // ValidationEventHandlerLogic, so each gets its own format in the list.
            settings.ValidationEventHandler += (sender, e) => reported.Add(e.XPath + e.Exception.XPath);
            settings.ValidationEventHandlerLogic += (sender, e) => reported.Add(e.ErrorCode + " " + e.Exception.XPath);

            // Two runs with the same settings object must report the same three errors each time.
            // This shows that no state carries over from one reader to the next.
            for (var run = 0; run < 2; run++)
                using (var reader = new RulesReader(Text("<Файл ИдФайл=\"\"><Док Код=\"99\"/><Док Код=\"01\" Сумма=\"0\"/><Док Код=\"01\" Сумма=\"0\"/></Файл>"), settings))
                    while (reader.Read()) { }

            // The schema error on Док 1 comes first, then the two rule errors in document order.
            var once = new[] { "/Файл[1]/Док[1]/@Код", "0400400002 /Файл[1]/Док[2]/@Сумма", "0400400002 /Файл[1]/Док[3]/@Сумма" };
            Assert.Equal(once.Concat(once), reported);
        }
    }
}
