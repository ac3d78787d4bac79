/*
 * Pairs a field's MEMBVARSYM with the AGGTYPESYM it is reached through. FieldSym returns the
 * stored symbol as a MEMBVARSYM, or null when it is some other symbol.
 */
namespace Pelnorex
{
    internal class FieldWithType : SymWithType
    {
        internal FieldWithType()
        {
        }

        internal FieldWithType(MEMBVARSYM sym, AGGTYPESYM ats) : base(sym, ats)
        {
        }

        internal MEMBVARSYM FieldSym => Sym as MEMBVARSYM;
    }
}
