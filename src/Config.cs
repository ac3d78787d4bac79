namespace Pelnorex
{
    /// <summary>
    /// Settings of this installation: PELNOREX_LIB (paths separated by the system's path separator)
    /// adds folders in which references are looked for.
    /// </summary>
    internal static class Config
    {
        internal static readonly string[] AdditionalLibPaths =
            (System.Environment.GetEnvironmentVariable("PELNOREX_LIB") ?? "").Split(new char[] { System.IO.Path.PathSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
    }
}
