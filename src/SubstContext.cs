namespace Pelnorex
{
    internal enum SubstTypeFlagsEnum
    {
        NormNone = 0,
    }

    /// <summary>
    /// The type arguments that replace class type variables (by TotalIndex) and method type
    /// variables (by Index) during substitution.
    /// </summary>
    internal class SubstContext
    {
        internal TypeArray ClassTypes;
        internal TypeArray MethodTypes;

        internal SubstContext(TypeArray classTypes, TypeArray methodTypes, SubstTypeFlagsEnum flags)
        {
            ClassTypes = classTypes;
            MethodTypes = methodTypes;
        }

        internal SubstContext(AGGTYPESYM type, TypeArray methodTypes, SubstTypeFlagsEnum flags)
            : this(type == null ? null : type.AllTypeArguments, methodTypes, flags)
        {
        }

        internal bool FNop()
        {
            return TypeArray.Size(ClassTypes) == 0 && TypeArray.Size(MethodTypes) == 0;
        }
    }
}
