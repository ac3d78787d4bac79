using System.Collections.Generic;
using System.Reflection;

namespace Pelnorex
{
    /// <summary>
    /// A module added with /addmodule, and the aggregates imported from it. The runtime cannot
    /// load a module without its assembly, so such a module is never loaded here (the importer
    /// reports it); this holds what a loaded module would carry.
    /// </summary>
    internal class CModuleEx : CMetadataFile
    {
        internal Module Module;
        internal List<AGGSYM> AggSymList = new List<AGGSYM>();

        internal CModuleEx(CController cntr) : base(cntr)
        {
        }

        /// <summary>
        /// Merging a module image into an assembly being built is not possible through
        /// System.Reflection.Emit.
        /// </summary>
        internal bool SetImageToAssemblyBuilder(CAssemblyBuilderEx assemblyBuilderEx, bool replace)
        {
            return false;
        }

        internal void ReplaceReflectionInfo(AGGSYM aggSym)
        {
            if (Module != null && aggSym.Type != null)
            {
                aggSym.Type = Module.ResolveType(aggSym.Type.MetadataToken);
            }
        }
    }
}
