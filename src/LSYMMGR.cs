namespace Pelnorex
{
    /// <summary>
    /// The symbols local to the method being compiled: scopes, locals, labels and caches.
    /// DestroyLocalSymbols forgets them all.
    /// </summary>
    internal class LSYMMGR
    {
        private readonly SymbolTable table = new SymbolTable();

        internal SYM CreateLocalSym(SYMKIND kind, string name, PARENTSYM parent)
        {
            SYM sym = BSYMMGR.NewSym(kind);
            sym.Name = name;
            if (parent != null)
            {
                parent.AddToChildList(sym);
            }
            table.Add(sym, parent);
            return sym;
        }

        internal SYM LookupLocalSym(string name, PARENTSYM parent, SYMBMASK mask)
        {
            return table.Lookup(name, parent, mask);
        }

        internal SYM LookupNextSym(SYM sym, SYMBMASK mask)
        {
            return SymbolTable.LookupNext(sym, mask);
        }

        internal void DestroyLocalSymbols()
        {
            table.Clear();
        }
    }
}
