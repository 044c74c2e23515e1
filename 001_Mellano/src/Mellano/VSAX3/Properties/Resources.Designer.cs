using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Mellano.VSAX3.Properties
{
    /// <summary>
    /// Strongly typed access to the assembly's resources.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Mellano.VSAX3.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AppDataDir
        {
            get { return ResourceManager.GetString("AppDataDir", resourceCulture); }
        }

        internal static string AttributeFacet
        {
            get { return ResourceManager.GetString("AttributeFacet", resourceCulture); }
        }

        internal static string ElementBeginFacet
        {
            get { return ResourceManager.GetString("ElementBeginFacet", resourceCulture); }
        }

        internal static string ElementEndFacet
        {
            get { return ResourceManager.GetString("ElementEndFacet", resourceCulture); }
        }

        internal static string ElementMiddleFacet
        {
            get { return ResourceManager.GetString("ElementMiddleFacet", resourceCulture); }
        }

        internal static string EndElementFacet
        {
            get { return ResourceManager.GetString("EndElementFacet", resourceCulture); }
        }

        internal static byte[] ExtractSchFromXSD
        {
            get { return (byte[])ResourceManager.GetObject("ExtractSchFromXSD", resourceCulture); }
        }

        internal static byte[] iso_abstract_expand
        {
            get { return (byte[])ResourceManager.GetObject("iso_abstract_expand", resourceCulture); }
        }

        internal static byte[] iso_dsdl_include
        {
            get { return (byte[])ResourceManager.GetObject("iso_dsdl_include", resourceCulture); }
        }

        internal static byte[] iso_schematron_skeleton_for_xslt1
        {
            get { return (byte[])ResourceManager.GetObject("iso_schematron_skeleton_for_xslt1", resourceCulture); }
        }

        internal static string Sch_AttributeValueDataType
        {
            get { return ResourceManager.GetString("Sch_AttributeValueDataType", resourceCulture); }
        }

        internal static string Sch_AttributeValueDataTypeDetailed
        {
            get { return ResourceManager.GetString("Sch_AttributeValueDataTypeDetailed", resourceCulture); }
        }

        internal static string Sch_ElementValueDataType
        {
            get { return ResourceManager.GetString("Sch_ElementValueDataType", resourceCulture); }
        }

        internal static string Sch_ElementValueDataTypeDetailed
        {
            get { return ResourceManager.GetString("Sch_ElementValueDataTypeDetailed", resourceCulture); }
        }

        internal static string Sch_EnumerationConstraintFailed
        {
            get { return ResourceManager.GetString("Sch_EnumerationConstraintFailed", resourceCulture); }
        }

        internal static string Sch_Integer
        {
            get { return ResourceManager.GetString("Sch_Integer", resourceCulture); }
        }

        internal static string Sch_MaxLengthConstraintFailed
        {
            get { return ResourceManager.GetString("Sch_MaxLengthConstraintFailed", resourceCulture); }
        }

        internal static string Sch_MinLengthConstraintFailed
        {
            get { return ResourceManager.GetString("Sch_MinLengthConstraintFailed", resourceCulture); }
        }

        internal static string Sch_PatternConstraintFailed
        {
            get { return ResourceManager.GetString("Sch_PatternConstraintFailed", resourceCulture); }
        }

        internal static string TextFacet
        {
            get { return ResourceManager.GetString("TextFacet", resourceCulture); }
        }

        internal static byte[] VSAX3_Schematron_xsl4
        {
            get { return (byte[])ResourceManager.GetObject("VSAX3_Schematron_xsl4", resourceCulture); }
        }

        internal static string WrongPathToXml
        {
            get { return ResourceManager.GetString("WrongPathToXml", resourceCulture); }
        }

        internal static string WrongPathToXsd
        {
            get { return ResourceManager.GetString("WrongPathToXsd", resourceCulture); }
        }
    }
}
