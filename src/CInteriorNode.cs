namespace Pelnorex
{
    // The type of METHODBASENODE/ACCESSORNODE.InteriorNode. CParser parses member bodies with the top
    // level, so no body is parsed later and no node carries one.
    internal class CInteriorNode
    {
    }
}
