/*
 * Owns a singly linked chain of declarations, kept in the order they were added, with first and
 * last pointers so each append takes one step. Alias membership is passed on by symbol kind to the
 * namespace or aggregate implementation.
 */
namespace Pelnorex
{
    internal class BAGSYM : PARENTSYM
    {
        private DECLSYM firstDeclSym;
        private DECLSYM lastDeclSym;

        internal DECLSYM FirstDeclSym
        {
            get { return firstDeclSym; }
        }

        internal DECLSYM LastDeclSym
        {
            get { return lastDeclSym; }
        }

        internal BAGSYM ParentBagSym
        {
            get { return ParentSym as BAGSYM; }
        }

        internal void AddDeclSym(DECLSYM decl)
        {
            if (lastDeclSym == null)
            {
                firstDeclSym = lastDeclSym = decl;
            }
            else
            {
                lastDeclSym.NextDeclSym = decl;
                lastDeclSym = decl;
            }
            // The new tail's link is cleared, so the list ends at it.
            decl.NextDeclSym = null;
            decl.BagSym = this;

            // This runs after BagSym is assigned because BagNsSym reads it; the namespace then
            // widens its alias filter from the declaration's input file.
            if (decl.IsNSDECLSYM)
            {
                (decl as NSDECLSYM).BagNsSym.DeclAdded(decl as NSDECLSYM);
            }
        }

        internal bool InAlias(int aid)
        {
            switch (Kind)
            {
                case SYMKIND.NSSYM:
                    return (this as NSSYM).InAlias(aid);
                case SYMKIND.AGGSYM:
                    return (this as AGGSYM).InAlias(aid);
                // Bags of any other kind belong to no alias.
                default:
                    break;
            }
            return false;
        }

    }
}
