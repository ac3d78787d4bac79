using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// A module added with /addmodule, and the aggregates imported from it.
    /// </summary>
    internal class CModuleEx : CMetadataFile
    {
        internal Module Module;
        internal List<AGGSYM> AggSymList = new List<AGGSYM>();

        internal CModuleEx(CController cntr) : base(cntr)
        {
        }

        /// <summary>
        /// The runtime reads a module only through an assembly whose file table holds it: a stub
        /// assembly named like the output, so that references to the modules' types resolve to
        /// the output at run time, is written beside copies of the modules and loaded.
        /// </summary>
        internal static Assembly LoadModules(string asmName, List<string> paths, out Exception excp)
        {
            excp = null;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Directory.CreateDirectory(dir);
                AssemblyBuilder stub = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(asmName), AssemblyBuilderAccess.Save, dir);
                paths.ForEach(path => stub.DefineDynamicModule(Path.GetFileName(path), Path.GetFileName(path)));
                stub.Save("stub.dll");
                paths.ForEach(path => File.Copy(path, Path.Combine(dir, Path.GetFileName(path)), true));
                Assembly asm = Assembly.LoadFrom(Path.Combine(dir, "stub.dll"));
                Array.ForEach(asm.GetModules(), mod => mod.GetTypes());
                return asm;
            }
            catch (Exception ex)
            {
                // A file that is no module fails with an empty message.
                excp = ex.Message.Length > 0 ? ex : new BadImageFormatException();
                return null;
            }
            finally
            {
                // The output's file table hashes the copies when it is saved.
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(dir, true);
            }
        }

        internal override Module[] GetModules() => new Module[] { Module };

        internal override object[] GetCustomAttributes(bool includeInherited) => Module.GetCustomAttributes(includeInherited);

        internal override Type GetType(string name) => Module.GetType(name, false, false);

        internal override Type[] GetAllTypes() => Module.GetTypes();

        /// <summary>
        /// The module goes into the file table of the assembly being built.
        /// </summary>
        internal bool SetImageToAssemblyBuilder(CAssemblyBuilderEx assemblyBuilderEx, bool replace)
        {
            assemblyBuilderEx.AddModule(Module);
            return replace;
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
