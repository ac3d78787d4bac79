/*
 * Program entry point that passes the command-line arguments to Compiler.Compile and prints any
 * exception instead of crashing.
 */
namespace Pelnorex
{
    using System;

    public static class CSC
    {
        static void Main(string[] args)
        {
            try
            {
                Compiler.Compile(args);
            }
            catch (Exception ex)
            {
                // Errors are only printed, so the process still exits with code zero after a
                // failure.
                Console.WriteLine($"{ex}");
            }
        }
    }
}
