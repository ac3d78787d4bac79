#define A
#undef B
using System;
class P
{
    static void Main()
    {
#if A && !B
        Console.WriteLine("A");
#elif B
        Console.WriteLine("B");
#else
        Console.WriteLine("none");
#endif
#region r
#if C
        Console.WriteLine("C");
#endif
#endregion
#line 100 "other.cs"
        Console.WriteLine("x");
#pragma warning disable 168
        int unused;
#pragma warning restore 168
    }
}
