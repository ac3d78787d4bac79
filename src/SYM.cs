/*
 * Gives every symbol a kind, a creation number and shared links, plus lookups that find its
 * declaration, source file, parse tree and attributes. The kind is worked out once per runtime
 * class in the constructor and cached in a static map under a lock; the Is* tests and Mask read
 * only that stored kind. The lookups switch on the concrete class. For classes they do not name,
 * they fall back to the containing declaration or the parent symbol. The access checks climb the
 * ParentSym chain until they reach a namespace.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// Base of all symbols. The kind comes from the runtime class; INDEXERSYM, UNRESAGGSYM,
    /// IFACEIMPLMETHSYM and SYNTHINFILESYM report the kind of their base class.
    /// </summary>
    internal class SYM
    {
        /// <summary>
        /// Holds, for each runtime class, the kind the constructor worked out; it is shared by all
        /// symbols and is read and written only inside lock(kindMap).
        /// </summary>
        private static readonly Dictionary<Type, SYMKIND> kindMap = new Dictionary<Type, SYMKIND>();
        private static int lastSymID;
        private readonly SYMKIND kind;
        /// <summary>
        /// hasBogus tells whether SetBogus has run; isBogus holds the value it was last given.
        /// </summary>
        private bool hasBogus, isBogus;

        /// <summary>
        /// Each new symbol takes the next number from the static counter, so the first symbol gets
        /// 1 and later ones count up in creation order.
        /// </summary>
        internal readonly int SymID = ++lastSymID;
        internal PARENTSYM ParentSym;
        internal SYM NextSym;
        internal SYM NextSameNameSym;
        internal ACCESS Access;
        internal bool HasCLSAttribute;
        internal bool IsCLS;
        internal bool IsFabricated;
        internal bool HadAttributeError;

        internal SYM()
        {
            Type t = GetType();
            lock (kindMap)
            {
                // A class already seen reuses its cached kind and skips the walk below.
                if (kindMap.TryGetValue(t, out kind))
                {
                    return;
                }
                Type b = t;
                SYMKIND k = SYMKIND.MISCSYM;
                // Climbs from the runtime class toward SYM and stops at the first class whose name
                // parses as a SYMKIND member and is not one of the four listed classes. For
                // example, a class named METHSYM stops at once with METHSYM, while an INDEXERSYM
                // is passed over and takes the kind of the first base class that qualifies.
                while (b != typeof(SYM) && (b == typeof(INDEXERSYM) || b == typeof(UNRESAGGSYM) || b == typeof(IFACEIMPLMETHSYM)
                    || b == typeof(SYNTHINFILESYM) || !Enum.TryParse(b.Name, out k)))
                {
                    b = b.BaseType;
                }
                // Reaching SYM means no class qualified, so the kind is MISCSYM; in either case
                // the result is cached for the runtime class.
                kindMap[t] = kind = (b == typeof(SYM) ? SYMKIND.MISCSYM : k);
            }
        }

        internal SYMKIND Kind => kind;
        /// <summary>
        /// Sets one bit per kind, at the position of the kind's numeric value: a kind with value 3
        /// gives mask 0x8, so the masks of several kinds can be ORed together and tested at once.
        /// </summary>
        internal SYMBMASK Mask => (SYMBMASK)(1UL << (int)kind);
        internal virtual string Name { get; set; }
        internal virtual string SearchName => Name;

        internal bool IsNSSYM => kind == SYMKIND.NSSYM;
        internal bool IsNSDECLSYM => kind == SYMKIND.NSDECLSYM;
        internal bool IsNSAIDSYM => kind == SYMKIND.NSAIDSYM;
        internal bool IsAGGSYM => kind == SYMKIND.AGGSYM;
        internal bool IsAGGDECLSYM => kind == SYMKIND.AGGDECLSYM;
        internal bool IsAGGTYPESYM => kind == SYMKIND.AGGTYPESYM;
        internal bool IsFWDAGGSYM => kind == SYMKIND.FWDAGGSYM;
        internal bool IsTYVARSYM => kind == SYMKIND.TYVARSYM;
        internal bool IsMEMBVARSYM => kind == SYMKIND.MEMBVARSYM;
        internal bool IsLOCVARSYM => kind == SYMKIND.LOCVARSYM;
        internal bool IsMETHSYM => kind == SYMKIND.METHSYM;
        internal bool IsFAKEMETHSYM => kind == SYMKIND.FAKEMETHSYM;
        internal bool IsPROPSYM => kind == SYMKIND.PROPSYM;
        internal bool IsEVENTSYM => kind == SYMKIND.EVENTSYM;
        internal bool IsVOIDSYM => kind == SYMKIND.VOIDSYM;
        internal bool IsNULLSYM => kind == SYMKIND.NULLSYM;
        internal bool IsUNITSYM => kind == SYMKIND.UNITSYM;
        internal bool IsANONMETHSYM => kind == SYMKIND.ANONMETHSYM;
        internal bool IsMETHGRPSYM => kind == SYMKIND.METHGRPSYM;
        internal bool IsERRORSYM => kind == SYMKIND.ERRORSYM;
        internal bool IsARRAYSYM => kind == SYMKIND.ARRAYSYM;
        internal bool IsPTRSYM => kind == SYMKIND.PTRSYM;
        internal bool IsPINNEDSYM => kind == SYMKIND.PINNEDSYM;
        internal bool IsPARAMMODSYM => kind == SYMKIND.PARAMMODSYM;
        internal bool IsMODOPTSYM => kind == SYMKIND.MODOPTSYM;
        internal bool IsMODOPTTYPESYM => kind == SYMKIND.MODOPTTYPESYM;
        internal bool IsNUBSYM => kind == SYMKIND.NUBSYM;
        internal bool IsLAMBDAEXPRSYM => kind == SYMKIND.LAMBDAEXPRSYM;
        internal bool IsIMPLICITTYPESYM => kind == SYMKIND.IMPLICITTYPESYM;
        internal bool IsIMPLICITLYTYPEDARRAYSYM => kind == SYMKIND.IMPLICITLYTYPEDARRAYSYM;
        internal bool IsINFILESYM => kind == SYMKIND.INFILESYM;
        internal bool IsMODULESYM => kind == SYMKIND.MODULESYM;
        internal bool IsRESFILESYM => kind == SYMKIND.RESFILESYM;
        internal bool IsOUTFILESYM => kind == SYMKIND.OUTFILESYM;
        internal bool IsXMLFILESYM => kind == SYMKIND.XMLFILESYM;
        internal bool IsALIASSYM => kind == SYMKIND.ALIASSYM;
        internal bool IsEXTERNALIASSYM => kind == SYMKIND.EXTERNALIASSYM;
        internal bool IsSCOPESYM => kind == SYMKIND.SCOPESYM;
        internal bool IsCACHESYM => kind == SYMKIND.CACHESYM;
        internal bool IsLABELSYM => kind == SYMKIND.LABELSYM;
        internal bool IsMISCSYM => kind == SYMKIND.MISCSYM;
        internal bool IsGLOBALATTRSYM => kind == SYMKIND.GLOBALATTRSYM;
        internal bool IsANONSCOPESYM => kind == SYMKIND.ANONSCOPESYM;
        /// <summary>
        /// Tests the class rather than the kind, so every subclass of TYPESYM counts, whatever its
        /// kind.
        /// </summary>
        internal bool IsTYPESYM => this is TYPESYM;
        internal bool IsVoidType => kind == SYMKIND.VOIDSYM;

        internal bool HasBogus => hasBogus;
        /// <summary>
        /// False until SetBogus(true) has been called, even when no check has been made yet; read
        /// HasBogus to tell that unchecked case apart.
        /// </summary>
        internal bool IsBogus => hasBogus && isBogus;

        internal void SetBogus(bool bogus)
        {
            hasBogus = true;
            isBogus = bogus;
        }

        /// <summary>
        /// Copies the name, access, bogus state, CLS flags and IsFabricated; the kind, SymID,
        /// parent and sibling links and HadAttributeError stay those of this symbol.
        /// </summary>
        internal virtual void CopyFrom(SYM sym)
        {
            Name = sym.Name;
            Access = sym.Access;
            hasBogus = sym.hasBogus;
            isBogus = sym.isBogus;
            HasCLSAttribute = sym.HasCLSAttribute;
            IsCLS = sym.IsCLS;
            IsFabricated = sym.IsFabricated;
        }

        /// <summary>
        /// Runs the target's CopyFrom with this symbol as the source, so an override on the
        /// target's class decides what is copied.
        /// </summary>
        protected void copyInto(SYM sym)
        {
            sym.CopyFrom(this);
        }

        /// <summary>
        /// The declaration that holds this symbol: the aggregate declaration of a member, the
        /// parent declaration of a declaration, the first declaration of an aggregate.
        /// </summary>
        internal DECLSYM ContainingDeclaration()
        {
            switch (this)
            {
                // A member uses the aggregate declaration it was recorded in, or else its
                // aggregate's first declaration; the result is null when neither exists.
                case METHPROPSYM mp: return mp.ContainingAggDeclSym ?? mp.ParentAggSym?.FirstDeclSym;
                case MEMBVARSYM f: return f.ContainingAggDeclSym ?? (f.ParentSym as AGGSYM)?.FirstDeclSym;
                case EVENTSYM e: return e.ContainingAggDeclSym ?? (e.ParentSym as AGGSYM)?.FirstDeclSym;
                case AGGSYM a: return a.FirstDeclSym;
                // A type variable has no declaration of its own and takes the one its parent
                // symbol reports.
                case TYVARSYM tv: return tv.ParentSym?.ContainingDeclaration();
                case NSSYM ns: return ns.FirstDeclSym;
                // Any other symbol uses a parent that is itself a declaration, or else asks that
                // parent in turn; a symbol with no parent gives null.
                default: return ParentSym as DECLSYM ?? ParentSym?.ContainingDeclaration();
            }
        }

        internal INFILESYM GetInputFile()
        {
            switch (this)
            {
                case INFILESYM f: return f;
                case NSDECLSYM nd: return nd.InFileSym;
                case AGGDECLSYM ad: return ad.GetInputFile();
                case AGGSYM a: return a.InFileSym;
                case MODULESYM m: return m.GetInputFile();
                case AGGTYPESYM at: return at.GetAggregate().InFileSym;
                case FWDAGGSYM fa: return fa.InFileSym;
                // A namespace can be declared in several files, so no single file is given here;
                // GetSomeInputFile uses its first declaration instead.
                case NSSYM ns: return null;
                default:
                    DECLSYM decl = ContainingDeclaration();
                    // For any other symbol, gives the file of its containing declaration, or, if
                    // it has none, the file its parent reports.
                    return decl != null ? decl.GetInputFile() : ParentSym?.GetInputFile();
            }
        }

        /// <summary>
        /// Like GetInputFile, but a namespace or a type gives the file of its first declaration
        /// or of its aggregate.
        /// </summary>
        internal INFILESYM GetSomeInputFile()
        {
            if (IsNSSYM)
            {
                NSDECLSYM decl = (this as NSSYM).FirstDeclSym;
                return decl == null ? null : decl.InFileSym;
            }
            // Covers type symbols other than aggregate types and type variables, which
            // GetInputFile already handles. These use the file of the aggregate that
            // GetNakedAgg(true) returns, or null when it returns none.
            if (this is TYPESYM type && !IsAGGTYPESYM && !IsTYVARSYM)
            {
                AGGSYM agg = type.GetNakedAgg(true);
                return agg == null ? null : agg.InFileSym;
            }
            return GetInputFile();
        }

        internal BASENODE GetParseTree()
        {
            // Only symbols that store their own parse tree node give one; aggregates, namespaces
            // and all other kinds give null, which GetSomeParseTree fills in for aggregates and
            // namespaces.
            switch (this)
            {
                case AGGDECLSYM ad: return ad.ParseTreeNode;
                case NSDECLSYM nd: return nd.ParseTreeNode;
                case METHPROPSYM mp: return mp.ParseTreeNode;
                case MEMBVARSYM f: return f.ParseTreeNode;
                case EVENTSYM e: return e.ParseTreeNode;
                case LOCVARSYM l: return l.ParseTreeNode;
                case TYVARSYM tv: return tv.ParseTreeNode;
                case ALIASSYM al: return al.ParseTreeNode;
                case GLOBALATTRSYM ga: return ga.ParseTreeNode;
                default: return null;
            }
        }

        internal BASENODE GetSomeParseTree()
        {
            // Aggregates and namespaces have no tree of their own, so the tree of their first
            // declaration is used; an aggregate type goes through its aggregate.
            if (IsAGGSYM || IsNSSYM)
            {
                DECLSYM decl = (this as BAGSYM).FirstDeclSym;
                return decl == null ? null : decl.GetParseTree();
            }
            if (IsAGGTYPESYM)
            {
                return (this as AGGTYPESYM).GetAggregate().GetSomeParseTree();
            }
            return GetParseTree();
        }

        internal BASENODE GetAttributesNode()
        {
            switch (this)
            {
                case METHSYM m: return m.GetAttributesNode();
                case PROPSYM p: return p.GetAttributesNode();
                case AGGDECLSYM ad: return ad.GetAttributesNode();
                case AGGSYM a: return a.FirstDeclSym?.GetAttributesNode();
                case TYVARSYM tv: return (tv.ParseTreeNode as TYPEWITHATTRNODE)?.AttributesNode;
                case MEMBVARSYM _:
                case EVENTSYM _:
                    // Starts at the field's or event's own parse tree node and climbs ParentNode
                    // links to the nearest MEMBERNODE, whose attributes node is returned; if none
                    // is found, the result is null.
                    for (BASENODE node = GetParseTree(); node != null; node = node.ParentNode)
                    {
                        if (node is MEMBERNODE member)
                        {
                            return member.AttributesNode;
                        }
                    }
                    return null;
                default: return null;
            }
        }

        /// <summary>
        /// True when this symbol and every aggregate around it can be seen from another
        /// assembly (public, protected or protected internal).
        /// </summary>
        internal bool HasExternalAccess()
        {
            return HasAccessFrom(false);
        }

        /// <summary>
        /// As HasExternalAccess, but internal members also count since friend assemblies see them.
        /// </summary>
        internal bool HasExternalOrFriendAccess()
        {
            return HasAccessFrom(true);
        }

        private bool HasAccessFrom(bool friend)
        {
            // Checks this symbol and each parent up to, but not including, the first namespace or
            // namespace declaration; a null parent also ends the walk.
            for (SYM sym = this; sym != null && !sym.IsNSSYM && !sym.IsNSDECLSYM; sym = sym.ParentSym)
            {
                switch (sym.Access)
                {
                    // Any private symbol on the chain blocks access. For example, a public method
                    // in an internal class fails HasExternalAccess but passes
                    // HasExternalOrFriendAccess.
                    case ACCESS.PRIVATE:
                        return false;
                    case ACCESS.INTERNAL:
                        if (!friend)
                        {
                            return false;
                        }
                        break;
                }
            }
            // Every other access value, such as public or protected, lets the walk go on, so
            // reaching the end means nothing blocked access.
            return true;
        }
    }
}
