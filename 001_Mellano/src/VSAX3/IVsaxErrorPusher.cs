/*
 * Write side for errors: takes system errors as text and validation errors as ErrorsStruct values.
 */
namespace VSAX3 {
    interface IVsaxErrorPusher {
        void PushSystemError(string err);
        void PushValidatingError(ErrorsStruct err);
    }
}
