/*
 * Parses statements into nodes. ParseStatement decides by the leading keyword and falls back on
 * IsLocalDeclaration to choose between a declaration and an expression statement.
 * ParseStatementList collects statements until '}', a case label or a member keyword, and
 * ParseBlock wraps that list in braces. Statements nested in if, loops, using and the like go
 * through ParseEmbedded, which rejects declarations and labels. Switch sections, for headers and
 * try/catch/finally are gathered into LIST nodes by their own parsers.
 */
namespace Pelnorex
{
    // Statements. Each statement node is at its keyword (an expression statement or declaration at
    // its first token); statements of a block chain through NextNode.
    internal abstract partial class CParser
    {
        BLOCKNODE ParseBlock()
        {
            BLOCKNODE block = Alloc<BLOCKNODE>(NODEKIND.BLOCK, cur);
            // Without '{' nothing is consumed and an empty block is returned.
            if (Eat(TOKENID.OPENCURLY) < 0) return block;
            block.StatementsNode = ParseStatementList(false);
            block.CloseCurlyIndex = Eat(TOKENID.CLOSECURLY);
            return block;
        }

        // Statements up to '}' (or a case label in a switch section).
        STATEMENTNODE ParseStatementList(bool inSwitch)
        {
            Chain<STATEMENTNODE> list = new Chain<STATEMENTNODE>();
            // The list also stops at a member keyword, so a method missing its '}' ends here. In a
            // switch it stops at the next case or default label, but "default(" starts an
            // expression and does not stop it.
            while (CurTok != TOKENID.CLOSECURLY && CurTok != TOKENID.ENDFILE && !IsMemberKeyword()
                && !(inSwitch && (CurTok == TOKENID.CASE || CurTok == TOKENID.DEFAULT && PeekTok(1) != TOKENID.OPENPAREN)))
            {
                int start = cur;
                list.Add(ParseStatement());
                // A statement that consumed no token is reported and that token skipped, so the
                // loop always makes progress.
                if (cur == start)
                {
                    ErrorAt(cur, CSCERRID.ERR_InvalidExprTerm, new ErrArg(TokText(cur)));
                    NextTok();
                }
            }
            return list.First;
        }

        // A keyword that starts a member or type and no statement: a block before it lacks its '}'.
        bool IsMemberKeyword()
        {
            TOKENID t = CurTok;
            // Modifiers start members, except new and unsafe, which can also begin a statement (a
            // new expression or an unsafe block).
            return t != TOKENID.NEW && t != TOKENID.UNSAFE && System.Array.IndexOf(modifierTokens, t) >= 0
                || t == TOKENID.CLASS || t == TOKENID.STRUCT || t == TOKENID.INTERFACE || t == TOKENID.ENUM || t == TOKENID.NAMESPACE;
        }

