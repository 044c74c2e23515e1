/*
 * Holds the outcome of one check. Validation errors are kept in a list in the order they were
 * pushed. Only one system error is kept, and a later push overwrites the earlier one. Clear resets
 * both.
 */
using System.Collections.Generic;

namespace VSAX3 {
    /// <summary>
    /// Ошибки одной проверки: системная ошибка хранится отдельно от ошибок проверки.
    /// </summary>
    internal class VsaxErrorHandler : IVsaxErrorHandler, IVsaxErrorPusher, IVsaxErrorCleaning {
        private readonly List<ErrorsStruct> _errors = new List<ErrorsStruct>();

        public bool HasSysError { get; private set; }
        public string SysErrorDescription { get; private set; }
        /// <summary>
        /// The list itself, not a copy, so readers see later pushes and Clear.
        /// </summary>
        public List<ErrorsStruct> Errors { get { return _errors; } }

        public void PushSystemError(string err) {
            HasSysError = true;
            SysErrorDescription = err;
        }

        public void PushValidatingError(ErrorsStruct err) {
            _errors.Add(err);
        }

        public void Clear() {
            _errors.Clear();
            HasSysError = false;
            // After Clear the description is an empty string, not null.
            SysErrorDescription = string.Empty;
        }
    }
}
