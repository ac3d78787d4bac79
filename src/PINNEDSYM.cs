/*
 * A TYPESYM whose base type is its parent symbol, or null when that parent is absent or is not a
 * TYPESYM.
 */
namespace Pelnorex
{
    internal class PINNEDSYM : TYPESYM
    {
        internal TYPESYM BaseTypeSym => ParentSym == null ? null : ParentSym as TYPESYM;
    }
}
