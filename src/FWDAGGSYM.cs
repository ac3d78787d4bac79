namespace Pelnorex
{
    internal class FWDAGGSYM : SYM
    {
        protected AGGSYM aggResolve;    // resulting agg (when resolved)
        protected MODULESYM moduleBreak;// module with definition chain cycle
        protected uint tokenBreak;      // token with chain cycle
        protected bool isCycle;         // there was a cycle
        protected bool isResolving;     // resolution in progress

        // Public data.
        internal int TypeParamsCount;   // number of type parameters in the agg

        // Unresolved AGGSYMs created in a module contain the type ref used the
        // create them.

        // For imported types.
        internal int ImportedToken;     // typeRef token or typeDef token
        internal MODULESYM Module;      // parent of the typeRef/typeDef

        // For typeRef we need its parent, the assembly token.
        internal uint AssemblyRefToken; // the token of the assembly defining the type

        internal INFILESYM InFileSym;

        
        internal MODULESYM ModuleBreak
        {
            get { return moduleBreak; }
        }

        internal uint AssemblyRefBreak
        {
            get { return tokenBreak; }
        }

        internal bool IsCycle
        {
            get { return isCycle; }
        }

        protected void Resolve(COMPILER compiler)
        {
        }

        /// <summary>
        /// Calls Resolve only while nothing is resolved and no cycle break has been recorded;
        /// Resolve does nothing here, so this can return null.
        /// </summary>
        internal AGGSYM GetAgg(COMPILER compiler)
        {
            if (aggResolve == null && moduleBreak == null)
            {
                Resolve(compiler);
            }
            return aggResolve;
        }

        /// <summary>
        /// Extern ids compare against the module id, not the file's alias set.
        /// </summary>
        internal bool InAlias(int aid)
        {
            if (aid < UAIDConstants.ExternStart)
            {
                return InFileSym.InAlias(aid);
            }
            else
            {
                return aid == Module.GetModuleID();
            }
        }
    }
}
