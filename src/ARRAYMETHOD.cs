namespace Pelnorex
{
    /// <summary>
    /// The pseudo-methods of an array type: constructor, element get, element set and element
    /// address.
    /// </summary>
    internal enum ARRAYMETHOD
    {
        Array, Get, Set, SetAddress, ARRAY_MAX
    }
}
