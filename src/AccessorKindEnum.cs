/*
 * Lists the kinds of accessor a member can have, with None as the default.
 */
namespace Pelnorex
{
    internal enum AccessorKindEnum
    {
        None, Get, Set, Add, Remove
    }
}
