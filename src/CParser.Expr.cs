/*
 * Parses C# expressions by recursive descent over the shared token array, moving the shared cursor
 * cur forward through NextTok, Eat and Check. ParseExpr enters ParseSubExpr, which folds binary
 * operators by precedence climbing over operands from ParseUnary. ParseUnary handles prefix
 * operators and hands off to ParseParenOrCast at '(' or otherwise to ParsePrimary followed by
 * ParsePostfix. Bracketed tokens are disambiguated by looking ahead without consuming:
 * MatchingParen and ScanType decide between lambda, cast and parenthesised expression.
 * Access-modifier flags are reused on NEW and ARRAYINIT nodes to mark which form of creation or
 * initializer was parsed.
 */
namespace Pelnorex
{
    // Expressions: operators by precedence, casts, primary expressions, object creation and
    // initializers, lambdas and anonymous methods.
    internal abstract partial class CParser
    {
        /// <summary>
        /// Starts the climb at PREC_ASSIGN, so any binary or assignment operator whose precedence
        /// is at least that is folded into the result.
        /// </summary>
        BASENODE ParseExpr() { return ParseSubExpr(OPINFO.PREC_ASSIGN); }

        // The binary or assignment operator at the current token and its token count (">>" and ">>="
        // are two adjacent tokens).
        OPERATOR BinaryOperator(out int length)
        {
            length = 1;
            if (CurTok == TOKENID.GREATER)
            {
                // Set to 2 on the guess that a second token follows, and reset below when neither
                // '>' nor '>=' is adjacent; "> >" with a space between is therefore two GT
                // operators.
                length = 2;
                if (IsAdjacent(cur, TOKENID.GREATER)) return OPERATOR.RSHIFT;
                if (IsAdjacent(cur, TOKENID.GREATEREQUAL)) return OPERATOR.RSHIFTEQ;
                length = 1;
                return OPERATOR.GT;
            }
            // Relies on the binary and assignment operators lying in one contiguous enum range
            // from ASSIGN to MOD; the first table entry whose token matches wins.
            for (OPERATOR op = OPERATOR.ASSIGN; op <= OPERATOR.MOD; ++op)
                if (OPINFO.Table[(int)op].TokenID == CurTok) return op;
            return OPERATOR.NONE;
        }

        // Binary operators of at least minPrec: a ? b : c is BINOP(QUESTION, a, BINOP(COLON, b, c)),
        // is and as take a type.
        BASENODE ParseSubExpr(int minPrec)
        {
            BASENODE left = ParseUnary();
            while (true)
            {
                int length;
                OPERATOR op = BinaryOperator(out length);
                OPINFO info = GetOperatorInfo(op);
                if (op == OPERATOR.NONE || info.Precedence < minPrec) return left;
                // Remembered before skipping, so the node sits at the operator's first token even
                // for the two-token ">>" and ">>=".
                int tok = cur;
                while (length-- > 0) NextTok();
                if (op == OPERATOR.QUESTION)
                {
                    // Both branches of the conditional are full expressions, so a ? b : c ? d : e
                    // nests the second conditional inside the false branch.
                    BASENODE a = ParseExpr();
                    int colon = cur;
                    Eat(TOKENID.COLON);
                    left = NewBinop(NODEKIND.BINOP, op, left, NewBinop(NODEKIND.BINOP, OPERATOR.COLON, a, ParseExpr(), colon), tok);
                }
                else if (op == OPERATOR.IS || op == OPERATOR.AS) left = NewBinop(NODEKIND.BINOP, op, left, ParseType(true), tok);
                else left = NewBinop(NODEKIND.BINOP, op, left, ParseSubExpr(info.RightAssociative ? info.Precedence : info.Precedence + 1), tok);
            }
        }

