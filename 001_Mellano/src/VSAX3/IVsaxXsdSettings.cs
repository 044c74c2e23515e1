/*
 * Read-only settings for a run: namespace-presence flags, the validation mode, named paths, XSL
 * variables and a Schematron stream.
 */
using System.Collections.Specialized;
using System.IO;
using VSAX3.MellanoLibrary;

namespace VSAX3 {
    interface IVsaxXsdSettings {
        bool HasMellanoNamespace { get; }
        bool HasSchematronNamespace { get; }
        bool HasEvreniaNamespace { get; }

        EVsaxValidateType Type { get; }

        /// <summary>
        /// StringDictionary keys are case-insensitive, so path lookups ignore case.
        /// </summary>
        StringDictionary Paths { get; }
        MellanoSchematronCollection XslVariables { get; }

        Stream Schematron { get; }


    }
}
