using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// An event with its add and remove accessors. EventImplementSym is the field of a
    /// field-like event or the property that stands for an imported event.
    /// </summary>
    internal class EVENTSYM : SYM
    {
        internal string deprecatedMessage;
        internal TYPESYM TypeSym;
        internal METHSYM AddMethodSym, RemoveMethodSym;
        internal SYM EventImplementSym;
        internal bool IsStatic, IsOverride, IsUnsafe;
        internal bool IsExpImpl;
        internal EventWithType SlotEventWithType = new EventWithType();
        internal ERRORSYM ExpImplErrorSym;
        internal BASENODE ParseTreeNode;
        internal AGGDECLSYM ContainingAggDeclSym;
        internal EventInfo EventInfo;
        internal EventBuilder EventBuilder;

        internal AGGSYM ClassSym => ParentSym as AGGSYM;
    }
}
