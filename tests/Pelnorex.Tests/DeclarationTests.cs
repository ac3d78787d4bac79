/*
 * Checks declaration diagnostics by compiling one-line sources as a library in a fresh CompilerRun
 * folder and comparing the full printed text: each message with its file, line and column, its
 * number and its wording, joined by newlines. A second test checks which unused-field warnings
 * appear at warning level 4 and then runs the program. A third compiles a sample of partial types,
 * custom events, operators, explicit interface members, overrides and enums with no output at all,
 * then compares what its program prints. Each test owns its CompilerRun and disposes it, so no
 * files are shared between cases.
 */
using Xunit;

namespace Pelnorex.Tests
{
    /// <summary>
    /// Types and members (job 6): declaration errors with their number, place and message, the
    /// unused field warnings, and members the types sample does not run.
    /// </summary>
    public class DeclarationTests
    {
        /// <summary>
        /// Each row pairs a source with the exact text expected back, messages joined by \n in the
        /// order the compiler prints them, which is not always column order: CS0216 at column 140
        /// follows CS0558 at 188, and CS0626 at 78 follows the warnings at 91. An error or warning
        /// tied to other declarations is followed by one "(Location of the symbol related to the
        /// previous ...)" line per related symbol. An empty string means the source must compile
        /// with no diagnostics, as in the StructLayout and named-field attribute rows.
        /// </summary>
        [Theory]
        [InlineData("class A { } class A { }", "d.cs(1,19): error CS0101: The namespace '<global namespace>' already has a definition of 'A'")]
        [InlineData("class B { int x; int x; void M() { } void M() { } void M(ref int a) { } void M(out int a) { a = 0; } int this[int i] { get { return 0; } } int this[int j] { get { return 0; } } }",
            "d.cs(1,22): error CS0102: The type 'B' already contains a definition for 'x'\nd.cs(1,43): error CS0111: The type 'B' already defines a member named 'M' with the same parameter types\n"
            + "d.cs(1,78): error CS0663: 'M' cannot define overloads that differ only in ref and out\nd.cs(1,144): error CS0111: The type 'B' already defines a member named 'this' with the same parameter types")]
        [InlineData("class C { public private int x; static virtual void G() { } private virtual void V() { } } struct S { public virtual void M() { } } abstract class B { public abstract int P { get; private set; } int Q { get; } public int this[ref int i] { get { return 0; } } }",
            "d.cs(1,26): error CS0107: Only one protection modifier is allowed\nd.cs(1,53): error CS0112: The static member 'C.G()' cannot be marked override, virtual or abstract\n"
            + "d.cs(1,53): error CS0621: 'C.G()': a virtual or abstract member cannot be private\n"
            + "d.cs(1,82): error CS0621: 'C.V()': a virtual or abstract member cannot be private\nd.cs(1,123): error CS0106: The modifier 'virtual' is not allowed on this item\n"
            + "d.cs(1,189): error CS0442: 'B.P.set': an abstract property cannot have private accessors\n"
            + "d.cs(1,200): error CS0840: 'B.Q.get' must have a body because it is not abstract or extern; an automatically implemented property must have both a get and a set accessor\n"
            + "d.cs(1,222): error CS0631: ref and out are not allowed here")]
        [InlineData("abstract partial class X { } sealed partial class X { }", "d.cs(1,51): error CS0418: 'X': an abstract class cannot be sealed or static")]
        [InlineData("class E { public virtual void V() { } public void N() { } public virtual int R() { return 0; } } class F : E { public override void N() { } protected override void V() { } public override void R() { } public override void X() { } } class G : E { public sealed override void V() { } } class H : G { public override void V() { } }",
            "d.cs(1,133): error CS0506: 'F.N()': the inherited member 'E.N()' is not virtual, abstract or override and cannot be overridden\nd.cs(1,51): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,165): error CS0507: 'F.V()': the access modifiers must stay the same when overriding the 'public' inherited member 'E.V()'\nd.cs(1,31): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,194): error CS0508: 'F.R()': the return type must be 'int' to match the overridden member 'E.R()'\nd.cs(1,78): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,223): error CS0115: 'F.X()': there is no suitable method to override\n"
            + "d.cs(1,320): error CS0239: 'H.V()': the inherited member 'G.V()' is sealed and cannot be overridden\nd.cs(1,275): (Location of the symbol related to the previous error)")]
        [InlineData("interface I { void M(); int P { get; } } class J : I { void M() { } } abstract class K { public abstract void A(); } class L : K { } interface I2 { void N(); } class X : I2 { void I2.N() { } void I2.N() { } }",
            "d.cs(1,48): error CS0536: 'J' does not implement the interface member 'I.M()'; 'J.M()' is static, not public or has the wrong return type\n"
            + "d.cs(1,20): (Location of the symbol related to the previous error)\nd.cs(1,61): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,48): error CS0535: 'J' does not implement the interface member 'I.P'\nd.cs(1,29): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,124): error CS0534: 'L' does not implement the inherited abstract member 'K.A()'\nd.cs(1,111): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,200): error CS0111: The type 'X' already defines a member named 'I2.N' with the same parameter types")]
        [InlineData("abstract class K { } interface I { } class C { object k = new K(), i = new I(); }",
            "d.cs(1,59): error CS0144: No instance can be created of the abstract class or interface 'K'\nd.cs(1,72): error CS0144: No instance can be created of the abstract class or interface 'I'")]
        [InlineData("class N1 : N2 { } class N2 : N1 { } class X : X.Y { public class Y { } } class O { const int A = B; const int B = A; }",
            "d.cs(1,30): error CS0146: Circular base class dependency between 'N1' and 'N2'\nd.cs(1,7): (Location of the symbol related to the previous error)\nd.cs(1,25): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,47): error CS0146: Circular base class dependency between 'X.Y' and 'X'\nd.cs(1,66): (Location of the symbol related to the previous error)\nd.cs(1,43): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,94): error CS0110: The value of the constant 'O.A' depends on itself")]
        [InlineData("struct S1 { S2 s; } struct S2 { S1 s; } struct N { N? n; } struct A<T> { T t; } struct U { A<U> a; }",
            "d.cs(1,16): error CS0523: The struct member 'S1.s' of type 'S2' makes the struct layout circular\nd.cs(1,36): error CS0523: The struct member 'S2.s' of type 'S1' makes the struct layout circular\n"
            + "d.cs(1,55): error CS0523: The struct member 'N.n' of type 'N?' makes the struct layout circular\nd.cs(1,97): error CS0523: The struct member 'U.a' of type 'A<U>' makes the struct layout circular")]
        [InlineData("sealed class Sd { } class Q : Sd { } static class St { } class R : St { } static class St2 : Q { }",
            "d.cs(1,31): error CS0509: 'Q': cannot derive from the sealed type 'Sd'\nd.cs(1,68): error CS0709: 'R': cannot derive from the static class 'St'\n"
            + "d.cs(1,94): error CS0713: The static class 'St2' cannot derive from the type 'Q'; static classes must derive from object")]
        [InlineData("static class SC { int x; public SC() { } ~SC() { } protected static void M() { } } class U { SC f; SC M(SC p) { return null; } System.Collections.Generic.List<SC> l; }",
            "d.cs(1,23): error CS0708: 'SC.x': a static class cannot declare instance members\nd.cs(1,33): error CS0710: A static class cannot have instance constructors\n"
            + "d.cs(1,43): error CS0711: A static class cannot have a destructor\nd.cs(1,74): error CS1057: 'SC.M()': a static class cannot contain protected members\n"
            + "d.cs(1,94): error CS0723: A variable of the static type 'SC' cannot be declared\nd.cs(1,100): error CS0722: 'SC': a return type cannot be a static type\n"
            + "d.cs(1,105): error CS0721: 'SC': a parameter cannot have a static type\nd.cs(1,160): error CS0718: 'SC': a static type cannot be a type argument")]
        [InlineData("class E { public virtual void V() { } public void N() { } } class T : E { public void N() { } public void V() { } public new void W() { } } class VE { public virtual event System.EventHandler X { add { } remove { } } } class VE2 : VE { public event System.EventHandler X { add { } remove { } } }",
            "d.cs(1,87): warning CS0108: 'T.N()' hides the inherited member 'E.N()'; add the new keyword if hiding is intended\nd.cs(1,51): (Location of the symbol related to the previous warning)\n"
            + "d.cs(1,107): warning CS0114: 'T.V()' hides the inherited member 'E.V()'; add the override keyword to override it, or the new keyword to hide it\nd.cs(1,31): (Location of the symbol related to the previous warning)\n"
            + "d.cs(1,131): warning CS0109: The member 'T.W()' hides no inherited member, so the new keyword is not needed\n"
            + "d.cs(1,270): warning CS0114: 'VE2.X' hides the inherited member 'VE.X'; add the override keyword to override it, or the new keyword to hide it\nd.cs(1,193): (Location of the symbol related to the previous warning)")]
        [InlineData("class X { public static implicit operator int(X a) { return 0; } public static explicit operator int(X a) { return 0; } public static bool operator ==(X a, X b) { return true; } public X operator +(X a) { return a; } }",
            "d.cs(1,80): error CS0557: The type 'X' defines the same user-defined conversion twice\nd.cs(1,188): error CS0558: The user-defined operator 'X.operator +(X)' must be declared static and public\n"
            + "d.cs(1,140): error CS0216: The operator 'X.operator ==(X, X)' needs the matching operator '!=' to be defined too")]
        [InlineData("class E { public static void operator +(E a, E b) { } }", "d.cs(1,30): error CS0590: A user-defined operator cannot return void")]
        [InlineData("class A { public void this[int i] { set { } } }", "d.cs(1,23): error CS0620: An indexer cannot have the type void")]
        [InlineData("class E { public static E operator ++(int d) { return null; } public static E operator -(int d) { return null; } }",
            "d.cs(1,27): error CS0559: The parameter of a ++ or -- operator must be the containing type\nd.cs(1,79): error CS0562: The parameter of a unary operator must be the containing type")]
        [InlineData("abstract class A { public abstract void M(); public abstract int P { get; } } abstract class B : A { public new abstract void M(); public int P; } abstract class C : A { new void M() { } internal new int P; }",
            "d.cs(1,127): error CS0533: 'B.M()' hides the inherited abstract member 'A.M()'\nd.cs(1,41): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,143): error CS0533: 'B.P' hides the inherited abstract member 'A.P'\nd.cs(1,66): (Location of the symbol related to the previous error)")]
        [InlineData("class X { public override bool Equals(object o) { return true; } extern void M(); } class Y { public static bool operator ==(Y a, Y b) { return true; } public static bool operator !=(Y a, Y b) { return false; } }",
            "d.cs(1,7): warning CS0659: 'X' overrides Object.Equals(object o) but not Object.GetHashCode()\n"
            + "d.cs(1,91): warning CS0660: 'Y' defines operator == or operator != but does not override Object.Equals(object o)\n"
            + "d.cs(1,91): warning CS0661: 'Y' defines operator == or operator != but does not override Object.GetHashCode()\n"
            + "d.cs(1,78): warning CS0626: The method, operator or accessor 'X.M()' is extern but has no attributes; add a DllImport attribute to name the external implementation")]
        [InlineData("class A { public event System.EventHandler F; public event System.EventHandler E { add { } remove { } } void M() { E(null, null); } } class B { void M(A a) { a.F(null, null); } }",
            "d.cs(1,116): error CS0079: The event 'A.E' may only appear on the left of += or -=\nd.cs(1,161): error CS0070: The event 'A.F' may only appear on the left of += or -= (except inside the type 'A')")]
        [InlineData("class X { int this[int a] { get { return 0; } } int Item; }", "d.cs(1,15): error CS0102: The type 'X' already contains a definition for 'Item'")]
        [InlineData("partial class X<T> where T : class { } partial class X<T> where T : struct { } partial class Y<T> where T : System.IComparable, System.IDisposable { } partial class Y<T> where T : System.IDisposable, System.IComparable { }",
            "d.cs(1,15): error CS0265: The partial declarations of 'X<T>' have different constraints for the type parameter 'T'")]
        [InlineData("class B { B(int x) { } } class X : B { }", "d.cs(1,32): error CS0122: 'B.B(int)' is not accessible because of its protection level")]
        [InlineData("interface IA { int M(); } interface IB { int M(); } interface ID : IA, IB { } class C { static void F(ID d) { d.M(); } }",
            "d.cs(1,113): error CS0121: The call is ambiguous between these methods or properties: 'IA.M()' and 'IB.M()'")]
        [InlineData("class B { public virtual void M<T>() where T : System.IDisposable { } } class D : B { public override void M<T>() where T : System.IDisposable { } } interface I { void N<T>() where T : class; } class E : I { void I.N<T>() where T : class { } }",
            "d.cs(1,108): error CS0460: Override methods and explicit interface implementations inherit their constraints from the base method and cannot state them\n"
            + "d.cs(1,216): error CS0460: Override methods and explicit interface implementations inherit their constraints from the base method and cannot state them")]
        [InlineData("interface I { string M<T>() where T : class; } class C : I { public string M<T>() where T : struct { return \"\"; } }",
            "d.cs(1,78): error CS0425: The constraints of the type parameter 'T' of the method 'C.M<T>()' must equal those of the type parameter 'T' of the interface method 'I.M<T>()'; an explicit interface implementation may be used instead\n"
            + "d.cs(1,76): (Location of the symbol related to the previous error)\nd.cs(1,22): (Location of the symbol related to the previous error)")]
        [InlineData("[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)] struct P { public int A; int b; }", "")]
        [InlineData("internal class TagAttribute : System.Attribute { public string[] Names; } [Tag(Names = new string[] { \"a\" })] class C { }", "")]
        [InlineData("class B { public virtual int P { get { return 0; } protected set { } } public virtual event System.EventHandler E; } class D : B { public override int P { get { return 1; } set { } } protected override event System.EventHandler E; }",
            "d.cs(1,174): error CS0507: 'D.P.set': the access modifiers must stay the same when overriding the 'protected' inherited member 'B.P.set'\nd.cs(1,62): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,229): error CS0507: 'D.E': the access modifiers must stay the same when overriding the 'public' inherited member 'B.E'\nd.cs(1,113): (Location of the symbol related to the previous error)")]
        [InlineData("interface I { int P { get; } } class C : I { int I.P { get { return 1; } set { } } }",
            "d.cs(1,74): error CS0550: 'C.I.P.set' adds an accessor that the interface member 'I.P' does not have\nd.cs(1,19): (Location of the symbol related to the previous error)")]
        [InlineData("class A { public static A operator +(A a, A b, A c) { return a; } public static A operator !(A a, A b) { return a; } public static A operator *(A a) { return a; } public static implicit operator int(A a, A b) { return 0; } }",
            "d.cs(1,27): error CS1534: The overloaded binary operator '+' takes two parameters\nd.cs(1,83): error CS1020: An overloadable binary operator is expected\n"
            + "d.cs(1,134): error CS1019: An overloadable unary operator is expected\nd.cs(1,178): error CS1535: The overloaded unary operator 'implicit' takes one parameter")]
        [InlineData("class A { const object O = \"s\"; }", "d.cs(1,28): error CS0134: 'A.O' has type 'object'; a constant of a reference type other than string can only be null")]
        [InlineData("struct S { } class A { const S s = new S(); }", "d.cs(1,30): error CS0283: The type 'S' cannot be declared const")]
        [InlineData("class A { protected override void Finalize() { } } interface I { void Finalize(); }",
            "d.cs(1,35): error CS0249: Do not override object.Finalize; write a destructor instead\nd.cs(1,71): warning CS0465: A method named 'Finalize' can interfere with destructor calls; was a destructor intended?")]
        [InlineData("class A { } class C { } class B : A, C { }", "d.cs(1,38): error CS1721: The class 'B' cannot have more than one base class: 'A' and 'C'")]
        [InlineData("class O<T> { class N : System.Attribute { } }", "d.cs(1,24): error CS0698: A generic type cannot derive from 'System.Attribute' because it is an attribute class")]
        [InlineData("interface I { int P { get; set; } } class C : I { public int P { get { return 0; } private set { } } }",
            "d.cs(1,92): error CS0277: 'C' does not implement the interface member 'I.P.set'; 'C.P.set' is not public\nd.cs(1,43): (Location of the symbol related to the previous error)\n"
            + "d.cs(1,28): (Location of the symbol related to the previous error)")]
        [InlineData("class A { private int x; } class B : A { void N() { x = 1; } }", "d.cs(1,53): error CS0122: 'A.x' is not accessible because of its protection level")]
        [InlineData("class A { class N { } } class C { A.N n; } class B : A { N m; }",
            "d.cs(1,37): error CS0122: 'A.N' is not accessible because of its protection level\nd.cs(1,58): error CS0122: 'A.N' is not accessible because of its protection level")]
        [InlineData("struct C { public int v; public void Inc() { v++; } } class H { C b; C p; public int M() { b.Inc(); return p.v; } }",
            "d.cs(1,72): warning CS0649: The field 'H.p' is never assigned and always keeps its default value")]
        [InlineData("class A { int x = this.y; int y; }", "d.cs(1,19): error CS0027: The keyword 'this' cannot be used here")]
        [InlineData("class A { static A() : base() { } }", "d.cs(1,24): error CS0514: 'A.A()': a static constructor cannot call a 'this' or 'base' constructor")]
        [InlineData("class B { public virtual int P { get; private set; } } class D : B { public override int P { get { return 1; } set { } } }",
            "d.cs(1,90): error CS0546: 'D.P.set': cannot override, because 'B.P' has no overridable set accessor\nd.cs(1,112): (Location of the symbol related to the previous error)\nd.cs(1,30): (Location of the symbol related to the previous error)")]
        [InlineData("interface I : J { } interface J : I { }", "d.cs(1,35): error CS0529: The inherited interface 'I' makes the interface hierarchy of 'J' circular\nd.cs(1,31): (Location of the symbol related to the previous error)\nd.cs(1,11): (Location of the symbol related to the previous error)")]
        [InlineData("class A { int x; A(int a) { } A() : this(x) { } }", "d.cs(1,42): error CS0120: The non-static field, method or property 'A.x' needs an object reference")]
        [InlineData("class A { abstract int P { get; } }", "d.cs(1,24): error CS0513: 'A.P' is abstract but belongs to the non-abstract class 'A'\nd.cs(1,24): error CS0621: 'A.P': a virtual or abstract member cannot be private")]
        [InlineData("class A<T> { class T { } }", "d.cs(1,20): error CS0102: The type 'A<T>' already contains a definition for 'T'")]
        [InlineData("new class A { }", "d.cs(1,11): error CS1530: The keyword new is not allowed on namespace elements")]
        [InlineData("class A { public int P { public get { return 0; } set { } } }", "d.cs(1,33): error CS0273: The accessibility of the 'A.P.get' accessor must be more restrictive than that of the property or indexer 'A.P'")]
        [InlineData("class A { public int P { protected get { return 0; } } }", "d.cs(1,36): error CS0276: 'A.P': accessor accessibility modifiers are only allowed when the property or indexer has both a get and a set accessor")]
        [InlineData("class Item { int this[int i] { get { return i; } } }", "d.cs(1,18): error CS0542: 'Item.this[int]': a member cannot have the name of its enclosing type")]
        [InlineData("class Item { int this[int[,] i] { get { return 0; } } }", "d.cs(1,18): error CS0542: 'Item.this[int[,]]': a member cannot have the name of its enclosing type")]
        [InlineData("class A { } class B { } class H<T, U, V> where T : A where U : B where V : T, U { }",
            "d.cs(1,39): error CS0455: The type parameter 'V' inherits the conflicting constraints 'B' and 'A'\nd.cs(1,19): (Location of the symbol related to the previous error)\nd.cs(1,7): (Location of the symbol related to the previous error)")]
        [InlineData("class G<T> { class H<U> { class I<T> { } } }", "d.cs(1,35): warning CS0693: The type parameter 'T' has the same name as a type parameter of the outer type 'G<T>.H<U>'")]
        [InlineData("class A { void M<int>() { } }", "d.cs(1,18): error CS0081: A type parameter must be a plain identifier, not a type")]
        public void DeclarationErrorsAreReported(string source, string expected)
        {
            // Every row gets its own CompilerRun, so each case writes d.cs into a fresh folder
            // that no other row touches, and using calls Dispose even when Assert.Equal throws.
            // The exit code is not checked, so rows with only warnings and rows with errors are
            // judged by the printed text alone. Related-symbol lines list the declarations in the
            // order shown: for the N1/N2 cycle, the error at column 30 is followed by N1 at 7 and
            // N2 at 25.
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("d.cs", source + "\n");
                // /t:library lets rows omit Main, and /nologo keeps the banner out of the compared
                // text. The output is stdout then stderr from CompilerRun.Mono. Trim drops the
                // final newline and any trailing blanks, and Replace removes carriage returns, so
                // a printed "a\r\nb\r\n" compares equal to "a\nb". That is why the expected
                // strings separate messages with a bare \n and end without one.
                Assert.Equal(expected, run.Compile("/nologo", "/t:library", "d.cs").Trim().Replace("\r", ""));
            }
        }

