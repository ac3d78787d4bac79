namespace Pelnorex
{
    internal class UNRESAGGSYM : AGGSYM
    {
        internal MODULESYM ModuleRef;    // module we were referenced from
        internal uint TokenRef;          // token of the def we were referenced from
        internal CMetadataFile MetadataFile; // file we failed to open or read meta-data from.
        internal MODULESYM ModuleErr;    // module of the err we logged
        internal uint TokenErr;          // token of the err we logged
        internal bool SuppressError;     // don't report an error for this unreferenced import (we're producing a multi module assembly)

        /// <summary>
        /// Null when the failed metadata file is unknown.
        /// </summary>
        internal string AssemblyName
        {
            get 
            {
                if (MetadataFile == null)
                {
                    return null;
                }
                return MetadataFile.AssemblyNameString; 
            }
        }
    }
}
