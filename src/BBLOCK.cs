using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// A jump target of the method being generated: an ILGenerator label of that generator.
    /// </summary>
    internal class BBLOCK
    {
        internal ILGenerator Generator;
        internal Label Label;

        internal BBLOCK(ILGenerator gen)
        {
            Generator = gen;
            Label = gen.DefineLabel();
        }
    }
}
