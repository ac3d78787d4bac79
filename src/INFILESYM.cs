/*
 * Describes one compilation input: either a source file, or a metadata file loaded as an assembly
 * or a module. It also records which assembly IDs the input belongs to. Two bit sets control
 * visibility. One holds the aliases the file belongs to; SetAssemblyID and AddToAlias fill it, and
 * InAlias and UnionAliasFilter read it. The other holds the assemblies granted friend access;
 * AddInternalsVisibleTo fills it and InternalsVisibleTo reads it. The declared kind comes from
 * IsSource and the module flag, while what was actually loaded comes from the runtime type of the
 * attached metadata file.
 */
using System;
using System.IO;
using System.Reflection;

namespace Pelnorex
{
    /*
    *  INFILESYM - parent of generated ANAGGSYMs for .cs sources.
    *            - parent of imported aggregates from metadata files
    */
    internal class INFILESYM : PARENTSYM
    {
        protected FileInfo fileInfo; // the location on disk of the file when imported
        protected string searchName;    // to use when calling stricmp
        protected bool isModule;
        
        BitSet bitsetFilter = new BitSet();    // which assemblies the file is an alias in

        /// <summary>
        /// Starts at -1 until SetAssemblyID assigns an ID; GetAssemblyID returns it unchanged.
        /// </summary>
        int assemblyID = -1;

        internal bool HasGlobalAttr;   // true when has an global attribute
        internal bool IsDefined;
        internal bool AreConstsEvaled;
        internal bool IsBaseClassLibrary;
        internal bool HasModuleCLSAttribute;    // file has module-wide CLSAttribute
        internal bool TooManyLineReported;
        /// <summary>
        /// Starts true; setting IsModule or IsAssembly to true clears it.
        /// </summary>
        internal bool IsSource = true; // not metadata
        internal bool FriendAccessUsed;

        BitSet bitsetFriend = new BitSet();    // a list of friend access assembly ids

        internal NSDECLSYM RootNsDeclSym;

        protected CMetadataFile metadataFile;
        internal CMetadataFile MetadataFile { get { return metadataFile; } }


        internal int CScope;            // namespace scope number
        internal int LocalAssemblyID;
        internal MODULESYM ManifestModuleSym;
        internal NAMESPACENODE NamespaceNode;
        internal CSourceData SourceData;
        
        internal FileInfo FileInfo
        {
            get { return fileInfo; }
        }

        internal void SetFileInfo(FileInfo fi)
        {
            fileInfo = fi;
            // SearchName therefore holds a lowercased form of the full path.
            searchName = fileInfo.FullName.ToLower();
        }

        internal override string Name
        {
            get
            {
                // Files without disk information fall back to the symbol's own name, and FullName
                // below does the same.
                if (fileInfo == null)
                {
                    return base.Name;
                }
                else
                {
                    return fileInfo.Name;
                }
            }
        }

        internal string FullName
        {
            get
            {
                if (fileInfo == null)
                {
                    return Name;
                }
                else
                {
                    return fileInfo.FullName;
                }
            }
        }


        internal override string SearchName
        {
            get { return searchName; }
        }
        internal bool IsModule
        {
            // A module is a metadata file with the module flag set, and an assembly is a metadata
            // file with it clear, so a source file counts as neither.
            get { return !IsSource && isModule; }
            set
            {
                // Assigning false changes nothing; assigning true also marks the file as not
                // source.
                if (value)
                {
                    isModule = true;
                    IsSource = false;
                }
            }
        }

        internal bool IsAssembly
        {
            get { return !IsSource && !isModule; }
            set
            {
                if (value)
                {
                    isModule = false;
                    IsSource = false;
                }
            }
        }

        internal void SetMetadataFile(CMetadataFile md)
        {
            metadataFile = md;
        }

        /// <summary>
        /// These checks look at the runtime type of the attached metadata object, not at the
        /// IsModule or IsAssembly flags, so a file can be flagged as a module before anything is
        /// loaded.
        /// </summary>
        internal bool IsModuleLoaded
        {
            get { return metadataFile is CModuleEx; }
        }

