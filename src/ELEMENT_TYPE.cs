/*
 * Numeric codes for metadata signature and constant encodings, each value being the byte written
 * for that type; EMITTER compares a parameter default's code with CLASS to write a null constant.
 */
namespace Pelnorex
{
    /// <summary>
    /// Element type codes of metadata signatures and constants (ECMA-335 II.23.1.16).
    /// </summary>
    internal enum ELEMENT_TYPE
    {
        END = 0x00,
        VOID = 0x01,
        BOOLEAN = 0x02,
        CHAR = 0x03,
        I1 = 0x04,
        U1 = 0x05,
        I2 = 0x06,
        U2 = 0x07,
        I4 = 0x08,
        U4 = 0x09,
        I8 = 0x0A,
        U8 = 0x0B,
        R4 = 0x0C,
        R8 = 0x0D,
        STRING = 0x0E,
        PTR = 0x0F,
        BYREF = 0x10,
        VALUETYPE = 0x11,
        CLASS = 0x12,
        VAR = 0x13,
        ARRAY = 0x14,
        GENERICINST = 0x15,
        TYPEDBYREF = 0x16,
        /// <summary>
        /// 0x17 and 0x1A have no member, so casting either byte here gives an unnamed value.
        /// </summary>
        I = 0x18,
        U = 0x19,
        FNPTR = 0x1B,
        OBJECT = 0x1C,
        SZARRAY = 0x1D,
        MVAR = 0x1E,
    }
}
