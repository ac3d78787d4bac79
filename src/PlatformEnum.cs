namespace Pelnorex
{
    /// <summary>
    /// /platform: the values index COMPILER.PlatformPEKind and COMPILER.PlatformMachine.
    /// </summary>
    internal enum PlatformEnum
    {
        AnyCPU = 0,
        x86 = 1,
        Itanium = 4,
        x64 = 5,
    }
}
