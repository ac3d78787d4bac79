/*
 * Extends METHSYM with a single link to another method, ParentMethodSym.
 */
namespace Pelnorex
{
    internal class FAKEMETHSYM : METHSYM
    {
        internal METHSYM ParentMethodSym;
    }
}
