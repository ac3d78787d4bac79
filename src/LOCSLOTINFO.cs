using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// Where a local, parameter or temporary lives in IL. The binder sets the kind flags and the
    /// definite-assignment bit; ILGENREC declares the LocalBuilder (or uses Index for an argument).
    /// </summary>
    internal class LOCSLOTINFO
    {
        internal TYPESYM TypeSym;
        internal LocalBuilder LocalBuilder;
        /// <summary>
        /// Argument number of a parameter (0 is this in an instance method); -1 until assigned.
        /// </summary>
        internal int Index = -1;
        internal bool IsParameter;
        /// <summary>
        /// The argument holds an address (ref/out parameters, this in a struct).
        /// </summary>
        internal bool IsReferenceParameter;
        internal bool IsPinned;
        internal bool IsUsed;
        internal bool IsTemporary;
        internal TEMP_KIND TempKind;
        private int jbitDefAssg;

        internal int JbitDefAssg()
        {
            return jbitDefAssg;
        }

        internal void SetJbitDefAssg(int jbit)
        {
            jbitDefAssg = jbit;
        }
    }
}
