/*
 * Builds syntax-tree nodes for declarations by moving a shared token cursor, cur, forward through
 * the token stream. ParseCompilationUnit makes a root namespace node and fills it through
 * ParseNamespaceBody, which reads using directives, global attributes, nested namespaces
 * (recursing through ParseNamespace) and members obtained from ParseMember. ParseAggregate,
 * ParseDelegate, ParseConstraints and ParseParameters build the pieces of type and member
 * declarations, collecting sibling nodes with Chain or CListMaker. The misplaced field is read and
 * cleared after each member in a namespace body. Loops that might not consume anything check
 * whether cur moved, and otherwise report an error and skip one token, so parsing always
 * terminates.
 */
namespace Pelnorex
{
    // Declarations: the compilation unit, namespaces, usings, attributes, types and members.
    internal abstract partial class CParser
    {
        BASENODE ParseCompilationUnit()
        {
            // The root has no token of its own, so both its token index and OpenCurlyIndex are -1;
            // passing top = true makes the body run to end of file.
            NAMESPACENODE root = Alloc<NAMESPACENODE>(NODEKIND.NAMESPACE, -1);
            root.OpenCurlyIndex = -1;
            ParseNamespaceBody(root, true);
            // After a top-level body cur sits on the ENDFILE token, which therefore stands in as
            // the closing position.
            root.CloseCurlyIndex = cur;
            return root;
        }

        // namespace N.M { ... }
        NAMESPACENODE ParseNamespace()
        {
            // Skips the namespace keyword, so the node's token index is the first token of the
            // qualified name.
            NextTok();
            NAMESPACENODE ns = Alloc<NAMESPACENODE>(NODEKIND.NAMESPACE, cur);
            ns.NameNode = ParseQualifiedName(NameContext.Plain);
            ns.OpenCurlyIndex = Eat(TOKENID.OPENCURLY);
            ParseNamespaceBody(ns, false);
            ns.CloseCurlyIndex = Eat(TOKENID.CLOSECURLY);
            // A semicolon after the closing brace is optional and consumed when present.
            Check(TOKENID.SEMICOLON);
            return ns;
        }

        void ParseNamespaceBody(NAMESPACENODE ns, bool top)
        {
            Chain<BASENODE> usings = new Chain<BASENODE>(), attrs = new Chain<BASENODE>(), elements = new Chain<BASENODE>();
            bool usingSeen = false;
            // Leading directives; extern counts here only when the next token is the contextual
            // word alias, so an extern modifier on a member falls through to the element loop.
            while (CurTok == TOKENID.USING || (CurTok == TOKENID.EXTERN && IsContextual(cur + 1, "alias")))
            {
                // An extern alias after a using is reported but still parsed and kept; usingSeen
                // is set only by using tokens.
                if (CurTok == TOKENID.EXTERN && usingSeen) ErrorAt(cur, CSCERRID.ERR_ExternAfterElements);
                usingSeen |= CurTok == TOKENID.USING;
                usings.Add(ParseUsing());
            }
            // Global attribute sections are taken only at top level and only when they begin with
            // assembly: or module:, so that "[Serializable] class C" leaves its section for the
            // member parser.
            while (top && CurTok == TOKENID.OPENSQUARE && IsGlobalAttributeTarget(cur + 1))
                attrs.Add(ParseAttributeSection());
            // Inside a nested namespace the loop stops at the closing brace, which ParseNamespace
            // then eats; at top level a brace is not a terminator and is handled below.
            while (CurTok != TOKENID.ENDFILE && (top || CurTok != TOKENID.CLOSECURLY))
            {
                int start = cur;
                if (CurTok == TOKENID.USING || CurTok == TOKENID.EXTERN && IsContextual(cur + 1, "alias"))
                {
                    // A directive after elements is reported, parsed to advance past it, and its
                    // node is dropped.
                    ErrorAt(cur, CurTok == TOKENID.EXTERN ? CSCERRID.ERR_ExternAfterElements : CSCERRID.ERR_UsingAfterElements);
                    ParseUsing();
                }
                else if (CurTok == TOKENID.NAMESPACE) elements.Add(ParseNamespace());
                else if (CurTok == TOKENID.CLOSECURLY)
                {
                    // At top level a stray closing brace is reported and skipped.
                    ErrorAt(cur, CSCERRID.ERR_EOFExpected);
                    NextTok();
                }
                else
                {
                    // Null means no enclosing type; a type declaration comes back wrapped as
                    // NESTEDTYPENODE and only its inner TypeNode is kept, while any other member
                    // is reported at its token and dropped.
                    MEMBERNODE member = ParseMember(null);
                    NESTEDTYPENODE nested = member as NESTEDTYPENODE;
                    if (nested != null) elements.Add(nested.TypeNode);
                    else if (member != null) ErrorAt(member.TokenIndex, CSCERRID.ERR_NamespaceUnexpected);
                    // A node that the member parse left in misplaced is added after the member and
                    // cleared so it is never added twice.
                    if (misplaced != null) elements.Add(misplaced);
                    misplaced = null;
                }
                // Progress guard: when no branch consumed a token, report and skip one so the loop
                // cannot spin.
                if (cur == start)
                {
                    ErrorAt(cur, CSCERRID.ERR_EOFExpected);
                    NextTok();
                }
            }
            ns.UsingNode = usings.First;
            ns.GlobalAttributeNode = attrs.First;
            ns.ElementsNode = elements.First;
        }