        /// <summary>
        /// Prefix operators recurse into ParseUnary, so - - x and !~x nest from the outside in, and
        /// each unary node sits at its operator token.
        /// </summary>
        BASENODE ParseUnary()
        {
            int tok = cur;
            OPERATOR op;
            switch (CurTok)
            {
                case TOKENID.PLUS: op = OPERATOR.UPLUS; break;
                case TOKENID.MINUS: op = OPERATOR.NEG; break;
                case TOKENID.BANG: op = OPERATOR.LOGNOT; break;
                case TOKENID.TILDE: op = OPERATOR.BITNOT; break;
                case TOKENID.PLUSPLUS: op = OPERATOR.PREINC; break;
                case TOKENID.MINUSMINUS: op = OPERATOR.PREDEC; break;
                case TOKENID.STAR: op = OPERATOR.INDIR; break;
                case TOKENID.AMPERSAND: op = OPERATOR.ADDR; break;
                case TOKENID.OPENPAREN: return ParseParenOrCast();
                default: return ParsePostfix(ParsePrimary());
            }
            // Steps past the operator token; tok still holds its index for the resulting node.
            NextTok();
            if (op == OPERATOR.NEG && CurTok == TOKENID.NUMBER)
            {
                // -2147483648 and -9223372036854775808 are int and long constants.
                object v = NumberAt(cur);
                // A literal is plain only when it is neither hexadecimal nor carries a u suffix,
                // because those spellings keep their unsigned type when negated.
                string text = tokens[cur].Literal.Text.ToLowerInvariant();
                bool plain = !text.StartsWith("0x") && text.IndexOf('u') < 0;
                TOKENID next = PeekTok(1);
                // If the literal is followed by '.', '[', '(', '++' or '--', postfix parsing binds
                // to the literal first, so the negation cannot be folded into it.
                if (plain && next != TOKENID.DOT && next != TOKENID.OPENSQUARE && next != TOKENID.OPENPAREN
                    && next != TOKENID.PLUSPLUS && next != TOKENID.MINUSMINUS
                    && (v is uint && (uint)v == 0x80000000u || v is ulong && (ulong)v == 0x8000000000000000UL))
                {
                    NextTok();
                    // For -2147483648 NumberAt yields the uint 0x80000000, so the result is a
                    // single int.MinValue constant placed at the '-' token and the number token is
                    // consumed.
                    return NewConst(tok, v is uint ? (object)int.MinValue : long.MinValue);
                }
            }
            return NewUnop(NODEKIND.UNOP, op, ParseUnary(), tok);
        }

        object NumberAt(int i)
        {
            CSCERRID error;
            string typeName;
            // When NumberValue returns null the value falls back to 0; the error and type name it
            // reports are ignored here.
            return CTextLexer.NumberValue(tokens[i].Literal.Text, out error, out typeName) ?? 0;
        }

        CONSTVALNODE NewConst(int tok, object value)
        {
            CONSTVALNODE node = Alloc<CONSTVALNODE>(NODEKIND.CONSTVAL, tok);
            node.Value = new CONSTVAL(value);
            return node;
        }

        // At '(': a lambda, a cast (BINOP(CAST, type, operand)) or a parenthesised expression. A
        // type in parentheses is a cast when it cannot be an expression (predefined type, array,
        // pointer, nullable) or when ~ ! ( an identifier, a literal or a keyword other than as/is
        // follows the ')'.
        BASENODE ParseParenOrCast()
        {
            int open = cur;
            // A result of -1 means no matching ')' was found, and the close > 0 test rejects it.
            int close = MatchingParen(cur);
            if (close > 0 && Tok(close + 1).TokenID == TOKENID.LAMBDA) return ParseLambda();
            // end is the index just after the scanned type; a cast is considered only when that
            // token is the ')'.
            int end = ScanType(cur + 1);
            if (end > 0 && Tok(end).TokenID == TOKENID.CLOSEPAREN)
            {
                TOKENID last = Tok(end - 1).TokenID, next = Tok(end + 1).TokenID;
                // A predefined type keyword first, or a type ending in '?', '*' or ']', cannot be
                // read as an expression, so it is a cast regardless of what follows.
                bool isCast = TOKINFO.Get(Tok(cur + 1).TokenID).PredefinedType != PREDEFTYPE.UNDEFINED
                    || last == TOKENID.QUESTION || last == TOKENID.STAR || last == TOKENID.CLOSESQUARE;
                switch (next)
                {
                    // For example (Foo)x and (Foo)"s" are casts, while (a)-b is not listed here
                    // and so stays a subtraction of b from the parenthesised a.
                    case TOKENID.TILDE: case TOKENID.BANG: case TOKENID.OPENPAREN: case TOKENID.IDENTIFIER: case TOKENID.NUMBER:
                    case TOKENID.STRINGLIT: case TOKENID.VSLITERAL: case TOKENID.CHARLIT:
                        isCast = true;
                        break;
                    default:
                        // A keyword after ')' such as this or new also makes a cast, but (x) as T
                        // and (x) is T keep (x) as a parenthesised expression.
                        isCast |= Tok(end + 1).IsKeyword && next != TOKENID.AS && next != TOKENID.IS;
                        break;
                }
                if (isCast)
                {
                    // Steps past '(' and parses the type again; the operand comes from ParseUnary,
                    // so (int)a + b casts only a.
                    NextTok();
                    TYPEBASENODE type = ParseType();
                    Eat(TOKENID.CLOSEPAREN);
                    return NewBinop(NODEKIND.BINOP, OPERATOR.CAST, type, ParseUnary(), open);
                }
            }
            // Fallback path: a parenthesised expression that can still take postfix parts, as in
            // (a).b or (a)[0].
            NextTok();
            BASENODE e = ParseExpr();
            EatClose(TOKENID.CLOSEPAREN);
            return ParsePostfix(e);
        }

