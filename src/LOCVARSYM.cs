namespace Pelnorex
{
    /// <summary>
    /// A local variable or parameter of the method being bound.
    /// </summary>
    internal class LOCVARSYM : VARSYM
    {
        internal LOCSLOTINFO LocSlotInfo = new LOCSLOTINFO();
        internal BBLOCK DebugBlockFirstUsed;
        internal int DebugOffsetFirstUsed;
        internal bool IsConst;
        internal bool IsNonWriteable;
        internal bool IsThis;
        internal bool IsReferenced;
        internal bool IsUsed;
        internal CONSTVAL ConstVal;
        internal BASENODE ParseTreeNode;
    }
}
