// ReSharper disable CheckNamespace

namespace VSAX3.Properties
{
    /// <summary>
    /// These values are constants, so they can be used as attribute arguments, which C# allows only
    /// for compile-time constants.
    /// </summary>
    internal static class VersionInfo
    {
        public const string AssemblyVersion = "3.3.*";
        public const string AssemblyFileVersion = "3.3.147.241";
        public const string AssemblyInformationalVersion = "3.3";
        public const string Build = "24.07.2014";
    }
}
