using System;
using System.IO;
using System.Reflection;

namespace Pelnorex
{
    /// <summary>
    /// A referenced assembly. It is loaded into the compiler's process (LoadFrom), so that its
    /// types can be used in the signatures and IL written through System.Reflection.Emit.
    /// </summary>
    internal class CAssemblyEx : CMetadataFile
    {
        internal enum LoadMethod
        {
            LoadFrom,
            ReflectionOnlyLoadFrom,
        }

        private Assembly assembly;

        internal CAssemblyEx(CController cntr) : base(cntr)
        {
        }

        internal Assembly Assembly => assembly;

        internal override string AssemblyNameString => assembly == null ? null : assembly.FullName;

        internal override AssemblyName AssemblyNameObject => assembly == null ? null : assembly.GetName();

        internal Version AssemblyVersion => assembly == null ? null : assembly.GetName().Version;

        /// <summary>
        /// Null when the file cannot be loaded; the reason comes back through excp.
        /// </summary>
        internal static Assembly LoadFrom(LoadMethod meth, string fileName, out Exception excp)
        {
            excp = null;
            try
            {
                return meth == LoadMethod.ReflectionOnlyLoadFrom ? Assembly.ReflectionOnlyLoadFrom(fileName) : Assembly.LoadFrom(fileName);
            }
            catch (Exception ex)
            {
                excp = ex;
                return null;
            }
        }

        internal void SetAssembly(Assembly asm)
        {
            assembly = asm;
            SetName(asm.GetName().Name);
            if (!asm.IsDynamic && !string.IsNullOrEmpty(asm.Location))
            {
                SetFile(new FileInfo(asm.Location));
            }
        }

        internal override Module[] GetModules()
        {
            return assembly == null ? null : assembly.GetModules();
        }

        internal override object[] GetCustomAttributes(bool includeInherited)
        {
            return assembly == null ? null : assembly.GetCustomAttributes(includeInherited);
        }

        internal override Type GetType(string name)
        {
            return assembly == null ? null : assembly.GetType(name, false);
        }

        /// <summary>
        /// Every type of the assembly; types that fail to load are left out.
        /// </summary>
        internal override Type[] GetAllTypes()
        {
            if (assembly == null)
            {
                return null;
            }
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return Array.FindAll(ex.Types, t => t != null);
            }
        }
    }
}
