using System;

namespace Pelnorex
{
    /// <summary>
    /// A catch, filter or fault handler.
    /// </summary>
    internal class EXPRHANDLER : EXPRSTMT
    {
        //Body of catch, filter or fault block
        internal EXPRBLOCK HandlerBlock;
        //Exception type for catch handler or catch filter return value local
        internal LOCVARSYM ParameterSym;
    }
}
