/*
 * Parses one member of a class, struct or interface, or a type declaration at namespace level,
 * into a MEMBERNODE. ParseMember reads attributes and modifiers, and ParseMemberCore chooses the
 * kind. A leading keyword decides first; otherwise the kind follows from what comes after a type:
 * 'operator', an indexer's this, a method, a property, or fields. ParseFields, ParseEvent,
 * ParseAccessors, ParseOperator and ParseMethodRest/ParseBody fill the node. Every path moves cur
 * past what it read. Error recovery either returns null after skipping tokens or leaves a body
 * null so the next member parses cleanly.
 */
namespace Pelnorex
{
    // Members of classes, structs and interfaces: fields, constants, methods, constructors,
    // destructors, properties, indexers, events, operators, fixed buffers and nested types.
    internal abstract partial class CParser
    {
        // A member of agg, or a type declaration in a NESTEDTYPENODE (agg null: in a namespace); null
        // after an error that consumed the tokens.
        MEMBERNODE ParseMember(AGGREGATENODE agg)
        {
            // Taken before the attributes are parsed, so StartTokenIndex covers them too.
            int start = cur;
            BASENODE attrs = ParseAttributes();
            NODEFLAGS flags = ParseModifiers();
            MEMBERNODE m = ParseMemberCore(agg, attrs, flags, start);
            // A member whose own name is missing is dropped just like one whose parse failed, so
            // callers get null in both cases.
            if (m == null || HasMissingName(m)) return null;
            m.AttributesNode = attrs;
            // Or-ed rather than assigned, so flags the core set itself, such as EVENT on a
            // field-like event or FIXED_BUFFER, are kept.
            m.Flags |= flags;
            m.StartTokenIndex = start;
            // cur has already moved past the member, so cur - 1 is its last token, such as its ';'
            // or '}'.
            m.CloseIndex = cur - 1;
            return m;
        }

