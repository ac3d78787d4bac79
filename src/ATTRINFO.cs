namespace Pelnorex
{
    /// <summary>
    /// An attribute section on a type parameter, with the declaration it is bound in; HadError
    /// keeps a failed one from being bound (and reported) again.
    /// </summary>
    internal class ATTRINFO
    {
        internal BASENODE AttributeNode;
        internal PARENTSYM ContextSym;
        internal bool HadError;
    }
}
