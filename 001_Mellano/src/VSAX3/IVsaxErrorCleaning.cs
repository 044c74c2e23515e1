/*
 * Declares one parameterless Clear operation that implementers use to reset their state.
 */
namespace VSAX3 {
    interface IVsaxErrorCleaning {
        void Clear();
    }
}
