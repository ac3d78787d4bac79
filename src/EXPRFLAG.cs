namespace Pelnorex
{
    /// <summary>
    /// Flags of bound nodes. Some are reused with a kind-specific meaning:
    /// LITERALCONST marks a try/finally TRY and a yield RETURN, INDEXER a SWITCH with a default
    /// label, CTOR a GOTO/RETURN that leaves a try or catch (and a LABEL that is jumped to);
    /// LITERALCONST also marks a CAST written in the source.
    /// </summary>
    [System.Flags]
    internal enum EXPRFLAG
    {
        UNREACHABLEBEGIN = 1 << 0,
        UNREACHABLEEND = 1 << 1,
        BINOP = 1 << 2,
        ASSGOP = 1 << 3,
        POSTOP = 1 << 4,
        CHECKOVERFLOW = 1 << 5,
        CONSTANTIFY = 1 << 6,
        NOBOX = 1 << 7,
        UNBOXNORANGECHECK = 1 << 8,
        BOX = 1 << 9,
        UNBOX = 1 << 10,
        REFCHECK = 1 << 11,
        CTOR = 1 << 12,
        ASFINALLYLEAVE = 1 << 13,
        GOTONOTBLOCKED = 1 << 14,
        BLOCKEDGOTO = 1 << 15,
        UNREALIZEDGOTO = 1 << 16,
        ERROR = 1 << 17,
        OPERATOR = 1 << 18,
        INDEXER = 1 << 19,
        LITERALCONST = 1 << 20,
        IMPLICITSTRUCTASSG = 1 << 21,
        NEWSTRUCTASSG = 1 << 22,
        NEWOBJCALL = 1 << 23,
        BASECALL = 1 << 24,
        IMPLICITTHIS = 1 << 26,
    }
}
