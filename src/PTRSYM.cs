/*
 * A pointer type whose pointee is its parent symbol; it can strip all pointer levels or build the
 * matching reflection pointer Type.
 */
using System;

namespace Pelnorex
{
    internal class PTRSYM : TYPESYM
    {
        internal int EmittedToken;

        internal TYPESYM BaseTypeSym => ParentSym as TYPESYM;
        internal TYPESYM GetMostBaseType()
        {
            TYPESYM parentSym = ParentSym as TYPESYM;
            // For a pointer to a pointer to int, this walks two parents and returns the int
            // symbol.
            while (parentSym.IsPTRSYM)
                parentSym = parentSym.ParentSym as TYPESYM;

            return parentSym;
        }
        internal Type MakeSystemType()
        {
            Type baseType;

            // Returns null rather than a pointer type when the pointee or its Type is missing.
            if (BaseTypeSym == null || (baseType = BaseTypeSym.Type) == null)
                return null;

            return baseType.MakePointerType();
        }
    }
}
