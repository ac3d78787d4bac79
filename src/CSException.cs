using System;

namespace Pelnorex
{
    /// <summary>
    /// Thrown after a fatal error has been reported, to end the compilation.
    /// </summary>
    internal class CSException : Exception
    {
        internal CSException() : base("Compilation stopped by a fatal error.")
        {
        }

        internal CSException(string message) : base(message)
        {
        }
    }
}
