namespace Pelnorex
{
    [System.Flags]
    internal enum NameCacheFlagsEnum
    {
        None = 0, TypeSearch = 1, NoTypeSearch = 2
    }
}