        STATEMENTNODE ParseStatement()
        {
            int tok = cur;
            switch (CurTok)
            {
                case TOKENID.OPENCURLY: return ParseBlock();
                case TOKENID.SEMICOLON: return Alloc<STATEMENTNODE>(NODEKIND.EMPTYSTMT, NextTok());
                case TOKENID.IF:
                    IFSTMTNODE ifNode = Alloc<IFSTMTNODE>(NODEKIND.IF, NextTok());
                    ifNode.ConditionNode = ParseParenExpr();
                    // The then-branch warns on a lone ';', as in "if (x);", but the else-branch
                    // does not.
                    ifNode.StatementNode = ParseEmbedded(true);
                    if (Check(TOKENID.ELSE)) ifNode.ElseNode = ParseEmbedded(false);
                    return ifNode;
                case TOKENID.WHILE: case TOKENID.LOCK:
                    LOOPSTMTNODE loop = Alloc<LOOPSTMTNODE>(CurTok == TOKENID.WHILE ? NODEKIND.WHILE : NODEKIND.LOCK, NextTok());
                    loop.ExpressionNode = ParseParenExpr();
                    loop.StatementNode = ParseEmbedded(true);
                    return loop;
                case TOKENID.DO:
                    LOOPSTMTNODE doNode = Alloc<LOOPSTMTNODE>(NODEKIND.DO, NextTok());
                    // A do body is parsed without the empty-statement warning, then "while
                    // (cond);" must follow.
                    doNode.StatementNode = ParseEmbedded(false);
                    Eat(TOKENID.WHILE);
                    doNode.ExpressionNode = ParseParenExpr();
                    Eat(TOKENID.SEMICOLON);
                    return doNode;
                case TOKENID.FOR: return ParseFor();
                case TOKENID.FOREACH:
                    FORSTMTNODE each = Alloc<FORSTMTNODE>(NODEKIND.FOREACH, NextTok());
                    Eat(TOKENID.OPENPAREN);
                    DECLSTMTNODE decl = Alloc<DECLSTMTNODE>(NODEKIND.DECLSTMT, cur);
                    // If the token after '(' is followed by in, no type was written, as in
                    // "foreach (x in xs)". This is reported and parsing goes on.
                    if (PeekTok(1) == TOKENID.IN) ErrorAt(cur, CSCERRID.ERR_BadForeachDecl);
                    decl.TypeNode = ParseLocalType();
                    VARDECLNODE v = Alloc<VARDECLNODE>(NODEKIND.VARDECL, cur);
                    v.NameNode = ParseIdentifier();
                    v.DeclarationsNode = decl;
                    decl.VariablesNode = v;
                    each.InitialNode = decl;
                    each.InKeyword = Eat(TOKENID.IN);
                    each.ExpressionNode = ParseExpr();
                    each.CloseParenIndex = EatClose(TOKENID.CLOSEPAREN);
                    each.StatementNode = ParseEmbedded(true);
                    return each;
                case TOKENID.SWITCH: return ParseSwitch();
                case TOKENID.BREAK: case TOKENID.CONTINUE:
                    EXPRSTMTNODE jump = Alloc<EXPRSTMTNODE>(CurTok == TOKENID.BREAK ? NODEKIND.BREAK : NODEKIND.CONTINUE, NextTok());
                    Eat(TOKENID.SEMICOLON);
                    return jump;
                case TOKENID.GOTO:
                    EXPRSTMTNODE gotoNode = Alloc<EXPRSTMTNODE>(NODEKIND.GOTO, NextTok());
                    // "goto case e" keeps e as its argument, "goto default" gets the GOTO_CASE
                    // flag and no argument, and a plain goto keeps the label name.
                    if (Check(TOKENID.CASE))
                    {
                        gotoNode.Flags |= NODEFLAGS.GOTO_CASE;
                        gotoNode.ArgumentsNode = ParseExpr();
                    }
                    else if (Check(TOKENID.DEFAULT)) gotoNode.Flags |= NODEFLAGS.GOTO_CASE;
                    else gotoNode.ArgumentsNode = ParseIdentifier();
                    Eat(TOKENID.SEMICOLON);
                    return gotoNode;
                case TOKENID.RETURN: case TOKENID.THROW:
                    EXPRSTMTNODE ret = Alloc<EXPRSTMTNODE>(CurTok == TOKENID.RETURN ? NODEKIND.RETURN : NODEKIND.THROW, NextTok());
                    // "return;" and "throw;" have no argument.
                    if (CurTok != TOKENID.SEMICOLON) ret.ArgumentsNode = ParseExpr();
                    Eat(TOKENID.SEMICOLON);
                    return ret;
                case TOKENID.TRY: return ParseTry();
                case TOKENID.CHECKED: case TOKENID.UNCHECKED: case TOKENID.UNSAFE:
                    // checked and unchecked are statements only before '{'; otherwise they begin
                    // an expression such as checked(x + y) and take the expression path below.
                    // unsafe is always parsed as a block here.
                    if (PeekTok(1) != TOKENID.OPENCURLY && CurTok != TOKENID.UNSAFE) break;
                    LABELSTMTNODE block = Alloc<LABELSTMTNODE>(CurTok == TOKENID.CHECKED ? NODEKIND.CHECKED
                        : CurTok == TOKENID.UNCHECKED ? NODEKIND.UNCHECKED : NODEKIND.UNSAFE, NextTok());
                    block.StatementNode = ParseBlock();
                    return block;
                case TOKENID.USING: case TOKENID.FIXED:
                    FORSTMTNODE use = Alloc<FORSTMTNODE>(CurTok == TOKENID.USING ? NODEKIND.USINGSTMT : NODEKIND.FIXED, NextTok());
                    Eat(TOKENID.OPENPAREN);
                    // The resource is either a declaration, as in "using (var r = ...)", or an
                    // expression. fixed uses the same node shape.
                    if (IsLocalDeclaration()) use.InitialNode = ParseDeclaration(false);
                    else use.ExpressionNode = ParseExpr();
                    use.CloseParenIndex = EatClose(TOKENID.CLOSEPAREN);
                    use.StatementNode = ParseEmbedded(true);
                    return use;
                case TOKENID.CONST:
                    NextTok();
                    DECLSTMTNODE constDecl = ParseDeclaration(true);
                    constDecl.Flags |= NODEFLAGS.CONST_DECL;
                    // ParseDeclaration placed the node at the type, so it is moved back to the
                    // const keyword.
                    constDecl.TokenIndex = tok;
                    Eat(TOKENID.SEMICOLON);
                    return constDecl;
                case TOKENID.IDENTIFIER:
                    // "name:" is a label. A label just before '}' has no statement, which
                    // ParseEmbedded reports and replaces with an empty one.
                    if (PeekTok(1) == TOKENID.COLON)
                    {
                        LABELSTMTNODE label = Alloc<LABELSTMTNODE>(NODEKIND.LABEL, cur);
                        label.LabelNode = ParseIdentifier();
                        NextTok();
                        label.StatementNode = CurTok == TOKENID.CLOSECURLY ? ParseEmbedded(false) : ParseStatement();
                        return label;
                    }
                    // yield is contextual and starts a statement only before return or break;
                    // anything else stays an expression.
                    if (CurIs("yield") && (PeekTok(1) == TOKENID.RETURN || PeekTok(1) == TOKENID.BREAK))
                    {
                        ReportFeatureUse(ResNo.CSCSTR_FeatureIterators);
                        EXPRSTMTNODE yield = Alloc<EXPRSTMTNODE>(NODEKIND.YIELD, NextTok());
                        // This NextTok consumes return or break, so tokens[cur - 1] is that
                        // keyword. "yield return;" is reported, and "yield break" takes no
                        // argument.
                        if (tokens[NextTok()].TokenID == TOKENID.RETURN && CurTok == TOKENID.SEMICOLON) ErrorAt(cur, CSCERRID.ERR_EmptyYield);
                        else if (tokens[cur - 1].TokenID == TOKENID.RETURN) yield.ArgumentsNode = ParseExpr();
                        Eat(TOKENID.SEMICOLON);
                        return yield;
                    }
                    break;
            }
            // Any other statement is a local declaration if a type and name follow, and otherwise
            // an expression statement placed at its first token.
            if (IsLocalDeclaration())
            {
                DECLSTMTNODE local = ParseDeclaration(false);
                Eat(TOKENID.SEMICOLON);
                return local;
            }
            EXPRSTMTNODE stmt = Alloc<EXPRSTMTNODE>(NODEKIND.EXPRSTMT, tok);
            stmt.ArgumentsNode = ParseExpr();
            Eat(TOKENID.SEMICOLON);
            return stmt;
        }