        // The index of the ')' that closes the '(' at i, or -1 (not across ';', '{' or '}').
        int MatchingParen(int i)
        {
            // The '(' at i itself raises depth to 1; the scan gives up at ';', '{', '}' or end of
            // file, so an unbalanced '(' never runs across statements.
            for (int depth = 0; ; ++i)
            {
                switch (Tok(i).TokenID)
                {
                    case TOKENID.OPENPAREN: depth++; break;
                    case TOKENID.CLOSEPAREN: if (--depth == 0) return i; break;
                    case TOKENID.SEMICOLON: case TOKENID.OPENCURLY: case TOKENID.CLOSECURLY: case TOKENID.ENDFILE: return -1;
                }
            }
        }

        BASENODE ParsePrimary()
        {
            int tok = cur;
            switch (CurTok)
            {
                case TOKENID.NUMBER: NextTok(); return NewConst(tok, NumberAt(tok));
                case TOKENID.STRINGLIT: NextTok(); return NewConst(tok, tokens[tok].StringLiteral.Str);
                case TOKENID.VSLITERAL: NextTok(); return NewConst(tok, tokens[tok].VSLiteral.Str);
                case TOKENID.CHARLIT: NextTok(); return NewConst(tok, tokens[tok].CharLiteral.Value);
                case TOKENID.TRUE: NextTok(); return NewConst(tok, true);
                case TOKENID.FALSE: NextTok(); return NewConst(tok, false);
                case TOKENID.NULL: NextTok(); return NewConst(tok, null);
                case TOKENID.THIS: case TOKENID.BASE:
                    // NextTok returns the index of the token it steps over, so the OP node sits at
                    // this or base.
                    BASENODE op = AllocNode(NODEKIND.OP, null, NextTok());
                    op.Op = tokens[tok].TokenID == TOKENID.THIS ? OPERATOR.THIS : OPERATOR.BASE;
                    return op;
                case TOKENID.NEW: return ParseNew();
                case TOKENID.TYPEOF: case TOKENID.SIZEOF: case TOKENID.DEFAULT:
                    if (tokens[tok].TokenID == TOKENID.DEFAULT) ReportFeatureUse(ResNo.CSCSTR_FeatureDefault);
                    NextTok();
                    Eat(TOKENID.OPENPAREN);
                    // The flag is true only while the type inside typeof(...) is being parsed and
                    // is cleared before the ')'; for sizeof and default it stays false.
                    inTypeof = tokens[tok].TokenID == TOKENID.TYPEOF;
                    BASENODE type = ParseType();
                    inTypeof = false;
                    Eat(TOKENID.CLOSEPAREN);
                    TOKENID kw = tokens[tok].TokenID;
                    return NewUnop(NODEKIND.UNOP, kw == TOKENID.TYPEOF ? OPERATOR.TYPEOF : kw == TOKENID.SIZEOF ? OPERATOR.SIZEOF : OPERATOR.DEFAULT, type, tok);
                case TOKENID.CHECKED: case TOKENID.UNCHECKED:
                    NextTok();
                    Eat(TOKENID.OPENPAREN);
                    BASENODE e = ParseExpr();
                    Eat(TOKENID.CLOSEPAREN);
                    return NewUnop(NODEKIND.UNOP, tokens[tok].TokenID == TOKENID.CHECKED ? OPERATOR.CHECKED : OPERATOR.UNCHECKED, e, tok);
                case TOKENID.DELEGATE:
                    ReportFeatureUse(ResNo.CSCSTR_FeatureAnonDelegates);
                    // CloseParenIndex stays -1 when no parameter list is written, which keeps
                    // "delegate { }" distinct from "delegate() { }".
                    ANONBLOCKNODE anon = Alloc<ANONBLOCKNODE>(NODEKIND.ANONBLOCK, NextTok());
                    anon.CloseParenIndex = -1;
                    if (CurTok == TOKENID.OPENPAREN)
                    {
                        int close;
                        anon.ArgumentsNode = ParseParameters(TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, out close, true);
                        anon.CloseParenIndex = close;
                    }
                    anon.BodyNode = ParseBlock();
                    return anon;
                case TOKENID.STACKALLOC:
                    // stackalloc T*[n]: the element type, any pointer stars, then a single size
                    // expression; the bracket positions are stored in the paren index fields.
                    NEWNODE alloc = Alloc<NEWNODE>(NODEKIND.STACKALLOC, NextTok());
                    TYPEBASENODE elem = ParseNonArrayType();
                    while (CurTok == TOKENID.STAR)
                    {
                        POINTERTYPENODE p = Alloc<POINTERTYPENODE>(NODEKIND.POINTERTYPE, NextTok());
                        p.ElementTypeNode = elem;
                        elem = p;
                    }
                    alloc.TypeNode = elem;
                    alloc.OpenParenIndex = Eat(TOKENID.OPENSQUARE);
                    alloc.ArgumentsNode = ParseExpr();
                    alloc.CloseParenIndex = Eat(TOKENID.CLOSESQUARE);
                    return alloc;
                case TOKENID.IDENTIFIER:
                    // One-token lookahead for "x =>" is done before the name is consumed, so a
                    // lambda is never read as a simple name.
                    if (PeekTok(1) == TOKENID.LAMBDA) return ParseLambda();
                    if (IsQueryStart()) return ParseQuery();
                    BASENODE name = ParseSimpleName(NameContext.Expression);
                    if (CurTok == TOKENID.COLONCOLON)
                    {
                        // For alias::name the left part becomes an ALIASNAME, and the DOT node is
                        // placed at the right-hand name.
                        if (name.Kind == NODEKIND.NAME) name.Kind = NODEKIND.ALIASNAME;
                        if (TokText(name.TokenIndex) == "global") ReportFeatureUse(ResNo.CSCSTR_FeatureGlobalNamespace);
                        NextTok();
                        BASENODE right = ParseSimpleName(NameContext.Expression);
                        name = NewBinop(NODEKIND.DOT, OPERATOR.NONE, name, right, right.TokenIndex);
                    }
                    return name;
            }
            // A predefined type keyword used as an expression, as in int.MaxValue, yields a type
            // node; ParsePostfix then adds the member access.
            PREDEFTYPE pt = TOKINFO.Get(CurTok).PredefinedType;
            if (pt != PREDEFTYPE.UNDEFINED)
            {
                NextTok();
                return NewPredefinedType(pt, tok);
            }
            // Error recovery: the bad token is not consumed, and an empty name stands in so the
            // caller still receives a node.
            ErrorAt(cur, CSCERRID.ERR_InvalidExprTerm, new ErrArg(TokText(cur)));
            NAMENODE missing = NewName(cur, NameManager.GetPredefinedName(PREDEFNAME.EMPTY));
            missing.Flags |= NODEFLAGS.MOD_ABSTRACT;
            return missing;
        }