        // using N; using A = N.T; extern alias X;
        USINGNODE ParseUsing()
        {
            // NextTok returns the index of the token it moves past, so the node sits on the using
            // or extern keyword, which the next line inspects.
            USINGNODE node = Alloc<USINGNODE>(NODEKIND.USING, NextTok());
            if (Tok(node.TokenIndex).TokenID == TOKENID.EXTERN)
            {
                ReportFeatureUse(ResNo.CSCSTR_FeatureExternAlias);
                // Skips "alias"; an extern alias gets only an AliasNode and no NameNode.
                NextTok();
                node.AliasNode = ParseIdentifier();
            }
            else if (CurTok == TOKENID.IDENTIFIER && PeekTok(1) == TOKENID.EQUAL)
            {
                // For "using A = N.T;" the alias is recognised by an identifier followed by '=',
                // the '=' is skipped and the target is read as a type name.
                node.AliasNode = ParseIdentifier();
                NextTok();
                node.NameNode = ParseQualifiedName(NameContext.Type);
            }
            else node.NameNode = ParseQualifiedName(NameContext.Plain);
            Eat(TOKENID.SEMICOLON);
            return node;
        }

        bool IsGlobalAttributeTarget(int i)
        {
            // i is the token after '['; for "[assembly: X]" this needs assembly or module followed
            // directly by a colon.
            return (IsContextual(i, "assembly") || IsContextual(i, "module")) && Tok(i + 1).TokenID == TOKENID.COLON;
        }

        // A run of attribute sections, linked in a LIST; null when there is none.
        BASENODE ParseAttributes()
        {
            // Null when no '[' follows; otherwise every consecutive section is linked into one
            // list.
            if (CurTok != TOKENID.OPENSQUARE) return null;
            CListMaker list = new CListMaker(this);
            while (CurTok == TOKENID.OPENSQUARE) list.Add(ParseAttributeSection(), cur);
            return list.GetList(null);
        }

        /// <summary>
        /// An index found in this array is cast to ATTRTARGET, so the order must match that enum;
        /// the empty entry at 0 keeps real names at positive indices.
        /// </summary>
        static readonly string[] targetNames = { "", "assembly", "module", "type", "method", "field", "property", "event", "param", "return", "typevar" };

