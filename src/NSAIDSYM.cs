namespace Pelnorex
{
    // A namespace symbol related to an assembly: ns (namespace) id (assembly id)
    internal class NSAIDSYM : PARENTSYM
    {
        private int assemblyID;

        /// <summary>
        /// Null unless the parent is a namespace.
        /// </summary>
        internal NSSYM NamespaceSym
        {
            get
            {
                if (ParentSym == null)
                {
                    return null;
                }
                return ParentSym as NSSYM;
            }
        }


        internal int GetAssemblyID()
        {
            return assemblyID;
        }

        internal void SetAssemblyID(int id)
        {
            assemblyID = id;
        }
    }
}
