using System.Diagnostics;

namespace Pelnorex
{
    /// <summary>
    /// Checks of the compiler's own invariants, active in debug builds.
    /// </summary>
    internal static class DebugUtil
    {
        internal static void VsFail(string message)
        {
            Debug.Fail(message);
        }

        internal static void VsVerify(bool condition, string message)
        {
            Debug.Assert(condition, message);
        }
    }
}
