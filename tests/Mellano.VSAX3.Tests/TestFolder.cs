using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Mellano.VSAX3.Tests
{
    /// <summary>
    /// A fresh folder for one test's files; the programs run through their own Main.
    /// </summary>
    internal sealed class TestFolder
    {
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        public static readonly Assembly TestXml = typeof(testxml.MyEvreniaFunctions).Assembly;
        public static readonly Assembly StaticTest = Assembly.Load("StaticTest");

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "vsax3-tests", Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Dir);
        }

        public string FilePath(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>Writes a document with its declaration in the given code page.</summary>
        public string Write(string name, string xml, int codePage = 1251)
        {
            var encoding = Encoding.GetEncoding(codePage);
            File.WriteAllText(FilePath(name), "<?xml version=\"1.0\" encoding=\"" + encoding.WebName + "\"?>\n" + xml, encoding);
            return FilePath(name);
        }

        /// <summary>Runs a program and returns the error elements of its report (args[2]).</summary>
        public static XmlElement[] Run(Assembly program, params string[] args)
        {
            program.EntryPoint.Invoke(null, new object[] { args });
            var report = new XmlDocument();
            report.Load(args[2]);
            return report.DocumentElement.ChildNodes.OfType<XmlElement>().ToArray();
        }
    }
}
