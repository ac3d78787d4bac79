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
        private List<object[]> win32Resources;

        internal AssemblyBuilder AssemblyBuilder;
        internal AssemblyName AssemblyName;
        internal CModuleBuilderEx ManifestModuleBuilderEx;
        internal List<CModuleBuilderEx> ModuleBuilderExList = new List<CModuleBuilderEx>();
        internal PEFileKinds FileKind = PEFileKinds.Dll;
        internal PortableExecutableKinds PEKind = PortableExecutableKinds.ILOnly;
        internal ImageFileMachine Machine = ImageFileMachine.I386;
        internal bool EmitDebugInfo;
        internal List<Type> TypeForwarders = new List<Type>();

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
                    if (options != null && (!SetSigningOptions(options, initialAttrs, out excp) || options.KeyFile == null && (excp = initialAttrs.KeyFileError) != null))
                    {
                        controller.Compiler.Error(CSCERRID.ERR_CryptoFailed, new ErrArg(fi != null ? fi.Name : name), new ErrArg(excp.Message));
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
        /// An added module joins the runtime's loaded modules, which Save writes to the file and
        /// exported type tables.
        /// </summary>
        internal void AddModule(Module module)
        {
            FieldInfo field = typeof(AssemblyBuilder).GetField("loaded_modules", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(AssemblyBuilder, new List<Module>((Module[])field.GetValue(AssemblyBuilder) ?? new Module[0]) { module }.ToArray());
        }

        /// <summary>
        /// Attributes given before the assembly is defined are kept and applied when it is; those
        /// of a type of this compilation (late) are kept until Save, as the runtime reads them back
        /// at once and cannot before their type is created.
        /// </summary>
        internal void SetCustomAttribute(CustomAttributeBuilder caBuilder, bool late = false)
        {
            // A module has no assembly row for them to be written on.
            if (caBuilder == null || (flags & AssemblyFlagsEnum.ModuleOnly) != 0)
            {
                return;
            }
            if (AssemblyBuilder == null || late)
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

        /// <summary>
        /// The entries of a /win32res file are kept for Save. Otherwise a version resource is made from the
        /// assembly attributes, with the /win32icon images (RT_ICON 3) and their directory
        /// (RT_GROUP_ICON 14, whose entries hold an id where the file holds an offset).
        /// </summary>
        internal void DefineUnmanagedEmbeddedResources(FileInfo fi, FileInfo icon)
        {
            if (AssemblyBuilder == null)
            {
                return;
            }
            FileInfo file = fi ?? icon;
            try
            {
                // A .res file starts with an empty entry of 32 bytes, an icon file with 0, 1.
                byte[] ico = file == null ? new byte[6] : File.ReadAllBytes(file.FullName);
                if (file != null && (ico.Length < 8 || (fi != null ? BitConverter.ToInt64(ico, 0) != 0x2000000000L : BitConverter.ToInt32(ico, 0) != 0x10000)))
                {
                    controller.Compiler.Error(CSCERRID.ERR_BadWin32Res, new ErrArg(file.FullName));
                    return;
                }
                if (fi != null)
                {
                    // Each entry: data size, header size, type, name, then version, flags, language, version and
                    // characteristics ending the header; the data follows, padded to 4 bytes like the header.
                    win32Resources = new List<object[]>();
                    for (int at = 32, p; at + 8 <= ico.Length && BitConverter.ToInt64(ico, at) != 0; at = (p + BitConverter.ToInt32(ico, at) + 3) & ~3)
                    {
                        p = at + 8;
                        object type = ResName(ico, ref p), name = ResName(ico, ref p);
                        byte[] data = new byte[BitConverter.ToInt32(ico, at)];
                        Array.Copy(ico, p = at + BitConverter.ToInt32(ico, at + 4), data, 0, data.Length);
                        win32Resources.Add(new object[] { type, name, (int)BitConverter.ToUInt16(ico, p - 10), data });
                    }
                    // The runtime's writer keeps ids only: Save writes the section again over an entry as long.
                    win32Resources.Sort((x, y) => ResourceOrder(x, y, 2));
                    AddUnmanagedResource(1, 1, Win32Resources(0));
                    return;
                }
                AssemblyBuilder.DefineVersionInfoResource();
                int count = BitConverter.ToUInt16(ico, 4);
                byte[] group = new byte[6 + 14 * count];
                Array.Copy(ico, group, 6);
                for (int i = 0; i < count; ++i)
                {
                    int entry = 6 + 16 * i;
                    Array.Copy(ico, entry, group, 6 + 14 * i, 12);
                    BitConverter.GetBytes((ushort)(i + 1)).CopyTo(group, 18 + 14 * i);
                    byte[] image = new byte[BitConverter.ToInt32(ico, entry + 8)];
                    Array.Copy(ico, BitConverter.ToInt32(ico, entry + 12), image, 0, image.Length);
                    AddUnmanagedResource(3, i + 1, image);
                }
                if (count > 0)
                {
                    AddUnmanagedResource(14, 1, group);
                }
            }
            catch (Exception ex)
            {
                controller.Compiler.Error(CSCERRID.ERR_CantOpenWin32Res, new ErrArg(file.FullName), new ErrArg(ex.Message));
            }
        }

        /// <summary>
        /// The runtime's writer keeps the Win32 resources as its Win32EncodedResource objects.
        /// </summary>
        private void AddUnmanagedResource(int type, int id, byte[] data)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type nameOrId = typeof(object).Assembly.GetType("System.Resources.NameOrId");
            object resource = Activator.CreateInstance(typeof(object).Assembly.GetType("System.Resources.Win32EncodedResource"), flags, null,
                new object[] { Activator.CreateInstance(nameOrId, flags, null, new object[] { type }, null), Activator.CreateInstance(nameOrId, flags, null, new object[] { id }, null), 0, data }, null);
            typeof(AssemblyBuilder).GetMethod("AddUnmanagedResource", flags).Invoke(AssemblyBuilder, new object[] { resource });
        }

        /// <summary>
        /// A type or name in a .res file: 0xFFFF and an id, or a string ending in 0.
        /// </summary>
        private static object ResName(byte[] b, ref int p)
        {
            int start = p;
            if (BitConverter.ToUInt16(b, p) == 0xFFFF)
            {
                p += 4;
                return (int)BitConverter.ToUInt16(b, start + 2);
            }
            while (BitConverter.ToUInt16(b, p) != 0)
            {
                p += 2;
            }
            p += 2;
            return System.Text.Encoding.Unicode.GetString(b, start, p - 2 - start);
        }

        /// <summary>
        /// Types, names and languages in order: names (by their characters) before ids.
        /// </summary>
        private static int ResourceOrder(object[] x, object[] y, int level)
        {
            int c = 0;
            for (int i = 0; i <= level && c == 0; ++i)
            {
                c = x[i] is string ? (y[i] is string ? string.CompareOrdinal((string)x[i], (string)y[i]) : -1) : y[i] is string ? 1 : ((int)x[i]).CompareTo((int)y[i]);
            }
            return c;
        }

        /// <summary>
        /// The .rsrc section, at the address rva, of the /win32res entries.
        /// </summary>
        private byte[] Win32Resources(int rva)
        {
            MemoryStream ms = new MemoryStream();
            WriteResourceDirectory(new BinaryWriter(ms), rva, 0, 0, win32Resources.Count);
            return ms.ToArray();
        }

        /// <summary>
        /// The directory of the types (level 0), names (1) or languages (2) of the entries from..to; after it,
        /// for each, its name string and its own directory, or its data entry and data.
        /// </summary>
        private void WriteResourceDirectory(BinaryWriter w, int rva, int level, int from, int to)
        {
            int start = (int)w.BaseStream.Position, named = 0;
            List<int> keys = new List<int>();
            for (int i = from; i < to; ++i)
            {
                if (i == from || ResourceOrder(win32Resources[i - 1], win32Resources[i], level) != 0)
                {
                    keys.Add(i);
                    named += win32Resources[i][level] is string ? 1 : 0;
                }
            }
            keys.Add(to);
            w.Write(new byte[12]);
            w.Write((ushort)named);
            w.Write((ushort)(keys.Count - 1 - named));
            w.Write(new byte[8 * keys.Count - 8]);
            for (int k = 0; k + 1 < keys.Count; ++k)
            {
                string name = win32Resources[keys[k]][level] as string;
                int key = name == null ? (int)win32Resources[keys[k]][level] : (int)w.BaseStream.Position | int.MinValue, at;
                if (name != null)
                {
                    w.Write((ushort)name.Length);
                    w.Write(System.Text.Encoding.Unicode.GetBytes(name));
                    w.Write(new byte[-(int)w.BaseStream.Position & 3]);
                }
                at = (int)w.BaseStream.Position;
                if (level < 2)
                {
                    WriteResourceDirectory(w, rva, level + 1, keys[k], keys[k + 1]);
                    at |= int.MinValue;
                }
                else
                {
                    byte[] data = (byte[])win32Resources[keys[k]][3];
                    w.Write(rva + at + 16);
                    w.Write(data.Length);
                    w.Write(0L);
                    w.Write(data);
                    w.Write(new byte[-data.Length & 3]);
                }
                int end = (int)w.BaseStream.Position;
                w.Seek(start + 16 + 8 * k, SeekOrigin.Begin);
                w.Write(key);
                w.Write(at);
                w.Seek(end, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Puts the /win32res entries in the place of the runtime's .rsrc section (see DefineUnmanagedEmbeddedResources).
        /// </summary>
        private void WriteWin32Resources(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            int pe = BitConverter.ToInt32(b, 0x3c), opt = pe + 24, sections = opt + BitConverter.ToUInt16(b, pe + 20), dir = opt + 112;
            int at = Position(b, sections, sections + 40 * BitConverter.ToUInt16(b, pe + 6), BitConverter.ToInt32(b, dir));
            byte[] rsrc = Win32Resources(BitConverter.ToInt32(b, dir));
            Array.Clear(b, at, BitConverter.ToInt32(b, dir + 4));
            rsrc.CopyTo(b, at);
            BitConverter.GetBytes(rsrc.Length).CopyTo(b, dir + 4);
            File.WriteAllBytes(path, b);
        }

        /// <summary>
        /// Writes the assembly and its modules; a failure is reported as CS0016.
        /// </summary>
        internal bool Save(ulong imageBase, uint fileAlignment, string pdbFileName)
        {
            if (AssemblyBuilder == null || fileInfo == null)
            {
                return false;
            }
            try
            {
                foreach (CustomAttributeBuilder cab in pendingAttributes)
                {
                    AssemblyBuilder.SetCustomAttribute(cab);
                }
                typeof(AssemblyBuilder).GetField("type_forwarders", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AssemblyBuilder, TypeForwarders.ToArray());
                bool wide = (PEKind & PortableExecutableKinds.PE32Plus) != 0;
                AssemblyBuilder.Save(fileInfo.Name, wide ? PortableExecutableKinds.ILOnly : PEKind, wide ? ImageFileMachine.I386 : Machine);
                if (win32Resources != null)
                {
                    WriteWin32Resources(fileInfo.FullName);
                }
                if (wide)
                {
                    WidenToPE32Plus(fileInfo.FullName);
                }
                if (imageBase != 0 || fileAlignment != 0)
                {
                    RebaseAndAlign(fileInfo.FullName, imageBase & ~0xFFFFUL, fileAlignment);
                }
                if (wide || imageBase != 0 || fileAlignment != 0 || win32Resources != null)
                {
                    Resign(fileInfo.FullName);
                }
                // The runtime writes the symbols beside the file; /pdb names them, in its own format.
                string mdb = EmitDebugInfo && pdbFileName != null ? Path.ChangeExtension(Path.GetFullPath(pdbFileName), ".mdb") : null;
                if (mdb != null && mdb != fileInfo.FullName + ".mdb")
                {
                    File.Delete(mdb);
                    File.Move(fileInfo.FullName + ".mdb", mdb);
                }
                return true;
            }
            catch (Exception ex)
            {
                controller.Compiler.Error(CSCERRID.ERR_OutputWriteFailed, new ErrArg(fileInfo.FullName), new ErrArg(ex.Message));
                return false;
            }
        }

        /// <summary>
        /// The runtime's writer makes only 32-bit images, so the optional header is rewritten as
        /// PE32+ (8-byte image base and stack and heap sizes, no base of data): 16 bytes longer,
        /// with the section table moved into the padding before the first section.
        /// </summary>
        private void WidenToPE32Plus(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            int pe = BitConverter.ToInt32(b, 0x3c), opt = pe + 24, tail = 132 + 40 * BitConverter.ToUInt16(b, pe + 6);
            if (opt + 108 + tail > BitConverter.ToInt32(b, opt + 60))
            {
                throw new NotSupportedException(PEKind.ToString());
            }
            byte[] wide = new byte[108 + tail];
            Array.Copy(b, opt, wide, 0, 24);
            Array.Copy(b, opt + 28, wide, 24, 4);
            Array.Copy(b, opt + 32, wide, 32, 40);
            for (int i = 0; i < 4; ++i)
            {
                Array.Copy(b, opt + 72 + 4 * i, wide, 72 + 8 * i, 4);
            }
            Array.Copy(b, opt + 92, wide, 108, tail);
            wide[0] = 0x0b;
            wide[1] = 0x02;
            wide.CopyTo(b, opt);
            BitConverter.GetBytes((ushort)Machine).CopyTo(b, pe + 4);
            BitConverter.GetBytes((ushort)240).CopyTo(b, pe + 20);
            BitConverter.GetBytes((ushort)(BitConverter.ToUInt16(b, pe + 22) & ~0x100 | 0x20)).CopyTo(b, pe + 22);
            File.WriteAllBytes(path, b);
        }

        /// <summary>
        /// The runtime's writer always uses the image base 0x400000 and the file alignment 512:
        /// /baseaddress moves the image base and the addresses in the relocation table with it,
        /// /filealign lays the sections out again in the file.
        /// </summary>
        private static void RebaseAndAlign(string path, ulong imageBase, uint align)
        {
            byte[] b = File.ReadAllBytes(path);
            int pe = BitConverter.ToInt32(b, 0x3c), opt = pe + 24, sections = opt + BitConverter.ToUInt16(b, pe + 20), end = sections + 40 * BitConverter.ToUInt16(b, pe + 6);
            bool wide = b[opt + 1] == 2;
            if (imageBase != 0)
            {
                ulong delta = imageBase - (wide ? BitConverter.ToUInt64(b, opt + 24) : BitConverter.ToUInt32(b, opt + 28));
                (wide ? BitConverter.GetBytes(imageBase) : BitConverter.GetBytes((uint)imageBase)).CopyTo(b, wide ? opt + 24 : opt + 28);
                int dir = opt + (wide ? 152 : 136), reloc = Position(b, sections, end, BitConverter.ToInt32(b, dir));
                for (int block = reloc, size; block < reloc + BitConverter.ToInt32(b, dir + 4); block += size)
                {
                    size = BitConverter.ToInt32(b, block + 4);
                    for (int e = block + 8; e < block + size; e += 2)
                    {
                        // The writer's entries are all 32-bit addresses (type 3); type 0 pads a block.
                        int entry = BitConverter.ToUInt16(b, e), at = Position(b, sections, end, BitConverter.ToInt32(b, block) + (entry & 0xfff));
                        if (entry >> 12 == 3)
                        {
                            BitConverter.GetBytes((uint)(BitConverter.ToUInt32(b, at) + delta)).CopyTo(b, at);
                        }
                    }
                }
            }
            if (align > BitConverter.ToUInt32(b, opt + 36))
            {
                int a = (int)align, headers = BitConverter.ToInt32(b, opt + 60), pos = (headers + a - 1) & -a;
                MemoryStream image = new MemoryStream();
                BitConverter.GetBytes(a).CopyTo(b, opt + 36);
                BitConverter.GetBytes(pos).CopyTo(b, opt + 60);
                for (int s = sections; s < end; s += 40)
                {
                    int size = BitConverter.ToInt32(b, s + 16);
                    image.Position = pos;
                    image.Write(b, BitConverter.ToInt32(b, s + 20), size);
                    BitConverter.GetBytes(pos).CopyTo(b, s + 20);
                    BitConverter.GetBytes((size + a - 1) & -a).CopyTo(b, s + 16);
                    pos += (size + a - 1) & -a;
                }
                image.SetLength(pos);
                image.Position = 0;
                image.Write(b, 0, headers);
                b = image.ToArray();
            }
            File.WriteAllBytes(path, b);
        }

        /// <summary>
        /// The file position of an address in the image, by the section table from sections to end.
        /// </summary>
        private static int Position(byte[] b, int sections, int end, int rva)
        {
            for (int s = sections; s < end; s += 40)
            {
                int va = BitConverter.ToInt32(b, s + 12);
                if (rva >= va && rva < va + BitConverter.ToInt32(b, s + 16))
                {
                    return rva - va + BitConverter.ToInt32(b, s + 20);
                }
            }
            return 0;
        }

        /// <summary>
        /// A header rewritten after Save is signed again with the key the runtime's writer signed with.
        /// </summary>
        private void Resign(string path)
        {
            object sn = typeof(AssemblyBuilder).GetField("sn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AssemblyBuilder);
            if (sn != null && (bool)sn.GetType().GetProperty("CanSign").GetValue(sn, null))
            {
                sn.GetType().GetMethod("Sign", new Type[] { typeof(string) }).Invoke(sn, new object[] { path });
            }
        }

        private void ReportError(Exception ex)
        {
            controller.Compiler.Error(ERRORKIND.ERROR, ex);
        }
    }
}