        MEMBERNODE ParseMemberCore(AGGREGATENODE agg, BASENODE attrs, NODEFLAGS flags, int start)
        {
            // Keywords that fix the member kind on their own are handled first. Everything else
            // begins with a type or a name and falls through to the checks after the switch.
            switch (CurTok)
            {
                case TOKENID.CLASS: case TOKENID.STRUCT: case TOKENID.INTERFACE: case TOKENID.ENUM:
                    // Nested types and delegates are wrapped in a NESTEDTYPENODE so they fit in a
                    // member list. attrs, flags and start are passed to the type parser as well.
                    return Nested(ParseAggregate(attrs, flags, start));
                case TOKENID.DELEGATE:
                    return Nested(ParseDelegate(attrs, flags, start));
                case TOKENID.NAMESPACE:
                    // Inside an aggregate a namespace falls through to the invalid-member path
                    // below. At namespace level it only arrives here after attributes or
                    // modifiers, so that error is reported at the token after the keyword, and the
                    // namespace is parsed into misplaced.
                    if (agg != null) break;
                    ErrorAt(cur + 1, CSCERRID.ERR_BadModifiersOnNamespace);
                    misplaced = ParseNamespace();
                    return null;
                case TOKENID.CONST:
                    NextTok();
                    // A constant is parsed as fields of kind CONST, which makes ParseFields
                    // require an initializer for each declarator.
                    return ParseFields(NODEKIND.CONST, ParseType(), null);
                case TOKENID.EVENT:
                    return ParseEvent();
                case TOKENID.FIXED:
                    NextTok();
                    // A fixed buffer is a FIELD parsed with fixedBuffer true, so ParseFields
                    // expects a bracketed size after every name.
                    return ParseFields(NODEKIND.FIELD, ParseType(), null, true);
                case TOKENID.TILDE:
                    // NextTok consumes '~' and returns its index, so + 1 places the node at the
                    // name that follows.
                    METHODBASENODE dtor = Alloc<METHODBASENODE>(NODEKIND.DTOR, NextTok() + 1);
                    NAMENODE name = ParseIdentifier();
                    // The name must match the enclosing type. At namespace level there is nothing
                    // to compare it with, and a missing name is left to HasMissingName.
                    if (agg != null && !name.IsMissing && name.Name != agg.NameNode.Name) ErrorAt(name.TokenIndex, CSCERRID.ERR_BadDestructorName);
                    return ParseMethodRest(dtor);
                case TOKENID.IMPLICIT: case TOKENID.EXPLICIT:
                    OPERATORMETHODNODE conv = Alloc<OPERATORMETHODNODE>(NODEKIND.OPERATOR, cur);
                    conv.Operator = CurTok == TOKENID.IMPLICIT ? OPERATOR.IMPLICIT : OPERATOR.EXPLICIT;
                    // NextTok consumes implicit or explicit, and the node keeps that keyword's
                    // token ID. 'operator' must follow, and the target type is stored as the
                    // return type.
                    conv.TokenId = tokens[NextTok()].TokenID;
                    Eat(TOKENID.OPERATOR);
                    conv.ReturnTypeNode = ParseType();
                    return ParseMethodRest(conv);
            }
            // Any other member must start with a type or a name. Otherwise the token is reported
            // and, when it is '{', the whole stray block is skipped.
            if (!IsTypeStart())
            {
                ErrorAt(cur, CSCERRID.ERR_InvalidMemberDecl, new ErrArg(TokText(cur)));
                SkipBlock();
                return null;
            }
            // Checked before ParseType, which would otherwise consume the name: "Name(" has no
            // return type written.
            if (CurTok == TOKENID.IDENTIFIER && PeekTok(1) == TOKENID.OPENPAREN)
            {
                if (agg != null)    // a constructor, or a method missing its type (CS1520)
                {
                    // A name other than the type's still becomes a constructor node, after the
                    // missing-type error is reported.
                    if (tokens[cur].Name != agg.NameNode.Name) ErrorAt(cur, CSCERRID.ERR_MemberNeedsType);
                    CTORMETHODNODE ctor = Alloc<CTORMETHODNODE>(NODEKIND.CTOR, NextTok());
                    ParseParameterList(ctor);
                    // The initializer ": this(...)" or ": base(...)" becomes a CALLNODE whose
                    // Operand1 is a THIS or BASE op node and whose Operand2 is the argument list.
                    // Without either keyword the error is reported and the arguments are still
                    // parsed.
                    if (CurTok == TOKENID.COLON)
                    {
                        NextTok();
                        CALLNODE call = Alloc<CALLNODE>(NODEKIND.CALL, cur);
                        if (CurTok == TOKENID.THIS || CurTok == TOKENID.BASE)
                        {
                            call.Op = CurTok == TOKENID.THIS ? OPERATOR.THIS : OPERATOR.BASE;
                            call.Operand1 = AllocNode(NODEKIND.OP, null, NextTok());
                            call.Operand1.Op = call.Op;
                        }
                        else ErrorAt(cur, CSCERRID.ERR_ThisOrBaseExpected);
                        int close;
                        call.Operand2 = ParseArguments(TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, out close);
                        call.CloseParenIndex = close;
                        ctor.ThisOrBaseCallNode = call;
                    }
                    return ParseBody(ctor);
                }
                // At namespace level "Name(" is a method written without a type. It is reported
                // and given a void return type so later stages see an ordinary method.
                ErrorAt(cur, CSCERRID.ERR_MemberNeedsType);
                METHODNODE noType = Alloc<METHODNODE>(NODEKIND.METHOD, cur);
                noType.ReturnTypeNode = NewPredefinedType(PREDEFTYPE.VOID, cur);
                noType.NameNode = ParseIdentifier();
                return ParseMethodRest(noType);
            }
            // From here the member starts with a type, and what follows decides the kind:
            // 'operator', an indexer's this, a method, a property or fields.
            TYPEBASENODE type = ParseType();
            if (CurTok == TOKENID.OPERATOR) return ParseOperator(type);
            // A name must follow the type: an identifier, 'this', or a keyword used as a name when
            // the next token is one of afterName. In that last case the keyword's error is
            // reported later, not here.
            if (CurTok != TOKENID.IDENTIFIER && CurTok != TOKENID.THIS
                && !(tokens[cur].IsKeyword && System.Array.IndexOf(afterName, PeekTok(1)) >= 0))
            {
                ErrorAt(cur, CSCERRID.ERR_InvalidMemberDecl, new ErrArg(TokText(cur)));
                // Recovery skips to the next ';' (consumed), '}' or end of file. Whole blocks are
                // jumped over so their inner ';' tokens don't stop it early.
                while (CurTok != TOKENID.CLOSECURLY && CurTok != TOKENID.ENDFILE && !Check(TOKENID.SEMICOLON))
                    if (CurTok == TOKENID.OPENCURLY) SkipBlock(); else NextTok();
                return null;
            }
            // A plain indexer has no name before this. For an explicit indexer such as I.this, the
            // qualified name stops at the dot in front of this.
            BASENODE memberName = CurTok == TOKENID.THIS ? null : ParseQualifiedName(NameContext.MemberName);
            if (CurTok == TOKENID.THIS || (CurTok == TOKENID.DOT && PeekTok(1) == TOKENID.THIS && memberName != null))
            {
                // Consumes the dot of "I.this"; a bare this has none.
                Check(TOKENID.DOT);
                PROPERTYNODE indexer = Alloc<PROPERTYNODE>(NODEKIND.INDEXER, cur);
                BASENODE thisNode = AllocNode(NODEKIND.OP, null, NextTok());
                thisNode.Op = OPERATOR.THIS;
                // An explicit indexer's name is a DOT node joining the interface name and the this
                // node. An ordinary indexer keeps NameNode null, which HasMissingName never
                // inspects.
                if (memberName != null) indexer.NameNode = NewBinop(NODEKIND.DOT, OPERATOR.NONE, memberName, thisNode, thisNode.TokenIndex);
                indexer.TypeNode = type;
                indexer.OpenSquare = cur;
                int close;
                indexer.ParametersNode = ParseParameters(TOKENID.OPENSQUARE, TOKENID.CLOSESQUARE, out close);
                indexer.CloseSquare = close;
                return ParseAccessors(indexer, false);
            }
            // A generic name, bare or as the last part of a dotted name, means a method even
            // before '(' is seen, as in "T M<T>(...)" or "void I.M<T>(...)".
            if (CurTok == TOKENID.OPENPAREN || memberName.Kind == NODEKIND.GENERICNAME
                || memberName.Kind == NODEKIND.DOT && (memberName as BINOPNODE).Operand2.Kind == NODEKIND.GENERICNAME)
            {
                METHODNODE method = Alloc<METHODNODE>(NODEKIND.METHOD, memberName.TokenIndex);
                method.ReturnTypeNode = type;
                method.NameNode = memberName;
                ParseParameterList(method);
                method.ConstraintsNode = ParseConstraints();
                // With one parameter ParametersNode is that parameter; with more it is a LIST
                // whose Operand1 is the first. Only a first parameter flagged PARAM_THIS makes an
                // extension method.
                BINOPNODE first = method.ParametersNode as BINOPNODE;
                BASENODE p = first != null && first.Kind == NODEKIND.LIST ? first.Operand1 : method.ParametersNode;
                method.IsExtensionMethod = p != null && (p.Flags & NODEFLAGS.PARAM_THIS) != 0;
                return ParseBody(method);
            }
            // A '{' right after the name makes a property with accessors.
            if (CurTok == TOKENID.OPENCURLY)
            {
                PROPERTYNODE prop = Alloc<PROPERTYNODE>(NODEKIND.PROPERTY, memberName.TokenIndex);
                prop.NameNode = memberName;
                prop.TypeNode = type;
                return ParseAccessors(prop, false);
            }
            // Anything else, such as "int a = 1, b;", is a field list whose first name has already
            // been parsed.
            return ParseFields(NODEKIND.FIELD, type, memberName);
        }

