using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;

namespace Pelnorex
{
    [Flags]
    internal enum AssemblyFlagsEnum
    {
        None = 0,
        NoRefHash = 0x01,
        NoDupTypeCheck = 0x02,
        DupeCheckTypeFwds = 0x04,
        ModuleOnly = 0x08,
    }

    /// <summary>
    /// The assembly being written: its AssemblyBuilder, its modules, entry point, resources and
    /// the PE kind it is saved with.
    /// </summary>
    internal class CAssemblyBuilderEx
    {
        private CController controller;
        private FileInfo fileInfo;
        private AssemblyFlagsEnum flags;
        private List<CustomAttributeBuilder> pendingAttributes = new List<CustomAttributeBuilder>();

        internal AssemblyBuilder AssemblyBuilder;
        internal AssemblyName AssemblyName;
        internal CModuleBuilderEx ManifestModuleBuilderEx;
        internal List<CModuleBuilderEx> ModuleBuilderExList = new List<CModuleBuilderEx>();
        internal PEFileKinds FileKind = PEFileKinds.Dll;
        internal PortableExecutableKinds PEKind = PortableExecutableKinds.ILOnly;
        internal ImageFileMachine Machine = ImageFileMachine.I386;
        internal bool EmitDebugInfo;

        internal CAssemblyBuilderEx(CController cntr)
        {
            controller = cntr;
        }

        internal FileInfo FileInfo => fileInfo;

        /// <summary>
        /// With AssemblyFlagsEnum.ModuleOnly the output is a module without a manifest
        /// (/target:module); this uses the runtime's AssemblyBuilder.IsModuleOnly.
        /// </summary>
        internal bool Init(AssemblyFlagsEnum flags, CAsmLink linker)
        {
            this.flags = flags;
            return linker != null;
        }

        internal bool DefineAssembly(
            string name,
            FileInfo fi,
            AssemblyBuilderAccess access,
            COptionManager options,
            CAssemblyInitialAttributes initialAttrs,
            PermissionSet requiredSet,
            PermissionSet optionalSet,
            PermissionSet refusedSet,
            out Exception excp)
        {
            excp = null;
            fileInfo = fi;
            EmitDebugInfo = options != null && options.GenerateDebugInfo;
            try
            {
                AssemblyName = new AssemblyName(name);
                if (initialAttrs != null)
                {
                    if (options != null && !SetSigningOptions(options, initialAttrs, out excp))
                    {
                        return false;
                    }
                    initialAttrs.SetTo(AssemblyName);
                }
                string dir = fi != null ? fi.DirectoryName : Directory.GetCurrentDirectory();
#pragma warning disable 618
                AssemblyBuilder = (requiredSet == null && optionalSet == null && refusedSet == null)
                    ? AppDomain.CurrentDomain.DefineDynamicAssembly(AssemblyName, access, dir)
                    : AppDomain.CurrentDomain.DefineDynamicAssembly(AssemblyName, access, dir, requiredSet, optionalSet, refusedSet);
#pragma warning restore 618
                if ((flags & AssemblyFlagsEnum.ModuleOnly) != 0)
                {
                    typeof(AssemblyBuilder).GetProperty("IsModuleOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AssemblyBuilder, true, null);
                }
                foreach (CustomAttributeBuilder cab in pendingAttributes)
                {
                    AssemblyBuilder.SetCustomAttribute(cab);
                }
                pendingAttributes.Clear();
                return true;
            }
            catch (Exception ex)
            {
                excp = ex;
                AssemblyBuilder = null;
                return false;
            }
        }

        /// <summary>
        /// /keyfile, /keycontainer and /delaysign take the place of the matching attributes.
        /// </summary>
        private static bool SetSigningOptions(COptionManager options, CAssemblyInitialAttributes attrs, out Exception excp)
        {
            excp = null;
            if (options.DelaySignSet)
            {
                attrs.SetDelaySign(options.DelaySign, out excp);
            }
            return (options.KeyContainer == null || attrs.SetKeyName(options.KeyContainer, out excp))
                && (options.KeyFile == null || attrs.SetKeyFile(options.KeyFile, out excp));
        }

        internal CModuleBuilderEx CreateManifestModuleBuilderEx()
        {
            if (ManifestModuleBuilderEx == null && AssemblyBuilder != null && fileInfo != null)
            {
                ManifestModuleBuilderEx = CreateModuleBuilderEx(fileInfo.Name, fileInfo);
            }
            return ManifestModuleBuilderEx;
        }

        internal CModuleBuilderEx CreateModuleBuilderEx(string name, FileInfo fi)
        {
            if (AssemblyBuilder == null || fi == null)
            {
                return null;
            }
            try
            {
                CModuleBuilderEx mod = new CModuleBuilderEx(this, AssemblyBuilder.DefineDynamicModule(name, fi.Name, EmitDebugInfo), fi);
                ModuleBuilderExList.Add(mod);
                return mod;
            }
            catch (Exception ex)
            {
                ReportError(ex);
                return null;
            }
        }

        /// <summary>
        /// Attributes given before the assembly is defined are kept and applied when it is.
        /// </summary>
        internal void SetCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            if (caBuilder == null)
            {
                return;
            }
            if (AssemblyBuilder == null)
            {
                pendingAttributes.Add(caBuilder);
                return;
            }
            try
            {
                AssemblyBuilder.SetCustomAttribute(caBuilder);
            }
            catch (ArgumentException ex)
            {
                ReportError(ex);
            }
        }

