using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// A jump target of the method being generated: an ILGenerator label and whether it is marked.
    /// </summary>
    internal class BBLOCK
    {
        internal ILGenerator Generator;
        internal Label Label;
        internal bool IsMarked;

        internal BBLOCK(ILGenerator gen)
        {
            Generator = gen;
            Label = gen.DefineLabel();
        }
    }
}
