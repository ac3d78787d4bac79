using Xunit;

namespace Pelnorex.Tests
{
    /// <summary>
    /// Small programs reduced from realistic user programs that once went wrong.
    /// </summary>
    public class QaTests
    {
        [Theory]
        [InlineData("foreach over a method result of an imported interface type", @"using System; using System.Linq; using System.Collections.Generic;
class P { static void Main() { foreach (var x in new List<int> { 3, 1, 2 }.OrderBy(i => i)) Console.Write(x); } }", "123")]
        public void ProgramRuns(string what, string source, string expected)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("x.cs", source);
                string output = run.Compile("/nologo", "x.cs");
                Assert.True(run.ExitCode == 0, what + ": " + output);
                Assert.Equal(expected, run.Mono("x.exe"));
            }
        }
    }
}
