/*
 * Turns an XSD that carries Schematron rules into an executable XSLT stylesheet by chaining four
 * transforms stored as resources: extraction, include resolution, abstract pattern expansion and
 * compilation. Each intermediate stream is disposed once the next step has read it. The final
 * MemoryStream belongs to the caller.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using Mellano.VSAX3.BF.Xml.Schema;
using Mellano.VSAX3.BL.Xsl;
using Mellano.VSAX3.Properties;

namespace Mellano.VSAX3.BL.Xml.Schema.Schematron
{
    public static class SchSchemaService
    {
        /// <summary>
        /// The schema object is first written to a stream so it can go through the same chain as a
        /// stream input.
        /// </summary>
        public static MemoryStream CreateFrom(XmlSchema schema, XsltSettings settings)
        {
            return CreateFrom(XmlSchemaService.XmlSchema2Stream(schema), settings);
        }

        public static MemoryStream CreateFrom(Stream schema, XsltSettings settings)
        {
            using (var extracted = XslTransformation.Transform(schema, Resources.ExtractSchFromXSD, settings))
            using (var included = XslTransformation.Transform(extracted, Resources.iso_dsdl_include, settings))
            using (var expanded = XslTransformation.Transform(included, Resources.iso_abstract_expand, settings))
            return XslTransformation.Transform(expanded, Resources.VSAX3_Schematron_xsl4, settings);
        }
    }
}