        // The statement of an if, while, for, ...: not a declaration or labeled statement; ';' alone
        // warns where that is likely a mistake.
        STATEMENTNODE ParseEmbedded(bool warnEmpty)
        {
            // The warning does not stop parsing; the ';' still becomes an empty statement below.
            if (CurTok == TOKENID.SEMICOLON && warnEmpty) ErrorAt(cur, CSCERRID.WRN_PossibleMistakenNullStatement);
            // The '}' is not consumed, so the enclosing block can still close on it; an empty
            // statement stands in for the missing one.
            if (CurTok == TOKENID.CLOSECURLY)
            {
                ErrorAt(cur, CSCERRID.ERR_InvalidExprTerm, new ErrArg(TokText(cur)));
                return Alloc<STATEMENTNODE>(NODEKIND.EMPTYSTMT, cur);
            }
            STATEMENTNODE s = ParseStatement();
            // A declaration or labeled statement here is reported but kept in the tree.
            if (s.Kind == NODEKIND.DECLSTMT || s.Kind == NODEKIND.LABEL) ErrorAt(s.TokenIndex, CSCERRID.ERR_BadEmbeddedStmt);
            return s;
        }

        BASENODE ParseParenExpr()
        {
            Eat(TOKENID.OPENPAREN);
            BASENODE e = ParseExpr();
            EatClose(TOKENID.CLOSEPAREN);
            return e;
        }

