/*
 * A distinct array symbol subtype with no members of its own.
 */
namespace Pelnorex
{
    internal class IMPLICITLYTYPEDARRAYSYM : ARRAYSYM
    {
    }
}
