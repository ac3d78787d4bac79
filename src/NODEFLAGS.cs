namespace Pelnorex
{
    // Node flags. The MOD_ bits are the declaration modifiers; nodes.cs reuses some of them on NAMENODE,
    // NEWNODE, VARDECLNODE and STATEMENTNODE.NewFlags with the meanings its comments give. The other
    // bits are named for the nodes that carry them.
    [System.Flags]
    internal enum NODEFLAGS
    {
        NONE = 0,
        MOD_ABSTRACT = 0x1,
        MOD_NEW = 0x2,
        MOD_OVERRIDE = 0x4,
        MOD_PRIVATE = 0x8,
        MOD_PROTECTED = 0x10,
        MOD_INTERNAL = 0x20,
        MOD_PUBLIC = 0x40,
        MOD_SEALED = 0x80,
        MOD_VIRTUAL = 0x100,
        MOD_STATIC = 0x200,
        MOD_EXTERN = 0x400,
        MOD_READONLY = 0x800,
        MOD_VOLATILE = 0x1000,
        MOD_UNSAFE = 0x2000,
        MOD_PARTIAL = 0x4000,
        MOD_ACCESSMODIFIERS = MOD_PRIVATE | MOD_PROTECTED | MOD_INTERNAL | MOD_PUBLIC,
        MOD_ALL = 0x7FFF,

        PARAM_REF = 0x10000,        // PARAMETERNODE: ref
        PARAM_OUT = 0x20000,        // out
        PARAM_PARAMS = 0x40000,     // params
        PARAM_THIS = 0x80000,       // this (first parameter of an extension method)

        EVENT = 0x200000,           // FIELDNODE (field-like event) or PROPERTYNODE (event with add/remove;
                                    // GetNode is add, SetNode is remove)
        FIXED_BUFFER = 0x400000,    // FIELDNODE of a fixed-size buffer; each VARDECL's ArgumentsNode is the size
        CONST_DECL = 0x800000,      // DECLSTMTNODE of a local constant
        GOTO_CASE = 0x1000000,      // GOTO: "goto case expr" (ArgumentsNode) or "goto default" (null)
        TRY_CATCH = 0x2000000,      // TRYSTMTNODE: CatchNode is a list of CATCHNODE
        TRY_FINALLY = 0x4000000,    // TRYSTMTNODE: CatchNode is the finally BLOCKNODE
        CONSTRAINT_REFTYPE = 0x8000000,     // CONSTRAINTNODE: "class"
        CONSTRAINT_VALTYPE = 0x10000000,    // "struct"
        CONSTRAINT_NEWABLE = 0x20000000,    // "new()"
    }
}
