/*
 * Marks a ref or out parameter type, whose parent symbol is the modified type.
 */
namespace Pelnorex
{
    internal class PARAMMODSYM : TYPESYM
    {
        internal bool IsRef;
        internal bool IsOut;
        internal TYPESYM ParamTypeSym
        {
            get { return ParentSym as TYPESYM; }
        }
    }
}
