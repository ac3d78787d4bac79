/*
 * Severity levels a diagnostic can carry, from none to fatal.
 */
namespace Pelnorex
{
    internal enum ERRORKIND
    {
        NONE,
        WARNING,
        ERROR,
        FATAL,
    }
}