        /// <summary>
        /// Only fields with no initializer may draw CS0649, CS0169 or CS0414 here. a, s, r and t
        /// are set by their initializers and read in Sum, and the static class field f is
        /// initialized and read by G, so none of them may appear in the output.
        /// </summary>
        [Fact]
        public void UnusedFieldWarningsSkipInitializedFields()
        {
            // One folder holds w.cs and, after compiling, w.exe, which the second assertion runs;
            // the expected text is exact, so any extra warning fails the test.
            using (CompilerRun run = new CompilerRun())
            {
                run.Write("w.cs", "using System;\nclass A\n{\n    int a = 1; static int s = 2; readonly int[] r = { 3 }; static readonly string t = \"t\";\n"
                    + "    int never; int unused; int written;\n    public A() { written = 4; }\n    public int Sum() { return a + s + r[0] + t.Length + never; }\n}\n"
                    + "static class S { static int f = 5; public static int G() { return f; } }\n"
                    + "class P { static void Main() { Console.WriteLine(new A().Sum() + S.G()); } }\n");
                Assert.Equal("w.cs(5,9): warning CS0649: The field 'A.never' is never assigned and always keeps its default value 0\n"
                    + "w.cs(5,20): warning CS0169: The field 'A.unused' is never used\n"
                    + "w.cs(5,32): warning CS0414: The private field 'A.written' is assigned but its value is never used",
                    run.Compile("/nologo", "/warn:4", "w.cs").Trim().Replace("\r", ""));
                // Sum gives a 1 + s 2 + r[0] 3 + t.Length 1 + never 0 = 7, and S.G() adds f 5, so
                // the program prints 12. Mono runs w.exe from the same folder, so this must follow
                // a successful Compile.
                Assert.Equal("12\n", run.Mono("w.exe"));
            }
        }