        // A member or type whose own name is missing is left out (the error is reported).
        static bool HasMissingName(BASENODE node)
        {
            // Each kind is checked on the name that identifies it. Kinds not listed, such as
            // constructors, destructors, operators and indexers, reach the default, which only
            // reports a node that is itself a missing name.
            switch (node.Kind)
            {
                case NODEKIND.NESTEDTYPE:
                    BASENODE type = (node as NESTEDTYPENODE).TypeNode;
                    // A nested delegate is checked on its own name, and any other nested type on
                    // its aggregate's name.
                    return HasMissingName(type.Kind == NODEKIND.DELEGATE ? (type as DELEGATENODE).NameNode : type.AsAGGREGATE.NameNode);
                case NODEKIND.METHOD: return HasMissingName((node as METHODNODE).NameNode);
                case NODEKIND.PROPERTY: return HasMissingName((node as PROPERTYNODE).NameNode);
                case NODEKIND.FIELD: case NODEKIND.CONST:
                    BASENODE list = (node as FIELDNODE).DeclarationsNode;
                    // Declarators form a right-leaning LIST chain: each Operand1 is one
                    // VARDECLNODE and the final Operand2 is the last one itself. A single missing
                    // declarator name, as in "int a, , c;", drops the whole field.
                    for (; list != null && list.Kind == NODEKIND.LIST; list = list.AsLIST.Operand2)
                        if (HasMissingName((list.AsLIST.Operand1 as VARDECLNODE).NameNode)) return true;
                    return list != null && HasMissingName((list as VARDECLNODE).NameNode);
                // For a dotted name such as I.M only the last part is checked.
                case NODEKIND.DOT: return HasMissingName(node.AsDOT.Operand2);
                default: return node.AsANYNAME != null && node.AsANYNAME.IsMissing;
            }
        }

