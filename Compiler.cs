using System;

namespace Pelnorex
{
    /// <summary>
    /// The compiler's start: reads the command line, prints the banner or usage, compiles the
    /// input set and prints every error and warning. The exit code is 0 when no error was
    /// reported, 1 otherwise.
    /// </summary>
    internal static class Compiler
    {
        internal static void Compile(string[] args)
        {
            CController controller = new CController(new CscConsoleOutput(new SystemConsole()));
            COptionManager options = controller.OptionManager;

            controller.HoldErrors();
            bool ok = options.ProcessCommandLine(args);
            if (!options.NoLogo || options.ShowHelp)
            {
                controller.ConsoleOutput.PrintBanner();
            }
            controller.ReleaseErrors();
            if (options.ShowHelp)
            {
                COptionManager.PrintUsage(controller.ConsoleOutput);
            }
            else if (ok)
            {
                COMPILER compiler = new COMPILER(controller, controller.NameManager);
                controller.Compiler = compiler;
                foreach (string name in options.DefineList)
                {
                    if (compiler.CheckForValidIdentifier(name, true, null, CSCERRID.WRN_DefineIdentifierRequired, new ErrArg(name)))
                    {
                        compiler.CCSymbolTable.Define(name);
                    }
                }
                if (compiler.Init() && compiler.AddInputSet(options.InputSet))
                {
                    compiler.Compile(null);
                }
                else
                {
                    compiler.Term(false);
                }
            }
            Environment.ExitCode = controller.CountOfReportedErrors == 0 ? 0 : 1;
        }
    }
}
