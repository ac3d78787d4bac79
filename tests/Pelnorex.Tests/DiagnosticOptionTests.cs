using Xunit;

namespace Pelnorex.Tests
{
    /// <summary>
    /// The warning options, on the warning a source file named twice gives (CS2002, level 1).
    /// </summary>
    public class DiagnosticOptionTests
    {
        private static string Run(params string[] options)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("a.cs", "class A { static void Main() { } }");
                string[] args = new string[options.Length + 3];
                args[0] = "/nologo";
                options.CopyTo(args, 1);
                args[args.Length - 2] = args[args.Length - 1] = "a.cs";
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
            string output = Run("/warnaserror+", "/warnaserror-:2002");
            Assert.Contains("warning CS2002:", output);
        }

        [Fact]
        public void UnknownWarningNumberIsReported()
        {
            Assert.Contains("warning CS1691:", Run("/nowarn:9999"));
        }
    }
}