        /// <summary>
        /// One executable exercises member forms that must compile without a single diagnostic and
        /// behave correctly at run time: partial nested types, custom and static events, struct
        /// constructors chained with this, user-defined logical and conversion operators, and
        /// explicit interface members including events and indexers. It also covers interface
        /// reimplementation, nested generic types, hidden fields, sealed overrides, byte enums and
        /// overrides that replace only some accessors.
        /// </summary>
        [Fact]
        public void MembersRun()
        {
            // Both assertions share this run's folder: Compile writes m.exe next to m.cs, and Mono
            // then runs it from there.
            using (CompilerRun run = new CompilerRun())
            {
                // Inside the verbatim string each "" is one quote, so ""+"" becomes "+" in m.cs.
                // Money(string) calls this() to zero the struct before setting C, and Money(int,
                // int) adds b to the C already set by this(a). PB overrides only P's getter, so
                // PC's base.P reaches PB's getter. RB2 lists IB again, so through IB its public M
                // replaces RB's explicit IB.M. Enum member D has no value and follows C, and Box's
                // nested IPeek and Peeker use the outer T.
                run.Write("m.cs", @"using System;
using System.Collections;
using System.Collections.Generic;
public partial class Part { int a = 1; partial class In { } }
public partial class Part { partial class In { public int Z = 3; } public int Sum() { return a + new In().Z; } }
class Ev
{
    EventHandler h;
    public event EventHandler E { add { h += value; Console.Write(""+""); } remove { h -= value; Console.Write(""-""); } }
    public static event EventHandler S;
    public void Fire() { if (h != null) h(this, null); if (S != null) S(null, null); }
}
struct Money
{
    public readonly int C;
    public Money(int c) { C = c; }
    public Money(int a, int b) : this(a) { C += b; }
    public Money(string s) : this() { C = s.Length; }
    public static Money operator &(Money a, Money b) { return new Money(a.C & b.C); }
    public static bool operator true(Money a) { return a.C != 0; }
    public static bool operator false(Money a) { return a.C == 0; }
    public static Money operator ++(Money a) { return new Money(a.C + 1); }
    public static implicit operator int(Money m) { return m.C; }
    public static explicit operator Money(int c) { return new Money(c); }
}
interface IA { int M(); int P { get; set; } event EventHandler E; int this[int i] { get; } }
interface IB { int M(); }
interface IG<T> { T Get(); }
class Impl : IA, IB, IG<string>, IG<int>
{
    int p;
    int IA.M() { return 1; }
    int IB.M() { return 2; }
    int IA.P { get { return p; } set { p = value; } }
    event EventHandler IA.E { add { Console.Write(""e""); } remove { } }
    int IA.this[int i] { get { return i * 10; } }
    string IG<string>.Get() { return ""s""; }
    int IG<int>.Get() { return 9; }
}
class RB : IB { int IB.M() { return 3; } }
class RB2 : RB, IB { public int M() { return 4; } }
class Box<T> : IEnumerable<T>
{
    public interface IPeek { T Peek(); }
    public class Peeker : IPeek { T t; public Peeker(T t) { this.t = t; } public T Peek() { return t; } }
    List<T> l = new List<T>();
    public void Add(T t) { l.Add(t); }
    public IEnumerator<T> GetEnumerator() { return l.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
abstract class AP { public abstract int P { get; set; } public virtual int this[string s] { get { return s.Length; } } public int F = 1; public virtual string S() { return ""AP""; } }
class CP : AP { int p; public override int P { get { return p; } set { p = value * 2; } } public override int this[string s] { get { return base[s] * 10; } } public new int F = 2; public sealed override string S() { return ""CP"" + base.S(); } }
enum Flags : byte { A = 1, B = A << 1, C = A | B, D }
class PA { public virtual int P { get { return 1; } set { } } }
class PB : PA { public override int P { get { return 2; } } }
class PC : PB { public override int P { get { return base.P + 10; } set { } } }
class P
{
    static void Main()
    {
        Console.WriteLine(new Part().Sum());
        Ev ev = new Ev(); EventHandler h = delegate { Console.Write(""!""); };
        ev.E += h; Ev.S += h; ev.Fire(); ev.E -= h; Console.WriteLine();
        Money m = new Money(3, 4), z = (Money)0; m++; int i = m + new Money(""xy"").C;
        Console.WriteLine(i + "" "" + (z ? ""t"" : ""f"") + "" "" + (m && z ? ""t"" : ""f""));
        Impl im = new Impl(); IA ia = im; ia.P = 8; ia.E += h;
        Console.WriteLine("" "" + ia.M() + ((IB)im).M() + ia.P + ia[4] + ((IG<string>)im).Get() + ((IG<int>)im).Get() + ((IB)new RB2()).M());
        Box<int> b = new Box<int>(); b.Add(1); b.Add(2); foreach (int x in b) Console.Write(x);
        Box<string>.IPeek pk = new Box<string>.Peeker(""pk""); Console.WriteLine(pk.Peek());
        CP cp = new CP(); AP ap = cp; ap.P = 4;
        Console.WriteLine(ap.P + "" "" + ap[""abc""] + "" "" + ap.F + cp.F + "" "" + ap.S());
        Console.WriteLine(Flags.C + "" "" + (int)Flags.D + "" "" + (Flags.A | Flags.B) + "" "" + new PC().P);
    }
}
");
                // With no /t option an executable is built, so m.cs needs its Main; the output is
                // compared untrimmed to the empty string, so a banner, a blank line or a single
                // warning fails.
                Assert.Equal("", run.Compile("/nologo", "m.cs"));
                // Traced: Sum is 1 + 3 = 4; E's add prints +, Fire calls h and S (!!), and remove
                // prints -. Money(3,4) is 7, m++ makes 8, and adding Money("xy").C 2 gives 10; z
                // is 0, so f, and m && z tests operator false on 8, then 8 & 0 is 0, so f. Adding
                // to ia.E prints e first, then 1, 2, 8, 40, s, 9 and RB2's 4. Setting P to 4
                // stores 8, the indexer gives 3*10, and F by static type gives 1 then 2. Flags.C
                // is 1|2 = 3, D is 4, and PC.P is 2 + 10.
                Assert.Equal("4\n+!!-\n10 f f\ne 12840s94\n12pk\n8 30 12 CPAP\nC 4 C 12\n", run.Mono("m.exe"));
            }
        }
    }
}
