namespace Pelnorex
{
    /// <summary>
    /// The stages of a source file whose errors CSourceData keeps apart.
    /// </summary>
    internal enum ERRORCATEGORY
    {
        TOKENIZATION,
        TOPLEVELPARSE,
        INTERIORPARSE,
    }
}