        internal CModuleEx ModuleEx
        {
            get { return metadataFile as CModuleEx; }
        }

        internal bool IsAssemblyLoaded
        {
            get { return metadataFile is CAssemblyEx; }
        }

        internal CAssemblyEx AssemblyEx
        {
            get { return metadataFile as CAssemblyEx; }
        }

        internal bool IsMetadataLoaded
        {
            get { return IsAssemblyLoaded || IsModuleLoaded; }
        }

        internal string AssemblyNameString
        {
            get
            {
                if (metadataFile == null)
                {
                    return null;
                }
                return metadataFile.AssemblyNameString;
            }
        }

        internal AssemblyName AssemblyNameInstance
        {
            get
            {
                if (metadataFile == null)
                {
                    return null;
                }
                return metadataFile.AssemblyNameObject;
            }
        }


        internal System.Version AssemblyVersion
        {
            get
            {
                // Only an assembly object carries a version, so modules and files with nothing
                // loaded give null.
                if (metadataFile is CAssemblyEx)
                {
                    return (metadataFile as CAssemblyEx).AssemblyVersion;
                        
                }
                return null;
            }
        }

        internal string GetFileName(bool fullPath)
        {
            if (fileInfo != null)
            {
                if (!fullPath)
                {
                    return fileInfo.Name;
                }
                else
                {
                    return fileInfo.FullName;
                }
            }
            return null;
        }

        internal int GetAssemblyID()
        {
            return assemblyID;
        }

        internal void SetAssemblyID(int aid)
        {
            // Recording an ID also puts the file in that alias, and the primary ID adds the global
            // alias too, so InAlias(UAIDConstants.Global) becomes true for that file.
            assemblyID = aid;
            bitsetFilter.SetBit(aid);
            if (aid == UAIDConstants.Primary)
            {
                bitsetFilter.SetBit(UAIDConstants.Global);
            }
        }

        internal void AddInternalsVisibleTo(int aid)
        {
            bitsetFriend.SetBit(aid);
        }

        /// <summary>
        /// A grant found marks the friend access used, so its name and key get checked.
        /// </summary>
        internal bool InternalsVisibleTo(int aid)
        {
            // The assignment sits after the bit test, so it runs only when the grant exists;
            // because it evaluates to true, the result still equals the test.
            return bitsetFriend.TestBit(aid) && (FriendAccessUsed = true);
        }

        internal void AddToAlias(int aid)
        {
            bitsetFilter.SetBit(aid);
        }

        internal bool InAlias(int aid)
        {
            return bitsetFilter.TestBit(aid);
        }

        internal void UnionAliasFilter(BitSet bsetDst)
        {
            bsetDst.Union(bitsetFilter);
        }

        internal INFILESYM NextInFileSym()
        {
            // Scans forward through later siblings, skips symbols of other kinds, and returns null
            // at the end of the chain.
            for (SYM psym = NextSym; psym != null; psym = psym.NextSym)
            {
                if (psym.IsINFILESYM)
                {
                    return psym as INFILESYM;
                }
            }
            return null;
        }

        internal OUTFILESYM GetOutFileSym()
        {
            if (ParentSym != null)
            {
                if (ParentSym is OUTFILESYM)
                {
                    return (OUTFILESYM)ParentSym;
                }
                // An input file nested under another input file takes that outer file's output
                // file, recursing as deep as the nesting goes; any other parent gives null.
                if (ParentSym is INFILESYM)
                {
                    return ((INFILESYM)ParentSym).GetOutFileSym();
                }
            }
            return null;
        }

        internal bool IsSymbolDefined(string symbol)
        {
            return SourceData.Module.IsSymbolDefined(symbol);
        }

        internal int CompareVersions(INFILESYM infile2)
        {
            // A missing other file ranks this one higher (1); otherwise the sign follows
            // System.Version.CompareTo and is positive when this file's version is newer.
            if (infile2 == null)
            {
                return 1;
            }
            else
            {
                return AssemblyVersion.CompareTo(infile2.AssemblyVersion);
            }

        }
    }
}