        // Member access (DOT and ARROW at the member's name), calls (CALL at the method's name),
        // element access (DEREF at '[') and postfix ++ and --.
        BASENODE ParsePostfix(BASENODE e)
        {
            // Postfix parts are applied left to right, so a.b(c)[d]++ becomes
            // POSTINC(DEREF(CALL(DOT(a, b), c), d)).
            while (true)
            {
                int tok = cur, close;
                switch (CurTok)
                {
                    case TOKENID.DOT:
                    case TOKENID.ARROW:
                        NextTok();
                        BASENODE name = ParseSimpleName(NameContext.Expression);
                        // The DOT or ARROW node is placed at the member name, not at the '.' or
                        // '->' token.
                        e = NewBinop(tokens[tok].TokenID == TOKENID.DOT ? NODEKIND.DOT : NODEKIND.ARROW, OPERATOR.NONE, e, name, name.TokenIndex);
                        break;
                    case TOKENID.OPENPAREN:
                    case TOKENID.OPENSQUARE:
                        bool isCall = CurTok == TOKENID.OPENPAREN;
                        // An empty index a[] reports the missing value at ']' but is still parsed
                        // as an element access.
                        if (!isCall && PeekTok(1) == TOKENID.CLOSESQUARE) ErrorAt(cur + 1, CSCERRID.ERR_ValueExpected);
                        // A call is placed at the method name when the callee is a name, a generic
                        // name or a DOT node (whose position is already the member name), so f(x)
                        // and a.f(x) both sit at f; otherwise at '('.
                        CALLNODE call = Alloc<CALLNODE>(isCall ? NODEKIND.CALL : NODEKIND.DEREF,
                            isCall && (e.Kind == NODEKIND.NAME || e.Kind == NODEKIND.GENERICNAME || e.Kind == NODEKIND.DOT) ? e.TokenIndex : tok);
                        call.Operand1 = e;
                        // Calls and element access share CALLNODE; Operand2 is the argument list
                        // and CloseParenIndex the ')' or ']'.
                        call.Operand2 = isCall ? ParseArguments(TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, out close)
                            : ParseArguments(TOKENID.OPENSQUARE, TOKENID.CLOSESQUARE, out close);
                        call.CloseParenIndex = close;
                        e = call;
                        break;
                    case TOKENID.PLUSPLUS:
                    case TOKENID.MINUSMINUS:
                        e = NewUnop(NODEKIND.UNOP, CurTok == TOKENID.PLUSPLUS ? OPERATOR.POSTINC : OPERATOR.POSTDEC, e, NextTok());
                        break;
                    default:
                        return e;
                }
            }
        }

