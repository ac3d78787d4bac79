using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// Finds symbols by parent and name. Symbols with the same name under the same parent are
    /// chained through NextSameNameSym in the order they were added. Unnamed symbols are not
    /// entered.
    /// </summary>
    internal class SymbolTable
    {
        private readonly Dictionary<(PARENTSYM, string), SYM> table = new Dictionary<(PARENTSYM, string), SYM>();

        internal void Add(SYM sym, PARENTSYM parent)
        {
            if (sym.Name == null)
            {
                return;
            }
            SYM first;
            if (!table.TryGetValue((parent, sym.Name), out first))
            {
                table.Add((parent, sym.Name), sym);
                return;
            }
            while (first.NextSameNameSym != null)
            {
                first = first.NextSameNameSym;
            }
            first.NextSameNameSym = sym;
        }

        internal SYM Lookup(string name, PARENTSYM parent, SYMBMASK mask)
        {
            SYM sym;
            if (name == null || !table.TryGetValue((parent, name), out sym))
            {
                return null;
            }
            return (sym.Mask & mask) != 0 ? sym : LookupNext(sym, mask);
        }

        internal static SYM LookupNext(SYM sym, SYMBMASK mask)
        {
            for (sym = sym.NextSameNameSym; sym != null; sym = sym.NextSameNameSym)
            {
                if ((sym.Mask & mask) != 0)
                {
                    return sym;
                }
            }
            return null;
        }

        internal void Clear()
        {
            table.Clear();
        }
    }
}
