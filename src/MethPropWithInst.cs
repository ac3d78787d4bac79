namespace Pelnorex
{
    /// <summary>
    /// A method or property seen through a constructed type, with the method's type arguments.
    /// </summary>
    internal class MethPropWithInst : SymWithType
    {
        internal TypeArray TypeArguments;

        internal MethPropWithInst()
        {
        }

        internal MethPropWithInst(METHPROPSYM sym, AGGTYPESYM ats, TypeArray typeArgs)
        {
            Set(sym, ats, typeArgs);
        }

        internal METHPROPSYM MethPropSym => Sym as METHPROPSYM;

        internal void Set(SYM sym, AGGTYPESYM ats, TypeArray typeArgs)
        {
            Set(sym, ats);
            TypeArguments = sym == null ? null : (typeArgs ?? BSYMMGR.EmptyTypeArray);
        }
    }
}
