/*
 * Represents an aggregate type instantiated with type arguments. It lazily caches its substituted
 * base class and full interface list, and walks the base chain to find a given aggregate. Both
 * cached results come from substituting AllTypeArguments into the aggregate's declared base and
 * interfaces, so AllTypeArguments must be set before the first call. A count field is stored
 * offset by one so that zero can mean unset.
 */
using System;

namespace Pelnorex
{
    internal class AGGTYPESYM : TYPESYM
    {
        private AGGTYPESYM baseTypeSym;
        private TypeArray allInterfaces;

        internal TypeArray TypeArguments, AllTypeArguments;
        internal AGGTYPESYM OuterTypeSym;
        internal int EmittedTypeSpecToken;
        internal bool ConstraintsChecked;
        internal bool HasConstraintError;
        internal bool AllHidden;
        internal bool DiffHidden;

        /// <summary>
        /// Stored as the count plus one, so the default 0 marks unset; a stored 3 reads back as 2.
        /// </summary>
        private int bitDefAssgCount;

        internal int BitDefAssgCount
        {
            get { return bitDefAssgCount - 1; }
            set
            {
                // Negative values are ignored, leaving the previously stored value in place.
                if (value >= 0)
                    bitDefAssgCount = value + 1;
            }
        }
        internal bool IsBitDefAssgCountSet => bitDefAssgCount > 0;

        internal bool IsParameterProduct => GetAggregate().IsParameterProduct;

        internal AGGTYPESYM GetBaseClass()
        {
            if (baseTypeSym == null)
                baseTypeSym = GetAggregate().SymbolManager.SubstType(GetAggregate().BaseClassSym, AllTypeArguments) as AGGTYPESYM;

            return baseTypeSym;
        }
        internal TypeArray GetIfacesAll()
        {
            if (allInterfaces == null)
                allInterfaces = GetAggregate().SymbolManager.SubstTypeArray(GetAggregate().AllInterfaces, AllTypeArguments);

            return allInterfaces;
        }
        internal AGGTYPESYM FindBaseType(AGGSYM agg)
        {
            // Starts at this type itself, so an aggregate matching this type returns this; the
            // walk ends with null when GetBaseClass runs out.
            for (AGGTYPESYM type = this; type != null; type = type.GetBaseClass())
            {
                if (type.GetAggregate() == agg)
                    return type;
            }

            return null;
        }
        internal bool FindBaseType(AGGTYPESYM type)
        {
            // Looks up the base built from type's aggregate, then compares that result with type
            // using ==, so a base of the same aggregate reached through other arguments decides
            // the outcome.
            return FindBaseType(type.GetAggregate()) == type;
        }
        internal AGGSYM ParentAggSym => ParentSym as AGGSYM;
        internal bool IsInstType()
        {
            AGGSYM parentSym = ParentAggSym;
            if (parentSym == null)
                return false;

            // True only when this instance is the one the parent aggregate returns from
            // GetThisType.
            return parentSym.GetThisType() == this;
        }
        internal AGGTYPESYM GetInstType()
        {
            AGGSYM parentAggSym = ParentAggSym;
            return parentAggSym == null ? null : parentAggSym.GetThisType();
        }

        internal int GetCbitDefAssg()
        {
            return bitDefAssgCount - 1;
        }
        internal void SetCbitDefAssg(int cbit)
        {
            bitDefAssgCount = cbit + 1;
        }

        internal Type GetConstructedType(AGGSYM tvAggSym, METHSYM tvMethodSym, bool remake)
        {
            // Reuses the cached Type unless remake is set or the cache holds a generic type
            // definition, which is rebuilt on every call.
            if (type != null && !remake && !type.IsGenericTypeDefinition)
                return type;

            type = SymUtil.GetSystemTypeFromSym(this, tvAggSym, tvMethodSym);
            return type;
        }
    }
}
