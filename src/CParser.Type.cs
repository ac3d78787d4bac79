/*
 * Turns tokens into name and type nodes, and scans ahead over token indexes to find where a type
 * ends without consuming or reporting anything. ParseType reads a non-array type, then an optional
 * '?', any '*' and rank specifiers. The non-array type is a predefined keyword or a qualified name
 * that ParseQualifiedName builds from ParseSimpleName parts, and type argument lists call back
 * into ParseType. The Scan methods follow the same grammar, returning the next index or -1, and
 * IsGenericArgumentList uses them to decide whether 'name <' in an expression starts type
 * arguments. Parsing advances the shared cursor cur, and inTypeof decides whether 'G<>' is
 * accepted without an error.
 */
using System.Collections.Generic;

namespace Pelnorex
{
    // Names and types, and the token lookahead that tells types from expressions.
    internal abstract partial class CParser
    {
        // Where a name is parsed: Plain takes no type arguments, Expression only those the C#
        // disambiguation rule allows, MemberName allows attributes on them (type parameters).
        enum NameContext { Plain, Expression, Type, MemberName }

        /// <summary>
        /// Interns name through NameManager and ties the node to token tok; used for real
        /// identifiers and for the empty placeholder name alike.
        /// </summary>
        NAMENODE NewName(int tok, string name)
        {
            NAMENODE node = Alloc<NAMENODE>(NODEKIND.NAME, tok);
            node.Name = NameManager.AddString(name);
            return node;
        }

        // An identifier; when it is missing, an error and a NAMENODE marked IsMissing (a keyword used
        // as a name before = ; , ( ) { or : is passed over).
        NAMENODE ParseIdentifier()
        {
            // The identifier is consumed, and the node takes the index of that identifier, not of
            // the token after it.
            if (CurTok == TOKENID.IDENTIFIER) return NewName(cur, tokens[NextTok()].Name);
            ErrorIdentifierExpected();
            // The placeholder uses the empty predefined name and sits at the current token, which
            // is not consumed here.
            NAMENODE missing = NewName(cur, NameManager.GetPredefinedName(PREDEFNAME.EMPTY));
            // A keyword used as a name, as in 'int class = 1;', is skipped only when a token from
            // afterName follows it, so the rest of the declaration still lines up; otherwise
            // nothing is consumed.
            if (tokens[cur].IsKeyword && System.Array.IndexOf(afterName, PeekTok(1)) >= 0) NextTok();
            missing.Flags |= NODEFLAGS.MOD_ABSTRACT;
            return missing;
        }

 /// <summary>
 /// Tokens that may follow a declared name; ParseIdentifier checks the token after a misplaced
 /// keyword against them.
 /// </summary>
 static readonly TOKENID[] afterName = {
            TOKENID.EQUAL, TOKENID.SEMICOLON, TOKENID.COMMA, TOKENID.OPENPAREN, TOKENID.CLOSEPAREN, TOKENID.OPENCURLY, TOKENID.COLON };

        // identifier [<type arguments>]; "<>" and "<,>" give an OPENNAMENODE in types.
        NAMENODE ParseSimpleName(NameContext ctx)
        {
            NAMENODE name = ParseIdentifier();
            // Type arguments are tried only at '<' after a real name; Plain never reads them, and
            // Expression reads them only when IsGenericArgumentList accepts them, so 'a < b' stays
            // a comparison.
            if (CurTok != TOKENID.LESS || name.IsMissing || ctx == NameContext.Plain
                || ctx == NameContext.Expression && !IsGenericArgumentList(cur))
                return name;
            // '<>' or '<,' right after the name means unbound slots; 'Dictionary<,>' gives 1 + 1
            // comma = 2 blank parameters. Outside typeof this is reported but still built.
            if (PeekTok(1) == TOKENID.GREATER || PeekTok(1) == TOKENID.COMMA)
            {
                if (!inTypeof) ErrorAt(cur + 1, CSCERRID.ERR_TypeExpected);
                OPENNAMENODE open = Alloc<OPENNAMENODE>(NODEKIND.OPENNAME, name.TokenIndex);
                open.Name = name.Name;
                // Consumes '<'; each following comma adds one slot.
                open.OpenAngleIndex = NextTok();
                open.CountOfBlankParameters = 1;
                while (Check(TOKENID.COMMA)) open.CountOfBlankParameters++;
                open.CloseAngleIndex = Eat(TOKENID.GREATER);
                return open;
            }
            ReportFeatureUse(ResNo.CSCSTR_FeatureGenerics);
            GENERICNAMENODE g = Alloc<GENERICNAMENODE>(NODEKIND.GENERICNAME, name.TokenIndex);
            g.Name = name.Name;
            // Only MemberName lets each argument carry attributes.
            g.ParametersNode = ParseTypeArguments(ctx == NameContext.MemberName, out g.OpenAngleIndex, out g.CloseAngleIndex);
            return g;
        }

