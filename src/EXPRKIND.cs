namespace Pelnorex
{
    /// <summary>
    /// The kinds of bound expressions and statements. The operator kinds from LIST on are
    /// EXPRBINOP nodes (unary ones have a null Operand2) and carry EXPRFLAG.BINOP.
    /// </summary>
    internal enum EXPRKIND
    {
        // statements
        BLOCK, STMTAS, RETURN, DECL, LABEL, GOTO, GOTOIF, SWITCH, SWITCHLABEL, TRY, HANDLER, THROW, NOOP, DEBUGNOOP, DELIM,
        // expressions
        ERROR, CONSTANT, LOCAL, FIELD, PROP, EVENT, CALL, FUNCPTR, MEMGRP, CLASS, NSPACE, TYPE, CAST, ZEROINIT,
        TYPEOF, SIZEOF, ARRINIT, CONCAT, WRAP, STTMP, LDTMP, FREETMP, MULTI, MULTIGET, USERLOGOP, DBLQMARK, ANONMETH,
        LAMBDAEXPR,
        // EXPRBINOP kinds
        LIST, SEQUENCE, SEQREV, ASSG, ARRINDEX, ARRLENGTH, NEWARRAY, QMARK, COLON, IS, AS, ADDR, INDIR, LOCALLOC,
        ADD, SUB, MUL, DIV, MOD, NEG, UPLUS, BITAND, BITOR, BITXOR, BITNOT, LSHIFT, RSHIFT,
        LOGAND, LOGOR, LOGNOT, EQ, NE, LT, LE, GT, GE,
    }
}
