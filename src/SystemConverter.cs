namespace Pelnorex
{
    /// <summary>
    /// Converters for List.ConvertAll between type symbol kinds.
    /// </summary>
    internal static class SystemConverter
    {
        internal static AGGTYPESYM TypeSymToAggTypeSym(TYPESYM typeSym)
        {
            return typeSym as AGGTYPESYM;
        }

        internal static TYPESYM AggTypeSymToTypeSym(AGGTYPESYM aggTypeSym)
        {
            return aggTypeSym;
        }
    }
}
