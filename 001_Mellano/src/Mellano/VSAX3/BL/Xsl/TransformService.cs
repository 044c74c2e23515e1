/*
 * Runs one XSLT stylesheet over one XML document, both read from streams, and returns the output
 * in a new MemoryStream rewound to its start.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Mellano.VSAX3.BL.Xsl
{
    public static class TransformService
    {
        /// <summary>
        /// Transform XMLStream
        /// </summary>
        /// <param name="inputxml">Transform Stream</param>
        /// <param name="inputxsl">XSLT Stream</param>
        /// <param name="settings">XSLt Settings</param>
        /// <returns>Result Stream</returns>
        public static MemoryStream Transform(Stream inputxml, Stream inputxsl, XsltSettings settings)
        {
            var outputstream = new MemoryStream
            {
                Position = 0
            };
            // The input document's reader has no resolver, so its external references are not
            // fetched, while the stylesheet is loaded with an XmlUrlResolver so its imports and
            // includes can be.
            using (XmlReader readerTransform = new XmlTextReader(inputxml) { XmlResolver = null })
            {
                using (XmlReader readerXslt = new XmlTextReader(inputxsl))
                {
                    var xslt = new XslCompiledTransform();
                    xslt.Load(readerXslt, settings, new XmlUrlResolver());
                    xslt.Transform(readerTransform, null, outputstream);
                }
            }
            outputstream.Position = 0;
            return outputstream;
        }
    }
}
