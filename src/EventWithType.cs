/*
 * Pairs an event symbol with the aggregate type it is seen through; EventSym is null when the
 * stored symbol is not an event.
 */
namespace Pelnorex
{
    internal class EventWithType : SymWithType
    {
        internal EventWithType()
        {
        }

        internal EventWithType(EVENTSYM sym, AGGTYPESYM ats) : base(sym, ats)
        {
        }

        internal EVENTSYM EventSym => Sym as EVENTSYM;
    }
}