        // A local declaration starts here: a type followed by an identifier (or by a keyword used as a
        // name, reported later).
        bool IsLocalDeclaration()
        {
            int end = ScanType(cur);
            // Worked cases: "Foo x" is a declaration, while "int.MaxValue" is not, because the
            // token after int is '.'. Other starts with a predefined type count as declarations,
            // and "Foo class;" counts too, so the keyword is reported as a name later.
            return end > 0 && (Tok(end).TokenID == TOKENID.IDENTIFIER || Tok(end).TokenID != TOKENID.DOT && GetTokenInfo(CurTok).PredefinedType != PREDEFTYPE.UNDEFINED
                || Tok(end).IsKeyword && (Tok(end + 1).TokenID == TOKENID.EQUAL || Tok(end + 1).TokenID == TOKENID.SEMICOLON));
        }

        // The type of a local; "var" is IMPLICITTYPE.
        TYPEBASENODE ParseLocalType()
        {
            // var is implicit only when an identifier follows; otherwise, as in "var.M()", it is
            // an ordinary type name.
            if (CurIs("var") && PeekTok(1) == TOKENID.IDENTIFIER) return Alloc<IMPLICITTYPENODE>(NODEKIND.IMPLICITTYPE, NextTok());
            return ParseType();
        }

        // T a = e, b, ... (without ';'); constants must be initialized.
        DECLSTMTNODE ParseDeclaration(bool isConst)
        {
            DECLSTMTNODE decl = Alloc<DECLSTMTNODE>(NODEKIND.DECLSTMT, cur);
            decl.TypeNode = ParseLocalType();
            CListMaker list = new CListMaker(this);
            do
            {
                VARDECLNODE v = Alloc<VARDECLNODE>(NODEKIND.VARDECL, cur);
                v.DeclarationsNode = decl;
                v.NameNode = ParseIdentifier();
                // Brackets after the name, as in "int a[3]", are reported, and their contents are
                // parsed and dropped.
                if (CurTok == TOKENID.OPENSQUARE)
                {
                    ErrorAt(cur, CSCERRID.ERR_CStyleArray);
                    int close;
                    ParseArguments(TOKENID.OPENSQUARE, TOKENID.CLOSESQUARE, out close);
                }
                if (Check(TOKENID.EQUAL)) v.ArgumentsNode = ParseVariableInitializer();
                else if (isConst) ErrorExpected(CSCERRID.ERR_ConstValueRequired);
                list.Add(v, cur);
            } while (Check(TOKENID.COMMA));
            decl.VariablesNode = list.GetList(decl);
            return decl;
        }

        // for (init; cond; iter) stmt: init a declaration or an expression LIST, iter a LIST.
        FORSTMTNODE ParseFor()
        {
            FORSTMTNODE node = Alloc<FORSTMTNODE>(NODEKIND.FOR, NextTok());
            Eat(TOKENID.OPENPAREN);
            // Each of the three parts is optional and parsed only when its terminator is not next.
            // The initializer is either a declaration or a comma list of expressions.
            if (CurTok != TOKENID.SEMICOLON) node.InitialNode = IsLocalDeclaration() ? ParseDeclaration(false) : ParseExprList();
            Eat(TOKENID.SEMICOLON);
            if (CurTok != TOKENID.SEMICOLON) node.ExpressionNode = ParseExpr();
            Eat(TOKENID.SEMICOLON);
            if (CurTok != TOKENID.CLOSEPAREN) node.IncrementNode = ParseExprList();
            node.CloseParenIndex = EatClose(TOKENID.CLOSEPAREN);
            node.StatementNode = ParseEmbedded(true);
            return node;
        }

