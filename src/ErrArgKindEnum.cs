/*
 * Tags which field of an ErrArg holds the argument's value.
 */
namespace Pelnorex
{
    internal enum ErrArgKindEnum
    {
        Int,
        Ptr,
        Str,
        ResNo,
        SymKind,
        AggKind,
        Sym,
        Name,
        PredefName,
        NameNode,
        TypeNode,
        LocNode,
        SymWithType,
        MethWithInst,
    }
}
