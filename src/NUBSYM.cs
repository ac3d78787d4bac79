/*
 * Wraps a base type held as the parent symbol and lazily builds an AGGTYPESYM by instantiating the
 * aggregate from GetNullable with that base type.
 */
namespace Pelnorex
{
    internal class NUBSYM : TYPESYM
    {
        private AGGTYPESYM aggTypeSym;
        internal BSYMMGR SymbolManager;

        internal TYPESYM BaseTypeSym => ParentSym as TYPESYM;
        internal AGGTYPESYM GetAggTypeSym()
        {
            if (aggTypeSym == null)
            {
                // When the aggregate is unavailable, an error is reported and null is returned
                // without caching, so each later call reports again.
                AGGSYM aggSym = SymbolManager.GetNullable();
                if (aggSym == null)
                {
                    SymbolManager.ReportMissingPredefTypeError(PREDEFTYPE.G_OPTIONAL);
                    return null;
                }

                TypeArray param = SymbolManager.AllocParams(ParentSym as TYPESYM);
                aggTypeSym = SymbolManager.GetInstAgg(aggSym, param);
            }

            return aggTypeSym;
        }
    }
}