        NESTEDTYPENODE Nested(BASENODE type)
        {
            // The wrapper takes the type's own token index.
            NESTEDTYPENODE node = Alloc<NESTEDTYPENODE>(NODEKIND.NESTEDTYPE, type.TokenIndex);
            node.TypeNode = type;
            return node;
        }

        // A stray block where a member belongs is skipped past its matching '}'.
        void SkipBlock()
        {
            // Does nothing unless cur is at '{', so callers may call it on any token.
            if (CurTok != TOKENID.OPENCURLY) return;
            int depth = 0;
            // Worked example: for "{ a { b } }" depth runs 1, 1, 2, 2, 1, 0. The loop advances
            // once more after the last '}' and then stops, leaving cur just past it. ENDFILE also
            // ends an unclosed block.
            do depth += CurTok == TOKENID.OPENCURLY ? 1 : CurTok == TOKENID.CLOSECURLY ? -1 : 0;
            while (NextTok() >= 0 && depth > 0 && CurTok != TOKENID.ENDFILE);
        }

        // Whether the current token can start a type (or void).
        bool IsTypeStart()
        {
            // TOKINFO gives predefined type keywords a PREDEFTYPE and every other token UNDEFINED.
            return CurTok == TOKENID.IDENTIFIER || TOKINFO.Get(CurTok).PredefinedType != PREDEFTYPE.UNDEFINED;
        }

