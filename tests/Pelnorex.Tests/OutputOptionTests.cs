using System.IO;
using System.Linq;
using Xunit;

namespace Pelnorex.Tests
{
    public class OutputOptionTests
    {
        private const string Program = "class P { static void Main() { System.Console.WriteLine(\"ok\"); } }\n";

        [Fact]
        public void AddedModuleTypesAreUsedAndRun()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("m.cs", "namespace N { public class Lib { public static int Twice(int x) { return Hidden.K * x; } } internal class Hidden { internal const int K = 2; } }\n");
                Assert.Equal("", run.Compile("/nologo", "/t:module", "m.cs"));
                Assert.True(File.Exists(Path.Combine(run.Dir, "m.netmodule")));
                run.Write("p.cs", "class P { static void Main() { System.Console.WriteLine(N.Lib.Twice(21) + N.Hidden.K); } }\n");
                Assert.Equal("", run.Compile("/nologo", "/addmodule:m.netmodule", "p.cs"));
                Assert.Equal("44\n", run.Mono("p.exe"));
            }
        }

        [Fact]
        public void ModuleAssemblyNameGivesFriendAccess()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("lib.cs", "[assembly: System.Runtime.CompilerServices.InternalsVisibleTo(\"Host\")]\npublic class Lib { internal static int Secret() { return 42; } }\n");
                run.Write("m.cs", "public class M { public static int Get() { return Lib.Secret(); } }\n");
                run.Write("h.cs", "class H { static void Main() { System.Console.WriteLine(M.Get()); } }\n");
                Assert.Equal("", run.Compile("/nologo", "/t:library", "lib.cs"));
                Assert.Equal("", run.Compile("/nologo", "/t:module", "/moduleassemblyname:Host", "/r:lib.dll", "m.cs"));
                Assert.Equal("", run.Compile("/nologo", "/out:Host.exe", "/addmodule:m.netmodule", "/r:lib.dll", "h.cs"));
                Assert.Equal("42\n", run.Mono("Host.exe"));
            }
        }

        [Fact]
        public void EmbeddedResourceIsReadBackAndLinkedOneListed()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("r.txt", "hello resource");
                run.Write("p.cs", "using System.Reflection; class P { static void Main() { Assembly a = typeof(P).Assembly;\n"
                    + "System.Console.WriteLine(new System.IO.StreamReader(a.GetManifestResourceStream(\"Greeting\")).ReadToEnd());\n"
                    + "System.Console.WriteLine(a.GetManifestResourceInfo(\"Linked\").FileName); } }\n");
                Assert.Equal("", run.Compile("/nologo", "/resource:r.txt,Greeting,private", "/linkresource:r.txt,Linked", "p.cs"));
                Assert.Equal("hello resource\nr.txt\n", run.Mono("p.exe"));
            }
        }

        [Fact]
        public void Win32ResourceAndIconGoIntoTheOutput()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("p.cs", Program);
                byte[] res = new byte[32 + 32 + 12];
                res[4] = 32;
                byte[] entry = { 12, 0, 0, 0, 32, 0, 0, 0, 0xFF, 0xFF, 10, 0, 0xFF, 0xFF, 1, 0 };
                entry.CopyTo(res, 32);
                System.Text.Encoding.ASCII.GetBytes("RESMARKER42!").CopyTo(res, 64);
                File.WriteAllBytes(Path.Combine(run.Dir, "x.res"), res);
                byte[] ico = { 0, 0, 1, 0, 1, 0, 16, 16, 0, 0, 1, 0, 32, 0, 12, 0, 0, 0, 22, 0, 0, 0 };
                File.WriteAllBytes(Path.Combine(run.Dir, "x.ico"), ico.Concat(System.Text.Encoding.ASCII.GetBytes("ICONMARKER77")).ToArray());
                Assert.Equal("", run.Compile("/nologo", "/win32res:x.res", "p.cs"));
                Assert.Contains("RESMARKER42!", File.ReadAllText(Path.Combine(run.Dir, "p.exe")));
                Assert.Equal("", run.Compile("/nologo", "/win32icon:x.ico", "p.cs"));
                Assert.Contains("ICONMARKER77", File.ReadAllText(Path.Combine(run.Dir, "p.exe")));
                Assert.Equal("ok\n", run.Mono("p.exe"));
            }
        }

        [Fact]
        public void KeyFileGivesThePublicKeyToken()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Mono("/usr/lib/mono/4.5/sn.exe", "-q", "-k", "k.snk");
                run.Write("p.cs", "class P { static void Main() { System.Console.WriteLine(typeof(P).Assembly.GetName().GetPublicKeyToken().Length); } }\n");
                Assert.Equal("", run.Compile("/nologo", "/keyfile:k.snk", "p.cs"));
                Assert.Equal("8\n", run.Mono("p.exe"));
                run.Write("d.cs", "[assembly: System.Reflection.AssemblyDelaySign(true)]\n[assembly: System.Reflection.AssemblyKeyFile(\"k.snk\")]\n" + File.ReadAllText(Path.Combine(run.Dir, "p.cs")));
                Assert.DoesNotContain("error", run.Compile("/nologo", "d.cs"));
                Assert.Equal("8\n", run.Mono("d.exe"));
            }
        }

        [Fact]
        public void PdbNamesTheSymbolFile()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("p.cs", Program);
                Assert.Equal("", run.Compile("/nologo", "/debug+", "/pdb:sym.pdb", "p.cs"));
                Assert.True(File.Exists(Path.Combine(run.Dir, "sym.mdb")));
                Assert.False(File.Exists(Path.Combine(run.Dir, "p.exe.mdb")));
            }
        }

        [Theory]
        [InlineData("/platform:x64", 0x400000L, 512)]
        [InlineData("/baseaddress:0x11000000 /filealign:4096", 0x11000000L, 4096)]
        public void RewrittenHeaderKeepsTheStrongName(string options, long imageBase, int fileAlignment)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Mono("/usr/lib/mono/4.5/sn.exe", "-q", "-k", "k.snk");
                run.Write("p.cs", Program);
                Assert.Equal("", run.Compile(("/nologo /keyfile:k.snk " + options + " p.cs").Split(' ')));
                Assert.Equal("", run.Mono("/usr/lib/mono/4.5/sn.exe", "-q", "-v", "p.exe"));
                Assert.Equal("ok\n", run.Mono("p.exe"));
                byte[] b = File.ReadAllBytes(Path.Combine(run.Dir, "p.exe"));
                int opt = System.BitConverter.ToInt32(b, 0x3c) + 24;
                Assert.Equal(imageBase, b[opt + 1] == 2 ? System.BitConverter.ToInt64(b, opt + 24) : System.BitConverter.ToInt32(b, opt + 28));
                Assert.Equal(fileAlignment, System.BitConverter.ToInt32(b, opt + 36));
            }
        }

        [Theory]
        [InlineData("anycpu", "MSIL")]
        [InlineData("x86", "X86")]
        [InlineData("x64", "Amd64")]
        [InlineData("Itanium", "IA64")]
        public void PlatformSetsTheImageKind(string platform, string architecture)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("p.cs", "class P { static void Main() { System.Console.WriteLine(System.Reflection.AssemblyName.GetAssemblyName(\"p.exe\").ProcessorArchitecture); } }\n");
                Assert.Equal("", run.Compile("/nologo", "/platform:" + platform, "p.cs"));
                Assert.Equal(architecture + "\n", run.Mono("p.exe"));
                byte[] b = File.ReadAllBytes(Path.Combine(run.Dir, "p.exe"));
                int opt = System.BitConverter.ToInt32(b, 0x3c) + 24;
                Assert.Equal(0x1000L, b[opt] == 0x0b && b[opt + 1] == 2 ? System.BitConverter.ToInt64(b, opt + 96) : System.BitConverter.ToInt32(b, opt + 84));
            }
        }

        [Theory]
        [InlineData("/resource:r.txt,A /resource:r.txt,A", "error CS1508")]
        [InlineData("/resource:none.txt", "error CS1566")]
        [InlineData("/resource:r.txt,A,secret", "error CS1906")]
        [InlineData("/win32res:x.res /win32icon:x.ico", "error CS1565")]
        [InlineData("/win32res:r.txt", "error CS1583")]
        [InlineData("/win32icon:none.ico", "error CS1719")]
        [InlineData("/keyfile:none.snk", "error CS1548")]
        [InlineData("/addmodule:r.txt", "error CS0009")]
        [InlineData("/addmodule:lib.dll", "error CS1542")]
        [InlineData("/moduleassemblyname:a", "error CS0734")]
        public void OutputOptionErrorIsReported(string options, string expected)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("p.cs", Program);
                run.Write("r.txt", "text");
                run.Write("x.res", "");
                run.Write("x.ico", "");
                run.Compile("/nologo", "/t:library", "/out:lib.dll", "p.cs");
                string[] args = ("/nologo " + options + " p.cs").Split(' ');
                Assert.Contains(expected, run.Compile(args));
            }
        }
    }
}
