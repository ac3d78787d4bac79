using System;

namespace Pelnorex
{
    // Thrown where the program reaches a state its own logic rules out.
    internal class LogicError : Exception
    {
        internal LogicError(string where) : base("Internal logic error in " + where) { }
    }
}
