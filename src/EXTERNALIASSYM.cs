using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// An extern alias: its own assembly id, the files in it and its root namespace view.
    /// </summary>
    internal class EXTERNALIASSYM : SYM
    {
        private int assemblyID;
        internal BitSet AssembliesBitset = new BitSet();
        internal List<INFILESYM> InFileList = new List<INFILESYM>();
        internal NSAIDSYM NsAidSym;

        internal int GetAssemblyID()
        {
            return assemblyID;
        }

        internal void SetAssemblyID(int aid)
        {
            assemblyID = aid;
        }
    }
}
