/*
 * Tests VProtocolGenerator: building a protocol document from a validation result or from a single
 * message, writing it to a file, and rendering it to HTML. Each output is loaded back as XML and
 * checked through its attributes and element text.
 */
using System.IO;
using System.Text;
using System.Xml;
using Mellano.VSAX3.BL.Xsl;
using Mellano.VSAX3.Contract.Xml.Schema;
using Mellano.VSAX3.Contract.Xml.Schema.Schematron.Extensions;
using Xunit;

namespace Mellano.VSAX3.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// Two errors: one with a code, path and text, and one coded 9910000000 with no XPath,
        /// which the protocol lists but does not count.
        /// </summary>
        private static VResult Result()
        {
            var result = new VResult { IsSuccess = true };
            result.Errors.Add(new VError { ErrorCode = "0300300001", XPath = "/Файл[1]/Док[2]/@Код", Message = "Ошибка кода" });
            result.Errors.Add(new VError { ErrorCode = "9910000000", Message = "Справочно" });
            return result;
        }

        /// <summary>
        /// Returns the root element; the stream is not closed here.
        /// </summary>
        private static XmlElement Load(Stream stream)
        {
            var doc = new XmlDocument();
            doc.Load(stream);
            return doc.DocumentElement;
        }

        private static XmlElement Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return Load(stream);
        }

        [Fact]
        public void CreateVProtocolFromCountsAllButCode9910000000()
        {
            var protocol = Load(VProtocolGenerator.CreateVProtocolFrom(Result(), "in", Encoding.UTF8));

            // Both errors become СвПоОшибке entries, yet КолОш is "1", because the 9910000000
            // entry is left out of the count.
            Assert.Equal("1", protocol.GetAttribute("КолОш"));
            Assert.Equal(2, protocol.SelectNodes("СвПоОшибке").Count);
            Assert.Equal("Справочно", protocol.SelectSingleNode("СвПоОшибке[2]/ТекстОш").InnerText);

            // The message overload gives the fixed code 0000000001 and puts the text in the
            // СвПоОшибке entry.
            protocol = Load(VProtocolGenerator.CreateVProtocolFrom("Файл не прочитан", "in", Encoding.UTF8));

            Assert.Equal("0000000001", protocol.GetAttribute("КодОшОб"));
            Assert.Equal("Файл не прочитан", protocol.SelectSingleNode("СвПоОшибке/ТекстОш").InnerText);
        }

        [Fact]
        public void WriteProtocolToFileWritesBothForms()
        {
            var folder = new TestFolder();

            VProtocolGenerator.WriteProtocolToFile(Result(), folder.Dir, "a", "xml");
            VProtocolGenerator.WriteProtocolToFile("Файл не прочитан", folder.Dir, "b", "xml");

            // The files read back are named "Протокол_" + name + "." + extension inside the given
            // folder.
            Assert.Equal("1", Load(folder.FilePath("Протокол_a.xml")).GetAttribute("КолОш"));
            Assert.Equal("0000000001", Load(folder.FilePath("Протокол_b.xml")).GetAttribute("КодОшОб"));
        }

        [Fact]
        public void WriteProtocolToHtmlShowsTheErrorRows()
        {
            var folder = new TestFolder();

            var html = File.ReadAllText(VProtocolGenerator.WriteProtocolToHTML(Result(), folder.Dir, "a", "xml"));

            Assert.Contains("<td>/Файл[1]/Док[2]/@Код</td>", html);
            Assert.Contains("<td>Ошибка кода</td>", html);

            VProtocolGenerator.WriteProtocolToFile(Result(), folder.Dir, "b", "xml");
            var source = folder.FilePath("Протокол_b.xml");
            // This overload renders an existing protocol file through the given XSL; the assertion
            // below expects the source file to be deleted afterwards.
            html = File.ReadAllText(VProtocolGenerator.WriteProtocolToHTML(source, folder.Dir, "b", "Content/Протокол.xsl"));

            Assert.Contains("<td>Справочно</td>", html);
            Assert.False(File.Exists(source));
        }
    }
}
