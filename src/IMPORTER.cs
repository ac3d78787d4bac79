using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Pelnorex
{
    /// <summary>
    /// Makes symbols of the types in referenced assemblies. ImportAllTypes loads each assembly
    /// and declares its namespaces; the types of a namespace become AGGSYMs when the namespace
    /// (or one name in it) is first looked up (LoadTypesInNsAid). An imported aggregate then
    /// goes through ResolveInheritance (base class and interfaces), DefineBounds (constraints of
    /// its type parameters) and DefineImportedType (its members). The System.Type and
    /// MemberInfo objects are kept on the symbols for the emitter.
    /// </summary>
    internal class IMPORTER
    {
        /// <summary>
        /// Every access level and both instance and static members, but only those declared on the
        /// type itself; inherited members are reached through the base aggregate, so they are never
        /// imported twice.
        /// </summary>
        private const BindingFlags DeclaredMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        private readonly COMPILER compiler;
        /// <summary>
        /// Wraps each assembly that OpenMetadataFile opens in the CAssemblyEx that its INFILESYM
        /// holds.
        /// </summary>
        private readonly CAssemblySet assemblySet = new CAssemblySet();
        /// <summary>
        /// One AGGSYM per runtime Type. DeclareType fills it before it declares nested types, and
        /// GetAggSym checks it first, so no Type is declared twice.
        /// </summary>
        private readonly Dictionary<Type, AGGSYM> typeToAgg = new Dictionary<Type, AGGSYM>();
        /// <summary>
        /// Referenced assemblies mapped to their files. ResolveReference answers from its keys, and
        /// GetAggSym uses it to decide between a normal aggregate and an UNRESAGGSYM.
        /// </summary>
        private readonly Dictionary<Assembly, INFILESYM> assemblyToFile = new Dictionary<Assembly, INFILESYM>();
        private readonly List<INFILESYM> opened = new List<INFILESYM>(); // the added modules share one assembly
        /// <summary>
        /// Built on the first call to OpenModule from every added module. While it stays null, each
        /// later module tries to load them again.
        /// </summary>
        private Assembly moduleStub;
        /// <summary>
        /// Placeholder files for assemblies that are not referenced, one per Assembly, made by
        /// GetUnresolvedFile.
        /// </summary>
        private readonly Dictionary<Assembly, INFILESYM> unresolvedFiles = new Dictionary<Assembly, INFILESYM>();
        /// <summary>
        /// Dynamic modules keyed by the simple name of an assembly that could not be found.
        /// DefineNestedMissingTypes swaps them out for a time and then puts them back.
        /// </summary>
        private readonly Dictionary<string, ModuleBuilder> standIns = new Dictionary<string, ModuleBuilder>();
        /// <summary>
        /// One namespace declaration per namespace and file pair; GetNsDecl creates the
        /// declarations of the parent namespaces first.
        /// </summary>
        private readonly Dictionary<(NSSYM, INFILESYM), NSDECLSYM> nsDecls = new Dictionary<(NSSYM, INFILESYM), NSDECLSYM>();

        internal IMPORTER(COMPILER compiler)
        {
            this.compiler = compiler;
        }

        private BSYMMGR SymMgr => compiler.MainSymbolManager;

        internal void Init()
        {
            // Term clears the lookups. Removing the handler before adding it leaves exactly one
            // subscription, however many times Init runs.
            Term();
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveReference;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveReference;
        }

        /// <summary>
        /// A referenced assembly asks for another one given with /reference (from another folder).
        /// </summary>
        private Assembly ResolveReference(object sender, ResolveEventArgs args)
        {
            // Only the simple name is compared, so the version, culture and key asked for are
            // ignored.
            string name = new AssemblyName(args.Name).Name;
            // The first referenced assembly whose simple name matches, ignoring case, is returned.
            foreach (Assembly asm in assemblyToFile.Keys)
            {
                if (string.Equals(asm.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return asm;
                }
            }
            // One that is not referenced is still read from the search path, so that the types
            // needing it are imported and their uses reported (CS0012).
            FileInfo file;
            Exception excp;
            // If loading from the search path fails, the call returns null, and that null is what
            // the event returns.
            if (COMPILER.SearchPathDual(compiler.GetSearchPath(), name + ".dll", out file))
            {
                return CAssemblyEx.LoadFrom(CAssemblyEx.LoadMethod.LoadFrom, file.FullName, out excp);
            }
            // One that cannot be found, needed by a referenced one, is stood in for by an empty
            // assembly of that name, given the types used (DefineMissingTypes).
            ModuleBuilder standIn;
            if (!standIns.TryGetValue(name, out standIn) && args.RequestingAssembly != null && assemblyToFile.ContainsKey(args.RequestingAssembly))
            {
                // The dynamic assembly takes the full requested name. The module and the
                // dictionary key use only the simple name.
                standIn = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(args.Name), AssemblyBuilderAccess.Run).DefineDynamicModule(name);
                standIns.Add(name, standIn);
            }
            return standIn == null ? null : standIn.Assembly;
        }

        internal void Term()
        {
            // Drops all lookup state for one compilation.
            typeToAgg.Clear();
            assemblyToFile.Clear();
            opened.Clear();
            unresolvedFiles.Clear();
            standIns.Clear();
            nsDecls.Clear();
        }

        //------------------------------------------------------------
        // Files and namespaces
        //------------------------------------------------------------

        /// <summary>
        /// Loads every referenced assembly and declares its namespaces, marking their types as
        /// not loaded yet. Files that cannot be read are reported.
        /// </summary>
        internal void ImportAllTypes()
        {
            // Computed before any file is opened, because OpenMetadataFile matches each
            // InternalsVisibleTo grant against this name.
            string outputName = GetOutputSimpleName();
            InFileIterator files = new InFileIterator();
            // Files that are already loaded are skipped. A file that fails to open has already
            // been reported and is left out of opened, so the later steps never see it.
            for (INFILESYM infile = files.Reset(SymMgr.MetadataFileRootSym); infile != null; infile = files.Next())
            {
                if (!infile.IsMetadataLoaded && OpenMetadataFile(infile, outputName))
                {
                    opened.Add(infile);
                }
            }
            // All are loaded before any types are read, since one may need another given later.
            opened.ForEach(DefineMissingTypes);
            opened.ForEach(DeclareNamespaces);
        }

        /// <summary>
        /// Each type that infile refers to in an assembly that cannot be found becomes an empty
        /// class of its stand-in (see ResolveReference), before any type of infile is read, so
        /// that the types and members using it are imported and their uses reported (CS0012).
        /// </summary>
        private void DefineMissingTypes(INFILESYM infile)
        {
            // Builders are collected here and created together at the end. A created type accepts
            // no more nested types.
            List<TypeBuilder> missing = new List<TypeBuilder>();
            foreach (Module mod in infile.MetadataFile.GetModules())
            {
                Dictionary<int, TypeBuilder> nested = new Dictionary<int, TypeBuilder>();
                // The loop ends only when ResolveType throws ArgumentException, which happens once
                // the token runs past the last row.
                for (int token = 0x01000001; ; ++token) // the TypeRef table
                {
                    try
                    {
                        // A reference that resolves needs nothing; only load failures are handled.
                        mod.ResolveType(token);
                    }
                    catch (ArgumentException)
                    {
                        break;
                    }
                    catch (TypeLoadException ex)
                    {
                        // The name of the assembly that failed is read from the exception's
                        // serialization data, where it is stored under TypeLoadAssemblyName.
                        SerializationInfo info = new SerializationInfo(typeof(TypeLoadException), new FormatterConverter());
                        ex.GetObjectData(info, new StreamingContext());
                        string asmName = info.GetString("TypeLoadAssemblyName");
                        ModuleBuilder standIn = null;
                        if (!string.IsNullOrEmpty(asmName) && standIns.TryGetValue(new AssemblyName(asmName).Name, out standIn) && standIn.GetType(ex.TypeName) != null)
                        {
                            // A second failure that names a type already defined may come from a
                            // type nested in it, so its token is kept. Plain repeats are kept as
                            // well; DefineNestedMissingTypes finds that they resolve and adds
                            // nothing for them.
                            if (standIn.GetType(ex.TypeName) is TypeBuilder) // a nested type gives the error of its outer type
                            {
                                nested[token] = standIn.GetType(ex.TypeName) as TypeBuilder;
                            }
                        }
                        else if (standIn != null)
                        {
                            TypeBuilder tb = standIn.DefineType(ex.TypeName, TypeAttributes.Public);
                            // The arity comes from the suffix after the last backtick. For
                            // example, "Map`2" gets two generic parameters, both named "T".
                            int tick = ex.TypeName.LastIndexOf('`');
                            if (tick > 0)
                            {
                                tb.DefineGenericParameters(Array.ConvertAll(new string[int.Parse(ex.TypeName.Substring(tick + 1))], s => "T"));
                            }
                            missing.Add(tb);
                        }
                    }
                }
                // Only modules with possible nested references pay for a second load.
                if (nested.Count > 0)
                {
                    DefineNestedMissingTypes(mod, nested, missing);
                }
            }
            // Made only now: a reference to a nested type gives the error of its outer type, and
            // Mono would warn of one not found in an outer type already made.
            missing.ForEach(tb => tb.CreateType());
        }

        /// <summary>
        /// Mono names a missing nested type only once its outer type is made, which then takes no
        /// more nested types: so a copy of mod, its missing assemblies stood in anew by the outer
        /// types made, gives the names of the nested types, defined then in the outer types.
        /// </summary>
        private void DefineNestedMissingTypes(Module mod, Dictionary<int, TypeBuilder> nested, List<TypeBuilder> missing)
        {
            Dictionary<string, ModuleBuilder> kept = new Dictionary<string, ModuleBuilder>(standIns);
            foreach (string name in kept.Keys)
            {
                // A fresh dynamic assembly is made with the same identity for each name.
                // ResolveReference now returns it, because its name is found in standIns.
                standIns[name] = AppDomain.CurrentDomain.DefineDynamicAssembly(kept[name].Assembly.GetName(), AssemblyBuilderAccess.Run).DefineDynamicModule(name);
            }
            foreach (TypeBuilder outer in new HashSet<TypeBuilder>(nested.Values))
            {
                standIns[outer.Assembly.GetName().Name].DefineType(outer.FullName, TypeAttributes.Public).CreateType();
            }
            HashSet<string> named = new HashSet<string>();
            Module copy = Assembly.Load(File.ReadAllBytes(mod.FullyQualifiedName)).ManifestModule;
            foreach (KeyValuePair<int, TypeBuilder> pair in nested)
            {
                try
                {
                    // A token that resolves, such as a plain repeat of an outer type, throws
                    // nothing and adds nothing.
                    copy.ResolveType(pair.Key);
                }
                catch (TypeLoadException ex)
                {
                    // For example, tokens for Outer+A and Outer+A+B both report A, so A is defined
                    // in Outer only once.
                    if (named.Add(pair.Value.FullName + "+" + ex.TypeName)) // a type nested deeper gives the error of the one it is in
                    {
                        // The nested builder is appended after its outer type's builder, so the
                        // final CreateType pass makes the outer type first.
                        missing.Add(pair.Value.DefineNestedType(ex.TypeName, TypeAttributes.NestedPublic));
                    }
                }
            }
            foreach (string name in kept.Keys)
            {
                standIns[name] = kept[name];
            }
        }

        private bool OpenMetadataFile(INFILESYM infile, string outputName)
        {
            // Uses the full path when file information exists, otherwise the name as given.
            string path = infile.FileInfo != null ? infile.FileInfo.FullName : infile.Name;
            if (infile.IsModule)
            {
                return OpenModule(infile, path, outputName);
            }
            Exception excp;
            // On failure, asm is null and excp holds the cause, if any.
            Assembly asm = CAssemblyEx.LoadFrom(CAssemblyEx.LoadMethod.LoadFrom, path, out excp);
            if (asm == null)
            {
                // A module given as a reference gets its own error; every other failure is
                // reported as a file that cannot be opened, with an empty message when there is no
                // exception.
                if (excp is BadImageFormatException && IsModuleFile(path))
                {
                    compiler.Error(CSCERRID.ERR_ImportNonAssembly, new ErrArg(path));
                }
                else
                {
                    compiler.Error(CSCERRID.FTL_MetadataCantOpenFile, new ErrArg(path), new ErrArg(excp == null ? "" : excp.Message));
                }
                return false;
            }
            // Two reference files that load to the same Assembly are reported, and the second is
            // not opened.
            if (assemblyToFile.ContainsKey(asm))
            {
                compiler.Error(CSCERRID.ERR_DuplicateImport, new ErrArg(asm.FullName));
                return false;
            }
            CAssemblyEx assemblyEx = assemblySet.CreateInstance(compiler.Controller, asm);
            infile.SetMetadataFile(assemblyEx);
            assemblyToFile.Add(asm, infile);

            foreach (InternalsVisibleToAttribute friend in asm.GetCustomAttributes(typeof(InternalsVisibleToAttribute), false))
            {
                // Only the simple name of the grant is compared, so "Foo, PublicKey=..." is
                // matched as "Foo". The key is left to ConfirmMatchesThisAssembly.
                string friendName = friend.AssemblyName.Split(',')[0].Trim();
                // Without an output name, no grant is honoured.
                if (outputName != null && string.Equals(friendName, outputName, StringComparison.OrdinalIgnoreCase))
                {
                    // The file lets the primary assembly see its internals, and the full grant
                    // string is recorded for the later key check.
                    infile.AddInternalsVisibleTo(UAIDConstants.Primary);
                    compiler.RecordAssemblyRefToOutput(friend.AssemblyName, infile, true);
                }
            }
            return true;
        }

        /// <summary>
        /// The added modules are loaded together when the first is opened (CModuleEx.LoadModules).
        /// </summary>
        private bool OpenModule(INFILESYM infile, string path, string outputName)
        {
            try
            {
                // GetAssemblyName succeeds only for a file with a manifest, so success means an
                // assembly was passed as a module. Any exception means the file is not an
                // assembly, and the method continues.
                AssemblyName.GetAssemblyName(path);
                compiler.Error(CSCERRID.ERR_AddModuleAssembly, new ErrArg(path));
                return false;
            }
            catch (Exception)
            {
            }
            Exception excp = null;
            if (moduleStub == null)
            {
                // Every added module is gathered in one go, because they are all loaded into a
                // single assembly.
                List<string> paths = new List<string>();
                InFileIterator files = new InFileIterator();
                for (INFILESYM file = files.Reset(SymMgr.MetadataFileRootSym); file != null; file = files.Next())
                {
                    if (file.IsModule && file.FileInfo != null)
                    {
                        paths.Add(file.FileInfo.FullName);
                    }
                }
                // The stub takes the output's name, or "stub" when there is none.
                moduleStub = CModuleEx.LoadModules(outputName ?? "stub", paths, out excp);
            }
            // The module is looked up in the stub by file name. On a later call excp is still
            // null, so a missing module is reported with a generic bad-image message.
            Module mod = moduleStub == null ? null : moduleStub.GetModule(Path.GetFileName(path));
            if (mod == null)
            {
                compiler.Error(CSCERRID.FTL_MetadataCantOpenFile, new ErrArg(path), new ErrArg((excp ?? new BadImageFormatException()).Message));
                return false;
            }
            CModuleEx moduleEx = new CModuleEx(compiler.Controller);
            moduleEx.Module = mod;
            moduleEx.SetName(Path.GetFileNameWithoutExtension(path));
            moduleEx.SetFile(new FileInfo(path));
            infile.SetMetadataFile(moduleEx);
            // Added modules become part of the output, so their internals are visible to it and
            // the primary id is set in the global bitset.
            infile.AddInternalsVisibleTo(UAIDConstants.Primary);
            SymMgr.GlobalAssemblyBitset.SetBit(UAIDConstants.Primary);
            // Every module shares the stub assembly, so only the first module's file is mapped to
            // it.
            if (!assemblyToFile.ContainsKey(mod.Assembly))
            {
                assemblyToFile.Add(mod.Assembly, infile);
            }
            return true;
        }

        private static bool IsModuleFile(string path)
        {
            try
            {
                // A file that reads as an assembly is not a module.
                AssemblyName.GetAssemblyName(path);
                return false;
            }
            catch (BadImageFormatException)
            {
                // A file that is not an assembly counts as a module only when it has the
                // .netmodule extension.
                return path.EndsWith(".netmodule", StringComparison.OrdinalIgnoreCase);
            }
            catch (ArgumentException)
            {
                return true; // Mono: a module has no manifest
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void DeclareNamespaces(INFILESYM infile)
        {
            CMetadataFile mdfile = infile.MetadataFile;
            // The root declaration is made even for a file with no types.
            infile.RootNsDeclSym = GetNsDecl(SymMgr.RootNamespaceSym, infile);
            foreach (Type type in mdfile.GetAllTypes())
            {
                // Only top-level types are registered; DeclareType brings in nested ones with
                // their outer type. Names starting with '<' or containing '$' are skipped.
                if (!type.IsNested && IsImportable(type.Name))
                {
                    NSSYM ns = GetNamespace(type.Namespace, infile);
                    // The key is the namespace and the name without its arity, so Action and
                    // Action`1 share the key Action and are reached through its Next chain.
                    mdfile.NameToTypeDictionary.Add(ns, GetSimpleName(type), type);
                    // Marks the namespace as holding types of this file's assembly id that are not
                    // loaded yet; LoadTypesInNsAid clears the mark.
                    ns.SetTypesUnloaded(infile.GetAssemblyID());
                }
            }
        }

        /// <summary>
        /// The namespace of the dotted name, declared in infile (with its outer namespaces).
        /// </summary>
        private NSSYM GetNamespace(string name, INFILESYM infile)
        {
            // An empty or null name gives the root namespace.
            NSSYM ns = SymMgr.RootNamespaceSym;
            if (!string.IsNullOrEmpty(name))
            {
                // "A.B.C" walks root, A, B and C in turn, creating each namespace and its
                // declaration in infile.
                foreach (string part in name.Split('.'))
                {
                    ns = SymMgr.LookupOrCreateNamespace(part, ns);
                    GetNsDecl(ns, infile);
                }
            }
            return ns;
        }

        private NSDECLSYM GetNsDecl(NSSYM ns, INFILESYM infile)
        {
            NSDECLSYM decl;
            if (!nsDecls.TryGetValue((ns, infile), out decl))
            {
                // Recursion makes the parent's declaration first, so each file has a full chain up
                // to the root, whose parent declaration is null.
                NSDECLSYM parentDecl = ns.ParentNsSym == null ? null : GetNsDecl(ns.ParentNsSym, infile);
                decl = SymMgr.CreateNamespaceDecl(ns, parentDecl, infile, null);
                nsDecls.Add((ns, infile), decl);
            }
            return decl;
        }

        private static bool IsImportable(string name)
        {
            // Rejects empty names and names that start with '<' or contain '$'.
            return !string.IsNullOrEmpty(name) && name[0] != '<' && name.IndexOf('$') < 0;
        }

        private static string GetSimpleName(Type type)
        {
            // "Dictionary`2" gives "Dictionary"; a name without a backtick is returned as it is.
            int tick = type.Name.IndexOf('`');
            return tick < 0 ? type.Name : type.Name.Substring(0, tick);
        }

        /// <summary>
        /// The metadata files that assembly id aid sees: all of them for a negative id.
        /// </summary>
        private IEnumerable<INFILESYM> FilesInAid(int aid, INFILESYM infile)
        {
            // A given file overrides aid, and only that file is returned.
            if (infile != null)
            {
                yield return infile;
                yield break;
            }
            // Walks a copy of opened.
            foreach (INFILESYM file in new List<INFILESYM>(opened))
            {
                if (aid < 0 || file.InAlias(aid))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Declares all types of nsSym that the files of aid (or infile) still hold unloaded.
        /// </summary>
        internal void LoadTypesInNsAid(NSSYM nsSym, int aid, INFILESYM infile)
        {
            // Added modules share one id, so all files are picked before their id is cleared.
            foreach (INFILESYM file in new List<INFILESYM>(FilesInAid(aid, infile)).FindAll(f => nsSym.TypesUnloaded(f.GetAssemblyID())))
            {
                // The mark is cleared before declaring, so this file's types in nsSym are loaded
                // only once.
                nsSym.ClearTypesUnloaded(file.GetAssemblyID());
                // The chain heads are collected first. Each head whose key has nsSym as its parent
                // links, through Next, the other arities of the same name.
                List<CNameToTypeDictionary.TypeInfo> infos = new List<CNameToTypeDictionary.TypeInfo>();
                foreach (KeyValuePair<CNameToTypeDictionary.Key, CNameToTypeDictionary.TypeInfo> pair in file.MetadataFile.NameToTypeDictionary.TypeDictionary)
                {
                    if (pair.Key.parentSym == nsSym)
                    {
                        infos.Add(pair.Value);
                    }
                }
                foreach (CNameToTypeDictionary.TypeInfo info in infos)
                {
                    // Follows the Next chain so that every arity of the name is declared.
                    for (CNameToTypeDictionary.TypeInfo ti = info; ti != null; ti = ti.Next)
                    {
                        DeclareTopLevelType(ti, nsSym, file);
                    }
                }
            }
        }

        /// <summary>
        /// Declares the types named name (of any arity) in nsSym from the files of aid.
        /// </summary>
        internal void LoadTypesInNsAid(string name, NSSYM nsSym, int arity, int aid, INFILESYM infile)
        {
            // The unloaded mark stays set, because other names in the namespace may still be
            // unloaded. DeclareTopLevelType keeps a repeat lookup from declaring a type again.
            foreach (INFILESYM file in FilesInAid(aid, infile))
            {
                if (nsSym.TypesUnloaded(file.GetAssemblyID()))
                {
                    for (CNameToTypeDictionary.TypeInfo ti = file.MetadataFile.NameToTypeDictionary.Find(nsSym, name); ti != null; ti = ti.Next)
                    {
                        DeclareTopLevelType(ti, nsSym, file);
                    }
                }
            }
        }

        private AGGSYM DeclareTopLevelType(CNameToTypeDictionary.TypeInfo ti, NSSYM ns, INFILESYM file)
        {
            // A TypeInfo that was already imported keeps its symbol. Otherwise the type is
            // declared in this file's declaration of the namespace.
            if (!ti.Imported)
            {
                ti.Sym = DeclareType(ti.Type, GetNsDecl(ns, file), SYMKIND.AGGSYM);
            }
            return ti.Sym as AGGSYM;
        }

        //------------------------------------------------------------
        // Types
        //------------------------------------------------------------

        /// <summary>
        /// Makes the AGGSYM of type (and of its nested types) in declOuter, with its kind, access
        /// and type parameters.
        /// </summary>
        private AGGSYM DeclareType(Type type, DECLSYM declOuter, SYMKIND kind)
        {
            // The symbol's name drops the arity suffix; IsArityInName records that there was one.
            AGGSYM agg = SymMgr.CreateAgg(GetSimpleName(type), declOuter, kind);
            AGGDECLSYM decl = SymMgr.CreateAggDecl(agg, declOuter);
            // Registered before nested types and members are made, so any later GetAggSym of this
            // Type returns this symbol.
            typeToAgg[type] = agg;
            agg.Type = type;
            agg.AggState = AggStateEnum.Declared;
            agg.IsArityInName = type.Name.IndexOf('`') >= 0;
            agg.IsAbstract = type.IsAbstract;
            agg.IsSealed = type.IsSealed;
            agg.IsComImport = type.IsImport;
            agg.Access = GetTypeAccess(type);
            agg.deprecatedMessage = GetDeprecatedMessage(type);
            // Enums are value types, so the enum test must come before the struct test. A delegate
            // is a type whose direct base is MulticastDelegate, so MulticastDelegate itself is a
            // class.
            agg.AggKind = type.IsInterface ? AggKindEnum.Interface
                : type.IsEnum ? AggKindEnum.Enum
                : type.IsValueType ? AggKindEnum.Struct
                : type.BaseType != null && type.BaseType.FullName == "System.MulticastDelegate" ? AggKindEnum.Delegate
                : AggKindEnum.Class;

            // The generic arguments of a nested type list the outer parameters first. For
            // Outer<T>.Inner<U>, args is [T, U] and outerCount is 1, so Inner gets U with Index 0
            // and TotalIndex 1.
            Type[] args = type.IsGenericTypeDefinition ? type.GetGenericArguments() : Type.EmptyTypes;
            AGGSYM outer = agg.GetOuterAgg();
            // The outer aggregate is always declared before its nested types, so its
            // AllTypeVariables are already set.
            int outerCount = outer == null ? 0 : TypeArray.Size(outer.AllTypeVariables);
            List<TYPESYM> own = new List<TYPESYM>();
            for (int i = outerCount; i < args.Length; ++i)
            {
                TYVARSYM tv = CreateTypeVariable(args[i], agg, false);
                tv.Index = i - outerCount;
                tv.TotalIndex = i;
                own.Add(tv);
            }
            agg.TypeVariables = SymMgr.AllocParams(own);
            // This is the list that ImportType indexes by GenericParameterPosition.
            agg.AllTypeVariables = outer == null ? agg.TypeVariables : SymMgr.ConcatParams(outer.AllTypeVariables, agg.TypeVariables);
            // Holds every parameter, outer ones included; DefineBounds indexes it by TotalIndex.
            agg.GenericParameterTypes = args;

            // Only a resolved aggregate declares its nested types at once; nested types of an
            // unresolved one come on demand through GetAggSym.
            if (kind == SYMKIND.AGGSYM)
            {
                // Nested types of every access are declared unless their name is skipped or they
                // already exist.
                foreach (Type nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsImportable(nested.Name) && !typeToAgg.ContainsKey(nested))
                    {
                        DeclareType(nested, decl, kind);
                    }
                }
            }
            return agg;
        }

        private TYVARSYM CreateTypeVariable(Type param, PARENTSYM owner, bool isMethod)
        {
            TYVARSYM tv = SymMgr.CreateGlobalSym(SYMKIND.TYVARSYM, param.Name, owner) as TYVARSYM;
            tv.IsMethodTypeVariable = isMethod;
            // Type variables are always private.
            tv.Access = ACCESS.PRIVATE;
            GenericParameterAttributes attrs = param.GenericParameterAttributes;
            if ((attrs & GenericParameterAttributes.ReferenceTypeConstraint) != 0)
            {
                tv.Constraints |= SpecialConstraintEnum.Reference;
            }
            // A struct constraint is stored in metadata together with the default constructor
            // flag, so the else keeps New from being added alongside Value.
            if ((attrs & GenericParameterAttributes.NotNullableValueTypeConstraint) != 0)
            {
                tv.Constraints |= SpecialConstraintEnum.Value;
            }
            else if ((attrs & GenericParameterAttributes.DefaultConstructorConstraint) != 0)
            {
                tv.Constraints |= SpecialConstraintEnum.New;
            }
            return tv;
        }

        private static ACCESS GetTypeAccess(Type type)
        {
            switch (type.Attributes & TypeAttributes.VisibilityMask)
            {
                case TypeAttributes.Public:
                case TypeAttributes.NestedPublic: return ACCESS.PUBLIC;
                case TypeAttributes.NestedFamily: return ACCESS.PROTECTED;
                case TypeAttributes.NestedFamORAssem: return ACCESS.INTERNALPROTECTED;
                case TypeAttributes.NestedPrivate: return ACCESS.PRIVATE;
                // NotPublic, NestedAssembly and NestedFamANDAssem all map to internal.
                default: return ACCESS.INTERNAL;
            }
        }

        /// <summary>
        /// The aggregate of a type definition, declared on demand; a type of an assembly that is
        /// not referenced gives an UNRESAGGSYM, reported when it is used.
        /// </summary>
        internal AGGSYM GetAggSym(Type type)
        {
            AGGSYM agg;
            if (type is TypeBuilder) // Mono gives so the generic types of a stand-in (DefineMissingTypes)
            {
                type = (type as TypeBuilder).CreateType();
            }
            if (typeToAgg.TryGetValue(type, out agg))
            {
                return agg;
            }
            if (type.IsNested)
            {
                // Declaring the outer type also declares its importable nested types, so the
                // second lookup usually finds this one.
                AGGSYM outer = GetAggSym(type.DeclaringType);
                if (typeToAgg.TryGetValue(type, out agg))
                {
                    return agg;
                }
                // Reached for a type the outer one skipped, or for a type nested in an unresolved
                // outer; it takes the outer's kind and first declaration.
                agg = DeclareType(type, outer.FirstDeclSym, outer.IsUnresolved ? SYMKIND.UNRESAGGSYM : SYMKIND.AGGSYM);
                if (outer.IsUnresolved)
                {
                    (agg as UNRESAGGSYM).MetadataFile = (outer as UNRESAGGSYM).MetadataFile;
                }
                return agg;
            }
            INFILESYM file;
            // For a referenced assembly, the entry from DeclareNamespaces is looked for, so that
            // this path and namespace loading share one symbol. A type that is not in the
            // dictionary is declared directly.
            if (assemblyToFile.TryGetValue(type.Assembly, out file))
            {
                NSSYM ns = GetNamespace(type.Namespace, file);
                for (CNameToTypeDictionary.TypeInfo ti = file.MetadataFile.NameToTypeDictionary.Find(ns, GetSimpleName(type)); ti != null; ti = ti.Next)
                {
                    if (ti.Type == type)
                    {
                        return DeclareTopLevelType(ti, ns, file);
                    }
                }
                return DeclareType(type, GetNsDecl(ns, file), SYMKIND.AGGSYM);
            }
            // A type from an assembly that is not referenced gets a placeholder file; the symbol
            // keeps that file's metadata for the error raised when it is used.
            file = GetUnresolvedFile(type.Assembly);
            UNRESAGGSYM unres = DeclareType(type, GetNsDecl(GetNamespace(type.Namespace, file), file), SYMKIND.UNRESAGGSYM) as UNRESAGGSYM;
            unres.MetadataFile = file.MetadataFile;
            return unres;
        }

        private INFILESYM GetUnresolvedFile(Assembly asm)
        {
            INFILESYM file;
            if (!unresolvedFiles.TryGetValue(asm, out file))
            {
                // This file is never added to opened, so namespace loading never lists it.
                file = new INFILESYM();
                file.Name = asm.GetName().Name;
                file.IsAssembly = true;
                file.SetAssemblyID(UAIDConstants.Unresolved);
                CAssemblyEx assemblyEx = new CAssemblyEx(compiler.Controller);
                assemblyEx.SetAssembly(asm);
                file.SetMetadataFile(assemblyEx);
                unresolvedFiles.Add(asm, file);
            }
            return file;
        }

        /// <summary>
        /// The type symbol of a runtime type. Type parameters are those of agg (all of them,
        /// outer ones included) and of meth; isOut marks a by-reference out parameter. Null for
        /// a type C# cannot express.
        /// </summary>
        internal TYPESYM ImportType(Type type, AGGSYM agg, METHSYM meth, bool isOut = false)
        {
            // The element is imported without isOut, then wrapped as a ref or out modifier.
            if (type.IsByRef)
            {
                TYPESYM elem = ImportType(type.GetElementType(), agg, meth);
                return elem == null ? null : SymMgr.GetParamModifier(elem, isOut);
            }
            if (type.IsArray)
            {
                TYPESYM elem = ImportType(type.GetElementType(), agg, meth);
                // The rank is kept, so int[,] becomes an array of rank 2.
                return elem == null ? null : SymMgr.GetArray(elem, type.GetArrayRank());
            }
            if (type.IsPointer)
            {
                TYPESYM elem = ImportType(type.GetElementType(), agg, meth);
                return elem == null ? null : SymMgr.GetPtrType(elem);
            }
            if (type.IsGenericParameter)
            {
                // A method type parameter is looked up in meth, a type parameter in agg's full
                // list. For Outer<T>.Inner<U>, U has position 1, which is AllTypeVariables[1]. A
                // missing list gives null.
                TypeArray vars = type.DeclaringMethod != null ? (meth == null ? null : meth.TypeVariables) : (agg == null ? null : agg.AllTypeVariables);
                return vars == null ? null : vars[type.GenericParameterPosition];
            }
            if (type == typeof(void))
            {
                return SymMgr.GetVoid();
            }
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                // A constructed type is built from its definition's aggregate and its imported
                // arguments. For Dictionary<string, List<int>>, the arguments are imported
                // recursively, and any argument that fails makes the whole type null.
                AGGSYM def = GetAggSym(type.GetGenericTypeDefinition());
                Type[] args = type.GetGenericArguments();
                List<TYPESYM> list = new List<TYPESYM>();
                foreach (Type arg in args)
                {
                    TYPESYM argSym = ImportType(arg, agg, meth);
                    if (argSym == null)
                    {
                        return null;
                    }
                    list.Add(argSym);
                }
                // Nullable<T> becomes the nullable type of its one argument.
                return def == SymMgr.GetNullable() ? SymMgr.GetNubType(list[0]) as TYPESYM : SymMgr.GetInstAgg(def, SymMgr.AllocParams(list));
            }
            // Non-generic types and open generic definitions use their aggregate's own type.
            return GetAggSym(type).GetThisType();
        }

        private TypeArray ImportTypes(IEnumerable<Type> types, AGGSYM agg, METHSYM meth)
        {
            List<TYPESYM> list = new List<TYPESYM>();
            foreach (Type type in types)
            {
                TYPESYM sym = ImportType(type, agg, meth);
                if (sym == null)
                {
                    // One unimportable type makes the whole list null; an empty sequence gives an
                    // empty array.
                    return null;
                }
                list.Add(sym);
            }
            return SymMgr.AllocParams(list);
        }

        /// <summary>
        /// Sets the base class (or the underlying type of an enum) and the interfaces of an
        /// imported aggregate, resolving those first. CLSDREC.ResolveInheritanceRec calls this
        /// for aggregates that are not from source.
        /// </summary>
        internal bool ResolveInheritance(AGGSYM agg)
        {
            if (agg.IsSource || agg.HasResolvedBaseClasses)
            {
                return true;
            }
            // Meeting an aggregate whose inheritance is still being resolved means an imported
            // base or interface cycle.
            if (agg.IsResolvingBaseClasses)
            {
                compiler.ErrorRef(null, CSCERRID.ERR_ImportedCircularBase, new ErrArgRef(agg));
                return false;
            }
            if (agg.IsUnresolved)
            {
                // Reported once as undeclarable. Returning true lets callers continue;
                // DefineBounds stops on IsUnresolved.
                compiler.UndeclarableType(agg.AsUnresolved());
                return true;
            }
            Type type = agg.Type;
            // Set before any recursion, so a cycle back to this aggregate is detected.
            agg.AggState = AggStateEnum.ResolvingInheritance;
            if (agg.IsNested)
            {
                // The outer aggregate is resolved first.
                ResolveInheritance(agg.GetOuterAgg());
            }
            // Interfaces get no base class, and Object's BaseType is null. A base that does not
            // import as an aggregate type leaves no base set.
            if (!type.IsInterface && type.BaseType != null)
            {
                AGGTYPESYM baseType = ImportType(type.BaseType, agg, null) as AGGTYPESYM;
                if (baseType != null)
                {
                    ResolveInheritance(baseType.GetAggregate());
                    compiler.SetBaseType(agg, baseType);
                }
            }
            if (type.IsEnum)
            {
                // The underlying type of an enum is never generic, so no context is passed.
                agg.UnderlyingTypeSym = ImportType(Enum.GetUnderlyingType(type), null, null) as AGGTYPESYM;
            }
            List<AGGTYPESYM> ifaces = new List<AGGTYPESYM>();
            // GetInterfaces returns inherited interfaces too, so the full set is recorded here.
            foreach (Type iface in type.GetInterfaces())
            {
                AGGTYPESYM ifaceType = ImportType(iface, agg, null) as AGGTYPESYM;
                if (ifaceType != null && (!ifaceType.GetAggregate().IsUnresolved || standIns.ContainsKey(iface.Assembly.GetName().Name)))
                {
                    ResolveInheritance(ifaceType.GetAggregate()); // one of an assembly that cannot be found is reported (CS0012)
                }
                // Only resolved interfaces are recorded.
                if (ifaceType != null && !ifaceType.GetAggregate().IsUnresolved)
                {
                    ifaces.Add(ifaceType);
                }
            }
            compiler.SetIfaces(agg, ifaces.ToArray());
            // An interface never counts as an attribute, even if Attribute is assignable from it.
            agg.IsAttribute = typeof(Attribute).IsAssignableFrom(type) && !type.IsInterface;
            agg.IsSecurityAttribute = typeof(System.Security.Permissions.SecurityAttribute).IsAssignableFrom(type);
            agg.IsMarshalByRef = typeof(MarshalByRefObject).IsAssignableFrom(type);
            agg.AggState = AggStateEnum.Inheritance;
            return true;
        }

        /// <summary>
        /// Gives the type parameters of an imported aggregate their bounds.
        /// </summary>
        internal void DefineBounds(AGGSYM agg)
        {
            if (agg.IsSource || agg.AggState >= AggStateEnum.Bounds)
            {
                return;
            }
            // A failed or unresolved inheritance leaves the aggregate below Bounds.
            if (!ResolveInheritance(agg) || agg.IsUnresolved)
            {
                return;
            }
            if (agg.IsNested)
            {
                DefineBounds(agg.GetOuterAgg());
            }
            // All bounds are set before any are resolved, because one bound can name another
            // variable of the same type (T : U). TotalIndex picks the runtime parameter past the
            // outer ones.
            for (int i = 0; i < agg.TypeVariables.Count; ++i)
            {
                TYVARSYM tv = agg.TypeVariables[i] as TYVARSYM;
                SetBounds(tv, agg.GenericParameterTypes[tv.TotalIndex], agg, null);
            }
            for (int i = 0; i < agg.TypeVariables.Count; ++i)
            {
                compiler.ResolveBounds(agg.TypeVariables[i] as TYVARSYM, false);
            }
            agg.AggState = AggStateEnum.Bounds;
        }

        private void SetBounds(TYVARSYM tv, Type param, AGGSYM agg, METHSYM meth)
        {
            // If any constraint cannot be imported, the variable gets no bounds at all.
            TypeArray bounds = ImportTypes(param.GetGenericParameterConstraints(), agg, meth);
            compiler.SetBounds(tv, bounds ?? BSYMMGR.EmptyTypeArray, false);
        }

        //------------------------------------------------------------
        // Members
        //------------------------------------------------------------

        /// <summary>
        /// Makes the members of an imported aggregate: fields, constants, methods, constructors,
        /// operators, properties, indexers and events. Private members are left out, except the
        /// instance fields of a struct.
        /// </summary>
        internal void DefineImportedType(AGGSYM agg)
        {
            if (agg.IsSource || agg.AggState >= AggStateEnum.DefinedMembers)
            {
                return;
            }
            // Bounds, and through them inheritance, come first. An aggregate that is unresolved or
            // did not reach Bounds gets no members.
            DefineBounds(agg);
            if (agg.IsUnresolved || agg.AggState < AggStateEnum.Bounds)
            {
                return;
            }
            agg.AggState = AggStateEnum.Defined;
            Type type = agg.Type;
            // Methods must be imported before properties and events, which take their accessors
            // from this map.
            Dictionary<MethodInfo, METHSYM> methods = new Dictionary<MethodInfo, METHSYM>();
            string defaultMember = GetDefaultMemberName(type);

            foreach (FieldInfo field in type.GetFields(DeclaredMembers))
            {
                // Instance fields of a struct are imported whatever their access; other fields
                // only when visible.
                if (IsVisible((int)(field.Attributes & FieldAttributes.FieldAccessMask)) || (agg.IsStruct && !field.IsStatic))
                {
                    ImportField(field, agg);
                }
            }
            foreach (ConstructorInfo ctor in type.GetConstructors(DeclaredMembers))
            {
                // Static constructors are never imported.
                if (!ctor.IsStatic && IsVisible((int)(ctor.Attributes & MethodAttributes.MemberAccessMask)))
                {
                    METHSYM meth = ImportMethod(ctor, agg, ctor.Name);
                    // ParameterTypes is null-checked before its Count is read.
                    if (meth.ParameterTypes != null && meth.ParameterTypes.Count == 0)
                    {
                        agg.HasNoArgCtor = true;
                        agg.HasPubNoArgCtor |= meth.Access == ACCESS.PUBLIC;
                    }
                }
            }
            foreach (MethodInfo method in type.GetMethods(DeclaredMembers))
            {
                // Private methods are left out of the map, so a property or event loses that
                // accessor.
                if (IsVisible((int)(method.Attributes & MethodAttributes.MemberAccessMask)))
                {
                    methods.Add(method, ImportMethod(method, agg, method.Name));
                }
            }
            foreach (PropertyInfo prop in type.GetProperties(DeclaredMembers))
            {
                ImportProperty(prop, agg, methods, defaultMember);
            }
            foreach (EventInfo evt in type.GetEvents(DeclaredMembers))
            {
                ImportEvent(evt, agg, methods);
            }
            if (agg.IsAttribute)
            {
                // The usage is searched through base classes too. Without one, the attribute may
                // go on every target and only once.
                AttributeUsageAttribute usage = Attribute.GetCustomAttribute(type, typeof(AttributeUsageAttribute), true) as AttributeUsageAttribute;
                agg.AttributeClass = usage == null ? AttributeTargets.All : usage.ValidOn;
                agg.IsMultipleAttribute = usage != null && usage.AllowMultiple;
            }
            agg.AggState = AggStateEnum.DefinedMembers;
        }

        /// <summary>
        /// False for private and compiler-controlled member access (the field and method access
        /// codes are the same).
        /// </summary>
        private static bool IsVisible(int access)
        {
            // The member access codes run Private and below as hidden; FamANDAssem, Assembly,
            // Family, FamORAssem and Public pass.
            return access > (int)MethodAttributes.Private;
        }

        private static ACCESS GetMemberAccess(MethodAttributes access)
        {
            switch (access & MethodAttributes.MemberAccessMask)
            {
                case MethodAttributes.Public: return ACCESS.PUBLIC;
                case MethodAttributes.Family: return ACCESS.PROTECTED;
                case MethodAttributes.FamORAssem: return ACCESS.INTERNALPROTECTED;
                case MethodAttributes.Private: return ACCESS.PRIVATE;
                // FamANDAssem, Assembly and PrivateScope all map to internal.
                default: return ACCESS.INTERNAL;
            }
        }

        /// <summary>
        /// The message of an Obsolete attribute ("" without one), or null when there is none.
        /// </summary>
        private static string GetDeprecatedMessage(MemberInfo member)
        {
            if (!member.IsDefined(typeof(ObsoleteAttribute), false))
            {
                return null;
            }
            ObsoleteAttribute attr = Attribute.GetCustomAttribute(member, typeof(ObsoleteAttribute), false) as ObsoleteAttribute;
            // An Obsolete attribute without a message gives "".
            return attr == null || attr.Message == null ? "" : attr.Message;
        }

        private static string GetDefaultMemberName(Type type)
        {
            // Only the type's own attribute counts; an inherited default member is not seen.
            DefaultMemberAttribute attr = Attribute.GetCustomAttribute(type, typeof(DefaultMemberAttribute), false) as DefaultMemberAttribute;
            return attr == null ? null : attr.MemberName;
        }

        private void ImportField(FieldInfo field, AGGSYM agg)
        {
            // An enum's special-name field, the instance field that holds its value, is skipped,
            // so only its constants remain.
            if (!IsImportable(field.Name) || (field.IsSpecialName && agg.IsEnum))
            {
                return;
            }
            MEMBVARSYM sym = SymMgr.CreateGlobalSym(SYMKIND.MEMBVARSYM, field.Name, agg) as MEMBVARSYM;
            sym.ContainingAggDeclSym = agg.FirstDeclSym;
            // The field access codes are the same numbers as the method ones, so the method
            // mapping is reused.
            sym.Access = GetMemberAccess((MethodAttributes)(int)(field.Attributes & FieldAttributes.FieldAccessMask));
            sym.FieldInfo = field;
            sym.deprecatedMessage = GetDeprecatedMessage(field);
            sym.IsStatic = field.IsStatic;
            sym.IsReadOnly = field.IsInitOnly;
            // Volatile fields carry the IsVolatile type as a required modifier.
            sym.IsVolatile = Array.IndexOf(field.GetRequiredCustomModifiers(), typeof(IsVolatile)) >= 0;
            sym.TypeSym = ImportType(field.FieldType, agg, null);
            if (sym.TypeSym == null)
            {
                // A field whose type cannot be expressed is marked bogus and gets no constant.
                sym.SetBogus(true);
                return;
            }
            FixedBufferAttribute buffer = Attribute.GetCustomAttribute(field, typeof(FixedBufferAttribute), false) as FixedBufferAttribute;
            // A fixed buffer's metadata type is a separate struct. The symbol keeps that struct,
            // takes a pointer to the element type and holds the length as its value; fixed int
            // b[8] becomes int* with 8.
            if (buffer != null && sym.TypeSym.IsAGGTYPESYM && ImportType(buffer.ElementType, agg, null) != null)
            {
                sym.IsFixed = true;
                sym.FixedAggSym = sym.TypeSym.GetAggregate();
                sym.TypeSym = SymMgr.GetPtrType(ImportType(buffer.ElementType, agg, null));
                sym.ConstVal = new CONSTVAL(buffer.Length);
            }
            if (field.IsLiteral)
            {
                sym.IsConst = true;
                // A literal takes its raw metadata value; for an enum constant, that is a value of
                // the underlying type.
                sym.ConstVal = new CONSTVAL(field.GetRawConstantValue());
            }
            else if (field.IsInitOnly && field.IsStatic && field.FieldType == typeof(decimal))
            {
                DecimalConstantAttribute dec = Attribute.GetCustomAttribute(field, typeof(DecimalConstantAttribute), false) as DecimalConstantAttribute;
                if (dec != null)
                {
                    sym.IsConst = true;
                    sym.IsReadOnly = false;
                    sym.ConstVal = new CONSTVAL(dec.Value);
                }
            }
        }

        /// <summary>
        /// Makes the METHSYM of a method or instance constructor. A static method marked as an
        /// extension method can also be called in instance form: its StaticExtensionMethodSym is
        /// itself.
        /// </summary>
        private METHSYM ImportMethod(MethodBase method, AGGSYM agg, string name)
        {
            METHSYM meth = SymMgr.CreateGlobalSym(SYMKIND.METHSYM, name, agg) as METHSYM;
            meth.ContainingAggDeclSym = agg.FirstDeclSym;
            // Interface members are public whatever their metadata says.
            meth.Access = agg.IsInterface ? ACCESS.PUBLIC : GetMemberAccess(method.Attributes);
            meth.IsStatic = method.IsStatic;
            meth.IsMetadataVirtual = method.IsVirtual;
            // A virtual method marked final is kept as metadata-virtual but is not treated as
            // overridable.
            meth.IsVirtual = method.IsVirtual && !method.IsFinal;
            meth.IsAbstract = method.IsAbstract;
            meth.HideByName = !method.IsHideBySig;
            meth.IsVarargs = (method.CallingConvention & CallingConventions.VarArgs) != 0;
            meth.TypeVariables = BSYMMGR.EmptyTypeArray;
            meth.ImportedMemberInfo = method;
            meth.deprecatedMessage = GetDeprecatedMessage(method);

            MethodInfo info = method as MethodInfo;
            if (info == null)
            {
                meth.MethodKind = MethodKindEnum.Ctor;
                meth.ConstructorInfo = method as ConstructorInfo;
                meth.ReturnTypeSym = SymMgr.GetVoid();
            }
            else
            {
                meth.MethodInfo = info;
                // A method is an override when it is virtual, does not take a new slot and has a
                // base definition other than itself.
                meth.IsOverride = info.IsVirtual && (info.Attributes & MethodAttributes.NewSlot) == 0 && info.GetBaseDefinition() != info;
                if (info.IsGenericMethodDefinition)
                {
                    Type[] args = info.GetGenericArguments();
                    List<TYPESYM> vars = new List<TYPESYM>();
                    for (int i = 0; i < args.Length; ++i)
                    {
                        TYVARSYM tv = CreateTypeVariable(args[i], meth, true);
                        tv.Index = tv.TotalIndex = i;
                        vars.Add(tv);
                    }
                    meth.TypeVariables = SymMgr.AllocParams(vars);
                    meth.GenericParameterTypes = args;
                    // Bounds are set only after all variables exist, since a constraint may name
                    // another of the method's variables, found through meth.TypeVariables.
                    for (int i = 0; i < args.Length; ++i)
                    {
                        SetBounds(meth.TypeVariables[i] as TYVARSYM, args[i], agg, meth);
                    }
                }
                meth.ReturnTypeSym = ImportType(info.ReturnType, agg, meth);
                // Operators are special-name methods starting with op_. Conversions are pushed
                // onto the front of the aggregate's conversion list.
                if (info.IsSpecialName && name.StartsWith("op_", StringComparison.Ordinal))
                {
                    meth.IsOperator = true;
                    if (name == "op_Implicit" || name == "op_Explicit")
                    {
                        meth.MethodKind = name == "op_Implicit" ? MethodKindEnum.ImplicitConv : MethodKindEnum.ExplicitConv;
                        meth.NextConvertMethSym = agg.FirstConversionMethSym;
                        agg.FirstConversionMethSym = meth;
                        agg.HasConversion = true;
                    }
                }
                else if (agg.IsDelegate && name == "Invoke")
                {
                    meth.MethodKind = MethodKindEnum.Invoke;
                }
            }

            ParameterInfo[] parameters = method.GetParameters();
            List<TYPESYM> paramTypes = new List<TYPESYM>();
            foreach (ParameterInfo param in parameters)
            {
                // A parameter is out only when it is not also In, so an [In, Out] by-reference
                // parameter stays ref.
                TYPESYM paramType = ImportType(param.ParameterType, agg, meth, param.IsOut && !param.IsIn);
                if (paramType == null)
                {
                    // The first unimportable parameter stops the loop. The count mismatch then
                    // makes the method bogus, and ParameterTypes holds only the parameters before
                    // it.
                    break;
                }
                paramTypes.Add(paramType);
            }
            meth.ParameterTypes = SymMgr.AllocParams(paramTypes);
            // The params flag is read from the last parameter's ParamArrayAttribute.
            meth.IsParameterArray = parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            if (meth.ReturnTypeSym == null || paramTypes.Count != parameters.Length)
            {
                meth.SetBogus(true);
                return meth;
            }
            // Bounds are resolved only for methods that are not bogus.
            for (int i = 0; i < meth.TypeVariables.Count; ++i)
            {
                compiler.ResolveBounds(meth.TypeVariables[i] as TYVARSYM, false);
            }
            // Only methods, not constructors, get their Conditional symbols.
            if (info != null && method.IsDefined(typeof(ConditionalAttribute), false))
            {
                meth.ConditionalSymbolNameList = new List<string>();
                foreach (ConditionalAttribute cond in method.GetCustomAttributes(typeof(ConditionalAttribute), false))
                {
                    meth.ConditionalSymbolNameList.Add(cond.ConditionString);
                }
            }
            // Marked as checked even when there are no Conditional symbols.
            meth.CheckedConditionalSymbols = true;
            // An extension method is a static method with at least one parameter, declared in a
            // static aggregate and marked with ExtensionAttribute.
            if (meth.IsStatic && paramTypes.Count > 0 && agg.IsStatic && method.IsDefined(typeof(ExtensionAttribute), false))
            {
                meth.StaticExtensionMethodSym = meth;
            }
            return meth;
        }

        /// <summary>
        /// A property whose accessors are visible; a property with parameters is the indexer of
        /// its type when it is the type's default member.
        /// </summary>
        private void ImportProperty(PropertyInfo prop, AGGSYM agg, Dictionary<MethodInfo, METHSYM> methods, string defaultMember)
        {
            // Accessors come only from the visible methods already imported, so a hidden accessor
            // is null and a property with neither is skipped.
            METHSYM getter = GetAccessor(prop.GetGetMethod(true), methods);
            METHSYM setter = GetAccessor(prop.GetSetMethod(true), methods);
            METHSYM accessor = getter ?? setter;
            ParameterInfo[] indexParams = prop.GetIndexParameters();
            bool isIndexer = indexParams.Length > 0;
            // An indexed property that is not the default member is skipped.
            if (accessor == null || (isIndexer && prop.Name != defaultMember) || !IsImportable(prop.Name))
            {
                return;
            }
            // An indexer is stored under a predefined internal name; its metadata name is kept in
            // RealName.
            PROPSYM sym = SymMgr.CreateGlobalSym(isIndexer ? SYMKIND.INDEXERSYM : SYMKIND.PROPSYM,
                isIndexer ? compiler.NameManager.GetPredefinedName(PREDEFNAME.INDEXERINTERNAL) : prop.Name, agg) as PROPSYM;
            if (isIndexer)
            {
                (sym as INDEXERSYM).RealName = prop.Name;
                sym.IsOperator = true;
            }
            sym.ContainingAggDeclSym = agg.FirstDeclSym;
            sym.PropertyInfo = prop;
            sym.ImportedMemberInfo = prop;
            sym.deprecatedMessage = GetDeprecatedMessage(prop);
            sym.GetMethodSym = getter;
            sym.SetMethodSym = setter;
            sym.IsStatic = accessor.IsStatic;
            // With both accessors present, the setter's access is used when its ACCESS value is
            // greater than the getter's. Otherwise the first accessor's access is used.
            sym.Access = getter != null && setter != null && setter.Access > getter.Access ? setter.Access : accessor.Access;
            sym.IsOverride = accessor.IsOverride;
            sym.HideByName = accessor.HideByName;
            sym.ReturnTypeSym = ImportType(prop.PropertyType, agg, null);
            List<Type> indexTypes = new List<Type>();
            foreach (ParameterInfo param in indexParams)
            {
                indexTypes.Add(param.ParameterType);
            }
            // Null when any index type cannot be imported; the property is then bogus with an
            // empty parameter list.
            sym.ParameterTypes = ImportTypes(indexTypes, agg, null);
            sym.IsParameterArray = indexParams.Length > 0 && indexParams[indexParams.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            if (sym.ReturnTypeSym == null || sym.ParameterTypes == null)
            {
                sym.SetBogus(true);
                sym.ParameterTypes = sym.ParameterTypes ?? BSYMMGR.EmptyTypeArray;
            }
            // The accessors are linked back to the property and given the accessor kind.
            if (getter != null)
            {
                getter.MethodKind = MethodKindEnum.PropAccessor;
                getter.PropertySym = sym;
            }
            if (setter != null)
            {
                setter.MethodKind = MethodKindEnum.PropAccessor;
                setter.PropertySym = sym;
            }
        }

        private static METHSYM GetAccessor(MethodInfo method, Dictionary<MethodInfo, METHSYM> methods)
        {
            METHSYM meth;
            return method != null && methods.TryGetValue(method, out meth) ? meth : null;
        }

        /// <summary>
        /// An event with its add and remove accessors.
        /// </summary>
        private void ImportEvent(EventInfo evt, AGGSYM agg, Dictionary<MethodInfo, METHSYM> methods)
        {
            METHSYM adder = GetAccessor(evt.GetAddMethod(true), methods);
            METHSYM remover = GetAccessor(evt.GetRemoveMethod(true), methods);
            // An event needs both accessors to be visible.
            if (adder == null || remover == null || !IsImportable(evt.Name))
            {
                return;
            }
            EVENTSYM sym = SymMgr.CreateGlobalSym(SYMKIND.EVENTSYM, evt.Name, agg) as EVENTSYM;
            sym.ContainingAggDeclSym = agg.FirstDeclSym;
            sym.EventInfo = evt;
            sym.deprecatedMessage = GetDeprecatedMessage(evt);
            // Access, static and override are all taken from the add accessor.
            sym.Access = adder.Access;
            sym.IsStatic = adder.IsStatic;
            sym.IsOverride = adder.IsOverride;
            sym.TypeSym = ImportType(evt.EventHandlerType, agg, null);
            sym.AddMethodSym = adder;
            sym.RemoveMethodSym = remover;
            adder.MethodKind = remover.MethodKind = MethodKindEnum.EventAccessor;
            adder.EventSym = remover.EventSym = sym;

            // An event whose handler type cannot be imported is marked bogus but stays linked to
            // its accessors.
            if (sym.TypeSym == null)
            {
                sym.SetBogus(true);
            }
        }

        //------------------------------------------------------------
        // Friend assemblies
        //------------------------------------------------------------

        /// <summary>
        /// The simple name the output assembly will have: its /out name, else the name of its
        /// first source file.
        /// </summary>
        private string GetOutputSimpleName()
        {
            if (compiler.OptionManager.ModuleAssemblyName != null)
            {
                return compiler.OptionManager.ModuleAssemblyName;
            }
            // With no manifest output file, the first source output file is used.
            OUTFILESYM outfile = compiler.GetManifestOutFile() ?? new SourceOutFileIterator().Reset(compiler);
            if (outfile == null)
            {
                return null;
            }
            if (!outfile.IsUnnamed)
            {
                // A named output "app.exe" gives "app"; an unnamed one takes its first input
                // file's name.
                return Path.GetFileNameWithoutExtension(outfile.Name);
            }
            INFILESYM infile = outfile.FirstInFileSym();
            return infile == null ? null : Path.GetFileNameWithoutExtension(infile.Name);
        }

        internal AssemblyName GetOutputAssemblyName(OUTFILESYM outfile, out string assemblyDir)
        {
            assemblyDir = outfile == null ? null : outfile.Directory;
            if (outfile == null)
            {
                return null;
            }
            // The builder's name, when present, is preferred over a name made from the file name.
            if (outfile.AssemblyBuilderEx != null && outfile.AssemblyBuilderEx.AssemblyName != null)
            {
                return outfile.AssemblyBuilderEx.AssemblyName;
            }
            return new AssemblyName(Path.GetFileNameWithoutExtension(outfile.Name));
        }

        /// <summary>
        /// Checks that the assemblies that granted friend access to nameRef (and whose internals
        /// were used) granted it to the assembly actually written: same name and, when the
        /// grant names a public key, the same key.
        /// </summary>
        internal void ConfirmMatchesThisAssembly(AssemblyName outputName, string assemblyDir, string nameRef, List<SYM> symList, bool isFriendAssemblyRefOnly)
        {
            if (outputName == null)
            {
                return;
            }
            AssemblyName refName;
            try
            {
                // A grant name that cannot be parsed is not checked.
                refName = new AssemblyName(nameRef);
            }
            catch (Exception)
            {
                return;
            }
            byte[] refKey = refName.GetPublicKey();
            // The output key comes from the name itself, or else from its key pair.
            byte[] outKey = outputName.GetPublicKey() ?? outputName.KeyPair?.PublicKey;
            // Names match ignoring case. A grant without a key matches any output; a grant with a
            // key needs the same key bytes, compared through their Base64 text.
            bool matches = string.Equals(refName.Name, outputName.Name, StringComparison.OrdinalIgnoreCase)
                && (refKey == null || refKey.Length == 0 || (outKey != null && Convert.ToBase64String(refKey) == Convert.ToBase64String(outKey)));
            if (matches)
            {
                return;
            }
            foreach (SYM sym in symList)
            {
                INFILESYM infile = sym as INFILESYM;
                // Each granting file is reported; when isFriendAssemblyRefOnly is set, only files
                // whose friend access was used.
                if (infile != null && (!isFriendAssemblyRefOnly || infile.FriendAccessUsed))
                {
                    compiler.Error(CSCERRID.ERR_FriendRefNotEqualToThis, new ErrArg(infile.AssemblyNameString), new ErrArg(outputName.FullName));
                }
            }
        }

        /// <summary>
        /// Checks the argument of an InternalsVisibleTo attribute of the source: an assembly
        /// name without version, culture or processor architecture, and with a public key when
        /// the output is signed.
        /// </summary>
        internal bool CheckFriendAssemblyName(BASENODE node, string friendName, OUTFILESYM outfile)
        {
            AssemblyName name = null;
            try
            {
                // A name that fails to parse leaves name null, and the error below is raised.
                name = string.IsNullOrEmpty(friendName) ? null : new AssemblyName(friendName);
            }
            catch (Exception)
            {
            }
            // A grant such as "Friend, Version=..." is rejected, as is any grant with a culture, a
            // processor architecture or a PublicKeyToken anywhere in its text.
            if (name == null || name.Version != null || !string.IsNullOrEmpty(name.CultureName)
                || name.ProcessorArchitecture != ProcessorArchitecture.None || friendName.IndexOf("PublicKeyToken", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                compiler.Error(node, CSCERRID.ERR_FriendAssemblyBadArgs, new ErrArg(friendName ?? ""));
                return false;
            }
            CAssemblyInitialAttributes attrs = compiler.AssemblyInitialAttributes;
            // The output counts as signed when a key blob or key name is set.
            bool signed = attrs != null && (attrs.KeyBlob != null || attrs.KeyName != null);
            byte[] key = name.GetPublicKey();
            // A signed output needs a full public key in the grant.
            if (signed && (key == null || key.Length == 0))
            {
                compiler.Error(node, CSCERRID.ERR_FriendAssemblySNReq, new ErrArg(friendName));
                return false;
            }
            return true;
        }
    }
}
