/*
 * A two-member kind, START or END, for the opening and closing side.
 */
namespace Pelnorex
{
    internal enum DELIMKIND
    {
        START,
        END,
    }
}
