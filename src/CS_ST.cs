namespace Pelnorex
{
    /// <summary>
    /// Slots of a PERMSETINFO: the assembly-level permission requests.
    /// </summary>
    internal enum CS_ST
    {
        REQUEST_MINIMUM,
        REQUEST_OPTIONAL,
        REQUEST_REFUSE,
        ARRAY_SIZE
    }
}
