using System;

namespace Pelnorex
{
    /// <summary>
    /// The compiler's start: reads the command line, prints the banner or usage, and reports
    /// every mistake in it. The exit code is 0 when no error was reported, 1 otherwise.
    /// </summary>
    internal static class Compiler
    {
        internal static void Compile(string[] args)
        {
            CController controller = new CController(new CscConsoleOutput(new SystemConsole()));
            COptionManager options = controller.OptionManager;

            controller.HoldErrors();
            options.ProcessCommandLine(args);
            if (!options.NoLogo || options.ShowHelp)
            {
                controller.ConsoleOutput.PrintBanner();
            }
            controller.ReleaseErrors();
            if (options.ShowHelp)
            {
                COptionManager.PrintUsage(controller.ConsoleOutput);
            }
            Environment.ExitCode = controller.CountOfReportedErrors == 0 ? 0 : 1;
        }
    }
}
