/*
 * Represents one output file of the build and drives its emission through an assembly builder and
 * a module builder. Its input and resource file symbols sit in the inherited child list, and later
 * output files are found by walking the NextSym chain from this one. For a manifest target the
 * calls go in this order: BeginAssemblyOutputFile creates and initialises the assembly builder,
 * then DefineAssembly, then BeginModuleOutputFile or CreateManifestModuleBuilder, then
 * SetEntryPoint, and EndAssemblyOutputFile saves the image last. A target that is not a manifest
 * builds its module inside the assembly builder of another output file instead. Name and path
 * properties fall back to the base symbol name, or to null, until a FileInfo is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Pelnorex
{
    internal class OUTFILESYM : PARENTSYM
    {
        /// <summary>
        /// Replaced through the DefaultCodePage setter.
        /// </summary>
        internal Encoding DefaultEncoding = Encoding.Default;
        internal CharSet DefaultCharSet = CharSet.Ansi;
        /// <summary>
        /// Starts empty, and no member here replaces it, so HasNoPublicKeyToken reads Count without
        /// a null check.
        /// </summary>
        private List<byte> publicKeyToken = new List<byte>();
        /// <summary>
        /// Placeholder name: IsUnnamed treats a name equal to "*", or to "?", as having no name.
        /// </summary>
        internal const string ProvisionalFileName = "*";
        /// <summary>
        /// Written by SetModuleID and read back by GetModuleID.
        /// </summary>
        private int assemblyID;
        protected FileInfo fileInfo;
        protected CAssemblyBuilderEx assemblyBuilderEx;
        /// <summary>
        /// Merged with the flags passed to CreateAssemblyBuilderEx.
        /// </summary>
        internal AssemblyFlagsEnum AssemblyBuilderFlags;
        protected CModuleBuilderEx moduleBuilderEx;
        /// <summary>
        /// Decides IsExe, IsDLL, IsManifest and IsConsoleApp, and through IsManifest how
        /// BeginModuleOutputFile gets its module builder.
        /// </summary>
        internal TargetType Target;
        internal bool IsResource;
        internal bool HasMultiEntryPointsErrorReported;
        internal bool MakeResFile;
        internal bool HasSigningAttribute;
        /// <summary>
        /// ImageBaseAddress and FileAlignment are only used when EndAssemblyOutputFile passes them
        /// to Save.
        /// </summary>
        internal ulong ImageBaseAddress;
        internal uint FileAlignment;
        /// <summary>
        /// Both Win32 file infos are handed to DefineUnmanagedEmbeddedResources.
        /// </summary>
        internal FileInfo Win32ResourceFileInfo;
        internal FileInfo Win32IconFileInfo;
        internal AGGSYM GlobalClassSym;
        internal string EntryClassName;
        internal METHSYM EntryMethodSym;
        internal int FileID;
        internal int ModRefID;
        internal GLOBALATTRSYM AttributesSym;
        internal GLOBALATTRSYM LastAttributesSym;
        internal string ModuleName;
        internal string SimpleAssemblyName;
        internal int InputFileCount;
        internal METHSYM methodWithEmittedModuleInfo;
        internal string PDBFileName;

        internal OUTFILESYM()
        {
        }

        internal FileInfo FileInfo => this.fileInfo;

        internal void SetFileInfo(FileInfo fi) => this.fileInfo = fi;

        internal bool HasFileInfo => this.fileInfo != null;

        /// <summary>
        /// Until a FileInfo is set, this is the base symbol name, for example the provisional "*".
        /// </summary>
        internal override string Name => this.fileInfo == null ? base.Name : this.fileInfo.Name;

        internal string FullName => this.fileInfo == null ? null : this.fileInfo.FullName;

        internal string Directory => this.fileInfo == null ? null : this.fileInfo.Directory.FullName;

        internal CAssemblyBuilderEx AssemblyBuilderEx => this.assemblyBuilderEx;

        internal CModuleBuilderEx ModuleBuilderEx => this.moduleBuilderEx;

        internal bool IsExe => this.Target == TargetType.Exe || this.Target == TargetType.WinExe;

        internal bool IsDLL => this.Target == TargetType.Library;

        /// <summary>
        /// True for the exe, windows exe and library targets. Any other target gets its module from
        /// another output file's assembly builder.
        /// </summary>
        internal bool IsManifest => this.Target == TargetType.Exe || this.Target == TargetType.Library || this.Target == TargetType.WinExe;

        internal bool IsConsoleApp => this.Target == TargetType.Exe;

        internal int DefaultCodePage
        {
            get => this.DefaultEncoding.CodePage;
            // An unknown code page makes Encoding.GetEncoding throw, and DefaultEncoding then
            // keeps its old value.
            set => this.DefaultEncoding = Encoding.GetEncoding(value);
        }

        internal List<byte> PublicKeyToken => this.publicKeyToken;

        internal int PublicKeyTokenCount => this.publicKeyToken == null ? 0 : this.publicKeyToken.Count;

        internal bool HasNoPublicKeyToken => this.publicKeyToken.Count == 0;

        /// <summary>
        /// Requires at least one input file child. With none, FirstInFileSym returns null and the
        /// call on it throws. The value that call returns is not used.
        /// </summary>
        internal int GetModuleID()
        {
            this.FirstInFileSym().GetAssemblyID();
            return this.assemblyID;
        }

        internal void SetModuleID(int id) => this.assemblyID = id;

        /// <summary>
        /// Scans the child list from the head and returns the first input file symbol, skipping
        /// resource and other children.
        /// </summary>
        internal INFILESYM FirstInFileSym()
        {
            for (SYM sym = this.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                if (sym is INFILESYM infilesym)
                    return infilesym;
            }
            return null;
        }

        internal RESFILESYM FirstResourceFileSym()
        {
            for (SYM sym = this.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                if (sym.IsRESFILESYM)
                    return sym as RESFILESYM;
            }
            return null;
        }

        /// <summary>
        /// Walks the siblings that follow this symbol, not its children, so it only finds output
        /// files added after this one to the same parent.
        /// </summary>
        internal OUTFILESYM NextOutputFile()
        {
            for (SYM sym = this.NextSym; sym != null; sym = sym.NextSym)
            {
                if (sym.IsOUTFILESYM)
                    return sym as OUTFILESYM;
            }
            return null;
        }

        /// <summary>
        /// For example, a file named "?" or "*", or one with no FileInfo at all, counts as unnamed.
        /// </summary>
        internal bool IsUnnamed => this.fileInfo == null || string.IsNullOrEmpty(this.Name) || this.Name == "*" || this.Name == "?";

        internal bool AddModule(INFILESYM infileSym) => true;

        /// <summary>
        /// Returns false for a library, when no assembly builder exists yet, or when no entry
        /// method was chosen. Otherwise it returns the builder's own result. Call it after
        /// BeginAssemblyOutputFile.
        /// </summary>
        internal bool SetEntryPoint()
        {
            if (this.IsDLL || this.assemblyBuilderEx == null || this.EntryMethodSym == null)
                return false;
            return this.assemblyBuilderEx.SetEntryMethod(this.EntryMethodSym.MethodInfo);
        }

        internal bool BeginAssemblyOutputFile(COMPILER compiler)
        {
            // A second call leaves the existing builder alone and returns false.
            if (this.assemblyBuilderEx != null || compiler == null)
                return false;
            // AssemblyBuilderFlags is passed in and then ORed in again inside
            // CreateAssemblyBuilderEx, which gives the same flags.
            this.CreateAssemblyBuilderEx(compiler.Controller, this.AssemblyBuilderFlags, compiler.Linker);
            return this.AssemblyBuilderEx != null;
        }

        internal void EndAssemblyOutputFile(bool writeFile)
        {
            // With writeFile false, nothing is saved even when a builder exists.
            if (this.assemblyBuilderEx == null || !writeFile)
                return;
            this.AssemblyBuilderEx.Save(this.ImageBaseAddress, this.FileAlignment, this.PDBFileName);
        }

        /// <summary>
        /// A manifest file uses its own assembly builder, which BeginAssemblyOutputFile must
        /// already have created. Any other file gets a module named after its own file inside
        /// asmOutfileSym's builder. It returns false when that builder is missing.
        /// </summary>
        internal bool BeginModuleOutputFile(COMPILER compiler, OUTFILESYM asmOutfileSym)
        {
            if (this.IsManifest)
                this.moduleBuilderEx = this.assemblyBuilderEx.CreateManifestModuleBuilderEx();
            else if (asmOutfileSym.AssemblyBuilderEx == null)
                return false;
            else
                this.moduleBuilderEx = asmOutfileSym.assemblyBuilderEx.CreateModuleBuilderEx(this.fileInfo.Name, this.FileInfo);
            return this.ModuleBuilderEx != null;
        }

        internal CAssemblyBuilderEx CreateAssemblyBuilderEx(
          CController cntr,
          AssemblyFlagsEnum flags,
          CAsmLink linker)
        {
            // For example, caller flags A combined with stored flags B become A|B.
            flags |= this.AssemblyBuilderFlags;
            this.assemblyBuilderEx = new CAssemblyBuilderEx(cntr);
            // A failed Init leaves the field null, so callers test the returned builder, or
            // AssemblyBuilderEx, for null.
            if (!this.assemblyBuilderEx.Init(flags, linker))
                this.assemblyBuilderEx = null;
            return this.assemblyBuilderEx;
        }

        internal bool DefineAssembly(
          COptionManager options,
          CAssemblyInitialAttributes initialAttrs,
          PermissionSet requiredSet,
          PermissionSet optionalSet,
          PermissionSet refusedSet,
          out Exception excp)
        {
            // The assembly name is the file name without its extension, so "App.exe" gives "App".
            // The assembly builder must already exist, because it is used here without a null
            // check.
            return this.assemblyBuilderEx.DefineAssembly(Path.GetFileNameWithoutExtension(this.Name), this.fileInfo, System.Reflection.Emit.AssemblyBuilderAccess.RunAndSave, options, initialAttrs, requiredSet, optionalSet, refusedSet, out excp);
        }

        internal bool CreateManifestModuleBuilder()
        {
            // Same as the manifest branch of BeginModuleOutputFile, but with no check that the
            // assembly builder exists.
            this.moduleBuilderEx = this.assemblyBuilderEx.CreateManifestModuleBuilderEx();
            return this.moduleBuilderEx != null;
        }

        internal void DefineUnmanagedEmbeddedResource()
        {
            // Does nothing until an assembly builder exists.
            if (this.AssemblyBuilderEx == null)
                return;
            this.AssemblyBuilderEx.DefineUnmanagedEmbeddedResources(this.Win32ResourceFileInfo, this.Win32IconFileInfo);
        }
    }
}
