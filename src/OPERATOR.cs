namespace Pelnorex
{
    // Operators of BINOP/UNOP nodes (BASENODE.Op), of OPERATORMETHODNODE and of the other nodes noted here;
    // CParser.GetOperatorInfo gives each one's token, precedence and operator method name.
    internal enum OPERATOR
    {
        NONE,
        // assignments (right-associative)
        ASSIGN, ADDEQ, SUBEQ, MULEQ, DIVEQ, MODEQ, ANDEQ, XOREQ, OREQ, LSHIFTEQ, RSHIFTEQ,
        // binary, loosest first
        QUESTION,   // a ? b : c is BINOP(QUESTION, a, BINOP(COLON, b, c))
        VALORDEF,   // ??
        LOGOR, LOGAND, BITOR, BITXOR, BITAND,
        EQ, NEQ, LT, LE, GT, GE, IS, AS,        // IS and AS: Operand2 is the type node
        LSHIFT, RSHIFT, ADD, SUB, MUL, DIV, MOD,
        // unary
        UPLUS, NEG, BITNOT, LOGNOT, PREINC, PREDEC, POSTINC, POSTDEC,
        INDIR,      // *p
        ADDR,       // &x
        TYPEOF, SIZEOF, DEFAULT,                // Operand is the type node
        CHECKED, UNCHECKED,                     // checked(e), unchecked(e)
        REF, OUT,                               // argument modifiers
        CAST,       // (T)e is BINOP(CAST, T, e)
        COLON,
        THIS, BASE,                             // OP nodes
        TRUE, FALSE,                            // operator true/false
        IMPLICIT, EXPLICIT,                     // conversion operators
        LAST
    }
}
