namespace Pelnorex
{
    // Set on a method or accessor node once its body has been parsed; keeps the body's tree.
    internal class CInteriorNode
    {
        internal readonly CInteriorTree Tree;

        internal CInteriorNode(CInteriorTree tree) { Tree = tree; }
    }
}
