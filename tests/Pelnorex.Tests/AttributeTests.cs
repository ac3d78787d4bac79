using System.Text.RegularExpressions;
using Xunit;

namespace Pelnorex.Tests
{
    /// <summary>
    /// Attributes: values read back by reflection on every kind of target, the predefined
    /// attributes' effects and the rules the compiler applies to them.
    /// </summary>
    public class AttributeTests
    {
        private const string Targets = @"using System;
using System.Reflection;
using System.Runtime.InteropServices;
[assembly: AssemblyVersion(""1.2.3.4"")]
[assembly: AssemblyTitle(""title"")]
[module: Tag(""mod"")]
[assembly: Tag(""asm"")]
public enum Kind { A, B }
[Tag(""shade"")] enum Shade { [Tag(""dark"", K = Kind.B)] Dark }
[AttributeUsage(AttributeTargets.All, AllowMultiple = true), Tag(""self"")]
public class TagAttribute : Attribute {
  public string S; public object V; public Type T; public int[] A; public Kind K;
  public TagAttribute(string s) { S = s; }
  public AttributeTargets On { get { return AttributeTargets.Field; } set { S += value; } }
}
[Tag(""gen"", A = new int[0])] class G<[Tag(""T"")] T> { public void M<[Tag(""U"")] U>() { } }
[return: Tag(""dr"")] public delegate int Dl(int x);
[Late] class P {
  [Tag(""f"", V = 3, T = typeof(string), A = new int[] { 1, 2 }, On = AttributeTargets.Enum, K = Kind.B)] public int F = 0;
  [Tag(""p"")] public int Prop { get { return 0; } [param: Tag(""val"")] set { } }
  [field: Tag(""bf"")] public event EventHandler FE;
  [Tag(""e""), Tag(""e2"")] public event EventHandler E { add { } remove { } }
  [return: Tag(""ret"")] public static int R([Tag(""par"")] int x, [Optional, DefaultParameterValue(5)] int y, [In, Out] ref int z, [Optional, DefaultParameterValue(Kind.B)] Kind k, params int[] rest) { return x; }
  [Tag(""a\0b"")] public P(int alpha) { }
  static string S(object[] a) { string r = """"; foreach (object t in a) r += t is TagAttribute ? ((TagAttribute)t).S + "";"" : """"; return r; }
  static void Main() {
    Type p = typeof(P);
    TagAttribute f = (TagAttribute)p.GetField(""F"").GetCustomAttributes(false)[0];
    Console.WriteLine(f.S + "" "" + f.V + "" "" + f.T + "" "" + f.A[1] + f.K);
    Console.WriteLine(S(p.GetProperty(""Prop"").GetCustomAttributes(false)) + S(p.GetEvent(""E"").GetCustomAttributes(false))
      + S(p.GetProperty(""Prop"").GetSetMethod().GetParameters()[0].GetCustomAttributes(false)) + S(p.GetField(""FE"", BindingFlags.NonPublic | BindingFlags.Instance).GetCustomAttributes(false)));
    new P(1).FE += null;
    MethodInfo r = p.GetMethod(""R"");
    ParameterInfo[] ps = r.GetParameters();
    Console.WriteLine(S(r.ReturnParameter.GetCustomAttributes(false)) + S(ps[0].GetCustomAttributes(false)) + ps[0].Name + S(typeof(Dl).GetMethod(""Invoke"").ReturnParameter.GetCustomAttributes(false)));
    Console.WriteLine(ps[1].IsOptional + "" "" + ps[1].DefaultValue + "" "" + ps[2].IsIn + ps[2].IsOut + "" "" + ps[3].DefaultValue + "" "" + ps[4].IsDefined(typeof(ParamArrayAttribute), false));
    Console.WriteLine(p.GetConstructors()[0].GetParameters()[0].Name + ((TagAttribute)p.GetConstructors()[0].GetCustomAttributes(false)[0]).S.Length);
    Console.WriteLine(((TagAttribute)typeof(G<>).GetCustomAttributes(false)[0]).A.Length + S(typeof(G<>).GetCustomAttributes(false)) + S(typeof(G<>).GetGenericArguments()[0].GetCustomAttributes(false)) + S(typeof(G<>).GetMethod(""M"").GetGenericArguments()[0].GetCustomAttributes(false)));
    Console.WriteLine(S(p.Module.GetCustomAttributes(false)) + S(p.Assembly.GetCustomAttributes(typeof(TagAttribute), false)) + "" "" + p.Assembly.GetName().Version);
    foreach (Type t in new Type[] { typeof(AssemblyTitleAttribute), typeof(System.Runtime.CompilerServices.RuntimeCompatibilityAttribute) })
      Console.Write(p.Assembly.GetCustomAttributes(t, false).Length);
    Console.WriteLine(S(typeof(TagAttribute).GetCustomAttributes(false)) + p.IsDefined(typeof(LateAttribute), false));
    object[] dark = typeof(Shade).GetField(""Dark"").GetCustomAttributes(false);
    Console.WriteLine(S(typeof(Shade).GetCustomAttributes(false)) + S(dark) + ((TagAttribute)dark[0]).K);
  }
}
class LateAttribute : Attribute { }
";

        [Fact]
        public void AttributeValuesAreReadBackOnEveryTarget()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("t.cs", Targets);
                Assert.Equal("", run.Compile("/nologo", "t.cs"));
                Assert.Equal("fEnum 3 System.String 2B\np;e;e2;val;bf;\nret;par;xdr;\nTrue 5 TrueTrue B True\nalpha3\n0gen;T;U;\nmod;asm; 1.2.3.4\n11self;True\nshade;dark;B\n", run.Mono("t.exe"));
            }
        }

