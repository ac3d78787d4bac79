namespace Pelnorex
{
    /// <summary>
    /// Declared accessibility, ordered from least to most visible.
    /// </summary>
    internal enum ACCESS
    {
        UNKNOWN, PRIVATE, INTERNAL, PROTECTED, INTERNALPROTECTED, PUBLIC
    }
}
