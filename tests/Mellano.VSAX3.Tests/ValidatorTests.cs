/*
 * Tests the public validator calls: by path, by bytes, fragmentary checks of one element, extended
 * calls with a data folder, list overloads, severity, read errors after a schema error, and
 * cancellation. Most calls return a protocol XML string, which Protocol parses. Its КолОш
 * attribute holds the error count, and the first СвПоОшибке child gives the first error's path in
 * ПолОшЭл. IsValid reflects the most recent call on the same validator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions;
using Mellano.VSAX3.Contract.Xml.Schema;
using Xunit;

namespace Mellano.VSAX3.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// Good passes schema.xsd, and Bad fails it because of Код 99. ThreeDocs fails only at its
        /// second Док.
        /// </summary>
        private static readonly string Schema = Path.Combine(TestFolder.Data, "schema.xsd");
        private const string Good = "<Файл><Док Код=\"01\"/></Файл>";
        private const string Bad = "<Файл><Док Код=\"99\"/></Файл>";
        private const string ThreeDocs = "<Файл><Док Код=\"01\"/><Док Код=\"99\"/><Док Код=\"02\"/></Файл>";

        private static XmlElement Protocol(string text)
        {
            var doc = new XmlDocument();
            doc.LoadXml(text);
            return doc.DocumentElement;
        }

        private static string FirstErrorPath(XmlElement protocol)
        {
            // This is called only where an error is expected; with no СвПоОшибке element,
            // GetAttribute on null would throw.
            return ((XmlElement)protocol.SelectSingleNode("СвПоОшибке")).GetAttribute("ПолОшЭл");
        }

        private static byte[] Bytes(string xml)
        {
            // The declaration names windows-1251, which is the encoding of the bytes, so the
            // parser decodes the Cyrillic names correctly.
            return Encoding.GetEncoding(1251).GetBytes("<?xml version=\"1.0\" encoding=\"windows-1251\"?>" + xml);
        }

        [Fact]
        public void ValidateUriGivesTheProtocolAndIsValid()
        {
            var folder = new TestFolder();
            var validator = new MellanoXmlValidator();

            var protocol = Protocol(validator.ValidateUri(folder.Write("good.xml", Good), Schema));
            Assert.True(validator.IsValid);
            Assert.Equal("0", protocol.GetAttribute("КолОш"));
            // ИмяОбрабФайла is the input file name without its extension.
            Assert.Equal("good", protocol.GetAttribute("ИмяОбрабФайла"));

            protocol = Protocol(validator.ValidateUri(folder.Write("bad.xml", Bad), Schema));
            Assert.False(validator.IsValid);
            Assert.Equal("1", protocol.GetAttribute("КолОш"));
            Assert.Equal("/Файл[1]/Док[1]/@Код", FirstErrorPath(protocol));

            // A missing xml file and a missing xsd file both throw a plain Exception, each with
            // its own message.
            var missing = Assert.Throws<Exception>(() => validator.ValidateUri(folder.FilePath("none.xml"), Schema));
            Assert.Equal("Неверно указан путь к xml-файлу.", missing.Message);
            missing = Assert.Throws<Exception>(() => validator.ValidateUri(folder.FilePath("good.xml"), folder.FilePath("нет/schema.xsd")));
            Assert.Equal("Неверно указан путь к xsd-схеме.", missing.Message);

            // A relative schema path resolves against the current directory. The next call does
            // the same with a relative xml path.
            Directory.SetCurrentDirectory(TestFolder.Data);
            Assert.Equal("0", Protocol(validator.ValidateUri(folder.FilePath("good.xml"), "schema.xsd")).GetAttribute("КолОш"));
            Directory.SetCurrentDirectory(folder.Dir);
            Assert.Equal("0", Protocol(validator.ValidateUri("good.xml", Schema)).GetAttribute("КолОш"));
        }

        [Fact]
        public void ValidateByteNamesTheProtocolAfterTheGivenName()
        {
            var validator = new MellanoXmlValidator();

            // The given name "doc.xml" becomes "doc" in the protocol, just as a file path would.
            var protocol = Protocol(validator.ValidateByte(Bytes(Bad), "doc.xml", Schema));

            Assert.False(validator.IsValid);
            Assert.Equal("doc", protocol.GetAttribute("ИмяОбрабФайла"));
            Assert.Equal("1", protocol.GetAttribute("КолОш"));
        }

        [Fact]
        public void FragmentaryCallsCheckTheChosenElementOnly()
        {
            var folder = new TestFolder();
            var path = folder.Write("in.xml", ThreeDocs);
            var validator = new MellanoXmlValidator();

            // The element name and its 1-based occurrence choose what gets checked. Only the
            // chosen Док is validated, but the error path is still the full document path.
            Assert.Equal("/Файл[1]/Док[2]/@Код", FirstErrorPath(Protocol(validator.ValidateUriFragmentary(path, Schema, "Док", "2"))));
            Assert.Equal("1", Protocol(validator.ValidateByteFragmentary(Bytes(ThreeDocs), "in.xml", Schema, "Док", "2")).GetAttribute("КолОш"));
            Assert.Equal("0", Protocol(validator.ValidateByteFragmentary(Bytes(ThreeDocs), "in.xml", Schema, "Док", "3")).GetAttribute("КолОш"));
            // An unknown element name and an occurrence past the last Док (4 of 3) both throw
            // FragmentaryException.
            var wrong = Assert.Throws<FragmentaryException>(() => validator.ValidateUriFragmentary(path, Schema, "Нет", "1"));
            Assert.Equal("Неверно указано наименование элемента.", wrong.Message);
            Assert.Throws<FragmentaryException>(() => validator.ValidateByteFragmentary(Bytes(ThreeDocs), "in.xml", Schema, "Док", "4"));

            // UTF-8 input with its declaration finds the same element as windows-1251 input.
            var utf8 = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + ThreeDocs);
            Assert.Equal("/Файл[1]/Док[2]/@Код", FirstErrorPath(Protocol(validator.ValidateByteFragmentary(utf8, "in.xml", Schema, "Док", "2"))));
            // The entity references inside the second Док's value do not shift which element is
            // selected. The value is still rejected at Док[2].
            var escaped = Bytes("<Файл><Док Код=\"01\"/><Док Код=\"&lt;&amp;&quot;\"/></Файл>");
            Assert.Equal("/Файл[1]/Док[2]/@Код", FirstErrorPath(Protocol(validator.ValidateByteFragmentary(escaped, "in.xml", Schema, "Док", "2"))));
        }

        [Fact]
        public void ExtendedCallsCheckWithADataFolder()
        {
            var folder = new TestFolder();
            var data = Directory.CreateDirectory(folder.FilePath("data")).FullName;
            var validator = new MellanoXmlValidator();

            Assert.Equal("1", Protocol(validator.ValidateUriExtended(folder.Write("in.xml", Bad), Schema, data)).GetAttribute("КолОш"));
            Assert.False(validator.IsValid);
            Assert.Equal("0", Protocol(validator.ValidateByteExtended(Bytes(Good), "in.xml", Schema, data)).GetAttribute("КолОш"));
            Assert.True(validator.IsValid);
            // An empty data folder string is accepted as well.
            Assert.Equal("0", Protocol(validator.ValidateByteExtended(Bytes(Good), "in.xml", Schema, "")).GetAttribute("КолОш"));
        }

        [Fact]
        public void ListFormsGiveOneResultPerInputInOrder()
        {
            var folder = new TestFolder();
            var validator = new MellanoXmlValidator(RulesTests.Settings(Schema, EValidateType.Format));
            // Each overload must return one result per input, in the given order. The expected
            // error counts are 0 for Good and 1 for Bad.
            Func<List<IVResult>, int[]> counts = results => results.Select(r => r.Errors.Count).ToArray();
            var expected = new[] { 0, 1 };

            Assert.Equal(expected, counts(validator.Validate(new List<Uri>
                { new Uri(folder.Write("a.xml", Good)), new Uri(folder.Write("b.xml", Bad)) })));
            Assert.Equal(expected, counts(validator.Validate(new List<Tuple<string, string, Encoding>>
                { Tuple.Create(Good, "a", Encoding.UTF8), Tuple.Create(Bad, "b", Encoding.UTF8) })));
            Assert.Equal(expected, counts(validator.Validate(new List<Tuple<byte[], string>>
                { Tuple.Create(Bytes(Good), "a"), Tuple.Create(Bytes(Bad), "b") })));
            Assert.Equal(expected, counts(validator.Validate(new List<Tuple<Stream, string>>
                { Tuple.Create((Stream)new MemoryStream(Bytes(Good)), "a"), Tuple.Create((Stream)new MemoryStream(Bytes(Bad)), "b") })));
        }

        [Fact]
        public void SeverityWarningKeepsNoSchemaErrors()
        {
            var settings = RulesTests.Settings(Schema, EValidateType.Format);
            // With severity set to Warning, Bad's schema errors are not kept, so the result
            // succeeds with no errors.
            settings.SeverityType = EXmlSeverityType.Warning;

            var result = new MellanoXmlValidator(settings).Validate(Tuple.Create(Bytes(Bad), "in"));

            Assert.True(result.IsSuccess);
            Assert.Empty(result.Errors);
        }

        [Fact]
        public void ReadErrorAfterASchemaErrorIsReported()
        {
            // The second Док is never closed, so reading fails after the Код 99 schema error. Both
            // problems must be reported.
            var result = new MellanoXmlValidator(RulesTests.Settings(Schema, EValidateType.Format))
                .Validate(Tuple.Create(Bytes("<Файл><Док Код=\"99\"/><Док Код=\"01\"></Файл>"), "in"));

            Assert.False(result.IsSuccess);
            Assert.Equal(2, result.Errors.Count);
        }

        [Fact]
        public void ShouldCancelStopsTheCheck()
        {
            var settings = RulesTests.Settings(Schema, EValidateType.FormatAndLogic);
            // ShouldCancel returns true, so even a valid document throws
            // ValidationCancelledException instead of returning a result.
            settings.ShouldCancel = () => true;

            Assert.Throws<ValidationCancelledException>(() =>
                new MellanoXmlValidator(settings).Validate(Tuple.Create(Bytes(Good), "in")));
        }
    }
}
