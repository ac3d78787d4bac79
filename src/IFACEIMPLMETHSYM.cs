/*
 * A METHSYM carrying one extra reference, ImplMethSym, to another method symbol.
 */
namespace Pelnorex
{
    internal class IFACEIMPLMETHSYM : METHSYM
    {
        internal METHSYM ImplMethSym;
    }
}
