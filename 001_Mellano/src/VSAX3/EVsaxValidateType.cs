/*
 * Chooses a validation mode, stored in one byte: MellanoSax or SaxSchematronUsch.
 */
namespace VSAX3 {
    public enum EVsaxValidateType : byte {
        MellanoSax = 0,
        SaxSchematronUsch = 1
    }
}