        // ( [ref|out] expr, ... ): a LIST; ref and out arguments are UNOP(REF/OUT).
        BASENODE ParseArguments(TOKENID open, TOKENID closeTok, out int close)
        {
            close = -1;
            // Without the opening token nothing is parsed: the result is null and close stays -1.
            if (Eat(open) < 0) return null;
            CListMaker list = new CListMaker(this);
            // An empty list such as f() skips the loop and goes straight to the closing token.
            if (CurTok != closeTok)
                do
                {
                    int tok = cur;
                    // Check consumes a matching ref or out; the UNOP is placed at that keyword.
                    if (Check(TOKENID.REF)) list.Add(NewUnop(NODEKIND.UNOP, OPERATOR.REF, ParseExpr(), tok), cur);
                    else if (Check(TOKENID.OUT)) list.Add(NewUnop(NODEKIND.UNOP, OPERATOR.OUT, ParseExpr(), tok), cur);
                    else list.Add(ParseExpr(), cur);
                } while (Check(TOKENID.COMMA));
            close = EatClose(closeTok);
            return list.GetList(null);
        }

        // new T(args) [initializer], new T[n] [init], new T[] init, new[] init, new { ... }.
        NEWNODE ParseNew()
        {
            // The NEW node sits at the 'new' token; -1 in both paren indexes means no argument
            // list was written.
            NEWNODE node = Alloc<NEWNODE>(NODEKIND.NEW, NextTok());
            node.OpenParenIndex = node.CloseParenIndex = -1;
            if (CurTok == TOKENID.OPENCURLY)
            {
                // MOD_INTERNAL marks an anonymous object creation new { ... }.
                node.Flags |= NODEFLAGS.MOD_INTERNAL;
                node.InitialNode = ParseInitializer();
                return node;
            }
            if (CurTok == TOKENID.OPENSQUARE)
            {
                // MOD_PUBLIC marks an implicitly typed array new[] { ... }, whose element type is
                // an IMPLICITTYPE node at the '['.
                node.Flags |= NODEFLAGS.MOD_PUBLIC;
                node.TypeNode = ParseRankSpecifiers(Alloc<IMPLICITTYPENODE>(NODEKIND.IMPLICITTYPE, cur));
                node.InitialNode = ParseInitializer();
                return node;
            }
            TYPEBASENODE type = ParseNonArrayType();
            if (CurTok == TOKENID.QUESTION)
            {
                ReportFeatureUse(ResNo.CSCSTR_FeatureNullable);
                NULLABLETYPENODE nullable = Alloc<NULLABLETYPENODE>(NODEKIND.NULLABLETYPE, NextTok());
                nullable.ElementTypeNode = type;
                type = nullable;
            }
            while (CurTok == TOKENID.STAR)
            {
                POINTERTYPENODE pointer = Alloc<POINTERTYPENODE>(NODEKIND.POINTERTYPE, NextTok());
                pointer.ElementTypeNode = type;
                type = pointer;
            }
            if (CurTok == TOKENID.OPENSQUARE)
            {
                // A ']' or ',' right after '[' means rank specifiers only (new int[] or new
                // int[,]); anything else is a list of sizes.
                if (PeekTok(1) != TOKENID.CLOSESQUARE && PeekTok(1) != TOKENID.COMMA)
                {
                    int close;
                    node.ArgumentsNode = ParseArguments(TOKENID.OPENSQUARE, TOKENID.CLOSESQUARE, out close);
                    ARRAYTYPENODE array = Alloc<ARRAYTYPENODE>(NODEKIND.ARRAYTYPE, type.TokenIndex);
                    // Further rank specifiers become the element type: new int[3][] is an array of
                    // int[] with sizes [3]; Dimensions counts the sizes, so new int[2, 3] gives 2.
                    array.ElementTypeNode = ParseRankSpecifiers(type);
                    array.Dimensions = NodeUtil.CountBinOpListNode(node.ArgumentsNode);
                    node.TypeNode = array;
                }
                else node.TypeNode = ParseRankSpecifiers(type);
                if (CurTok == TOKENID.OPENCURLY) node.InitialNode = ParseInitializer();
                return node;
            }
            node.TypeNode = type;
            if (CurTok == TOKENID.OPENPAREN)
            {
                node.OpenParenIndex = cur;
                int close;
                node.ArgumentsNode = ParseArguments(TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, out close);
                node.CloseParenIndex = close;
            }
            if (CurTok == TOKENID.OPENCURLY)
            {
                UNOPNODE init = ParseInitializer();
                // The initializer's flags are copied to the NEW node, so it carries whether an
                // object or a collection initializer follows.
                node.Flags |= init.Flags;
                node.InitialNode = init;
            }
            else if (node.OpenParenIndex < 0) ErrorExpected(CSCERRID.ERR_BadNewExpr);
            return node;
        }