        // A name with "alias::" and dots: NAME, GENERICNAME or left-leaning DOT nodes (an ALIASNAME
        // leftmost for "::"), each DOT at the token of its right part. Stops before ".this".
        BASENODE ParseQualifiedName(NameContext ctx)
        {
            BASENODE name = ParseSimpleName(ctx);
            if (CurTok == TOKENID.COLONCOLON)
            {
                // Only a plain NAME left of '::' becomes an ALIASNAME; a generic one keeps its
                // kind.
                if (name.Kind == NODEKIND.NAME) name.Kind = NODEKIND.ALIASNAME;
                if (TokText(name.TokenIndex) == "global") ReportFeatureUse(ResNo.CSCSTR_FeatureGlobalNamespace);
                NextTok();
                BASENODE right = ParseSimpleName(ctx);
                // 'A::B' becomes DOT(ALIASNAME A, B) at B's token; only one '::' is read.
                name = NewBinop(NODEKIND.DOT, OPERATOR.NONE, name, right, right.TokenIndex);
            }
            // A dot is taken only before an identifier, so in 'X.this' the dot is left for the
            // caller; 'A.B.C' builds DOT(DOT(A, B), C).
            while (CurTok == TOKENID.DOT && PeekTok(1) == TOKENID.IDENTIFIER)
            {
                NextTok();
                BASENODE right = ParseSimpleName(ctx);
                name = NewBinop(NODEKIND.DOT, OPERATOR.NONE, name, right, right.TokenIndex);
            }
            return name;
        }

        // <T, U> after a name: a LIST of types (with attributes: TYPEWITHATTRNODE).
        BASENODE ParseTypeArguments(bool allowAttributes, out int open, out int close)
        {
            // Consumes '<' and returns its index through open; close gets -1 when '>' is missing,
            // as Eat returns.
            open = NextTok();
            CListMaker list = new CListMaker(this);
            do
            {
                BASENODE attrs = allowAttributes ? ParseAttributes() : null;
                TYPEBASENODE type = ParseType();
                // A type that had attributes before it is wrapped so the attributes stay with that
                // one argument.
                if (attrs != null)
                {
                    TYPEWITHATTRNODE t = Alloc<TYPEWITHATTRNODE>(NODEKIND.TYPEWITHATTR, type.TokenIndex);
                    t.AttributesNode = attrs;
                    t.TypeBaseNode = type;
                    type = t;
                }
                list.Add(type, cur);
            } while (Check(TOKENID.COMMA));
            close = Eat(TOKENID.GREATER);
            return list.GetList(null);
        }

        PREDEFINEDTYPENODE NewPredefinedType(PREDEFTYPE type, int tok)
        {
            PREDEFINEDTYPENODE node = Alloc<PREDEFINEDTYPENODE>(NODEKIND.PREDEFINEDTYPE, tok);
            node.Type = type;
            return node;
        }

        // A type; in an expression (inExpr) a '?' that an expression follows is not taken as nullable.
        TYPEBASENODE ParseType(bool inExpr = false)
        {
            TYPEBASENODE type = ParseNonArrayType();
            // With inExpr, a '?' followed by something that can start an expression is left for
            // the conditional operator: in 'x is int ? a : b' the '?' sees 'a' and is not taken,
            // while in 'x as int?;' it is.
            if (CurTok == TOKENID.QUESTION && !(inExpr && CanStartExpression(PeekTok(1))))
            {
                ReportFeatureUse(ResNo.CSCSTR_FeatureNullable);
                NULLABLETYPENODE nullable = Alloc<NULLABLETYPENODE>(NODEKIND.NULLABLETYPE, NextTok());
                nullable.ElementTypeNode = type;
                type = nullable;
            }
            // Any number of '*' may follow the optional '?', each wrapping the type built so far.
            while (CurTok == TOKENID.STAR)
            {
                POINTERTYPENODE pointer = Alloc<POINTERTYPENODE>(NODEKIND.POINTERTYPE, NextTok());
                pointer.ElementTypeNode = type;
                type = pointer;
            }
            return ParseRankSpecifiers(type);
        }

