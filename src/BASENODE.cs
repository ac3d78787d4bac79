/*
 * Parse-tree node base that sorts nodes into groups and offers checked downcasts. GroupOf maps
 * each NODEKIND to a set of NODEGROUP flags, which InGroup and IsStatement test. The As accessors
 * turn a node into its node class: some check only the class, others also the exact kind. Each
 * node links to a parent and, for chained lists, to its neighbours through the three link fields,
 * which the shown code only stores.
 */
namespace Pelnorex
{
    // The base of every parse node. TokenIndex is the node's main token in the file's token list (for a
    // declaration its name, for an operator node the operator); Op is the operator of BINOP, UNOP and OP
    // nodes. Lists are right-leaning LIST nodes (CListMaker) except members, statements, namespace
    // elements, usings, global attributes and query clauses, which chain through NextNode.
    internal class BASENODE
    {
        internal NODEKIND Kind;
        internal NODEFLAGS Flags;
        internal OPERATOR Op;
        /// <summary>
        /// -1 marks a node with no token; any other value is a position in the file's token list.
        /// </summary>
        internal int TokenIndex = -1;
        internal BASENODE ParentNode;
        internal BASENODE NextNode;
        internal BASENODE PrevNode;

        /// <summary>
        /// Virtual so a node class can answer with a parent other than the stored field; this base
        /// version returns ParentNode unchanged.
        /// </summary>
        internal virtual BASENODE GetParent() { return ParentNode; }

        /// <summary>
        /// Declarations carry several groups at once, so a CLASS tests true for AGGREGATE, TYPE and
        /// KEYED, and a METHOD for MEMBER, METHOD and KEYED. Kinds not listed, LIST among them,
        /// fall to NONE and belong to no group.
        /// </summary>
        internal static NODEGROUP GroupOf(NODEKIND kind)
        {
            switch (kind)
            {
                case NODEKIND.NAMESPACE: return NODEGROUP.KEYED;
                case NODEKIND.CLASS: case NODEKIND.STRUCT: case NODEKIND.INTERFACE: case NODEKIND.ENUM: case NODEKIND.DELEGATE:
                    return NODEGROUP.AGGREGATE | NODEGROUP.TYPE | NODEGROUP.KEYED;
                case NODEKIND.METHOD: case NODEKIND.CTOR: case NODEKIND.DTOR: case NODEKIND.OPERATOR:
                    return NODEGROUP.MEMBER | NODEGROUP.METHOD | NODEGROUP.KEYED;
                case NODEKIND.FIELD: case NODEKIND.CONST:
                    return NODEGROUP.MEMBER | NODEGROUP.FIELD | NODEGROUP.KEYED;
                case NODEKIND.PROPERTY: case NODEKIND.INDEXER:
                    return NODEGROUP.MEMBER | NODEGROUP.PROPERTY | NODEGROUP.KEYED;
                case NODEKIND.ENUMMBR: case NODEKIND.NESTEDTYPE:
                    return NODEGROUP.MEMBER | NODEGROUP.KEYED;
                case NODEKIND.PREDEFINEDTYPE: case NODEKIND.NAMEDTYPE: case NODEKIND.OPENTYPE: case NODEKIND.ARRAYTYPE:
                case NODEKIND.POINTERTYPE: case NODEKIND.NULLABLETYPE: case NODEKIND.IMPLICITTYPE: case NODEKIND.TYPEWITHATTR:
                    return NODEGROUP.TYPE;
                case NODEKIND.BLOCK: case NODEKIND.EMPTYSTMT: case NODEKIND.EXPRSTMT: case NODEKIND.DECLSTMT: case NODEKIND.LABEL:
                case NODEKIND.IF: case NODEKIND.WHILE: case NODEKIND.DO: case NODEKIND.FOR: case NODEKIND.FOREACH:
                case NODEKIND.SWITCH: case NODEKIND.BREAK: case NODEKIND.CONTINUE: case NODEKIND.GOTO: case NODEKIND.RETURN:
                case NODEKIND.THROW: case NODEKIND.TRY: case NODEKIND.CHECKED: case NODEKIND.UNCHECKED: case NODEKIND.UNSAFE:
                case NODEKIND.LOCK: case NODEKIND.USINGSTMT: case NODEKIND.FIXED: case NODEKIND.YIELD:
                    return NODEGROUP.STATEMENT;
                case NODEKIND.NAME: case NODEKIND.ALIASNAME: case NODEKIND.GENERICNAME: case NODEKIND.OPENNAME:
                case NODEKIND.DOT: case NODEKIND.ARROW: case NODEKIND.BINOP: case NODEKIND.UNOP: case NODEKIND.ARRAYINIT:
                case NODEKIND.CALL: case NODEKIND.DEREF: case NODEKIND.CONSTVAL: case NODEKIND.NEW: case NODEKIND.STACKALLOC:
                case NODEKIND.ANONBLOCK: case NODEKIND.LAMBDA: case NODEKIND.OP: case NODEKIND.QUERYEXPR:
                    return NODEGROUP.EXPRESSION;
                default:
                    return NODEGROUP.NONE;
            }
        }

