using System;

namespace Pelnorex
{
    internal class EXPRTRY : EXPRSTMT
    {
        //Body of try block
        internal EXPRBLOCK TryBlockExpr;
        //Either a local variable initialization expression(catch)
        //or a statement expression (catch filter or fault)
        internal EXPRSTMT HandlersExpr;

        //IsFinallyBlocked: Does the finally of a try/fault actually block
        internal bool IsFinallyBlocked()
        {
            // The flag is reused here as a marker; without it the finally is never seen as
            // blocking.
            if ((this.Flags & EXPRFLAG.LITERALCONST) == 0)
                return false;
            // With the flag set, the finally blocks when its handlers cannot complete.
            return !this.HandlersExpr.ReachableEnd();
        }
    }
}
