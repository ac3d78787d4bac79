/*
 * Positions order by line, then by character within the line; equality and hashing use only those
 * two indexes, so the user data is left out of both.
 */
namespace Pelnorex
{
    // A position in a source text: zero-based line and character index. UserByte and UserBits are free
    // for the owner (CSTOKEN keeps its kind and flags there).
    internal class POSDATA
    {
        internal int LineIndex;
        internal int CharIndex;
        internal int UserByte;
        internal int UserBits;

        internal POSDATA() { }
        internal POSDATA(int line, int ch) { LineIndex = line; CharIndex = ch; }
        internal POSDATA(POSDATA other)
        {
            LineIndex = other.LineIndex; CharIndex = other.CharIndex; UserByte = other.UserByte; UserBits = other.UserBits;
        }

        /// <summary>
        /// A negative line index marks an unset position; SetUninitialized writes -1 to both
        /// indexes.
        /// </summary>
        internal bool IsUninitialized { get { return LineIndex < 0; } }
        internal void SetUninitialized() { LineIndex = -1; CharIndex = -1; }

        /// <summary>
        /// The character index decides only on the same line, so (2, 50) comes before (3, 0).
        /// </summary>
        static int Compare(POSDATA a, POSDATA b)
        {
            return a.LineIndex != b.LineIndex ? a.LineIndex.CompareTo(b.LineIndex) : a.CharIndex.CompareTo(b.CharIndex);
        }

        public static bool operator <(POSDATA a, POSDATA b) { return Compare(a, b) < 0; }
        public static bool operator >(POSDATA a, POSDATA b) { return Compare(a, b) > 0; }

        public override bool Equals(object obj)
        {
            POSDATA p = obj as POSDATA;
            return p != null && p.LineIndex == LineIndex && p.CharIndex == CharIndex;
        }

        /// <summary>
        /// Equal positions get equal hashes; for example (1, 5) gives 1024 ^ 5 = 1029.
        /// </summary>
        public override int GetHashCode() { return (LineIndex << 10) ^ CharIndex; }
    }
}