        TYPEBASENODE ParseNonArrayType()
        {
            // t keeps the first token so the node points at the start of the whole name.
            int t = cur;
            PREDEFTYPE pt = TOKINFO.Get(CurTok).PredefinedType;
            if (pt != PREDEFTYPE.UNDEFINED)
            {
                NextTok();
                return NewPredefinedType(pt, t);
            }
            // A token that is not an identifier is reported as a missing type, and ParseIdentifier
            // then yields a placeholder; its own identifier error is dropped by IsRepeated,
            // because this error has just started recovery.
            if (CurTok != TOKENID.IDENTIFIER) ErrorAt(cur, CSCERRID.ERR_TypeExpected);
            BASENODE name = CurTok == TOKENID.IDENTIFIER ? ParseQualifiedName(NameContext.Type) : ParseIdentifier();
            // OPENTYPE when any part of the dotted name is unbound, e.g. 'Outer<>.Inner'.
            NAMEDTYPENODE node = Alloc<NAMEDTYPENODE>(HasOpenName(name) ? NODEKIND.OPENTYPE : NODEKIND.NAMEDTYPE, t);
            node.NameNode = name;
            return node;
        }

        /// <summary>
        /// Recurses through both operands of DOT nodes; any other kind counts only if it is an
        /// OPENNAME itself.
        /// </summary>
        static bool HasOpenName(BASENODE name)
        {
            return name.Kind == NODEKIND.OPENNAME
                || name.Kind == NODEKIND.DOT && (HasOpenName((name as BINOPNODE).Operand1) || HasOpenName((name as BINOPNODE).Operand2));
        }

        // [] [,] ... after an element type: the first specifier is the outermost array.
        TYPEBASENODE ParseRankSpecifiers(TYPEBASENODE type)
        {
            List<int> ranks = new List<int>();
            // '[' starts a rank specifier only when ']' or ',' follows, so an index such as '[0]'
            // after a type is left alone.
            while (CurTok == TOKENID.OPENSQUARE && (PeekTok(1) == TOKENID.CLOSESQUARE || PeekTok(1) == TOKENID.COMMA))
            {
                NextTok();
                int rank = 1;
                while (Check(TOKENID.COMMA)) rank++;
                Eat(TOKENID.CLOSESQUARE);
                ranks.Add(rank);
            }
            // Built from the last specifier back: 'int[][,]' collects ranks 1 and 2, wraps int in
            // the rank-2 array first, then in rank 1, so the outer array has rank 1 and elements
            // int[,]. Each array node keeps the element type's token.
            for (int k = ranks.Count - 1; k >= 0; --k)
            {
                ARRAYTYPENODE array = Alloc<ARRAYTYPENODE>(NODEKIND.ARRAYTYPE, type.TokenIndex);
                array.ElementTypeNode = type;
                array.Dimensions = ranks[k];
                type = array;
            }
            return type;
        }

        //------------------------------------------------------------
        // Lookahead (no nodes, no errors)
        //------------------------------------------------------------

        // The index after a type that starts at token i, or -1.
        int ScanType(int i)
        {
            // Follows ParseType without consuming: a predefined keyword or a name with at most one
            // '::' and dotted parts, then '?', any '*' and '[' ',' ']' groups. Tok clamps indexes,
            // so scanning at the end keeps reading the last token.
            if (TOKINFO.Get(Tok(i).TokenID).PredefinedType != PREDEFTYPE.UNDEFINED) i++;
            else
            {
                i = ScanNamePart(i);
                if (i >= 0 && Tok(i).TokenID == TOKENID.COLONCOLON) i = ScanNamePart(i + 1);
                while (i >= 0 && Tok(i).TokenID == TOKENID.DOT && Tok(i + 1).TokenID == TOKENID.IDENTIFIER) i = ScanNamePart(i + 1);
                if (i < 0) return -1;
            }
            if (Tok(i).TokenID == TOKENID.QUESTION) i++;
            while (Tok(i).TokenID == TOKENID.STAR) i++;
            while (Tok(i).TokenID == TOKENID.OPENSQUARE)
            {
                int j = i + 1;
                while (Tok(j).TokenID == TOKENID.COMMA) j++;
                // A '[' not closed by commas and ']', such as '[i]', ends the type before it.
                if (Tok(j).TokenID != TOKENID.CLOSESQUARE) break;
                i = j + 1;
            }
            return i;
        }