        internal bool SetEntryMethod(MethodInfo methodInfo)
        {
            if (AssemblyBuilder == null || methodInfo == null)
            {
                return false;
            }
            AssemblyBuilder.SetEntryPoint(methodInfo, FileKind == PEFileKinds.Dll ? PEFileKinds.ConsoleApplication : FileKind);
            return true;
        }

        /// <summary>
        /// Embeds the resource in the manifest module or links it as a file of the assembly.
        /// </summary>
        internal void AddResource(RESFILESYM resFile)
        {
            if (AssemblyBuilder == null || resFile == null)
            {
                return;
            }
            try
            {
                if (resFile.IsEmbedded)
                {
                    MemoryStream stream = new MemoryStream(File.ReadAllBytes(resFile.FullName));
                    CreateManifestModuleBuilderEx().ModuleBuilder.DefineManifestResource(resFile.LogicalName, stream, resFile.Accessibility);
                }
                else
                {
                    AssemblyBuilder.AddResourceFile(resFile.LogicalName, resFile.FileName, resFile.Accessibility);
                }
            }
            catch (Exception ex)
            {
                controller.Compiler.Error(CSCERRID.ERR_CantReadResource, new ErrArg(resFile.FullName), new ErrArg(ex.Message));
            }
        }

        internal void DefineUnmanagedEmbeddedResources(FileInfo fi)
        {
            if (AssemblyBuilder == null || fi == null)
            {
                return;
            }
            try
            {
                AssemblyBuilder.DefineUnmanagedResource(fi.FullName);
            }
            catch (Exception ex)
            {
                controller.Compiler.Error(CSCERRID.ERR_CantOpenWin32Res, new ErrArg(fi.FullName), new ErrArg(ex.Message));
            }
        }

        /// <summary>
        /// Writes the assembly and its modules; a failure is reported as CS0016.
        /// </summary>
        internal bool Save()
        {
            if (AssemblyBuilder == null || fileInfo == null)
            {
                return false;
            }
            try
            {
                AssemblyBuilder.Save(fileInfo.Name, PEKind, Machine);
                return true;
            }
            catch (Exception ex)
            {
                controller.Compiler.Error(CSCERRID.ERR_OutputWriteFailed, new ErrArg(fileInfo.FullName), new ErrArg(ex.Message));
                return false;
            }
        }

        private void ReportError(Exception ex)
        {
            controller.Compiler.Error(ERRORKIND.ERROR, ex);
        }
    }
}