        /// <summary>
        /// True when the kind's group set shares at least one bit with group, so a combined mask
        /// such as MEMBER | TYPE asks for either.
        /// </summary>
        internal bool InGroup(NODEGROUP group) { return (GroupOf(Kind) & group) != 0; }
        internal bool IsStatement { get { return InGroup(NODEGROUP.STATEMENT); } }

        // A DOT whose left side is an alias name: "A::B".
        internal bool IsDoubleColon { get { return Kind == NODEKIND.DOT && ((BINOPNODE)this).Operand1.Kind == NODEKIND.ALIASNAME; } }

        /// <summary>
        /// Checks the exact kind before casting, which matters where one node class serves several
        /// kinds: BINOPNODE backs both DOT and LIST, so AsDOT on a LIST node gives null. A matching
        /// kind on a node of another class also gives null through the as-cast.
        /// </summary>
        T As<T>(NODEKIND kind) where T : BASENODE { return Kind == kind ? this as T : null; }

        /// <summary>
        /// These ANY and base accessors test only the node class, so they accept every kind that
        /// class serves and return null for any other class.
        /// </summary>
        internal AGGREGATENODE AsAGGREGATE { get { return this as AGGREGATENODE; } }
        internal BINOPNODE AsANYBINOP { get { return this as BINOPNODE; } }
        internal METHODBASENODE AsANYMETHOD { get { return this as METHODBASENODE; } }
        internal NAMENODE AsANYNAME { get { return this as NAMENODE; } }
        internal PROPERTYNODE AsANYPROPERTY { get { return this as PROPERTYNODE; } }
        internal TYPEBASENODE AsTYPEBASE { get { return this as TYPEBASENODE; } }
        internal FIELDNODE AsANYFIELD() { return this as FIELDNODE; }
        /// <summary>
        /// A LOOPSTMTNODE counts only when its kind is DO; other kinds sharing the class return
        /// null.
        /// </summary>
        internal LOOPSTMTNODE AsDO { get { return As<LOOPSTMTNODE>(NODEKIND.DO); } }
        internal BINOPNODE AsDOT { get { return As<BINOPNODE>(NODEKIND.DOT); } }
        internal BINOPNODE AsLIST { get { return As<BINOPNODE>(NODEKIND.LIST); } }
        internal NAMEDTYPENODE AsOPENTYPE { get { return As<NAMEDTYPENODE>(NODEKIND.OPENTYPE); } }

        // A NAME or ALIASNAME node (not a generic or open name).
        internal NAMENODE AsSingleName
        {
            // Excludes GENERICNAME and OPENNAME even when they are NAMENODE instances, so callers
            // get a plain identifier, an alias name or null.
            get { return Kind == NODEKIND.NAME || Kind == NODEKIND.ALIASNAME ? this as NAMENODE : null; }
        }
    }
}
