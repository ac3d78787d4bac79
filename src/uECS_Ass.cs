/*
 * Keeps metadata for loaded files and the types they declare. CNameToTypeDictionary maps a parent
 * symbol plus a type name to a chain of TypeInfo entries, so several types sharing that pair are
 * kept in the order they were added. CMetadataFile is the base for one such file: it holds the
 * controller, file, linker, an attribute list and its own name-to-type table, with virtual hooks
 * that return null until overridden. CMetadataFileSet indexes files by Name, and CAssemblySet
 * builds or reuses CAssemblyEx entries from an Assembly or a file path.
 */
using System;
using System.Collections.Generic;

using System.Reflection.Emit;
using System.Reflection;

using System.IO;

namespace Pelnorex
{
    static class AssemblyUtil
    {
        internal const System.UInt32 AssemblyIsUBM = 0x20000000;
        internal static byte[] MscorlibPublicKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        internal static byte[] MscorlibToken = { 0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89 };
    };

    ////////////////////////////////////////////////////////////////
    // Metadata
    internal class CNameToTypeDictionary
    {
        /// <summary>
        /// Lookup key pairing a parent symbol with a type name; a null parent is allowed, but a
        /// null name makes the key equal to nothing, not even itself.
        /// </summary>
        internal class Key
        {
            internal SYM parentSym;
            internal String typeName;
            internal Key(SYM parent, String name)
            {
                this.parentSym = parent;
                this.typeName = name;
            }
            public override Boolean Equals(Object obj)
            {
                Key other;
                other = obj as Key;
                if (other == null) return false;

                if (this.typeName == null || other.typeName == null)
                    return false;
                return (this.typeName == other.typeName) && (this.parentSym == other.parentSym);
            }

            public override int GetHashCode()
            {
                int hashCode;
                // Combines both hashes with XOR, treating a null part as 0, then clears the sign
                // bit so the result is never negative; for example, a combined value of -1 becomes
                // 0x7FFFFFFF.
                hashCode = (typeName != null ? typeName.GetHashCode() : 0);
                hashCode = hashCode ^ (parentSym != null ? parentSym.GetHashCode() : 0);
                hashCode = hashCode & 0x7FFFFFFF;
                return hashCode;
            }
        }
        /// <summary>
        /// One type registered under a key; Next links further types added under the same key,
        /// forming a chain whose head is the value stored in the dictionary.
        /// </summary>
        internal class TypeInfo
        {
            internal Type Type;
            internal SYM Sym;
            internal TypeInfo Next;
            internal TypeInfo(Type type)
            {
                Type = type;
            }

            /// <summary>
            /// True once a symbol has been assigned to Sym.
            /// </summary>
            internal Boolean Imported
            {
                get { return (Sym != null); }
            }
        }

        internal Dictionary<Key, TypeInfo> TypeDictionary
        {
            get { return this.typeDictionary; }
        }
        internal void Clear() { typeDictionary.Clear(); }
        /// <summary>
        /// Registers a type under parent and name; null or empty names are ignored, because such
        /// keys could never match on lookup. A repeated key does not replace the earlier entry: the
        /// new TypeInfo is appended at the tail of the chain, so the head returned by Find stays
        /// the first type added.
        /// </summary>
        internal void Add(SYM parent, String name, Type type)
        {
            Key key;
            TypeInfo typeInfo;

            if (String.IsNullOrEmpty(name))
                return;

            key = new Key(parent, name);
            typeInfo = null;
            try {
                if (typeDictionary.TryGetValue(key, out typeInfo) == false) {
                    typeDictionary.Add(key, new TypeInfo(type));
                } else {
                    while (typeInfo.Next != null)
                        typeInfo = typeInfo.Next;
                    typeInfo.Next = new TypeInfo(type);
                }
            } catch (System.ArgumentException) { }
        }
        /// <summary>
        /// Returns the head of the chain for the key, or null for an empty name or an unknown key;
        /// callers follow Next to reach later types with the same key.
        /// </summary>
        internal TypeInfo Find(SYM parent, String name)
        {
            Key key;
            TypeInfo ret;

            if (String.IsNullOrEmpty(name))
                return null;

            key = new Key(parent, name);
            ret = null;
            try {
                if (typeDictionary.TryGetValue(key, out ret))
                    return ret;
            } catch (System.ArgumentException) { }
            return null;
        }

        private Dictionary<Key, TypeInfo> typeDictionary = new Dictionary<Key, TypeInfo>();
    };


    // base classes for metadata
    internal abstract class CMetadataFile
    {
        protected CController controller;
        internal CController Controller { get { return this.controller; } }

        protected String name;   // no extension name
        internal virtual String Name { get { return this.name; } }

        protected FileInfo fileInfo;
        internal FileInfo FileInfo { get { return this.fileInfo; } }
        internal virtual String FileName
        {
            get
            {
                if (this.fileInfo == null)
                    return null;
                else
                    return this.fileInfo.Name;
            }
        }
        internal virtual String FileFullName
        {
            get
            {
                if (this.fileInfo == null)
                    return null;
                else
                    return this.fileInfo.FullName;
            }
        }


        /// <summary>
        /// Derived classes supply these; the base reports no assembly name.
        /// </summary>
        internal virtual String AssemblyNameString { get { return null; } }
        internal virtual AssemblyName AssemblyNameObject { get { return null; } }

