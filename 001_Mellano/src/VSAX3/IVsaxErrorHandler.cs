/*
 * Read-only view of results: a system-error flag, its description, and a list of ErrorsStruct
 * entries.
 */
using System.Collections.Generic;

namespace VSAX3 {
    public interface IVsaxErrorHandler {
        bool HasSysError { get; }
        string SysErrorDescription { get; }
        List<ErrorsStruct> Errors { get; }
    }
}