        // Fields (or constants, fixed buffers, field-like events): declarators after the type; the
        // first name may be parsed already.
        FIELDNODE ParseFields(NODEKIND kind, TYPEBASENODE type, BASENODE firstName, bool fixedBuffer = false)
        {
            // The node sits at the first name when that was already parsed, otherwise at the
            // current token.
            FIELDNODE field = Alloc<FIELDNODE>(kind, firstName != null ? firstName.TokenIndex : cur);
            if (fixedBuffer)
            {
                field.Flags |= NODEFLAGS.FIXED_BUFFER;
                ReportFeatureUse(ResNo.CSCSTR_FeatureFixedBuffer);
            }
            field.TypeNode = type;
            CListMaker list = new CListMaker(this);
            do
            {
                VARDECLNODE decl = Alloc<VARDECLNODE>(NODEKIND.VARDECL, cur);
                decl.DeclarationsNode = field;
                // A dotted first name, such as a field-like event named I.E, is reported and only
                // its last part is kept.
                if (firstName != null && firstName.Kind == NODEKIND.DOT)
                {
                    ErrorAt(firstName.TokenIndex, CSCERRID.ERR_ExplicitEventFieldImpl);
                    firstName = (firstName as BINOPNODE).Operand2;
                }
                // Only the first declarator may arrive already parsed; clearing firstName makes
                // every later one read its own identifier.
                NAMENODE name = firstName as NAMENODE ?? ParseIdentifier();
                decl.TokenIndex = name.TokenIndex;
                firstName = null;
                decl.NameNode = name;
                // For a fixed buffer, brackets after the name hold the size, which goes into
                // ArgumentsNode; empty brackets give a null size. On an ordinary field they are
                // reported as a C-style array, and the size is parsed and dropped.
                if (CurTok == TOKENID.OPENSQUARE)
                {
                    int open = NextTok();
                    if (!fixedBuffer) ErrorAt(open, CSCERRID.ERR_CStyleArray);
                    BASENODE size = CurTok == TOKENID.CLOSESQUARE ? null : ParseExpr();
                    if (fixedBuffer) decl.ArgumentsNode = size;
                    Eat(TOKENID.CLOSESQUARE);
                }
                else if (fixedBuffer) ErrorExpected(CSCERRID.ERR_FixedDimsRequired);
                else if (Check(TOKENID.EQUAL)) decl.ArgumentsNode = ParseVariableInitializer();
                else if (kind == NODEKIND.CONST) ErrorExpected(CSCERRID.ERR_ConstValueRequired);
                list.Add(decl, cur);
            } while (Check(TOKENID.COMMA));
            // The declarators become a LIST parented to field, the chain HasMissingName walks. The
            // field must then end with ';'.
            field.DeclarationsNode = list.GetList(field);
            Eat(TOKENID.SEMICOLON);
            return field;
        }

        // event T E; or event T E { add {...} remove {...} }
        MEMBERNODE ParseEvent()
        {
            // NextTok consumes 'event'. The name may be qualified, for an explicit implementation.
            NextTok();
            TYPEBASENODE type = ParseType();
            BASENODE name = ParseQualifiedName(NameContext.MemberName);
            // Without '{' this is a field-like event. ParseFields builds the declarators and
            // reports a dotted name, and the EVENT flag marks the field.
            if (CurTok != TOKENID.OPENCURLY)
            {
                FIELDNODE field = ParseFields(NODEKIND.FIELD, type, name);
                field.Flags |= NODEFLAGS.EVENT;
                return field;
            }
            // An event with accessors is a PROPERTY node flagged EVENT, whose add and remove
            // accessors go into GetNode and SetNode.
            PROPERTYNODE ev = Alloc<PROPERTYNODE>(NODEKIND.PROPERTY, name.TokenIndex);
            ev.Flags = NODEFLAGS.EVENT;
            ev.NameNode = name;
            ev.TypeNode = type;
            return ParseAccessors(ev, true);
        }

