namespace Pelnorex
{
    /// <summary>
    /// Reserved assembly ids. Global is the global alias; Primary is the assembly being built
    /// (source files and added modules). Ids from ExternStart on are handed out by
    /// BSYMMGR.AllocateAssemblyID to referenced files, extern aliases and output files.
    /// </summary>
    internal static class UAIDConstants
    {
        internal const int Broken = -1;
        internal const int Global = 0;
        internal const int Unresolved = 1;
        internal const int Primary = 2;
        internal const int ExternStart = 3;
    }
}