        // [target: A, B(1, X = 2)]
        ATTRDECLNODE ParseAttributeSection()
        {
            ATTRDECLNODE node = Alloc<ATTRDECLNODE>(NODEKIND.ATTRDECL, NextTok());
            // Keywords are allowed before the colon because targets such as return and event are
            // keywords.
            if ((CurTok == TOKENID.IDENTIFIER || tokens[cur].IsKeyword) && PeekTok(1) == TOKENID.COLON)
            {
                node.NameNode = NewName(cur, TokText(cur));
                int t = System.Array.IndexOf(targetNames, TokText(cur));
                // An unrecognised target such as "foo:" becomes UNKNOWN while NameNode keeps its
                // text; "return" is at index 9 and becomes (ATTRTARGET)9.
                node.Target = t > 0 ? (ATTRTARGET)t : ATTRTARGET.UNKNOWN;
                if (node.Target == ATTRTARGET.MODULE) ReportFeatureUse(ResNo.CSCSTR_FeatureModuleAttrLoc);
                // Skips the target word and then the colon.
                NextTok();
                NextTok();
            }
            CListMaker list = new CListMaker(this);
            do
            {
                // Ends the list before ']' so that "[]" and a trailing comma as in "[A,]" are
                // accepted.
                if (CurTok == TOKENID.CLOSESQUARE) break;
                ATTRNODE attr = Alloc<ATTRNODE>(NODEKIND.ATTR, cur);
                attr.NameNode = ParseQualifiedName(NameContext.Type);
                // The token before cur is the last token of the attribute name, so Verbatim
                // records whether that token was written escaped.
                attr.Verbatim = tokens[cur - 1].IsEscapedName;
                if (CurTok == TOKENID.OPENPAREN)
                {
                    attr.OpenParenIndex = NextTok();
                    CListMaker args = new CListMaker(this);
                    if (CurTok != TOKENID.CLOSEPAREN)
                        do
                        {
                            ATTRNODE arg = Alloc<ATTRNODE>(NODEKIND.ATTRARG, cur);
                            // A named argument "X = 2" is found by an identifier followed by '=';
                            // the name is stored and '=' skipped, while positional arguments keep
                            // a null NameNode.
                            if (CurTok == TOKENID.IDENTIFIER && PeekTok(1) == TOKENID.EQUAL)
                            {
                                arg.NameNode = ParseIdentifier();
                                NextTok();
                            }
                            arg.ArgumentsNode = ParseExpr();
                            args.Add(arg, cur);
                        } while (Check(TOKENID.COMMA));
                    attr.ArgumentsNode = args.GetList(attr);
                    attr.CloseParenIndex = EatClose(TOKENID.CLOSEPAREN);
                }
                list.Add(attr, cur);
            } while (Check(TOKENID.COMMA));
            node.AttributesNode = list.GetList(node);
            node.CloseSquareIndex = Eat(TOKENID.CLOSESQUARE);
            return node;
        }

        static readonly TOKENID[] modifierTokens = {
            TOKENID.ABSTRACT, TOKENID.NEW, TOKENID.OVERRIDE, TOKENID.PRIVATE, TOKENID.PROTECTED, TOKENID.INTERNAL,
            TOKENID.PUBLIC, TOKENID.SEALED, TOKENID.VIRTUAL, TOKENID.STATIC, TOKENID.EXTERN, TOKENID.READONLY,
            TOKENID.VOLATILE, TOKENID.UNSAFE };

        // The modifiers before a declaration as MOD_ flags ("partial" only right before class, struct,
        // interface or void; CS0267 before another keyword).
        NODEFLAGS ParseModifiers()
        {
            NODEFLAGS flags = 0;
            while (true)
            {
                NODEFLAGS f;
                int i = System.Array.IndexOf(modifierTokens, CurTok);
                // The flag bit is the modifier's position in modifierTokens, so abstract gives 1
                // << 0, new 1 << 1 and unsafe 1 << 13; the order must match the MOD_ values of
                // NODEFLAGS.
                if (i >= 0) f = (NODEFLAGS)(1 << i);
                else if (CurIs("partial") && (PeekTok(1) == TOKENID.CLASS || PeekTok(1) == TOKENID.STRUCT
                    || PeekTok(1) == TOKENID.INTERFACE || PeekTok(1) == TOKENID.VOID))
                {
                    f = NODEFLAGS.MOD_PARTIAL;
                    ReportFeatureUse(ResNo.CSCSTR_FeaturePartialTypes);
                }
                else if (CurIs("partial") && (TOKINFO.Get(PeekTok(1)).PredefinedType != PREDEFTYPE.UNDEFINED || PeekTok(1) == TOKENID.ENUM
                    || PeekTok(1) == TOKENID.DELEGATE || System.Array.IndexOf(modifierTokens, PeekTok(1)) >= 0))
                {
                    // "partial" before a predefined type, enum, delegate or another modifier is
                    // reported and skipped with f = 0, which also keeps the duplicate check silent
                    // for it.
                    ErrorAt(cur, CSCERRID.ERR_PartialMisplaced);
                    f = 0;
                }
                else return flags;
                // A repeated modifier such as "public public" is reported, but parsing continues
                // and the bit is simply set again.
                if ((flags & f) != 0) ErrorAt(cur, CSCERRID.ERR_DuplicateModifier, new ErrArg(TokText(cur)));
                flags |= f;
                NextTok();
            }
        }

