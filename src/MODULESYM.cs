/*
 * Represents a metadata module under an input file, holding its reflection Module, its assembly
 * ID, its scope index and a list of type records. ModTypeInfo orders those records by root type
 * token first and type token second, and all four comparison operators follow that rule.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Pelnorex
{
    // root parent of INFILESYM's for metadata files
    internal class MODULESYM : PARENTSYM
    {
        protected Module module = null;

        private int assemblyID;
        private int scopeIndex;

        internal Module Module { get { return module; } }

        internal int Index { get { return scopeIndex; } }

        private List<ModTypeInfo> modTypeInfoList = new List<ModTypeInfo>();
        internal List<ModTypeInfo> ModTypeInfoList { get { return modTypeInfoList; } }
        internal int ModTypeInfoCount { get { return ModTypeInfoList.Count; } }


        internal void SetModule(Module mod)
        {
            module = mod;
        }

        internal int GetModuleID()
        {
            return assemblyID;
        }

        internal void SetModuleID(int id)
        {
            assemblyID = id;
        }

        /// <summary>
        /// Returns the parent input file, or null when the parent is of another kind.
        /// </summary>
        internal INFILESYM GetInputFile()
        {
            return ParentSym as INFILESYM;
        }

        /// <summary>
        /// Drops only the reflection module; the ID, scope index and type list stay as they were.
        /// </summary>
        internal void Clear()
        {
            module = null;
        }

        /// <summary>
        /// Only the scope index is stored; the assembly import argument is not kept.
        /// </summary>
        internal void Init(int iscope, CAssemblyEx metaimport)
        {
            scopeIndex = iscope;
        }

        internal CAssemblyEx GetAssemblyImport(COMPILER compiler)
        {
            return null;
        }

    }

    internal class ModTypeInfo
    {
        internal NSSYM NsSym;
        internal int RootTypeToken;
        internal int TypeToken;

        /// <summary>
        /// For example, records (5, 7) and (5, 9) tie on root token 5, so the type tokens decide
        /// and (5, 7) &lt; (5, 9) is true; (4, 99) &lt; (5, 1) is true from the root tokens alone.
        /// </summary>
        public static bool operator <(ModTypeInfo mti1, ModTypeInfo mti2)
        {
            return mti1.RootTypeToken < mti2.RootTypeToken
                || (mti1.RootTypeToken == mti2.RootTypeToken && mti1.TypeToken < mti2.TypeToken);
        }

        public static bool operator <=(ModTypeInfo mti1, ModTypeInfo mti2)
        {
            return mti1.RootTypeToken < mti2.RootTypeToken
                || (mti1.RootTypeToken == mti2.RootTypeToken && mti1.TypeToken <= mti2.TypeToken);
        }
        public static bool operator >(ModTypeInfo mti1, ModTypeInfo mti2)
        {
            return mti1.RootTypeToken > mti2.RootTypeToken
                || (mti1.RootTypeToken == mti2.RootTypeToken && mti1.TypeToken > mti2.TypeToken);
        }
        public static bool operator >=(ModTypeInfo mti1, ModTypeInfo mti2)
        {
            return mti1.RootTypeToken > mti2.RootTypeToken
                || (mti1.RootTypeToken == mti2.RootTypeToken && mti1.TypeToken >= mti2.TypeToken);
        }

    }
}
