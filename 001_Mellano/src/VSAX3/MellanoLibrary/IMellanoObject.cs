/*
 * A named item located by an XPath and carrying a value that may be flagged constant.
 */
namespace VSAX3.MellanoLibrary {
    internal interface IMellanoObject {
        string Name { get; }
        string XPath { get; }
        string Value { get; }
        bool IsConstValue { get; }
    }
}
