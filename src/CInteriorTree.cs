namespace Pelnorex
{
    // The parse tree of a member body.
    internal class CInteriorTree
    {
        readonly BASENODE root;

        internal CInteriorTree(BASENODE root) { this.root = root; }

        internal BASENODE GetRootNode() { return root; }
    }
}
