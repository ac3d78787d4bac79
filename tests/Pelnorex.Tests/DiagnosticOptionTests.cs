/*
 * Runs the compiler on small sources and checks the error format, the exit codes and how warning
 * options change one warning. Run compiles a file named twice to get warning CS2002 and appends
 * the exit code, so the option tests need only string checks.
 */
using Xunit;

namespace Pelnorex.Tests
{
    public class DiagnosticOptionTests
    {
        [Fact]
        public void ErrorsHaveNumberPlaceAndMessageAndLeaveNoOutput()
        {
            using (CompilerRun run = new CompilerRun())
            {
                // The errors placed in the source: undeclared y at 5,17, an int assigned to a
                // string at 6,20, unassigned z read at 8,34, and M ending without a return at
                // 10,9.
                run.Write("e.cs", "class A\n{\n    static void Main()\n    {\n        int x = y + 1;\n        string s = 5;\n        int z;\n        System.Console.WriteLine(z);\n    }\n    int M() { }\n}\n");
                string output = run.Compile("/nologo", "e.cs");
                Assert.Contains("e.cs(5,17): error CS0103:", output);
                Assert.Contains("'y'", output);
                Assert.Contains("e.cs(6,20): error CS0029:", output);
                Assert.Contains("e.cs(8,34): error CS0165:", output);
                Assert.Contains("e.cs(10,9): error CS0161:", output);
                Assert.Equal(1, run.ExitCode);
                // Exit code 1 and no e.exe: a failed compile leaves no output file.
                Assert.False(System.IO.File.Exists(System.IO.Path.Combine(run.Dir, "e.exe")));
                run.Write("s.cs", "class A { static void Main() { int z = 1 } }");
                // The missing semicolon is reported at column 41, just after the 1.
                Assert.Contains("s.cs(1,41): error CS1002:", run.Compile("/nologo", "s.cs"));
            }
        }

        [Fact]
        public void WarningLevelsDecideWhichWarningsShow()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("w.cs", "class A { static void Main() { int unused; return; System.Console.WriteLine(); } }");
                string output = run.Compile("/nologo", "w.cs");
                Assert.Contains("warning CS0162:", output);
                Assert.Contains("warning CS0168:", output);
                // /warn:2 still shows CS0162 (the WriteLine after return) but drops CS0168, the
                // local that is declared and never used.
                output = run.Compile("/nologo", "/warn:2", "w.cs");
                Assert.Contains("warning CS0162:", output);
                Assert.DoesNotContain("CS0168", output);
                Assert.Equal(0, run.ExitCode);
            }
        }

        /// <summary>
        /// The warning options, on the warning a source file named twice gives (CS2002, level 1).
        /// </summary>
        private static string Run(params string[] options)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("a.cs", "class A { static void Main() { } }");
                // Two extra slots hold a.cs twice: Run("/warn:0") builds /nologo /warn:0 a.cs
                // a.cs.
                string[] args = new string[options.Length + 3];
                args[0] = "/nologo";
                options.CopyTo(args, 1);
                args[args.Length - 2] = args[args.Length - 1] = "a.cs";
                // Appending "exit N" lets the tests check the exit code with EndsWith.
                return run.Compile(args) + "exit " + run.ExitCode;
            }
        }

        [Fact]
        public void WarningIsReportedAndDoesNotFail()
        {
            string output = Run();
            Assert.Contains("warning CS2002:", output);
            Assert.EndsWith("exit 0", output);
        }

        [Theory]
        [InlineData("/warn:0")]
        [InlineData("/nowarn:2002")]
        [InlineData("/nowarn:CS2002")]
        public void WarningIsLeftOut(string option)
        {
            Assert.DoesNotContain("CS2002", Run(option));
        }

        [Theory]
        [InlineData("/warnaserror")]
        [InlineData("/warnaserror+:2002")]
        public void WarningBecomesError(string option)
        {
            string output = Run(option);
            Assert.Contains("error CS2002:", output);
            Assert.EndsWith("exit 1", output);
        }

        [Fact]
        public void WarnAsErrorMinusListKeepsWarning()
        {
            // The later minus list exempts 2002 from the blanket plus, so it stays a warning.
            string output = Run("/warnaserror+", "/warnaserror-:2002");
            Assert.Contains("warning CS2002:", output);
        }

        [Fact]
        public void UnknownWarningNumberIsReported()
        {
            // An unknown number in /nowarn gives warning CS1691 instead of failing.
            Assert.Contains("warning CS1691:", Run("/nowarn:9999"));
        }
    }
}
