namespace Pelnorex
{
    internal enum TargetType
    {
        None,
        Exe,
        WinExe,
        Library,
        Module,
    }
}
