using System;

namespace Pelnorex
{
    /// <summary>
    /// A list of assembly or module attributes from one place in source, or an attribute
    /// made from an option (AttributeName with PositionalArguments).
    /// </summary>
    internal class GLOBALATTRSYM : SYM
    {
        internal BASENODE ParseTreeNode;
        internal GLOBALATTRSYM NextAttributeSym;
        internal AttributeTargets ElementKind;
        internal string AttributeName;
        internal object[] PositionalArguments;
    }
}
