/*
 * Gives a symbol a singly linked list of child symbols. The list is held as first and last
 * pointers, and each child links to the next through its own NextSym. Appending through
 * LastChildSym takes constant time, while removal walks from the head to find the predecessor.
 * Each child records its owner in ParentSym while it is linked, and OUTFILESYM and RESFILESYM walk
 * this list to find input and resource files.
 */
namespace Pelnorex
{
    internal class PARENTSYM : SYM
    {
        internal SYM FirstChildSym;
        internal SYM LastChildSym;

        internal void AddToChildList(SYM sym)
        {
            // An empty list is detected through LastChildSym, and sym then becomes both head and
            // tail.
            if (this.LastChildSym == null)
                this.FirstChildSym = this.LastChildSym = sym;
            else
            {
                // sym.NextSym is left as it is, so the appended symbol must not still be linked
                // into another list.
                this.LastChildSym.NextSym = sym;
                this.LastChildSym = sym;
            }
            sym.ParentSym = this;
        }

        internal bool RemoveFromChildList(SYM sym)
        {
            if (sym == this.FirstChildSym)
            {
                SYM firstChildSym = this.FirstChildSym;
                this.FirstChildSym = firstChildSym.NextSym;
                // Removing the only child empties the list, so both pointers end up null.
                if (this.LastChildSym == firstChildSym)
                    this.LastChildSym = null;
                // The removed symbol is fully unlinked, so it can be appended elsewhere later.
                firstChildSym.NextSym = null;
                firstChildSym.ParentSym = null;
                return true;
            }
            // The walk keeps a trailing pointer. For the list A→B→C, removing B sets A.NextSym to
            // C.
            SYM previousSym = this.FirstChildSym;
            for (SYM nextSym = this.FirstChildSym.NextSym; nextSym != null; nextSym = nextSym.NextSym)
            {
                if (nextSym == sym)
                {
                    previousSym.NextSym = nextSym.NextSym;
                    // Removing the tail moves LastChildSym back to its predecessor, so later
                    // appends still land at the end.
                    if (this.LastChildSym == nextSym)
                        this.LastChildSym = previousSym;
                    nextSym.NextSym = null;
                    nextSym.ParentSym = null;
                    return true;
                }
                previousSym = nextSym;
            }
            // False means sym was not a child, and the list is unchanged.
            return false;
        }

        internal void ClearChildList()
        {
            // The former children keep their NextSym and ParentSym links.
            this.FirstChildSym = null;
            this.LastChildSym = null;
        }

        /// <summary>
        /// Any other symbol kind is ignored. For a PARENTSYM, the same child chain is shared rather
        /// than copied.
        /// </summary>
        internal override void CopyFrom(SYM sym)
        {
            if (!(sym is PARENTSYM parentsym))
                return;
            base.CopyFrom(parentsym);
            this.FirstChildSym = parentsym.FirstChildSym;
            this.LastChildSym = parentsym.LastChildSym;
        }
    }
}
