namespace Pelnorex
{
    /// <summary>
    /// An argument that prints the name a parse node spells.
    /// </summary>
    internal class ErrArgNameNode : ErrArg
    {
        internal ErrArgNameNode(BASENODE node) : this(node, ErrArgFlagsEnum.None)
        {
        }

        internal ErrArgNameNode(BASENODE node, ErrArgFlagsEnum flags) : base(node, flags)
        {
            ErrorArgumentKind = ErrArgKindEnum.NameNode;
        }
    }
}
