/*
 * A property paired with the aggregate type it is seen through.
 */
namespace Pelnorex
{
    internal class PropWithType : SymWithType
    {
        internal PropWithType()
        {
        }

        internal PropWithType(PROPSYM sym, AGGTYPESYM ats) : base(sym, ats)
        {
        }

        internal PROPSYM PropSym => Sym as PROPSYM;
    }
}
