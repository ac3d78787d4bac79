namespace Pelnorex
{
    internal class ALIASSYM : SYM
    {
        internal bool HasBeenBound;   // This alias has been bound in NameManager::BindUsingClauses
        internal bool IsExtern;   // This alias is a name from an extern alias
        internal SYM Sym;          // Represents a namespace or agg(could be a METHSYM or FIELDSYM as well)
        internal SYM DuplicatedSym; // Duplicated Symbol
        internal BASENODE ParseTreeNode;

        /// <summary>
        /// Both typed views share Sym; setting one replaces the other, and the getter returns null
        /// on a kind mismatch.
        /// </summary>
        internal NSAIDSYM NsAidSym
        {
            get
            {
                if (Sym == null)
                {
                    return null;
                }
                return Sym as NSAIDSYM;
            }
            set
            {
                Sym = value;
            }
        }

        internal AGGTYPESYM AggTypeSym
        {
            get
            {
                if (Sym == null)
                {
                    return null;
                }
                return Sym as AGGTYPESYM;
            }
            set
            {
                Sym = value;
            }
        }
    }
}
