namespace Pelnorex
{
    // State of one open #if or #region (CCREC.Flags).
    [System.Flags]
    internal enum CCStateFlags
    {
        NONE = 0,
        REGION = 1,     // a #region, not an #if
        ELSE = 2,       // #else seen
        TAKEN = 4,      // a branch was included, or the whole #if lies in skipped text
        SKIP = 8,       // the current branch is skipped
    }
}