        protected Boolean isDeclared;
        protected Boolean noMetaData;
        protected List<Attribute> customAttributeList = new List<Attribute>();
        internal List<Attribute> CustomAttributeList { get { return this.customAttributeList; } }
        internal Int32 CustomAttributeCount { get { return this.customAttributeList.Count; } }
        protected CNameToTypeDictionary nameToTypeDictionary = new CNameToTypeDictionary();
        internal CNameToTypeDictionary NameToTypeDictionary { get { return this.nameToTypeDictionary; } }
        protected CAsmLink linker;


        internal CMetadataFile(CController cntr)
        {
            this.controller = cntr;
        }


        /// <summary>
        /// Resets per-file state so the object can be reused; the controller given to the
        /// constructor is kept.
        /// </summary>
        internal virtual void Clear()
        {
            this.name = null;
            this.fileInfo = null;
            this.isDeclared = false;
            this.linker = null;
            this.customAttributeList.Clear();
            this.nameToTypeDictionary.Clear();
        }

        internal virtual void SetName(String str)
        {
            this.name = str;
        }

        internal virtual Boolean SetFile(FileInfo fi)
        {
            this.fileInfo = fi;
            return true;
        }

        internal void InitBase(CAsmLink linker)
        {
            this.linker = linker;
        }

        /// <summary>
        /// Sets the linker before the file, so an overriding SetFile can already rely on it; the
        /// base version reports success in every case.
        /// </summary>
        internal virtual Boolean Init(FileInfo fi, CAsmLink linker)
        {
            InitBase(linker);
            SetFile(fi);
            return true;
        }

        internal virtual Module[] GetModules() { return null; }

        internal virtual System.Object[] GetCustomAttributes(Boolean includeInherited) { return null; }
        /// <summary>
        /// Merges the attributes from GetCustomAttributes into attrList, skipping objects that are
        /// not Attribute and any equal to an entry already there, so a second call adds nothing
        /// new. Returns false only for a null list; with the base GetCustomAttributes, which
        /// returns null, it adds nothing and returns true.
        /// </summary>
        internal virtual Boolean ReadCustomAttributes(List<Attribute> attrList, Boolean includeInherited)
        {
            if(attrList == null)
                return false;

            System.Object[] obj;
            obj = GetCustomAttributes(includeInherited);
            if (obj == null || obj.Length == 0)
                return true;
            foreach (System.Object item in obj) {
                Attribute attr = item as Attribute;
                System.Object found = null;
                if (attr != null) {
                    // Linear scan using Attribute.Equals, costing one comparison per existing
                    // entry for each new attribute.
                    foreach (Attribute existing in attrList) {
                        if (attr.Equals(existing)) {
                            found = existing;
                            break;
                        }
                    }
                    if (found == null) {
                        attrList.Add(attr);
                    }
                }
            }
            return true;
        }
        internal virtual Boolean ReadCustomAttributes(Boolean includeInherited)
        {
            return ReadCustomAttributes(customAttributeList, includeInherited);
        }

        internal virtual Type GetType(String name) { return null; }
        internal virtual Type[] GetAllTypes() { return null; }
    }

    /// <summary>
    /// Files indexed by Name; the first file added under a name is kept, and later files with that
    /// name are dropped without notice.
    /// </summary>
    internal class CMetadataFileSet<MD> where MD : CMetadataFile
    {
        protected Dictionary<String, MD> metadataDictionary = new Dictionary<String, MD>();
        private void Clear() { metadataDictionary.Clear(); }
        internal virtual void Add(MD mdfile)
        {
            if (mdfile == null || String.IsNullOrEmpty(mdfile.Name))
                return;
            try {
                if (metadataDictionary.ContainsKey(mdfile.Name) == false) {
                    metadataDictionary.Add(mdfile.Name, mdfile);
                }
            } catch (System.ArgumentException) { }
        }
        /// <summary>
        /// Returns null for an empty name or for a name not present.
        /// </summary>
        internal virtual MD Get(String name)
        {
            MD result;
            if (String.IsNullOrEmpty(name))
                return null;
            result = null;
            try {
                if (metadataDictionary.TryGetValue(name, out result))
                    return result;
            } catch (System.ArgumentException) { }
            return null;
        }
    }

    internal class CAssemblySet : CMetadataFileSet<CAssemblyEx>
    {
        internal CAssemblyEx CreateInstance(CController cntr, Assembly asm)
        {
            CAssemblyEx newAsm;
            if (asm == null)
                return null;
            // The entry stored under the assembly's name is returned when it holds this assembly, so
            // repeated calls share one CAssemblyEx.
            newAsm = Get(asm.GetName().Name);
            if (newAsm != null && newAsm.Assembly == asm)
                return newAsm;
            // If an entry with the new object's Name is already stored, Add keeps that entry, so
            // the new object is returned without being stored.
            newAsm = new CAssemblyEx(cntr);
            newAsm.SetAssembly(asm);
            Add(newAsm);
            return newAsm;
        }

        /// <summary>
        /// Loads the file with the requested method, then reuses or creates the entry through the
        /// overload above; a failed load returns null, and the exception from LoadFrom is not
        /// passed on.
        /// </summary>
        internal CAssemblyEx CreateInstance(CController cntr, String fileName, CAssemblyEx.LoadMethod meth)
        {
            Exception ex;
            Assembly asm;

            asm = CAssemblyEx.LoadFrom(meth, fileName, out ex);
            if (asm == null)
                return null;
            return CreateInstance(cntr, asm);
        }
    }

}
