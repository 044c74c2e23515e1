/*
 * Applies an XSLT stylesheet to an XML stream and returns the output as a new in-memory stream,
 * rewound so it can be read from the start.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace VSAX3
{
    internal static class XslTransformation
    {
        public static MemoryStream Transform(Stream inputxml, Stream inputxsl, XsltSettings settings)
        {
            var result = new MemoryStream { Position = 0 };
            // Both inputs are rewound first, so they must be seekable; a non-seekable stream
            // throws here.
            inputxml.Position = 0;
            inputxsl.Position = 0;
            using (var inxml = XmlReader.Create(inputxml))
            using (var inxsl = XmlReader.Create(inputxsl))
            {
                var xslt = new XslCompiledTransform();
                // XmlUrlResolver lets the stylesheet resolve external references such as imports
                // and includes.
                xslt.Load(inxsl, settings, new XmlUrlResolver());
                xslt.Transform(inxml, null, result);
            }
            result.Position = 0;
            return result;
        }
    }
}
