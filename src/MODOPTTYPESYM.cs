/*
 * Pairs a MODOPTSYM with a base type taken from the parent symbol when that parent is a TYPESYM.
 */
namespace Pelnorex
{
    internal class MODOPTTYPESYM : TYPESYM
    {
        internal MODOPTSYM ModOptSym;

        internal TYPESYM BaseTypeSym => ParentSym as TYPESYM;
    }
}
