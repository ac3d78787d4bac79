/*
 * Interns the compiler's global symbols and derived types so that each distinct type exists as one
 * object and can be compared by reference. Named symbols go through CreateGlobalSym into a name
 * table keyed by parent. Arrays, pointers, nullables, parameter modifiers, instantiations and
 * TypeArrays are each cached in a dictionary and built on the first request. Init must run first
 * to make the roots and singleton types, and InitPredefinedTypes fills the predefined table, which
 * until then holds only nulls. Substitution and interface collection build on the same caches,
 * rebuilding a type only when one of its parts changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnorex
{
    /// <summary>
    /// Creates and finds the global symbols: namespaces, types, members, files, and the
    /// constructed types (arrays, pointers, nullables, instantiations), of which there is
    /// exactly one per distinct type so types compare by reference. TypeArrays from AllocParams
    /// are likewise unique per content.
    /// </summary>
    internal class BSYMMGR
    {
        /// <summary>
        /// The type variables that may stand for any type when checking whether two
        /// instantiations can become the same type.
        /// </summary>
        internal class UnifyContext
        {
            /// <summary>
            /// Only type variables found in these two lists may be bound; any other TYVARSYM is
            /// treated as a fixed type during unification.
            /// </summary>
            private readonly TypeArray classVars, methodVars;
            /// <summary>
            /// Maps each variable to the type chosen for it during one Unify call; a variable may
            /// be bound to another variable, which Resolve follows.
            /// </summary>
            private readonly Dictionary<TYPESYM, TYPESYM> bound = new Dictionary<TYPESYM, TYPESYM>();

            internal UnifyContext(TypeArray classVars, TypeArray methodVars)
            {
                // A null list is replaced by the shared empty array so IsVar can call Contains
                // without a null check.
                this.classVars = classVars ?? EmptyTypeArray;
                this.methodVars = methodVars ?? EmptyTypeArray;
            }

            private bool IsVar(TYPESYM type)
            {
                return type.IsTYVARSYM && (classVars.Contains(type) || methodVars.Contains(type));
            }

            private TYPESYM Resolve(TYPESYM type)
            {
                TYPESYM to;
                // Follows the chain of bindings until it reaches an unbound variable or a
                // non-variable type; with T bound to U and U bound to int, Resolve(T) gives int.
                while (IsVar(type) && bound.TryGetValue(type, out to))
                {
                    type = to;
                }
                return type;
            }

            private bool Occurs(TYPESYM var, TYPESYM type)
            {
                // Refusing var := type when type contains var stops bindings such as T := I<T>,
                // which no finite type could satisfy.
                type = Resolve(type);
                if (type == var)
                {
                    return true;
                }
                if (type.IsAGGTYPESYM)
                {
                    // For an instantiation, var occurs if it occurs in any argument, including the
                    // outer types' arguments, since AllTypeArguments holds them.
                    return (type as AGGTYPESYM).AllTypeArguments.List.Any(arg => Occurs(var, arg));
                }
                // Arrays, pointers and nullables keep their element type as ParentSym, so the
                // search continues there; a type variable's parent is not an element type, hence
                // the IsTYVARSYM exclusion.
                return type.ParentSym is TYPESYM && !type.IsTYVARSYM && Occurs(var, type.ParentSym as TYPESYM);
            }

            /// <summary>
            /// True when some choice for the context's type variables makes the two types equal.
            /// </summary>
            internal bool Unify(TYPESYM type1, TYPESYM type2)
            {
                // Bindings from an earlier call are dropped so each pair is unified on its own.
                bound.Clear();
                return UnifyCore(type1, type2);
            }

            private bool UnifyCore(TYPESYM type1, TYPESYM type2)
            {
                type1 = Resolve(type1);
                type2 = Resolve(type2);
                if (type1 == type2)
                {
                    return true;
                }
                // When either side is a context variable it is bound to the other side unless the
                // occurs check fails. I<T> against I<int> binds T to int and succeeds, while T
                // against I<T> fails.
                if (IsVar(type1) || IsVar(type2))
                {
                    TYPESYM var = IsVar(type1) ? type1 : type2, other = var == type1 ? type2 : type1;
                    if (Occurs(var, other))
                    {
                        return false;
                    }
                    bound[var] = other;
                    return true;
                }
                // Two non-variable types of different symbol kinds, such as an array and a
                // pointer, can never match.
                if (type1.Kind != type2.Kind)
                {
                    return false;
                }
                switch (type1.Kind)
                {
                    case SYMKIND.AGGTYPESYM:
                        TypeArray args1 = (type1 as AGGTYPESYM).AllTypeArguments, args2 = (type2 as AGGTYPESYM).AllTypeArguments;
                        // Different aggregates never unify. For the same aggregate the arguments
                        // are matched pairwise, and bindings from earlier arguments apply to later
                        // ones: I<T, T> against I<int, string> binds T to int, then compares int
                        // with string and fails.
                        if (type1.GetAggregate() != type2.GetAggregate())
                        {
                            return false;
                        }
                        for (int i = 0; i < args1.Count; ++i)
                        {
                            if (!UnifyCore(args1[i], args2[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    case SYMKIND.ARRAYSYM:
                        // Arrays need equal rank as well as unifiable element types; pointers and
                        // nullables need only unifiable element types.
                        return (type1 as ARRAYSYM).Rank == (type2 as ARRAYSYM).Rank && UnifyCore(type1.ParentSym as TYPESYM, type2.ParentSym as TYPESYM);
                    case SYMKIND.PTRSYM:
                    case SYMKIND.NUBSYM:
                        return UnifyCore(type1.ParentSym as TYPESYM, type2.ParentSym as TYPESYM);
                    default:
                        // Other kinds of type matched only if they were the same object, which the
                        // equality test above already ruled out.
                        return false;
                }
            }
        }

        /// <summary>
        /// Content equality for TypeArrays, letting the intern dictionary find a stored array equal
        /// item by item to a newly built one.
        /// </summary>
        private class TypeArrayComparer : IEqualityComparer<TypeArray>
        {
            public bool Equals(TypeArray x, TypeArray y)
            {
                // Counts are compared first, so EqualRange only ever sees arrays of the same
                // length.
                return x.Count == y.Count && TypeArray.EqualRange(x, 0, y, 0, x.Count);
            }

            public int GetHashCode(TypeArray ta)
            {
                int hash = ta.Count;
                foreach (TYPESYM type in ta.List)
                {
                    // Each item's own hash is folded in with a multiply-by-31 mix and null items
                    // count as 0, so arrays with the same items in the same order hash alike.
                    hash = hash * 31 + (type == null ? 0 : type.GetHashCode());
                }
                return hash;
            }
        }

        /// <summary>
        /// Every null or empty request returns this one instance, so empty TypeArrays compare equal
        /// by reference.
        /// </summary>
        private static readonly TypeArray emptyTypeArray = new TypeArray();

        internal static TypeArray EmptyTypeArray => emptyTypeArray;

        protected readonly COMPILER compiler;
        private readonly SymbolTable table = new SymbolTable();
        /// <summary>
        /// Each key maps to itself, so a lookup with a freshly built probe returns the stored
        /// instance.
        /// </summary>
        private readonly Dictionary<TypeArray, TypeArray> typeArrays = new Dictionary<TypeArray, TypeArray>(new TypeArrayComparer());
        /// <summary>
        /// Instantiations are keyed by aggregate and the full argument list, which includes the
        /// outer types' arguments.
        /// </summary>
        private readonly Dictionary<(AGGSYM, TypeArray), AGGTYPESYM> aggTypes = new Dictionary<(AGGSYM, TypeArray), AGGTYPESYM>();
        private readonly Dictionary<(TYPESYM, int), ARRAYSYM> arrays = new Dictionary<(TYPESYM, int), ARRAYSYM>();
        private readonly Dictionary<TYPESYM, PTRSYM> pointers = new Dictionary<TYPESYM, PTRSYM>();
        private readonly Dictionary<TYPESYM, NUBSYM> nullables = new Dictionary<TYPESYM, NUBSYM>();
        private readonly Dictionary<(TYPESYM, bool), PARAMMODSYM> paramMods = new Dictionary<(TYPESYM, bool), PARAMMODSYM>();
        private readonly Dictionary<(NSSYM, int), NSAIDSYM> nsAids = new Dictionary<(NSSYM, int), NSAIDSYM>();
        private readonly List<TYVARSYM> stdClassTypeVars = new List<TYVARSYM>();
        private readonly Dictionary<int, SYM> aidSyms = new Dictionary<int, SYM>();
        /// <summary>
        /// Each counter starts one below its first id because AllocateAssemblyID increments before
        /// use: the first alias gets FirstExternAlias and the first file gets ExternStart.
        /// </summary>
        private int lastAliasID = UAIDConstants.FirstExternAlias - 1, lastFileID = UAIDConstants.ExternStart - 1;
        /// <summary>
        /// Indexed by PREDEFTYPE; an entry stays null when its type was not found.
        /// </summary>
        private readonly AGGSYM[] predefSyms = new AGGSYM[(int)PREDEFTYPE.COUNT];
        protected readonly List<INFILESYM> inFiles = new List<INFILESYM>();

        private VOIDSYM voidSym;
        private NULLSYM nullSym;
        private ERRORSYM errorSym;
        private METHGRPSYM methGrpSym;
        private ANONMETHSYM anonMethSym;
        private LAMBDAEXPRSYM lambdaExprSym;
        private IMPLICITTYPESYM implicitTypeSym;

        internal PARENTSYM FileRootSym;
        internal OUTFILESYM MetadataFileRootSym;
        internal NSSYM RootNamespaceSym;
        internal INFILESYM MsCorLibSym, SystemDllSym, SystemCoreDllSym;
        internal BitSet GlobalAssemblyBitset = new BitSet();

        internal BSYMMGR(COMPILER compiler)
        {
            this.compiler = compiler;
        }

        /// <summary>
        /// Makes the roots: the file root with the metadata root as its first output, the global
        /// namespace, and the types that exist only once.
        /// </summary>
        internal void Init()
        {
            // The file root is a bare scope, and the metadata output file is added as its first
            // child.
            FileRootSym = new SCOPESYM();
            MetadataFileRootSym = new OUTFILESYM();
            MetadataFileRootSym.Name = "?";
            FileRootSym.AddToChildList(MetadataFileRootSym);
            // The global namespace has no parent, so it is only entered in the name table and not
            // linked as anyone's child.
            RootNamespaceSym = CreateGlobalSym(SYMKIND.NSSYM, "", null) as NSSYM;
            voidSym = InitSingleton(new VOIDSYM());
            nullSym = InitSingleton(new NULLSYM());
            errorSym = InitSingleton(new ERRORSYM());
            // AllocParams and GetInstAgg copy HasErrors from their parts, so any TypeArray or
            // instantiation that takes the error type as an argument is flagged too.
            errorSym.HasErrors = true;
            methGrpSym = InitSingleton(new METHGRPSYM());
            anonMethSym = InitSingleton(new ANONMETHSYM());
            lambdaExprSym = InitSingleton(new LAMBDAEXPRSYM());
            implicitTypeSym = InitSingleton(new IMPLICITTYPESYM());
        }

        private static T InitSingleton<T>(T sym) where T : TYPESYM
        {
            // The singletons have no declarations to load, so they start out fully compiled.
            sym.AggState = AggStateEnum.Compiled;
            return sym;
        }

        internal void Term()
        {
            // Empties the name table and the caches so the manager no longer holds the symbols it
            // made.
            table.Clear();
            typeArrays.Clear();
            aggTypes.Clear();
            arrays.Clear();
            pointers.Clear();
            nullables.Clear();
            paramMods.Clear();
            nsAids.Clear();
            aidSyms.Clear();
            inFiles.Clear();
            Array.Clear(predefSyms, 0, predefSyms.Length);
        }

        /// <summary>
        /// Maps each symbol kind to its class; kinds without an entry here, such as the array,
        /// pointer and void types built elsewhere in this class, throw ArgumentException.
        /// </summary>
        internal static SYM NewSym(SYMKIND kind)
        {
            switch (kind)
            {
                case SYMKIND.NSSYM: return new NSSYM();
                case SYMKIND.NSDECLSYM: return new NSDECLSYM();
                case SYMKIND.NSAIDSYM: return new NSAIDSYM();
                case SYMKIND.AGGSYM: return new AGGSYM();
                case SYMKIND.AGGDECLSYM: return new AGGDECLSYM();
                case SYMKIND.AGGTYPESYM: return new AGGTYPESYM();
                case SYMKIND.FWDAGGSYM: return new FWDAGGSYM();
                case SYMKIND.TYVARSYM: return new TYVARSYM();
                case SYMKIND.MEMBVARSYM: return new MEMBVARSYM();
                case SYMKIND.LOCVARSYM: return new LOCVARSYM();
                case SYMKIND.METHSYM: return new METHSYM();
                case SYMKIND.FAKEMETHSYM: return new FAKEMETHSYM();
                case SYMKIND.PROPSYM: return new PROPSYM();
                case SYMKIND.EVENTSYM: return new EVENTSYM();
                case SYMKIND.ERRORSYM: return new ERRORSYM();
                case SYMKIND.MODOPTSYM: return new MODOPTSYM();
                case SYMKIND.MODOPTTYPESYM: return new MODOPTTYPESYM();
                case SYMKIND.INFILESYM: return new INFILESYM();
                case SYMKIND.MODULESYM: return new MODULESYM();
                case SYMKIND.RESFILESYM: return new RESFILESYM();
                case SYMKIND.OUTFILESYM: return new OUTFILESYM();
                case SYMKIND.SYNTHINFILESYM: return new SYNTHINFILESYM();
                case SYMKIND.ALIASSYM: return new ALIASSYM();
                case SYMKIND.EXTERNALIASSYM: return new EXTERNALIASSYM();
                case SYMKIND.SCOPESYM: return new SCOPESYM();
                case SYMKIND.CACHESYM: return new CACHESYM();
                case SYMKIND.LABELSYM: return new LABELSYM();
                case SYMKIND.GLOBALATTRSYM: return new GLOBALATTRSYM();
                case SYMKIND.UNRESAGGSYM: return new UNRESAGGSYM();
                case SYMKIND.IFACEIMPLMETHSYM: return new IFACEIMPLMETHSYM();
                case SYMKIND.INDEXERSYM: return new INDEXERSYM();
                case SYMKIND.ANONMETHSYM: return new ANONMETHSYM();
                case SYMKIND.LAMBDAEXPRSYM: return new LAMBDAEXPRSYM();
                case SYMKIND.METHGRPSYM: return new METHGRPSYM();
                case SYMKIND.IMPLICITLYTYPEDARRAYSYM: return new IMPLICITLYTYPEDARRAYSYM();
                default: throw new ArgumentException("No symbol class for " + kind);
            }
        }

        /// <summary>
        /// Makes a symbol, puts it last among parent's children and enters it in the name table
        /// under parent. Aggregates get this manager and empty type variable lists.
        /// </summary>
        internal SYM CreateGlobalSym(SYMKIND kind, string name, PARENTSYM parent)
        {
            SYM sym = NewSym(kind);
            sym.Name = name;
            // Aggregates get their manager and empty type variable arrays at once, so those arrays
            // are never null, even before any type parameters are declared.
            if (sym is AGGSYM agg)
            {
                agg.SymbolManager = this;
                agg.TypeVariables = agg.AllTypeVariables = EmptyTypeArray;
            }
            if (parent != null)
            {
                parent.AddToChildList(sym);
            }
            // The name table entry is made even with a null parent, as for the global namespace.
            table.Add(sym, parent);
            return sym;
        }

        /// <summary>
        /// The namespace name in parent, made if it does not exist yet.
        /// </summary>
        internal NSSYM LookupOrCreateNamespace(string name, NSSYM parent)
        {
            // Lookup comes first, so each namespace name exists only once under a given parent,
            // however many declarations name it.
            return LookupGlobalSymCore(name, parent, SYMBMASK.NSSYM) as NSSYM ?? CreateGlobalSym(SYMKIND.NSSYM, name, parent) as NSSYM;
        }

        /// <summary>
        /// A declaration of ns in infile, inside parentDecl (null for the file's root). The file
        /// is set before the namespace takes the declaration, so the namespace joins the file's
        /// aliases.
        /// </summary>
        internal NSDECLSYM CreateNamespaceDecl(NSSYM ns, NSDECLSYM parentDecl, INFILESYM infile, NAMESPACENODE tree)
        {
            // The declaration becomes a child of the enclosing declaration, while the namespace
            // itself stays a child of its parent namespace.
            NSDECLSYM decl = CreateGlobalSym(SYMKIND.NSDECLSYM, ns.Name, parentDecl) as NSDECLSYM;
            decl.InFileSym = infile;
            decl.ParseTreeNode = tree;
            ns.AddDeclSym(decl);
            return decl;
        }

        /// <summary>
        /// An aggregate named name in the namespace or type that declOuter declares, taking its
        /// input file from declOuter. kind is AGGSYM or UNRESAGGSYM.
        /// </summary>
        internal AGGSYM CreateAgg(string name, DECLSYM declOuter, SYMKIND kind = SYMKIND.AGGSYM)
        {
            // The aggregate hangs under the namespace or type being declared rather than under the
            // declaration; its declarations are made separately with CreateAggDecl.
            AGGSYM agg = CreateGlobalSym(kind, name, declOuter.BagSym) as AGGSYM;
            agg.InitFromOuterDecl(declOuter);
            return agg;
        }

        internal AGGDECLSYM CreateAggDecl(AGGSYM agg, DECLSYM declOuter)
        {
            // The declaration takes the aggregate's name and sits under the outer declaration, and
            // AddDeclSym attaches it to the aggregate.
            AGGDECLSYM decl = CreateGlobalSym(SYMKIND.AGGDECLSYM, agg.Name, declOuter) as AGGDECLSYM;
            agg.AddDeclSym(decl);
            return decl;
        }

        /// <summary>
        /// The first symbol named name under parent whose kind is in mask; NextSameNameSym
        /// leads to the others of that name.
        /// </summary>
        internal SYM LookupGlobalSymCore(string name, PARENTSYM parent, SYMBMASK mask)
        {
            return table.Lookup(name, parent, mask);
        }

        internal SYM LookupNextSym(SYM sym, SYMBMASK mask)
        {
            return SymbolTable.LookupNext(sym, mask);
        }

        internal SYM LookupAggMember(string name, AGGSYM agg, SYMBMASK mask)
        {
            // Members are entered with their aggregate as parent, so this is the same table lookup
            // as LookupGlobalSymCore with agg in the parent slot.
            return table.Lookup(name, agg, mask);
        }

        internal void AddToGlobalSymList<T>(T sym, List<T> list) where T : SYM
        {
            // A linear Contains check keeps the list free of duplicates at the cost of one scan
            // per add.
            if (!list.Contains(sym))
            {
                list.Add(sym);
            }
        }

        internal void AddToGlobalNameList(string name, List<string> list)
        {
            if (!list.Contains(name))
            {
                list.Add(name);
            }
        }

        //------------------------------------------------------------
        // Assembly ids and files
        //------------------------------------------------------------

        /// <summary>
        /// A new alias id for an extern alias, a new file id for anything else.
        /// </summary>
        internal int AllocateAssemblyID(SYM sym)
        {
            // Alias ids are kept below ExternStart by the check that follows, and file ids begin
            // at ExternStart, so the two ranges do not overlap.
            int aid = sym.IsEXTERNALIASSYM ? ++lastAliasID : ++lastFileID;
            // The check comes after the increment, so the alias that reaches ExternStart throws
            // without being recorded.
            if (lastAliasID >= UAIDConstants.ExternStart)
            {
                throw new InvalidOperationException("Too many extern aliases");
            }
            aidSyms.Add(aid, sym);
            return aid;
        }

        /// <summary>
        /// The input file, extern alias or output file given the id; null for reserved ids.
        /// </summary>
        internal SYM GetSymForAid(int aid)
        {
            SYM sym;
            // Ids never handed out by AllocateAssemblyID give null.
            return aidSyms.TryGetValue(aid, out sym) ? sym : null;
        }

        /// <summary>
        /// The namespace ns as seen through assembly id aid, made once per pair.
        /// </summary>
        internal NSAIDSYM GetNsAid(NSSYM ns, int aid)
        {
            NSAIDSYM nsa;
            // Keyed by namespace and id, so repeated requests return the same object; the NSAIDSYM
            // is not entered in the name table or among the namespace's children.
            if (!nsAids.TryGetValue((ns, aid), out nsa))
            {
                nsa = new NSAIDSYM();
                nsa.Name = ns.Name;
                nsa.ParentSym = ns;
                nsa.SetAssemblyID(aid);
                nsAids.Add((ns, aid), nsa);
            }
            return nsa;
        }

        internal NSAIDSYM GetRootNsAid(int aid)
        {
            return GetNsAid(RootNamespaceSym, aid);
        }

        /// <summary>
        /// Finds a source or metadata file by full path or by file name, ignoring case.
        /// </summary>
        internal INFILESYM FindInfileSym(string fileName)
        {
            // Null or empty names match nothing.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            foreach (INFILESYM infile in inFiles)
            {
                // Each file is tested on its full path and then on its short name before the next
                // file is tried, so an earlier file whose short name matches wins over a later
                // file whose full path matches.
                if (string.Equals(infile.FullName, fileName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(infile.Name, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return infile;
                }
            }
            return null;
        }

        //------------------------------------------------------------
        // Predefined types
        //------------------------------------------------------------

        /// <summary>
        /// Finds every predefined type by its full name in the global alias and marks it.
        /// A missing required type is reported and makes this return false.
        /// </summary>
        internal bool InitPredefinedTypes()
        {
            bool ok = true;
            // The loop goes through every entry even after a failure, so each missing required
            // type is reported, not just the first.
            for (int i = 0; i < (int)PREDEFTYPE.COUNT; ++i)
            {
                PredefType.Info info = PredefType.InfoTable[i];
                AGGSYM agg = FindPredefinedAgg(info.fullName, info.arity);
                if (agg == null)
                {
                    if (info.isRequired)
                    {
                        ReportMissingPredefTypeError((PREDEFTYPE)i);
                        ok = false;
                    }
                    // A missing optional type is skipped without a message, and its entry stays
                    // null for GetOptPredefAgg to return.
                    continue;
                }
                agg.IsPredefinedType = true;
                agg.PredefinedTypeID = (PREDEFTYPE)i;
                predefSyms[i] = agg;
            }
            return ok;
        }

        private AGGSYM FindPredefinedAgg(string fullName, int arity)
        {
            // Everything from the first backtick on is dropped and the rest is split on dots, so
            // "A.B.C`2" gives A, B and C, with the arity passed separately.
            string[] parts = fullName.Split('`')[0].Split('.');
            BAGSYM bag = RootNamespaceSym;
            for (int i = 0; i < parts.Length && bag != null; ++i)
            {
                bool last = i == parts.Length - 1;
                SYMBMASK mask = last ? SYMBMASK.AGGSYM : SYMBMASK.NSSYM;
                // Leading parts are looked up as namespaces with arity 0; only the last part is
                // looked up as an aggregate with the requested arity, always in the global alias.
                SYM sym = compiler.LookupInBagAid(parts[i], bag, last ? arity : 0, UAIDConstants.Global, mask);
                // The lookup may first return a same-named type of another arity, so the chain of
                // same-name symbols is walked until the type variable count matches; if none
                // matches, sym becomes null.
                while (last && sym != null && TypeArray.Size((sym as AGGSYM).TypeVariables) != arity)
                {
                    sym = compiler.LookupNextInAid(sym, UAIDConstants.Global, mask);
                }
                // A null or non-bag result ends the loop, and the final cast returns null unless
                // an aggregate was reached.
                bag = sym as BAGSYM;
            }
            return bag as AGGSYM;
        }

        internal void InitAuxiliaryTypes()
        {
        }

        internal AGGSYM GetReqPredefAgg(PREDEFTYPE pt)
        {
            // Null when InitPredefinedTypes did not find this type.
            return predefSyms[(int)pt];
        }

        internal AGGSYM GetOptPredefAgg(PREDEFTYPE pt)
        {
            return predefSyms[(int)pt];
        }

        internal void ReportMissingPredefTypeError(PREDEFTYPE pt)
        {
            compiler.Error(CSCERRID.ERR_PredefinedTypeNotFound, new ErrArg(PredefType.InfoTable[(int)pt].fullName));
        }

        /// <summary>
        /// The C# keyword of a predefined type, such as "int"; null for other types.
        /// </summary>
        internal static string GetNiceName(AGGSYM agg)
        {
            // Compiler-made anonymous types get a 1-based number: the 18-character prefix
            // "<>f__AnonymousType" is stripped and the rest parsed, so "<>f__AnonymousType0" shows
            // as "AnonymousType#1".
            return agg.IsPredefinedType ? PredefType.InfoTable[(int)agg.PredefinedTypeID].niceName
                : agg.IsFabricated && agg.Name.StartsWith("<>f__AnonymousType") ? "AnonymousType#" + (int.Parse(agg.Name.Substring(18)) + 1) : null;
        }

        internal static string GetNiceName(PREDEFTYPE pt)
        {
            PredefType.Info info = PredefType.InfoTable[(int)pt];
            // Types without a keyword fall back to their full name.
            return info.niceName ?? info.fullName;
        }

        /// <summary>
        /// The metadata element type code of a predefined type, 0 for other types.
        /// </summary>
        internal int GetElementType(AGGTYPESYM type)
        {
            // Null and non-predefined types give 0.
            return type != null && type.IsPredefined() ? PredefType.InfoTable[(int)type.GetPredefType()].elementType : 0;
        }

        //------------------------------------------------------------
        // Types
        //------------------------------------------------------------

        internal VOIDSYM GetVoid() => voidSym;
        internal NULLSYM GetNullType() => nullSym;
        internal ERRORSYM GetErrorSym() => errorSym;
        internal METHGRPSYM GetMethGrpType() => methGrpSym;
        internal ANONMETHSYM GetAnonMethType() => anonMethSym;
        internal LAMBDAEXPRSYM GetLambdaExprType() => lambdaExprSym;
        internal IMPLICITTYPESYM GetImplicitType() => implicitTypeSym;

        internal AGGSYM GetNullable()
        {
            // Null when that predefined type is absent.
            return GetOptPredefAgg(PREDEFTYPE.G_OPTIONAL);
        }

        /// <summary>
        /// Builds the derived types for all the caches. On a miss, the new type takes parent as its
        /// ParentSym, which these types use as their element or referenced type, and runs
        /// InitFromParent before it is cached. A hit returns the cached object unchanged.
        /// </summary>
        private T GetDerivedType<TKey, T>(Dictionary<TKey, T> cache, TKey key, TYPESYM parent) where T : TYPESYM, new()
        {
            T type;
            if (!cache.TryGetValue(key, out type))
            {
                type = new T();
                type.ParentSym = parent;
                type.InitFromParent();
                cache.Add(key, type);
            }
            return type;
        }

        internal ARRAYSYM GetArray(TYPESYM elementType, int rank)
        {
            ARRAYSYM array = GetDerivedType(arrays, (elementType, rank), elementType);
            // Rank is part of the key, so writing it on every call always stores the value the
            // array already has.
            array.Rank = rank;
            return array;
        }

        internal PTRSYM GetPtrType(TYPESYM baseType)
        {
            return GetDerivedType(pointers, baseType, baseType);
        }

        internal NUBSYM GetNubType(TYPESYM baseType)
        {
            NUBSYM nub = GetDerivedType(nullables, baseType, baseType);
            // The manager is set on every call, whether the nullable was cached or new.
            nub.SymbolManager = this;
            return nub;
        }

        internal PARAMMODSYM GetParamModifier(TYPESYM paramType, bool isOut)
        {
            PARAMMODSYM mod = GetDerivedType(paramMods, (paramType, isOut), paramType);
            // The out flag is part of the key, so each type has one out modifier and one ref
            // modifier, and IsRef is always the opposite of IsOut.
            mod.IsOut = isOut;
            mod.IsRef = !isOut;
            return mod;
        }

        /// <summary>
        /// The instance of agg with its own typeArgs inside outerType. allTypeArgs, if null,
        /// is made from outerType's arguments followed by typeArgs.
        /// </summary>
        internal AGGTYPESYM GetInstAgg(AGGSYM agg, AGGTYPESYM outerType, TypeArray typeArgs, TypeArray allTypeArgs)
        {
            typeArgs = AllocParams(typeArgs);
            // For Outer<int>.Inner<string>, with typeArgs [string] and no allTypeArgs, the full
            // list becomes [int, string]. Because the key uses only the full list, outerType and
            // typeArgs matter only when the instance is first made.
            allTypeArgs = allTypeArgs != null ? AllocParams(allTypeArgs) : outerType == null ? typeArgs : ConcatParams(outerType.AllTypeArguments, typeArgs);
            AGGTYPESYM type;
            if (!aggTypes.TryGetValue((agg, allTypeArgs), out type))
            {
                type = new AGGTYPESYM();
                type.Name = agg.Name;
                type.ParentSym = agg;
                type.OuterTypeSym = outerType;
                type.TypeArguments = typeArgs;
                type.AllTypeArguments = allTypeArgs;
                // Error and unresolved flags come from the interned argument list, and an
                // unresolved aggregate makes the instance unresolved too.
                type.HasErrors = allTypeArgs.HasErrors;
                type.Unresolved = allTypeArgs.Unresolved || agg.IsUnresolved;
                aggTypes.Add((agg, allTypeArgs), type);
            }
            return type;
        }

        /// <summary>
        /// The instance of agg with typeArgs, which are either agg's own arguments (the outer
        /// type is then the outer aggregate's own instance) or all its arguments including the
        /// outer types' ones.
        /// </summary>
        internal AGGTYPESYM GetInstAgg(AGGSYM agg, TypeArray typeArgs)
        {
            AGGSYM outerAgg = agg.GetOuterAgg();
            if (outerAgg == null)
            {
                return GetInstAgg(agg, null, typeArgs, null);
            }
            // A full argument list is recognised by its count: when the outer aggregate has type
            // variables and typeArgs has as many entries as agg's AllTypeVariables, the list is
            // split. For Outer<T>.Inner<U> with [int, string], the first outerCount entries,
            // [int], build Outer<int> recursively, and [string] becomes Inner's own arguments.
            int outerCount = TypeArray.Size(outerAgg.AllTypeVariables);
            if (outerCount > 0 && TypeArray.Size(typeArgs) == TypeArray.Size(agg.AllTypeVariables))
            {
                AGGTYPESYM outerType = GetInstAgg(outerAgg, AllocParams(typeArgs.List.GetRange(0, outerCount)));
                return GetInstAgg(agg, outerType, AllocParams(typeArgs.List.GetRange(outerCount, typeArgs.Count - outerCount)), typeArgs);
            }
            // Otherwise typeArgs are taken as agg's own, and the outer type is the outer aggregate
            // instantiated with its own type variables.
            return GetInstAgg(agg, outerAgg.GetThisType(), typeArgs, null);
        }

        internal static bool FindAts(AGGTYPESYM type, List<AGGTYPESYM> list)
        {
            // Relies on each instantiation being a single object, as GetInstAgg ensures.
            return list.Contains(type);
        }

        //------------------------------------------------------------
        // Type arrays
        //------------------------------------------------------------

        /// <summary>
        /// The unique TypeArray with these items; the items are copied.
        /// </summary>
        internal TypeArray AllocParams(List<TYPESYM> types)
        {
            // Null and empty input both give the one shared empty array.
            if (types == null || types.Count == 0)
            {
                return EmptyTypeArray;
            }
            // The probe serves only the lookup; on a miss a fresh copy of the list is stored, so
            // later changes to the caller's list cannot alter the interned array.
            TypeArray probe = new TypeArray(types), result;
            if (!typeArrays.TryGetValue(probe, out result))
            {
                result = new TypeArray(new List<TYPESYM>(types));
                // An array has errors, or is unresolved, when any of its items is; null items add
                // nothing.
                foreach (TYPESYM type in types)
                {
                    result.HasErrors |= type != null && type.HasErrors;
                    result.Unresolved |= type != null && type.Unresolved;
                }
                typeArrays.Add(result, result);
            }
            return result;
        }

        internal TypeArray AllocParams(TypeArray types)
        {
            return types == null ? EmptyTypeArray : AllocParams(types.List);
        }

        internal TypeArray AllocParams(params TYPESYM[] types)
        {
            return AllocParams(new List<TYPESYM>(types));
        }

        internal TypeArray ConcatParams(TypeArray types1, TypeArray types2)
        {
            List<TYPESYM> list = new List<TYPESYM>();
            // Null inputs become empty before the items are joined and the result interned.
            list.AddRange(AllocParams(types1).List);
            list.AddRange(AllocParams(types2).List);
            return AllocParams(list);
        }

        /// <summary>
        /// The standard class type variable of position index (printed !index), as used in
        /// signatures that are not tied to a declaration.
        /// </summary>
        internal TYVARSYM GetStdClsTypeVar(int index)
        {
            // Variables are made lazily and in order, so asking for index 2 on an empty list
            // creates 0, 1 and 2. Each has Index and TotalIndex equal to its position, and no
            // bounds or interfaces.
            while (stdClassTypeVars.Count <= index)
            {
                TYVARSYM var = new TYVARSYM();
                var.Index = var.TotalIndex = stdClassTypeVars.Count;
                var.SetBounds(EmptyTypeArray);
                var.AllInterfaces = EmptyTypeArray;
                var.AggState = AggStateEnum.Compiled;
                stdClassTypeVars.Add(var);
            }
            return stdClassTypeVars[index];
        }

        /// <summary>
        /// All interfaces agg implements: each declared interface followed by its own base
        /// interfaces, without repeats. With a unify context, two instances of one interface
        /// that could become the same type are reported.
        /// </summary>
        internal TypeArray BuildIfacesAll(AGGSYM agg, List<AGGTYPESYM> ifaces, UnifyContext unifyContext)
        {
            List<AGGTYPESYM> all = new List<AGGTYPESYM>();
            // Walks the declared interfaces backward and inserts at the front, so the result keeps
            // the declared order, each interface followed by those of its base interfaces not
            // already present. Declared [I1, I2], where I2's bases are [J] and I1's are [J, K],
            // gives [I1, K, I2, J].
            for (int i = ifaces.Count - 1; i >= 0; --i)
            {
                if (FindAts(ifaces[i], all))
                {
                    continue;
                }
                TypeArray bases = ifaces[i].GetIfacesAll();
                for (int j = TypeArray.Size(bases) - 1; j >= 0; --j)
                {
                    if (!FindAts(bases[j] as AGGTYPESYM, all))
                    {
                        all.Insert(0, bases[j] as AGGTYPESYM);
                    }
                }
                all.Insert(0, ifaces[i]);
            }
            if (unifyContext != null)
            {
                for (int i = 0; i < all.Count; ++i)
                {
                    for (int j = i + 1; j < all.Count; ++j)
                    {
                        // Only instances of the same generic interface are tested, each pair once.
                        // For C<T> implementing I<T> and I<int>, with T in the context, T binds to
                        // int and the error names both; three such instances can give up to three
                        // errors.
                        if (all[i].GetAggregate() == all[j].GetAggregate() && unifyContext.Unify(all[i], all[j]))
                        {
                            compiler.ErrorRef(null, CSCERRID.ERR_UnifyingInterfaceInstantiations, new ErrArgRef(agg), new ErrArgRef(all[i]), new ErrArgRef(all[j]));
                        }
                    }
                }
            }
            // The list is converted to TYPESYM items and interned like any other argument list.
            return AllocParams(all.ConvertAll<TYPESYM>(type => type));
        }

        //------------------------------------------------------------
        // Substitution
        //------------------------------------------------------------

        internal TYPESYM SubstType(TYPESYM type, SubstContext context)
        {
            // A null type, a null context or a context that FNop reports as doing nothing returns
            // type unchanged.
            return type == null || context == null || context.FNop() ? type : SubstTypeCore(type, context);
        }

        internal TYPESYM SubstType(TYPESYM type, AGGTYPESYM typeSrc)
        {
            // Builds a context from typeSrc with no method types.
            return typeSrc == null ? type : SubstType(type, new SubstContext(typeSrc, null, SubstTypeFlagsEnum.NormNone));
        }

        internal TYPESYM SubstType(TYPESYM type, TypeArray classTypes, TypeArray methodTypes = null)
        {
            return SubstType(type, new SubstContext(classTypes, methodTypes, SubstTypeFlagsEnum.NormNone));
        }

        internal TypeArray SubstTypeArray(TypeArray types, SubstContext context)
        {
            // Returns the input array itself when there is nothing to substitute, including for an
            // empty array.
            if (types == null || types.Count == 0 || context == null || context.FNop())
            {
                return types;
            }
            List<TYPESYM> list = types.List.ConvertAll(type => SubstTypeCore(type, context));
            // When every item comes back unchanged the original array is returned, keeping its
            // identity; otherwise the new list is interned.
            return TypeArray.EqualRange(new TypeArray(list), 0, types, 0, types.Count) ? types : AllocParams(list);
        }

        internal TypeArray SubstTypeArray(TypeArray types, AGGTYPESYM typeSrc)
        {
            return typeSrc == null ? types : SubstTypeArray(types, new SubstContext(typeSrc, null, SubstTypeFlagsEnum.NormNone));
        }

        internal TypeArray SubstTypeArray(TypeArray types, TypeArray classTypes, TypeArray methodTypes = null)
        {
            return SubstTypeArray(types, new SubstContext(classTypes, methodTypes, SubstTypeFlagsEnum.NormNone));
        }

        /// <summary>
        /// True when substituting context into typesSrc gives exactly typesDst.
        /// </summary>
        internal bool SubstEqualTypeArrays(TypeArray typesDst, TypeArray typesSrc, SubstContext context)
        {
            // The same array with no substitution is equal to itself without any item checks.
            if (typesDst == typesSrc && (context == null || context.FNop()))
            {
                return true;
            }
            int count = TypeArray.Size(typesDst);
            if (count != TypeArray.Size(typesSrc))
            {
                return false;
            }
            for (int i = 0; i < count; ++i)
            {
                // Comparing by reference is enough because substituted types come from the
                // interning caches.
                if (typesDst[i] != SubstType(typesSrc[i], context))
                {
                    return false;
                }
            }
            return true;
        }

        private TYPESYM SubstTypeCore(TYPESYM type, SubstContext context)
        {
            if (type == null)
            {
                return null;
            }
            // For the wrapper kinds, ParentSym holds the element or referenced type.
            TYPESYM inner = type.ParentSym as TYPESYM, newInner;
            switch (type.Kind)
            {
                case SYMKIND.ARRAYSYM:
                case SYMKIND.PTRSYM:
                case SYMKIND.NUBSYM:
                case SYMKIND.PARAMMODSYM:
                    newInner = SubstTypeCore(inner, context);
                    // An unchanged element returns the original wrapper, keeping its identity
                    // without a cache lookup.
                    if (newInner == inner)
                    {
                        return type;
                    }
                    switch (type.Kind)
                    {
                        case SYMKIND.ARRAYSYM: return GetArray(newInner, (type as ARRAYSYM).Rank);
                        case SYMKIND.PTRSYM: return GetPtrType(newInner);
                        case SYMKIND.NUBSYM: return GetNubType(newInner);
                        default: return GetParamModifier(newInner, (type as PARAMMODSYM).IsOut);
                    }

                case SYMKIND.AGGTYPESYM:
                    AGGTYPESYM ats = type as AGGTYPESYM;
                    TypeArray args = SubstTypeArray(ats.AllTypeArguments, context);
                    // The substituted full argument list goes through the two-argument GetInstAgg,
                    // which splits it between the outer and the inner instance.
                    return args == ats.AllTypeArguments ? type : GetInstAgg(ats.GetAggregate(), args);

                case SYMKIND.TYVARSYM:
                    TYVARSYM var = type as TYVARSYM;
                    // Method type variables index MethodTypes by Index; class variables index
                    // ClassTypes by TotalIndex, or by Index when TotalIndex is negative. A class
                    // variable with Index 0 and TotalIndex 1 therefore maps to the second entry of
                    // ClassTypes.
                    TypeArray varArgs = var.IsMethodTypeVariable ? context.MethodTypes : context.ClassTypes;
                    int index = var.IsMethodTypeVariable || var.TotalIndex < 0 ? var.Index : var.TotalIndex;
                    // A variable whose index falls outside the supplied list is returned
                    // unchanged.
                    return index >= 0 && index < TypeArray.Size(varArgs) ? varArgs[index] : type;

                default:
                    return type;
            }
        }
    }
}