        // { [attrs] [modifiers] get ... set ... } (add/remove for events); an accessor ending in ';'
        // is marked IsAutoImplemented.
        PROPERTYNODE ParseAccessors(PROPERTYNODE prop, bool isEvent)
        {
            prop.OpenCurlyIndex = Eat(TOKENID.OPENCURLY);
            // Without '{' no accessors are parsed and the node is returned as it stands.
            if (prop.OpenCurlyIndex < 0) return prop;
            // Accessor names are contextual, so they are matched by text.
            string first = isEvent ? "add" : "get", second = isEvent ? "remove" : "set";
            while (CurTok != TOKENID.CLOSECURLY && CurTok != TOKENID.ENDFILE)
            {
                int start = cur;
                BASENODE attrs = ParseAttributes();
                NODEFLAGS flags = ParseModifiers();
                bool isFirst = CurIs(first);
                if (!isFirst && !CurIs(second))
                {
                    // Modifiers, a member keyword or "Type name" mean the next member has begun.
                    // cur is reset to before this accessor's attributes and the loop ends, so the
                    // final Eat meets the member instead of '}' and the member parser resumes
                    // there.
                    if (flags != 0 || IsMemberKeyword() || IsTypeStart() && PeekTok(1) == TOKENID.IDENTIFIER)
                    {
                        cur = start;    // a member follows: '}' is missing before it
                        break;
                    }
                    ErrorAt(cur, isEvent ? CSCERRID.ERR_AddOrRemoveExpected : CSCERRID.ERR_GetOrSetExpected);
                    // Any other stray token is reported and skipped along with a block or ';'
                    // after it, and the loop tries again.
                    if (CurTok != TOKENID.OPENCURLY && CurTok != TOKENID.CLOSECURLY) NextTok();
                    if (CurTok == TOKENID.OPENCURLY) ParseBlock();
                    else Check(TOKENID.SEMICOLON);
                    continue;
                }
                if (flags != 0) ReportFeatureUse(ResNo.CSCSTR_FeaturePropertyAccessorMods);
                // The accessor node sits at its keyword, which NextTok consumes.
                ACCESSORNODE acc = Alloc<ACCESSORNODE>(NODEKIND.ACCESSOR, NextTok());
                acc.Flags = flags;
                acc.AttributesNode = attrs;
                if (CurTok == TOKENID.OPENCURLY)
                {
                    acc.OpenCurlyIndex = cur;
                    acc.BodyNode = ParseBlock();
                    acc.CloseCurlyIndex = acc.BodyNode.CloseCurlyIndex;
                }
                else
                {
                    // With no body both curly indices point at the token after the keyword. Only a
                    // real ';' marks the accessor auto-implemented.
                    acc.OpenCurlyIndex = acc.CloseCurlyIndex = cur;
                    if (CurTok == TOKENID.SEMICOLON) acc.IsAutoImplemented = true;
                    Eat(TOKENID.SEMICOLON);
                }
                // A second get (or add) or set (or remove) is reported and dropped; the first one
                // stays.
                if ((isFirst ? prop.GetNode : prop.SetNode) != null)
                    ErrorAt(acc.TokenIndex, CSCERRID.ERR_DuplicateAccessor);
                else if (isFirst) prop.GetNode = acc;
                else prop.SetNode = acc;
            }
            Eat(TOKENID.CLOSECURLY);
            return prop;
        }

