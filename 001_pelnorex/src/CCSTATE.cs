namespace Pelnorex
{
    // The conditional-compilation state after one #if, #elif, #else or #endif line.
    internal class CCSTATE
    {
        internal int LineIndex;
        internal int Depth;
        internal CCStateFlags Flags;

        internal CCSTATE(int line, int depth, CCStateFlags flags) { LineIndex = line; Depth = depth; Flags = flags; }

        internal CCSTATE Clone() { return new CCSTATE(LineIndex, Depth, Flags); }
    }
}
