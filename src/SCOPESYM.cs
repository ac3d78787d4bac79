namespace Pelnorex
{
    [System.Flags]
    internal enum SCOPEFLAGS
    {
        NONE = 0,
        SWITCHSCOPE = 0x1,
        TRYSCOPE = 0x2,
        CATCHSCOPE = 0x4,
        FINALLYSCOPE = 0x8,
        NOEXIT = 0x10,
        DISPOSESCOPE = 0x20,
        HASYIELDRETURN = 0x40,
    }

    /// <summary>
    /// A block scope of a method body; locals, labels and nested scopes are its children.
    /// </summary>
    internal class SCOPESYM : PARENTSYM
    {
        internal SCOPEFLAGS ScopeFlags;
        internal int NestingOrder;
        internal BASENODE TreeNode;
        internal SCOPESYM FinallyScopeSym;
        internal BBLOCK DebugStartBBlock, DebugEndBBlock;
        internal int DebugStartOffset, DebugEndOffset;
    }
}
