/*
 * Offers the same XSLT run over inputs given as streams or byte arrays. The byte-array overloads
 * wrap their bytes in MemoryStreams and delegate to the stream overload, which loads the
 * stylesheet, transforms the document and returns a rewound MemoryStream.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Mellano.VSAX3.BL.Xsl
{
    internal static class XslTransformation
    {
        /// <summary>
        /// Transform XMLStream
        /// </summary>
        /// <param name="inputXml">XML Stream</param>
        /// <param name="inputXsl">XSL Stream</param>
        /// <param name="settings">XSLt Settings</param>
        /// <returns>Result XML stream</returns>

        public static MemoryStream Transform(Stream inputxml, byte[] inputxsl, XsltSettings settings)
        {
          // The wrapper is disposed once the inner call returns; by then the transform has read it
          // fully and the result lives in a separate stream.
          using (var inputxslstream = new MemoryStream(inputxsl))  
            return Transform(inputxml, inputxslstream, settings);
        }

        public static MemoryStream Transform(byte[] inputxml, byte[] inputxsl, XsltSettings settings)
        {
            using (var inputxmlstream = new MemoryStream(inputxml))
                using (var inputxslstream = new MemoryStream(inputxsl))
                     return Transform(inputxmlstream, inputxslstream, settings);
        }

        
        public static MemoryStream Transform(Stream inputxml, Stream inputxsl, XsltSettings settings)
        {
            var outputstream = new MemoryStream();
            
                // No resolver on the input document, while the stylesheet gets an XmlUrlResolver
                // for its imports.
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
