using System;
using System.IO;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// A module of the assembly being built, with the file it is saved to.
    /// </summary>
    internal class CModuleBuilderEx
    {
        private bool globalsCreated;

        internal readonly CAssemblyBuilderEx AssemblyBuilderEx;
        internal readonly ModuleBuilder ModuleBuilder;
        internal readonly FileInfo FileInfo;

        internal CModuleBuilderEx(CAssemblyBuilderEx assemblyBuilderEx, ModuleBuilder moduleBuilder, FileInfo fileInfo)
        {
            AssemblyBuilderEx = assemblyBuilderEx;
            ModuleBuilder = moduleBuilder;
            FileInfo = fileInfo;
        }

        /// <summary>
        /// Completes the global (module-level) methods and fields; only the first call does work.
        /// </summary>
        internal void CreateGlobalFunctions()
        {
            if (!globalsCreated)
            {
                globalsCreated = true;
                ModuleBuilder.CreateGlobalFunctions();
            }
        }
    }
}
