namespace Pelnorex
{
    /// <summary>
    /// Assembly ids. Ids below ExternStart name aliases: Global, Primary (the assembly being
    /// built: source files and added modules) and the extern aliases from FirstExternAlias on.
    /// Ids from ExternStart on name single referenced files (and output files).
    /// BSYMMGR.AllocateAssemblyID hands out both kinds.
    /// </summary>
    internal static class UAIDConstants
    {
        internal const int Broken = -1;
        internal const int Global = 0;
        internal const int Unresolved = 1;
        internal const int Primary = 2;
        internal const int FirstExternAlias = 3;
        internal const int ExternStart = 256;
    }
}
