namespace Pelnorex
{
    /// <summary>
    /// Wraps an expression whose value is kept in a temporary slot.
    /// </summary>
    internal class EXPRWRAP : EXPR
    {
        internal EXPR Expr;
        internal LOCSLOTINFO LocSlotInfo;
        //Temporary variable is dedicated to the use of the EE_WRAP that defines it
        internal bool DoNotFree;
        //Do not free, clear this variable
        internal bool NeedEmptySlot;
        //The temporary needs to be pinned
        internal bool IsPinned;
        //Temporary variable kind
        internal TEMP_KIND TempKind;
        //Scope in which temporary was created. Only used with a DoNotFree variable that needs ClearOnScopeExit.
        internal SCOPESYM ContainingScopeSym;

    }
}