        private const string Uses = @"using System;
using System.Diagnostics;
[Mark, Old] class P {
  [Obsolete(""soft"")] static void W() { }
  [Obsolete] static int N;
  [Obsolete(""hard"", true)] static void H() { }
  [Conditional(""TRACE_ON"")] static void Trace(string s) { Console.WriteLine(s); }
  static void Main() {
    W(); N = 1; object o = new OldT();
#if HARD
    H();
#endif
    Trace(""traced""); Console.WriteLine(""done "" + typeof(P).IsDefined(typeof(MarkAttribute), false));
  }
}
[Obsolete(""type"")] class OldT { }
[Conditional(""TRACE_ON"")] class MarkAttribute : Attribute { }
[Obsolete(""attr"")] class Old : Attribute { }
";

        [Fact]
        public void ObsoleteWarnsOrFailsAndConditionalCallsVanish()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("u.cs", Uses);
                string output = run.Compile("/nologo", "u.cs");
                Assert.Contains("u.cs(9,5): warning CS0618: 'P.W()' is obsolete: 'soft'", output);
                Assert.Contains("u.cs(9,10): warning CS0612: 'P.N' is obsolete", output);
                Assert.Contains("u.cs(9,32): warning CS0618: 'OldT' is obsolete: 'type'", output);
                Assert.Single(Regex.Matches(output, "u.cs\\(3,8\\): warning CS0618: 'Old'"));
                Assert.Equal("done False\n", run.Mono("u.exe"));
                run.Compile("/nologo", "/define:TRACE_ON", "u.cs");
                Assert.Equal("traced\ndone True\n", run.Mono("u.exe"));
                Assert.Contains("u.cs(11,5): error CS0619: 'P.H()' is obsolete: 'hard'", run.Compile("/nologo", "/define:HARD", "u.cs"));
                run.Write("l.cs", "public class L { [System.Obsolete(\"no\", true)] public static void H() { } }");
                run.Write("m.cs", "class M { static void Main() { L.H(); } }");
                run.Compile("/nologo", "/t:library", "l.cs");
                Assert.Contains("m.cs(1,34): error CS0619: 'L.H()' is obsolete: 'no'", run.Compile("/nologo", "/r:l.dll", "m.cs"));
            }
        }

        [Fact]
        public void ClsWarningsAreGivenOnceAndOnlyWhereDue()
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("c.cs", "using System;\n[assembly: CLSCompliant(true)]\n[CLSCompliant(false)] public interface INC { }\npublic class K : INC { public Version V; public event EventHandler E; }\npublic delegate void D(uint a);\n");
                string output = run.Compile("/nologo", "/t:library", "c.cs");
                Assert.DoesNotContain("CS3027", output);
                Assert.DoesNotContain("CS3003", output);
                Assert.Single(Regex.Matches(output, "c.cs\\(5,22\\): warning CS3001"));
            }
        }

        [Theory]
        [InlineData("", "[A(v)] void M() { }", "(5,4): error CS0182")]
        [InlineData("", "[A(1, RO = 2)] void M() { }", "(5,7): error CS0617")]
        [InlineData("", "class P : Attribute { int X; } [P(X = 1)] void M() { }", "(5,35): error CS0122")]
        [InlineData("", "[A(1, D = 1m)] void M() { }", "(5,7): error CS0655")]
        [InlineData("", "[System.ComponentModel.DefaultValue(1m)] int P { get { return 0; } }", "(5,37): error CS0182")]
        [InlineData("", "class G<T> { [System.ComponentModel.TypeConverter(typeof(T[]))] class N { } }", "(5,51): error CS0416")]
        [InlineData("", "[Unknown] void M() { }", "(5,2): error CS0246")]
        [InlineData("", "[MOnly] int f;", "(5,2): error CS0592")]
        [InlineData("", "[Obsolete, Obsolete] void M() { }", "(5,12): error CS0579")]
        [InlineData("", "[AttributeUsage(AttributeTargets.All)] class N { }", "(5,2): error CS0641")]
        [InlineData("", "[Conditional(\"X\")] int M() { return 0; }", "(5,2): error CS0578")]
        [InlineData("", "[Conditional(\"X\")] public C() { }", "(5,2): error CS0592")]
        [InlineData("", "interface I { void M(); } class K : I { [Conditional(\"X\")] public void M() { } }", "(5,72): error CS0629")]
        [InlineData("", "[IndexerName(\"a b\")] int this[int i] { get { return i; } }", "(5,14): error CS0633")]
        [InlineData("", "[DllImport(\"libc\")] void M() { }", "(5,2): error CS0601")]
        [InlineData("", "[DllImport(\"\")] static extern void M();", "(5,12): error CS0591")]
        [InlineData("", "void M([DefaultParameterValue(\"s\")] int x) { }", "(5,9): error CS1908")]
        [InlineData("", "void M([In] out int x) { x = 0; }", "(5,9): error CS0036")]
        [InlineData("", "void M([ParamArray] int[] x) { }", "(5,9): error CS0674")]
        [InlineData("", "[IndexerName(\"A\")] int this[int i] { get { return i; } } int this[string s] { get { return 0; } }", "(5,62): error CS0668")]
        [InlineData("", "[StructLayout(LayoutKind.Explicit)] struct S { [FieldOffset(0)] public int A; public int B; }", "(5,90): error CS0625")]
        [InlineData("", "struct S { [FieldOffset(0)] public int A; }", "(5,13): error CS0636")]
        [InlineData("[assembly: CLSCompliant(true)]", "public uint U; public void M(sbyte s) { } public ushort R() { return 0; }", "(5,13): warning CS3003")]
        [InlineData("[assembly: CLSCompliant(true)]", "public uint U; public void M(sbyte s) { } public ushort R() { return 0; }", "(5,28): warning CS3001")]
        [InlineData("[assembly: CLSCompliant(true)]", "public uint U; public void M(sbyte s) { } public ushort R() { return 0; }", "(5,57): warning CS3002")]
        [InlineData("[assembly: CLSCompliant(true)]", "public void Foo() { } public void FOO() { } public int _x;", "(5,35): warning CS3005")]
        [InlineData("[assembly: CLSCompliant(true)]", "public void Foo() { } public void FOO() { } public int _x;", "(5,56): warning CS3008")]
        [InlineData("[assembly: CLSCompliant(true)]", "public enum E : uint { A }", "(5,13): warning CS3009")]
        [InlineData("[assembly: CLSCompliant(true)]", "public volatile int V;", "(5,21): warning CS3026")]
        [InlineData("[assembly: CLSCompliant(true)]", "[CLSCompliant(false)] public class N { } public class G<T> where T : N { }", "(5,55): warning CS3024")]
        [InlineData("[assembly: CLSCompliant(true)]", "public void M(ref int x) { } public void M(int x) { } public void N(int[,] y) { }", "(5,42): warning CS3006")]
        [InlineData("[assembly: CLSCompliant(true)]", "public void M(int[][] x) { } public void M(int[] x) { } public void M(long x) { }", "(5,42): warning CS3007")]
        [InlineData("[assembly: CLSCompliant(true)]", "public void M<T>(T[] x) { } public void M<T>(T[,] x) { }", "(5,41): warning CS3006")]
        [InlineData("[assembly: System.Reflection.AssemblyCulture(\"fr\")]", "", "(2,46): error CS0647")]
        [InlineData("", "[CLSCompliant(true)] public void M() { }", "(5,34): warning CS3014")]
        [InlineData("[assembly: CLSCompliant(true)]", "public class T : Attribute { public T(int[] a) { } }", "(5,14): warning CS3015")]
        [InlineData("[assembly: CLSCompliant(true)]", "public class T : Attribute { public int[] P; } [T(P = new int[] { 1 })] public void M() { }", "(5,65): warning CS3016")]
        [InlineData("", "class B { [Obsolete] public virtual void M() { } } class D : B { public override void M() { } }", "(5,87): warning CS0672")]
        [InlineData("", "[Obsolete] class O { } class D : O { }", "(5,34): warning CS0612")]
        [InlineData("", "[return: A(1)] static C() { } [return: A(2)] ~C() { }", "(5,2): warning CS0657")]
        [InlineData("", "[return: A(1)] static C() { } [return: A(2)] ~C() { }", "(5,32): warning CS0657")]
        [InlineData("", "[ComImport] interface I { }", "(5,2): error CS0596")]
        [InlineData("", "[ComImport, Guid(\"00000000-0000-0000-C000-000000000046\")] class K { public K() { } }", "(5,76): error CS0669")]
        [InlineData("", "[Guid(\"x\")] class K { }", "(5,7): error CS0591")]
        [InlineData("", "[StructLayout(LayoutKind.Explicit)] struct S { [FieldOffset(0)] public static int A; }", "(5,49): error CS0637")]
        [InlineData("", "[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.RequestMinimum)] static void M() { }", "(5,92): error CS0647")]
        [InlineData("", "class X : Attribute { } class XAttribute : Attribute { } [X] void M() { } [@X] void N() { }", "(5,59): error CS1614")]
        [InlineData("[Obsolete] namespace N { class K { } }", "class F { N.K k; }", "(2,22): error CS1671")]
        [InlineData("", "[System.Reflection.DefaultMember(\"X\")] class K { int this[int i] { get { return i; } } }", "(5,20): error CS0646")]
        [InlineData("", "class T : Attribute { public T(int[][] a) { } } [T(null)] void M() { }", "(5,52): error CS0182")]
        [InlineData("", "class T : Attribute { public int P { private get { return 0; } set { } } } [T(P = 1)] void M() { }", "(5,79): error CS0617")]
        [InlineData("", "[DllImport(\"libc\")] static extern void G<T>();", "(5,2): error CS0601")]
        public void AttributeRuleIsReported(string header, string member, string expected)
        {
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("x.cs", "using System; using System.Diagnostics; using System.Runtime.InteropServices; using System.Runtime.CompilerServices;\n" + header
                    + "\nclass A : Attribute { public A(int x) { } public int RO { get { return 0; } } public decimal D; } [AttributeUsage(AttributeTargets.Method)] class MOnly : Attribute { }\n"
                    + "public class C { static int v = 1; static void Main() { }\n" + member + "\n}\n");
                string output = run.Compile("/nologo", "x.cs");
                Assert.Contains("x.cs" + expected, output);
                Assert.Equal(expected.Contains("error") ? 1 : 0, Regex.Matches(output, " error ").Count);
            }
        }
    }
}
