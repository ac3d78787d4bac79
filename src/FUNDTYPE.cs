namespace Pelnorex
{
    /// <summary>
    /// The storage kind of a type. Integral kinds come first so ranges can be tested.
    /// </summary>
    internal enum FUNDTYPE
    {
        NONE,
        I1, I2, I4, U1, U2, U4, LASTNONLONG = U4,
        I8, U8, LASTINTEGRAL = U8,
        R4, R8, LASTNUMERIC = R8,
        REF, STRUCT, PTR, VAR,
        COUNT
    }
}
