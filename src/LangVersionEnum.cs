namespace Pelnorex
{
    /// <summary>
    /// /langversion: Default (all features of this compiler), ECMA1 (ISO-1) or ECMA2 (ISO-2).
    /// </summary>
    internal enum LangVersionEnum
    {
        Default,
        ECMA1,
        ECMA2,
    }
}