        // = expr, or an array initializer.
        BASENODE ParseVariableInitializer()
        {
            return CurTok == TOKENID.OPENCURLY ? ParseInitializer() : ParseExpr();
        }

        // { e, { ... }, Name = e, Name = { ... } }: an ARRAYINIT node whose Operand is the LIST of the
        // elements ("Name = value" is BINOP(ASSIGN)). Flags: MOD_PRIVATE when it is empty or starts
        // with "Name =" (an object initializer), else MOD_PROTECTED (a collection initializer).
        UNOPNODE ParseInitializer()
        {
            UNOPNODE init = NewUnop(NODEKIND.ARRAYINIT, OPERATOR.NONE, null, cur);
            // Decided before '{' is consumed, from only the first element: {} and { X = 1 } give
            // MOD_PRIVATE, while { 1, 2 } gives MOD_PROTECTED.
            init.Flags = PeekTok(1) == TOKENID.CLOSECURLY || PeekTok(1) == TOKENID.IDENTIFIER && PeekTok(2) == TOKENID.EQUAL
                ? NODEFLAGS.MOD_PRIVATE : NODEFLAGS.MOD_PROTECTED;
            // Without a '{' the ARRAYINIT is returned with a null Operand.
            if (Eat(TOKENID.OPENCURLY) < 0) return init;
            CListMaker list = new CListMaker(this);
            do
            {
                // Allows a trailing comma, as in { 1, 2, }, and an empty initializer.
                if (CurTok == TOKENID.CLOSECURLY) break;
                if (CurTok == TOKENID.IDENTIFIER && PeekTok(1) == TOKENID.EQUAL)
                {
                    NAMENODE name = ParseIdentifier();
                    int eq = NextTok();
                    // MOD_PRIVATE: a member initializer "name = value" (not a parenthesized assignment)
                    BASENODE member = NewBinop(NODEKIND.BINOP, OPERATOR.ASSIGN, name, ParseVariableInitializer(), eq);
                    member.Flags |= NODEFLAGS.MOD_PRIVATE;
                    list.Add(member, cur);
                }
                else list.Add(ParseVariableInitializer(), cur);
            } while (Check(TOKENID.COMMA));
            init.Operand = list.GetList(init);
            EatClose(TOKENID.CLOSECURLY);
            return init;
        }

