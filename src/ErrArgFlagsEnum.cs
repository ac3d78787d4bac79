namespace Pelnorex
{
    /// <summary>
    /// Ref adds the argument's location to the error; NoStr gives it no text; Unique marks an
    /// argument whose text gets a location when another argument prints the same.
    /// </summary>
    [System.Flags]
    internal enum ErrArgFlagsEnum
    {
        None = 0x00,
        Ref = 0x01,
        NoStr = 0x02,
        RefOnly = Ref | NoStr,
        Unique = 0x04,
    }
}
