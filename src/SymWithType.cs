namespace Pelnorex
{
    /// <summary>
    /// A member together with the constructed type it is seen through.
    /// </summary>
    internal class SymWithType
    {
        internal SYM Sym;
        internal AGGTYPESYM AggTypeSym;

        internal SymWithType()
        {
        }

        internal SymWithType(SYM sym, AGGTYPESYM ats)
        {
            Set(sym, ats);
        }

        internal bool IsNull => Sym == null;

        internal void Set(SYM sym, AGGTYPESYM ats)
        {
            Sym = sym;
            AggTypeSym = sym == null ? null : ats;
        }

        internal void Clear()
        {
            Sym = null;
            AggTypeSym = null;
        }

        internal bool IsSame(SymWithType other)
        {
            return other != null && Sym == other.Sym && AggTypeSym == other.AggTypeSym;
        }
    }
}
