using System;
using System.Reflection;

namespace Pelnorex
{
    /// <summary>
    /// The assembly linker: binds the manifest output to its PE kind and checks its signing
    /// before it is written. System.Reflection.Emit writes the manifest itself. Its diagnostics
    /// are the AL messages of ALErrorInfoManager, given as CS ones.
    /// </summary>
    internal class CAsmLink
    {
        private static readonly ALErrorInfoManager errorInfo = new ALErrorInfoManager();

        private CController controller;
        private CAssemblyBuilderEx assemblyBuilderEx;

        internal CAsmLink(CController cntr)
        {
            controller = cntr;
        }

        internal bool Init()
        {
            assemblyBuilderEx = null;
            return true;
        }

        internal bool SetAssemblyFile(CAssemblyBuilderEx asmBuilderEx)
        {
            if (asmBuilderEx == null || asmBuilderEx.AssemblyBuilder == null)
            {
                return false;
            }
            assemblyBuilderEx = asmBuilderEx;
            return true;
        }

        internal void SetPEKind(PortableExecutableKinds peKind, ImageFileMachine machine)
        {
            if (assemblyBuilderEx != null)
            {
                assemblyBuilderEx.PEKind = peKind;
                assemblyBuilderEx.Machine = machine;
            }
        }

        /// <summary>
        /// Only a module whose metadata was read can be linked in.
        /// </summary>
        internal bool AddImport(INFILESYM infile)
        {
            return infile.IsModuleLoaded;
        }

        internal bool EmitInternalExportedTypes()
        {
            return assemblyBuilderEx != null;
        }

        /// <summary>
        /// Checks the signing request: delay signing needs a key, and full signing needs the
        /// private key.
        /// </summary>
        internal bool PreCloseAssembly(uint assemblyID)
        {
            if (assemblyBuilderEx == null)
            {
                return false;
            }
            CAssemblyInitialAttributes attrs = controller.Compiler.AssemblyInitialAttributes;
            if (attrs == null)
            {
                return true;
            }
            if (attrs.DelaySign && attrs.KeyBlob == null && attrs.KeyName == null)
            {
                controller.Compiler.Error(CSCERRID.WRN_ALinkWarn, new ErrArg(CResources.GetString(errorInfo.GetResourceNumber(ALERRID.WRN_DelaySignWithNoKey))));
            }
            if (!attrs.DelaySign && attrs.KeyBlob != null && (attrs.KeyBlob.Length == 0 || attrs.KeyBlob[0] != 0x07))
            {
                controller.Compiler.Error(CSCERRID.ERR_CryptoFailed, new ErrArg(assemblyBuilderEx.FileInfo != null ? assemblyBuilderEx.FileInfo.Name : attrs.KeyFile),
                    new ErrArg(string.Format(CResources.GetString(errorInfo.GetResourceNumber(ALERRID.ERR_NeedPrivateKey)), attrs.KeyFile)));
            }
            return true;
        }

        internal bool CloseAssembly(uint assemblyID)
        {
            // A module-only build has no assembly to close.
            assemblyBuilderEx = null;
            return true;
        }
    }
}
