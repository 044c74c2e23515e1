/*
 * Runs the StaticTest program through its entry point on a small cp1251 document checked against
 * rules.xsd. The arguments are input, schema, report path, error limit and mode. The tests compare
 * the error codes in the report.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Mellano.VSAX3.Tests
{
    public class StaticTestProgramTests
    {
        private static readonly string Rules = Path.Combine(TestFolder.Data, "rules.xsd");
        /// <summary>
        /// The first Док with Код="99" gives the schema error reported first in every mode; the
        /// rule error 0400400002 appears only in mode 1.
        /// </summary>
        private const string Document = "<Файл ИдФайл=\"in.xml\"><Док Код=\"99\"/><Док Код=\"01\" Сумма=\"0\"/></Файл>";

        /// <summary>
        /// The limit and mode are passed as command-line strings. Every report child must be an
        /// "error" element, and the first must point at the first Док's Код.
        /// </summary>
        private static string[] Codes(string limit, string mode)
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml", Document);
            var errors = TestFolder.Run(TestFolder.StaticTest, input, Rules, folder.FilePath("out.xml"), limit, mode);
            Assert.All(errors, e => Assert.Equal("error", e.Name));
            Assert.Equal("/Файл[1]/Док[1]/@Код", errors[0].GetAttribute("xpath"));
            return errors.Select(e => e.GetAttribute("errorcode")).ToArray();
        }

        [Fact]
        public void ModeZeroChecksTheSchemaOnly()
        {
            Assert.Equal(new[] { "0300300001" }, Codes("100", "0"));
        }

        [Fact]
        public void ModeOneAlsoRunsTheRules()
        {
            Assert.Equal(new[] { "0300300001", "0400400002" }, Codes("100", "1"));
        }

        [Fact]
        public void ErrorLimitOneGivesOneError()
        {
            // With a limit of 1 only the first error, the schema one, is reported, even though
            // mode 1 also runs the rules.
            Assert.Equal(new[] { "0300300001" }, Codes("1", "1"));
        }

        [Fact]
        public void MissingSchemaGivesFatalError()
        {
            var folder = new TestFolder();
            var input = folder.Write("in.xml", Document);

            // The schema path names a file that is never written, so the report holds a single
            // fatalerror element instead of error elements.
            var errors = TestFolder.Run(TestFolder.StaticTest, input, folder.FilePath("none.xsd"), folder.FilePath("out.xml"), "100", "0");

            Assert.Equal("fatalerror", Assert.Single(errors).Name);
        }
    }
}