        BASENODE ParseExprList()
        {
            CListMaker list = new CListMaker(this);
            do list.Add(ParseExpr(), cur); while (Check(TOKENID.COMMA));
            // The expressions become a LIST with no parent node passed.
            return list.GetList(null);
        }

        // switch (e) { case k: default: ... }: CASENODEs whose labels are CASELABEL nodes (Operand null
        // for default).
        SWITCHSTMTNODE ParseSwitch()
        {
            SWITCHSTMTNODE node = Alloc<SWITCHSTMTNODE>(NODEKIND.SWITCH, NextTok());
            node.ExpressionNode = ParseParenExpr();
            node.OpenCurlyIndex = Eat(TOKENID.OPENCURLY);
            // Without '{' the switch has no sections.
            if (node.OpenCurlyIndex < 0) return node;
            CListMaker cases = new CListMaker(this);
            while (CurTok != TOKENID.CLOSECURLY && CurTok != TOKENID.ENDFILE && !IsMemberKeyword())
            {
                if (CurTok != TOKENID.CASE && CurTok != TOKENID.DEFAULT)
                {
                    Eat(TOKENID.CLOSECURLY);    // statements without a case label are parsed and left out
                    ParseStatementList(true);
                    continue;
                }
                CASENODE section = Alloc<CASENODE>(NODEKIND.CASE, cur);
                CListMaker labels = new CListMaker(this);
                // A section takes every consecutive label, so "case 1: case 2: default:" gives
                // three CASELABEL nodes, each placed at its keyword.
                while (CurTok == TOKENID.CASE || CurTok == TOKENID.DEFAULT && PeekTok(1) != TOKENID.OPENPAREN)
                {
                    int tok = cur;
                    // NextTok consumes the keyword and returns its index, so the test reads the
                    // keyword itself; default gets a null operand.
                    BASENODE key = tokens[NextTok()].TokenID == TOKENID.CASE ? ParseExpr() : null;
                    labels.Add(NewUnop(NODEKIND.CASELABEL, OPERATOR.NONE, key, tok), cur);
                    Eat(TOKENID.COLON);
                }
                section.LabelsNode = labels.GetList(section);
                // The section's statements run until the next label, '}' or a member keyword.
                section.StatementsNode = ParseStatementList(true);
                cases.Add(section, cur);
            }
            node.CasesNode = cases.GetList(node);
            node.CloseCurlyIndex = Eat(TOKENID.CLOSECURLY);
            return node;
        }

        // try block catch (T x) block ... finally block: CatchNode is the LIST of the CATCHNODEs, then
        // the finally BLOCKNODE (flags TRY_CATCH and TRY_FINALLY say which are there).
        TRYSTMTNODE ParseTry()
        {
            TRYSTMTNODE node = Alloc<TRYSTMTNODE>(NODEKIND.TRY, NextTok());
            node.BlockNode = ParseBlock();
            CListMaker list = new CListMaker(this);
            while (CurTok == TOKENID.CATCH)
            {
                CATCHNODE c = Alloc<CATCHNODE>(NODEKIND.CATCH, NextTok());
                // A catch without parentheses has no type and catches everything. Even with a type
                // the variable name is optional.
                if (Check(TOKENID.OPENPAREN))
                {
                    c.TypeNode = ParseType();
                    if (CurTok == TOKENID.IDENTIFIER) c.NameNode = ParseIdentifier();
                    Eat(TOKENID.CLOSEPAREN);
                }
                c.BlockNode = ParseBlock();
                node.Flags |= NODEFLAGS.TRY_CATCH;
                list.Add(c, cur);
            }
            if (Check(TOKENID.FINALLY))
            {
                node.Flags |= NODEFLAGS.TRY_FINALLY;
                // The finally block goes last, in the same list as the catches; the flags tell
                // whether the list holds catches, a finally, or both.
                list.Add(ParseBlock(), cur);
            }
            // A try with neither catch nor finally is reported but still returned.
            if ((node.Flags & (NODEFLAGS.TRY_CATCH | NODEFLAGS.TRY_FINALLY)) == 0) ErrorExpected(CSCERRID.ERR_ExpectedEndTry);
            node.CatchNode = list.GetList(node);
            return node;
        }
    }
}