        // class, struct, interface or enum declaration after its attributes and modifiers.
        AGGREGATENODE ParseAggregate(BASENODE attrs, NODEFLAGS flags, int start)
        {
            // Every keyword other than class, struct or interface maps to ENUM, so callers must
            // stand on one of the four.
            TOKENID kw = tokens[NextTok()].TokenID;
            NODEKIND kind = kw == TOKENID.CLASS ? NODEKIND.CLASS : kw == TOKENID.STRUCT ? NODEKIND.STRUCT
                : kw == TOKENID.INTERFACE ? NODEKIND.INTERFACE : NODEKIND.ENUM;
            // The node's token index is the name token, since the keyword has already been
            // consumed.
            AGGREGATENODE agg = Alloc<AGGREGATENODE>(kind, cur);
            agg.Flags = flags;
            agg.AttributesNode = attrs;
            agg.StartTokenIndex = start;
            agg.NameNode = ParseIdentifier();
            if (kind == NODEKIND.CLASS && (flags & NODEFLAGS.MOD_STATIC) != 0) ReportFeatureUse(ResNo.CSCSTR_FeatureStaticClasses);
            if (CurTok == TOKENID.LESS) agg.TypeParametersNode = ParseTypeParameters();
            if (Check(TOKENID.COLON))
            {
                CListMaker bases = new CListMaker(this);
                // The base list, including an enum's underlying type, is read as comma-separated
                // types.
                do bases.Add(ParseType(), cur); while (Check(TOKENID.COMMA));
                agg.BasesNode = bases.GetList(agg);
            }
            agg.ConstraintsNode = ParseConstraints();
            agg.OpenCurlyIndex = Eat(TOKENID.OPENCURLY);
            Chain<MEMBERNODE> members = new Chain<MEMBERNODE>();
            // For an enum the loop also ends when IsMemberKeyword holds, leaving those tokens to
            // the closing Eat below rather than reading them as enum members.
            while (CurTok != TOKENID.CLOSECURLY && CurTok != TOKENID.ENDFILE && !(kind == NODEKIND.ENUM && IsMemberKeyword()))
            {
                int begin = cur;
                if (kind == NODEKIND.ENUM)
                {
                    members.Add(ParseEnumMember());
                    // A comma must separate enum members unless a closing brace or member keyword
                    // follows, so a trailing comma as in "{ A, B, }" is accepted.
                    if (CurTok != TOKENID.CLOSECURLY && !IsMemberKeyword()) Eat(TOKENID.COMMA);
                }
                else members.Add(ParseMember(agg));
                // Same progress guard as in namespace bodies: a token no member parse consumed is
                // reported and skipped.
                if (cur == begin)
                {
                    ErrorAt(cur, CSCERRID.ERR_InvalidMemberDecl, new ErrArg(TokText(cur)));
                    NextTok();
                }
            }
            agg.MembersNode = members.First;
            agg.CloseCurlyIndex = Eat(TOKENID.CLOSECURLY);
            Check(TOKENID.SEMICOLON);
            return agg;
        }

        ENUMMBRNODE ParseEnumMember()
        {
            int start = cur;
            BASENODE attrs = ParseAttributes();
            ENUMMBRNODE node = Alloc<ENUMMBRNODE>(NODEKIND.ENUMMBR, cur);
            node.AttributesNode = attrs;
            node.StartTokenIndex = start;
            node.NameNode = ParseIdentifier();
            if (Check(TOKENID.EQUAL)) node.ValueNode = ParseExpr();
            // cur - 1 is the last consumed token: the name, or the end of the value expression.
            node.CloseIndex = cur - 1;
            return node;
        }

        // delegate R D<T>(params) where ...;
        DELEGATENODE ParseDelegate(BASENODE attrs, NODEFLAGS flags, int start)
        {
            NextTok();
            // The node's token index is unknown until the return type is read; it is set to the
            // name token just below.
            DELEGATENODE node = Alloc<DELEGATENODE>(NODEKIND.DELEGATE, -1);
            node.Flags = flags;
            node.AttributesNode = attrs;
            node.StartTokenIndex = start;
            node.ReturnTypeNode = ParseType();
            node.TokenIndex = cur;
            node.NameNode = ParseIdentifier();
            if (CurTok == TOKENID.LESS) node.TypeParametersNode = ParseTypeParameters();
            // Records the position before ParseParameters tries to eat the open parenthesis, so it
            // is set even when that token is something else.
            node.OpenParenIndex = cur;
            int close;
            node.ParametersNode = ParseParameters(TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, out close);
            node.CloseParenIndex = close;
            node.ConstraintsNode = ParseConstraints();
            node.SemiColonIndex = Eat(TOKENID.SEMICOLON);
            return node;
        }

        // <[A] T, U>: each a NAMEDTYPENODE, in a TYPEWITHATTRNODE when it has attributes.
        BASENODE ParseTypeParameters()
        {
            int open, close;
            ReportFeatureUse(ResNo.CSCSTR_FeatureGenerics);
            // Type parameters reuse the type-argument parser with its first argument true; the
            // bracket positions are discarded.
            return ParseTypeArguments(true, out open, out close);
        }