        // operator op (params) body, after the return type.
        METHODBASENODE ParseOperator(TYPEBASENODE type)
        {
            // NextTok consumes 'operator' and the node sits on it. TokenId keeps the operator
            // token as written.
            OPERATORMETHODNODE node = Alloc<OPERATORMETHODNODE>(NODEKIND.OPERATOR, NextTok());
            node.ReturnTypeNode = type;
            node.TokenId = CurTok;
            OPERATOR op;
            switch (CurTok)
            {
                case TOKENID.PLUS: op = OPERATOR.ADD; break;
                case TOKENID.MINUS: op = OPERATOR.SUB; break;
                case TOKENID.BANG: op = OPERATOR.LOGNOT; break;
                case TOKENID.TILDE: op = OPERATOR.BITNOT; break;
                // Unary ++ and -- map to the prefix operators. + and - map to ADD and SUB here
                // whether they are unary or binary.
                case TOKENID.PLUSPLUS: op = OPERATOR.PREINC; break;
                case TOKENID.MINUSMINUS: op = OPERATOR.PREDEC; break;
                case TOKENID.TRUE: op = OPERATOR.TRUE; break;
                case TOKENID.FALSE: op = OPERATOR.FALSE; break;
                case TOKENID.STAR: op = OPERATOR.MUL; break;
                case TOKENID.SLASH: op = OPERATOR.DIV; break;
                case TOKENID.PERCENT: op = OPERATOR.MOD; break;
                case TOKENID.AMPERSAND: op = OPERATOR.BITAND; break;
                case TOKENID.BAR: op = OPERATOR.BITOR; break;
                case TOKENID.HAT: op = OPERATOR.BITXOR; break;
                case TOKENID.SHIFTLEFT: op = OPERATOR.LSHIFT; break;
                case TOKENID.EQUALEQUAL: op = OPERATOR.EQ; break;
                case TOKENID.NOTEQUAL: op = OPERATOR.NEQ; break;
                case TOKENID.LESS: op = OPERATOR.LT; break;
                case TOKENID.LESSEQUAL: op = OPERATOR.LE; break;
                case TOKENID.GREATEREQUAL: op = OPERATOR.GE; break;
                case TOKENID.GREATER:
                    // Right shift is two adjacent GREATER tokens. The first is consumed here, and
                    // the second by the NextTok after the switch.
                    op = IsAdjacent(cur, TOKENID.GREATER) ? OPERATOR.RSHIFT : OPERATOR.GT;
                    if (op == OPERATOR.RSHIFT) NextTok();
                    break;
                default:
                    // For any other token nothing is consumed, so the parameter list is parsed
                    // starting from that token.
                    ErrorAt(cur, CSCERRID.ERR_OvlOperatorExpected);
                    op = OPERATOR.NONE;
                    break;
            }
            node.Operator = op;
            if (op != OPERATOR.NONE) NextTok();
            return ParseMethodRest(node);
        }

        // The parameters and body of a method, destructor or operator.
        METHODBASENODE ParseMethodRest(METHODBASENODE node)
        {
            ParseParameterList(node);
            return ParseBody(node);
        }

        void ParseParameterList(METHODBASENODE node)
        {
            // Taken before the list is consumed, so it records where the '(' was expected.
            node.OpenParenIndex = cur;
            int close;
            node.ParametersNode = ParseParameters(TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, out close);
            node.CloseParenIndex = close;
        }

        // A block body, or ';' for none.
        METHODBASENODE ParseBody(METHODBASENODE node)
        {
            if (CurTok == TOKENID.OPENCURLY)
            {
                node.OpenIndex = cur;
                node.BodyNode = ParseBlock();
                // A ';' after a block body is reported and consumed.
                if (CurTok == TOKENID.SEMICOLON) ErrorAt(NextTok(), CSCERRID.ERR_UnexpectedSemicolon);
            }
            else if (!Check(TOKENID.SEMICOLON))
            {
                ErrorExpected(CSCERRID.ERR_SemiOrLBraceExpected);
                // Statements (not a member) follow: they are the body, up to its '}'.
                int end = ScanType(cur);
                // These tokens suggest the next member rather than statements: a member keyword,
                // '}', an attribute's '[', a destructor's '~', const, event, or a type followed by
                // an identifier. In that case the body stays null and the following member parses
                // normally.
                if (IsMemberKeyword() || CurTok == TOKENID.CLOSECURLY || CurTok == TOKENID.OPENSQUARE || CurTok == TOKENID.TILDE
                    || end > 0 && Tok(end).TokenID == TOKENID.IDENTIFIER || CurTok == TOKENID.CONST || CurTok == TOKENID.EVENT) return node;
                node.OpenIndex = cur;
                node.BodyNode = Alloc<BLOCKNODE>(NODEKIND.BLOCK, cur);
                node.BodyNode.StatementsNode = ParseStatementList(false);
                node.BodyNode.CloseCurlyIndex = Eat(TOKENID.CLOSECURLY);
            }
            return node;
        }
    }
}