        // identifier [<type arguments>]
        int ScanNamePart(int i)
        {
            if (Tok(i).TokenID != TOKENID.IDENTIFIER) return -1;
            if (Tok(++i).TokenID != TOKENID.LESS) return i;
            int j = ScanTypeArguments(i);
            // When the '<' does not open a valid argument list, the name ends just before the '<'.
            return j >= 0 ? j : i;
        }

        // At '<': the index after the matching '>' of a type argument list, or -1.
        int ScanTypeArguments(int i)
        {
            do
            {
                i++;
                // Each pass steps past '<' or ','; an empty slot is accepted, as in 'G<,>'.
                // 'List<int>' scans int, finds '>' and returns the index after it; 'a < b ;' fails
                // because ';' is not '>'.
                if (Tok(i).TokenID == TOKENID.COMMA || Tok(i).TokenID == TOKENID.GREATER) continue;
                i = ScanType(i);
                if (i < 0) return -1;
            } while (Tok(i).TokenID == TOKENID.COMMA);
            return Tok(i).TokenID == TOKENID.GREATER ? i + 1 : -1;
        }

        // The C# rule for "name <" in an expression: a type argument list when one parses and one of
        // ( ) ] } : ; , . ? == != | ^ follows it.
        bool IsGenericArgumentList(int i)
        {
            int j = ScanTypeArguments(i);
            if (j < 0) return false;
            // 'F(G<A, B>(7))' takes G<A, B> as type arguments because '(' follows; 'a < b > c'
            // does not, because an identifier follows.
            switch (Tok(j).TokenID)
            {
                case TOKENID.OPENPAREN: case TOKENID.CLOSEPAREN: case TOKENID.CLOSESQUARE: case TOKENID.CLOSECURLY:
                case TOKENID.COLON: case TOKENID.SEMICOLON: case TOKENID.COMMA: case TOKENID.DOT: case TOKENID.QUESTION:
                case TOKENID.EQUALEQUAL: case TOKENID.NOTEQUAL: case TOKENID.BAR: case TOKENID.HAT:
                    return true;
                default:
                    return false;
            }
        }

        // Token i is followed by a token of kind next that starts where it ends (">" ">" is ">>").
        bool IsAdjacent(int i, TOKENID next)
        {
            CSTOKEN a = Tok(i), b = Tok(i + 1);
            // Requires the same line and b starting one column after a's start, which matches only
            // when token i is a single character, as '>' is.
            return b.TokenID == next && b.LineIndex == a.LineIndex && b.CharIndex == a.CharIndex + 1;
        }

        static bool CanStartExpression(TOKENID id)
        {
            switch (id)
            {
                // Includes '*' and '&' for dereference and address-of, and every predefined type
                // keyword through the default branch, e.g. 'int.MaxValue'.
                case TOKENID.IDENTIFIER: case TOKENID.NUMBER: case TOKENID.STRINGLIT: case TOKENID.VSLITERAL: case TOKENID.CHARLIT:
                case TOKENID.THIS: case TOKENID.BASE: case TOKENID.NEW: case TOKENID.TYPEOF: case TOKENID.SIZEOF: case TOKENID.DEFAULT:
                case TOKENID.TRUE: case TOKENID.FALSE: case TOKENID.NULL: case TOKENID.CHECKED: case TOKENID.UNCHECKED:
                case TOKENID.DELEGATE: case TOKENID.OPENPAREN: case TOKENID.PLUS: case TOKENID.MINUS: case TOKENID.BANG:
                case TOKENID.TILDE: case TOKENID.PLUSPLUS: case TOKENID.MINUSMINUS: case TOKENID.STAR: case TOKENID.AMPERSAND:
                    return true;
                default:
                    return TOKINFO.Get(id).PredefinedType != PREDEFTYPE.UNDEFINED;
            }
        }
    }
}