        // where T : class, I, new() ...: the bounds "class", "struct" and "new()" are nodes of
        // kind CLASS, STRUCT and NEW at their keyword, and flag the constraint too.
        BASENODE ParseConstraints()
        {
            CListMaker list = new CListMaker(this);
            while (CurIs("where"))
            {
                NextTok();
                CONSTRAINTNODE node = Alloc<CONSTRAINTNODE>(NODEKIND.CONSTRAINT, cur);
                node.NameNode = ParseIdentifier();
                Eat(TOKENID.COLON);
                CListMaker bounds = new CListMaker(this);
                do
                {
                    // t keeps the bound's first token so class, struct and new nodes sit on their
                    // keyword.
                    int t = cur;
                    if (Check(TOKENID.CLASS))
                    {
                        node.Flags |= NODEFLAGS.CONSTRAINT_REFTYPE;
                        bounds.Add(AllocNode(NODEKIND.CLASS, null, t), t);
                    }
                    else if (Check(TOKENID.STRUCT))
                    {
                        node.Flags |= NODEFLAGS.CONSTRAINT_VALTYPE;
                        bounds.Add(AllocNode(NODEKIND.STRUCT, null, t), t);
                    }
                    else if (Check(TOKENID.NEW))
                    {
                        // The new bound must be followed by an empty pair of parentheses.
                        Eat(TOKENID.OPENPAREN);
                        Eat(TOKENID.CLOSEPAREN);
                        node.Flags |= NODEFLAGS.CONSTRAINT_NEWABLE;
                        bounds.Add(AllocNode(NODEKIND.NEW, null, t), t);
                    }
                    else bounds.Add(ParseType(), t);
                } while (Check(TOKENID.COMMA));
                node.BoundsNode = bounds.GetList(node);
                // The constraint ends at the last token of its last bound.
                node.EndTokenIndex = cur - 1;
                list.Add(node, cur);
            }
            return list.GetList(null);
        }

        // ( [attrs] [ref|out|params|this] T name, ... ) or the same in [ ] for indexers; an anonymous
        // method's parameters cannot be params.
        BASENODE ParseParameters(TOKENID open, TOKENID closeTok, out int close, bool anonymous = false)
        {
            close = -1;
            // A missing opening token yields null with close left at -1.
            if (Eat(open) < 0) return null;
            CListMaker list = new CListMaker(this);
            if (CurTok != closeTok)
                do
                {
                    BASENODE attrs = ParseAttributes();
                    NODEFLAGS f = 0;
                    // At most one of ref, out, params or this is taken, checked in that order.
                    if (Check(TOKENID.REF)) f = NODEFLAGS.PARAM_REF;
                    else if (Check(TOKENID.OUT)) f = NODEFLAGS.PARAM_OUT;
                    else if (Check(TOKENID.PARAMS))
                    {
                        if (anonymous) ErrorAt(cur - 1, CSCERRID.ERR_IllegalParams);
                        // For "params ref int[] x" the ref or out is consumed and reported at the
                        // params token two back, and the parameter keeps PARAM_PARAMS.
                        if (Check(TOKENID.REF) || Check(TOKENID.OUT)) ErrorAt(cur - 2, CSCERRID.ERR_ParamsCantBeRefOut);
                        f = NODEFLAGS.PARAM_PARAMS;
                    }
                    else if (Check(TOKENID.THIS)) f = NODEFLAGS.PARAM_THIS;
                    PARAMETERNODE p = Alloc<PARAMETERNODE>(NODEKIND.PARAMETER, -1);
                    p.Flags = f;
                    p.AttributesNode = attrs;
                    p.TypeNode = ParseType();
                    // The parameter's token index is its name, set only after the type is read.
                    p.TokenIndex = cur;
                    p.NameNode = ParseIdentifier();
                    if (CurTok == TOKENID.OPENSQUARE)
                    {
                        // C-style "int x[]" is reported and skipped up to ']', the closing token
                        // or end of file, so the parameter list can continue.
                        ErrorAt(cur, CSCERRID.ERR_BadArraySyntax);
                        while (CurTok != TOKENID.CLOSESQUARE && CurTok != TOKENID.ENDFILE && CurTok != closeTok) NextTok();
                        Check(TOKENID.CLOSESQUARE);
                    }
                    list.Add(p, cur);
                } while (Check(TOKENID.COMMA));
            close = EatClose(closeTok);
            return list.GetList(null);
        }
    }
}
