/*
 * Each constructor builds the same argument ErrArg would and then marks it with the Ref flag. Most
 * constructors replace the flags with Ref alone. The SYM-with-flags form ORs Ref into the given
 * flags, so those flags are kept.
 */
namespace Pelnorex
{
    /// <summary>
    /// An argument whose place is added to the diagnostic as a related location.
    /// </summary>
    internal class ErrArgRef : ErrArg
    {
        internal ErrArgRef(string str) : base(str)
        {
            ErrorArgumentFlags = ErrArgFlagsEnum.Ref;
        }

        internal ErrArgRef(SYM sym) : base(sym)
        {
            ErrorArgumentFlags = ErrArgFlagsEnum.Ref;
        }

        internal ErrArgRef(SYM sym, ErrArgFlagsEnum flags) : base(sym, flags | ErrArgFlagsEnum.Ref)
        {
        }

        internal ErrArgRef(SymWithType swt) : base(swt)
        {
            ErrorArgumentFlags = ErrArgFlagsEnum.Ref;
        }

        internal ErrArgRef(MethPropWithInst mpwi) : base(mpwi)
        {
            ErrorArgumentFlags = ErrArgFlagsEnum.Ref;
        }

        internal ErrArgRef(BASENODE node) : base(node)
        {
            ErrorArgumentFlags = ErrArgFlagsEnum.Ref;
        }
    }
}
