/*
 * Holds one diagnostic argument of any supported kind. Each constructor sets ErrorArgumentKind and
 * fills only the field that matches it, leaving the rest at their defaults. A reader must
 * therefore switch on the kind to know which field holds the value. Flags stay None unless a
 * constructor is given them.
 */
namespace Pelnorex
{
    /// <summary>
    /// One argument of a diagnostic: a value of the kind ErrorArgumentKind names. COMPILER turns it
    /// into the text put in the message.
    /// </summary>
    internal class ErrArg
    {
        internal ErrArgKindEnum ErrorArgumentKind;
        internal ErrArgFlagsEnum ErrorArgumentFlags;
        internal int Int;
        internal object Ptr;
        internal string Str;
        internal ResNo ResNo;
        internal SYM Sym;
        internal string Name;
        internal SYMKIND SymKind;
        internal AggKindEnum AggKind;
        internal PREDEFNAME PredefinedName;
        internal BASENODE BaseNode;
        internal SymWithType SymWithType;
        internal MethPropWithInst MethPropWithInst;

        /// <summary>
        /// All three properties return the same stored node; ErrorArgumentKind says which role
        /// applies.
        /// </summary>
        internal BASENODE NameNode { get { return BaseNode; } }
        internal BASENODE TypeNode { get { return BaseNode; } }
        internal BASENODE LocNode { get { return BaseNode; } }

        internal ErrArg(int n)
        {
            ErrorArgumentKind = ErrArgKindEnum.Int;
            Int = n;
        }

        internal ErrArg(string str)
        {
            ErrorArgumentKind = ErrArgKindEnum.Str;
            Str = str;
        }

        /// <summary>
        /// Runs the string constructor first, then sets the flags, so the kind is still Str.
        /// </summary>
        internal ErrArg(string str, ErrArgFlagsEnum flags) : this(str)
        {
            ErrorArgumentFlags = flags;
        }

        internal ErrArg(SYM sym) : this(sym, ErrArgFlagsEnum.None)
        {
        }

        internal ErrArg(SYM sym, ErrArgFlagsEnum flags)
        {
            ErrorArgumentKind = ErrArgKindEnum.Sym;
            ErrorArgumentFlags = flags;
            Sym = sym;
        }

        internal ErrArg(SymWithType swt)
        {
            ErrorArgumentKind = ErrArgKindEnum.SymWithType;
            SymWithType = swt;
        }

        internal ErrArg(MethPropWithInst mpwi)
        {
            ErrorArgumentKind = ErrArgKindEnum.MethWithInst;
            MethPropWithInst = mpwi;
        }

        internal ErrArg(SYMKIND kind)
        {
            ErrorArgumentKind = ErrArgKindEnum.SymKind;
            SymKind = kind;
        }

        internal ErrArg(AggKindEnum kind)
        {
            ErrorArgumentKind = ErrArgKindEnum.AggKind;
            AggKind = kind;
        }

        internal ErrArg(PREDEFNAME name)
        {
            ErrorArgumentKind = ErrArgKindEnum.PredefName;
            PredefinedName = name;
        }

        /// <summary>
        /// A type node prints as the type it names, any other node as its name.
        /// </summary>
        internal ErrArg(BASENODE node) : this(node, ErrArgFlagsEnum.None)
        {
        }

        internal ErrArg(BASENODE node, ErrArgFlagsEnum flags)
        {
            // The kind is chosen by the node's runtime type: a TYPEBASENODE gives TypeNode and any
            // other node gives NameNode; no constructor here chooses LocNode.
            ErrorArgumentKind = node is TYPEBASENODE ? ErrArgKindEnum.TypeNode : ErrArgKindEnum.NameNode;
            ErrorArgumentFlags = flags;
            BaseNode = node;
        }

        internal ErrArg(ResNo resNo)
        {
            ErrorArgumentKind = ErrArgKindEnum.ResNo;
            ResNo = resNo;
        }
    }
}