        // x => body, (x, y) => body, (int x) => body, () => body: the parameters (TypeNode null when
        // implicitly typed), a BLOCK body or an expression body; the node is at "=>".
        LAMBDAEXPRNODE ParseLambda()
        {
            // The position is -1 until the "=>" token is reached; it is set below.
            LAMBDAEXPRNODE node = Alloc<LAMBDAEXPRNODE>(NODEKIND.LAMBDA, -1);
            node.CloseParenIndex = -1;
            // A single bare identifier, as in x => ..., is one implicitly typed parameter.
            if (CurTok == TOKENID.IDENTIFIER) node.ArgumentsNode = NewParameter(null, ParseIdentifier());
            else
            {
                // Steps past '('; the caller has already confirmed the matching ')' is followed by
                // "=>".
                NextTok();
                CListMaker list = new CListMaker(this);
                int typed = 0, count = 0;
                if (CurTok != TOKENID.CLOSEPAREN)
                    do
                    {
                        NODEFLAGS f = Check(TOKENID.REF) ? NODEFLAGS.PARAM_REF : Check(TOKENID.OUT) ? NODEFLAGS.PARAM_OUT : 0;
                        // A parameter is implicitly typed only when it has no ref or out and its
                        // identifier is directly followed by ',' or ')'; (x, y) gives null types,
                        // while (int x) and (ref int x) parse a type.
                        TYPEBASENODE type = f == 0 && CurTok == TOKENID.IDENTIFIER && (PeekTok(1) == TOKENID.COMMA || PeekTok(1) == TOKENID.CLOSEPAREN)
                            ? null : ParseType();
                        PARAMETERNODE p = NewParameter(type, ParseIdentifier());
                        p.Flags = f;
                        if (type != null) typed++;
                        // Flags a mix of typed and untyped parameters: in (int x, y), after y
                        // typed = 1 and count = 2, so some but not all are typed and the error is
                        // placed at y.
                        if (++count > 1 && (typed != 0) != (typed == count)) ErrorAt(p.TokenIndex, CSCERRID.ERR_InconsistentLambdaParameters);
                        list.Add(p, cur);
                    } while (Check(TOKENID.COMMA));
                node.ArgumentsNode = list.GetList(node);
                node.CloseParenIndex = Eat(TOKENID.CLOSEPAREN);
            }
            node.TokenIndex = Eat(TOKENID.LAMBDA);
            // A '{' gives a BLOCK body; anything else is parsed as an expression body.
            if (CurTok == TOKENID.OPENCURLY) node.BodyNode = ParseBlock();
            else node.ExpressionNode = ParseExpr();
            return node;
        }

        /// <summary>
        /// The PARAMETER node is placed at the parameter's name token.
        /// </summary>
        PARAMETERNODE NewParameter(TYPEBASENODE type, NAMENODE name)
        {
            PARAMETERNODE p = Alloc<PARAMETERNODE>(NODEKIND.PARAMETER, name.TokenIndex);
            p.TypeNode = type;
            p.NameNode = name;
            return p;
        }
    }
}
