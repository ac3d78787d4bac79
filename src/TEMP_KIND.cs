namespace Pelnorex
{
    /// <summary>
    /// What a temporary is for. SHORTLIVED temporaries are freed after use and reused; the others
    /// live until their scope ends.
    /// </summary>
    internal enum TEMP_KIND
    {
        SHORTLIVED,
        RETURN,
        LOCK,
        USING,
        DURABLE,
        FOREACH_GETENUM,
        FOREACH_ARRAY,
        FOREACH_ARRAYINDEX,
        FOREACH_ARRAYLIMIT,
        FIXED_STRING,
        SWITCH,
    }
}
