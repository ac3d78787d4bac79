namespace Pelnorex
{
    /// <summary>
    /// NormClass and NormMeth turn type variables that have no argument in the context into
    /// the standard type variables of their position.
    /// </summary>
    [System.Flags]
    internal enum SubstTypeFlagsEnum
    {
        NormNone = 0x00,
        NormClass = 0x01,
        NormMeth = 0x02,
        NormAll = 0x03,
        DenormClass = 0x04,
        DenormMeth = 0x08,
        DenormAll = 0x0C,
    }

    /// <summary>
    /// The type arguments that replace class type variables (by TotalIndex) and method type
    /// variables (by Index) during substitution.
    /// </summary>
    internal class SubstContext
    {
        internal TypeArray ClassTypes;
        internal TypeArray MethodTypes;
        internal SubstTypeFlagsEnum Flags;

        internal SubstContext(TypeArray classTypes, TypeArray methodTypes, SubstTypeFlagsEnum flags)
        {
            ClassTypes = classTypes;
            MethodTypes = methodTypes;
            Flags = flags;
        }

        internal SubstContext(AGGTYPESYM type, TypeArray methodTypes, SubstTypeFlagsEnum flags)
            : this(type == null ? null : type.AllTypeArguments, methodTypes, flags)
        {
        }

        internal bool FNop()
        {
            return TypeArray.Size(ClassTypes) == 0 && TypeArray.Size(MethodTypes) == 0 && (Flags & SubstTypeFlagsEnum.NormAll) == 0;
        }
    }
}
