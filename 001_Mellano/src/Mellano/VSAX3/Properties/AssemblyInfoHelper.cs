/*
 * Build constants; AssemblyVersion is written into each protocol generated from a validation
 * result as its program version.
 */
namespace Mellano.VSAX3.Properties
{
    internal class AssemblyInfoHelper
    {
        internal const string AssemblyVersion = "4.40.1";
        internal const string AssemblyFileVersion = "4.40.1";
        internal const string AssemblyInformationalVersion = "4.40.1";
        internal const string AssemblyConfiguration = "Release";
    }
}
