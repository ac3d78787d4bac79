namespace Pelnorex
{
    /// <summary>
    /// Told of the compilation's progress by a host that shows it; a result above 0 cancels the
    /// compilation. The command-line start passes none.
    /// </summary>
    internal interface CCompileProgress
    {
        int ReportProgress(string phase, int remaining, int total);
    }
}
