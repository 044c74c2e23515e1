/*
 * Collects the XSD annotations that apply to the node a validating reader is on and flattens them
 * into strings. GetAnnotations gathers annotation items through Combine, first from the schema
 * element and its type, then from the schema attribute and its type. GetAppInfo and
 * GetDocumentation filter that collection by item kind and return each markup node's OuterXml. No
 * state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace Mellano.VSAX3.BL.Xml.Schema
{
    public static class SchemaInfoService
    {
        /// <summary>
        /// Get App Info
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static List<string> GetAppInfo(IXmlSchemaInfo info)
        {
            XmlSchemaObjectCollection annotations = GetAnnotations(info);
            // Null, not an empty list, means no annotation was found at all; an annotation without
            // appinfo items yields an empty list.
            if (annotations == null)
            {
                return null;
            }

            // Each appinfo item may hold several markup nodes, and SelectMany emits one string per
            // node: one appinfo with two child elements gives two strings.
            return annotations
                .OfType<XmlSchemaAppInfo>()
                .SelectMany(annotation => annotation.Markup, (annotation, appInfo) => appInfo.OuterXml)
                .ToList();
        }

        public static List<string> GetDocumentation(IXmlSchemaInfo info)
        {
            XmlSchemaObjectCollection annotations = GetAnnotations(info);
            if (annotations == null)
            {
                return null;
            }

            return annotations
                .OfType<XmlSchemaDocumentation>()
                .SelectMany(annotation => annotation.Markup, (annotation, doc) => doc.OuterXml)
                .ToList();
        }

        /// <summary>
        /// On an element the element's and its type's annotations are collected, on an attribute
        /// the attribute's and its type's; a missing link only skips its own annotations.
        /// </summary>
        public static XmlSchemaObjectCollection GetAnnotations(IXmlSchemaInfo info)
        {
            XmlSchemaObjectCollection collection = null;
            if (info.SchemaElement != null)
            {
                Combine(ref collection, info.SchemaElement.Annotation);
                if (info.SchemaElement.ElementSchemaType != null)
                {
                    Combine(ref collection, info.SchemaElement.ElementSchemaType.Annotation);
                }
            }

            if (info.SchemaAttribute == null)
            {
                return collection;
            }

            Combine(ref collection, info.SchemaAttribute.Annotation);
            if (info.SchemaAttribute.AttributeSchemaType == null)
            {
                return collection;
            }

            Combine(ref collection, info.SchemaAttribute.AttributeSchemaType.Annotation);

            return collection;
        }

        private static void Combine(ref XmlSchemaObjectCollection collection, XmlSchemaAnnotation annotations)
        {
            if (annotations == null)
            {
                return;
            }

            // The collection is created only on the first non-null annotation, which is how
            // GetAnnotations returns null when nothing is annotated.
            if (collection == null)
            {
                collection = new XmlSchemaObjectCollection();
            }

            foreach (XmlSchemaObject item in annotations.Items)
            {
                collection.Add(item);
            }
        }
    }
}
