namespace Pelnorex
{
    // The conditional-compilation state after one #if, #elif, #else or #endif line.
    internal class CCSTATE
    {
        internal int LineIndex;
        internal CCStateFlags Flags;

        internal CCSTATE(int line, CCStateFlags flags) { LineIndex = line; Flags = flags; }

        internal CCSTATE Clone() { return new CCSTATE(LineIndex, Flags); }
    }
}
