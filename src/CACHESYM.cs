/*
 * Holds a symbol together with a type array, flags, a scope and an expression.
 */
namespace Pelnorex
{
    internal class CACHESYM : SYM
    {
        internal SYM EntrySym;
        internal TypeArray TypeArray;
        internal NameCacheFlagsEnum Flags;
        internal SCOPESYM ScopeSym;
        internal EXPR ObjectExpr;
    }
}
