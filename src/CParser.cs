/*
 * Parses the lexer's token array into nodes: ParseSourceModule fetches the tokens through
 * GetLexData, resets the cursor and error state, parses, then sets every node's parent. All
 * reading goes through one cursor, cur, which NextTok advances and which also ends or starts error
 * recovery. Eat, EatClose and the error helpers report through IsRepeated, which drops repeats and
 * anything raised during recovery before CreateNewError is called. AllocNode makes nodes by kind
 * without parents, and SetParents and GetExtent later walk them by reflecting over their
 * node-typed fields. Error output, the node table and the token source come from a derived class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelnorex
{
    // The C# 3 parser: reads the tokens of a LEXDATA and builds the tree of nodes.cs, method bodies
    // included. Parts: CParser.cs (tokens, errors, nodes), CParser.Decl.cs (declarations),
    // CParser.Member.cs (members), CParser.Type.cs (names and types), CParser.Stmt.cs (statements),
    // CParser.Expr.cs (expressions, lambdas), CParser.Query.cs (query expressions).
    internal abstract partial class CParser
    {
        /// <summary>
        /// Interns the names stored in nodes.
        /// </summary>
        protected readonly CNameManager NameManager;
        readonly LEXDATA lexData = new LEXDATA();
        /// <summary>
        /// Starts empty; ParseSourceModule replaces it with the lexer's tokens, and NextTok never
        /// moves past the last entry.
        /// </summary>
        CSTOKEN[] tokens = new CSTOKEN[0];
        int cur;                    // the current token
        /// <summary>
        /// Each key is the token index shifted left 16 bits plus the error id.
        /// </summary>
        readonly HashSet<long> reported = new HashSet<long>();  // token and id of each syntax error
        bool recovering;            // after an error, until a ';', '{' or '}' is passed or a later line reached: no more errors
        /// <summary>
        /// int.MaxValue means only ';', '{' or '}' can end recovery; otherwise NextTok also ends it
        /// once the current token is on a later line than this one.
        /// </summary>
        int errorLine;              // the line of the current token at the error (lexing errors: none)
        NAMESPACENODE misplaced;    // a namespace after attributes or modifiers (CS1671), kept for the enclosing body
        bool inTypeof;              // parsing the type of a typeof, the only place for "G<>"

        internal CParser(CNameManager nameManager) { NameManager = nameManager; }

        /// <summary>
        /// A derived parser supplies these: error output with start and end positions, node
        /// registration, interior parsing and the token source.
        /// </summary>
        internal abstract bool CreateNewError(CSCERRID id, POSDATA start, POSDATA end, params ErrArg[] args);
        internal abstract void AddToNodeTable(BASENODE node);
        internal abstract void GetInteriorTree(CSourceData data, BASENODE node, ref CInteriorTree tree);
        internal abstract bool GetLexData(LEXDATA lex);
        protected virtual bool SupportsErrorSuppression() { return false; }
        protected virtual CErrorSuppression GetErrorSuppression() { return null; }

        internal static TOKINFO GetTokenInfo(TOKENID id) { return TOKINFO.Get(id); }
        internal static OPINFO GetOperatorInfo(OPERATOR op) { return OPINFO.Table[(int)op]; }

        // Parses the whole file (member bodies too) into a NAMESPACENODE; null without tokens.
        internal virtual BASENODE ParseSourceModule()
        {
            // A failed lex or an empty token list gives null before any state is touched.
            if (!GetLexData(lexData) || lexData.TokenCount == 0) return null;
            tokens = lexData.Tokens;
            cur = 0;
            reported.Clear();
            // A lexing error on the very first token starts the run already in recovery.
            recovering = (tokens[0].TokenFlags & TOKFLAGS.AFTERERROR) != 0;
            // Per-run state is reset here, so the same parser can parse again.
            errorLine = int.MaxValue;
            BASENODE root = ParseCompilationUnit();
            // Nodes are allocated without parents, so their parents are set in one pass
            // afterwards.
            SetParents(root);
            return root;
        }

        //------------------------------------------------------------
        // Tokens
        //------------------------------------------------------------

        CSTOKEN Tok(int i) { return tokens[Math.Max(0, Math.Min(i, tokens.Length - 1))]; }
        /// <summary>
        /// cur is kept in range by NextTok, so no clamping is done here, unlike Tok and PeekTok,
        /// which clamp any index into the array.
        /// </summary>
        TOKENID CurTok { get { return tokens[cur].TokenID; } }
        TOKENID PeekTok(int n) { return Tok(cur + n).TokenID; }

        // Moves to the next token (never past ENDFILE) and returns the index of the one passed.
        int NextTok()
        {
            int i = cur;
            // Stays on the last token, but still returns its index.
            if (cur < tokens.Length - 1) ++cur;
            TOKENID t = tokens[i].TokenID;
            // Recovery ends after passing ';', '{' or '}', or on reaching a line below errorLine.
            if (t == TOKENID.SEMICOLON || t == TOKENID.OPENCURLY || t == TOKENID.CLOSECURLY || tokens[cur].LineIndex > errorLine) recovering = false;
            // Checked after the clearing, so a token the lexer flagged restarts recovery;
            // resetting errorLine leaves only ';', '{' or '}' able to end it.
            if ((tokens[cur].TokenFlags & (TOKFLAGS.AFTERERROR | TOKFLAGS.UNTERMINATED)) != 0)
            {
                recovering = true;
                errorLine = int.MaxValue;
            }
            return i;
        }

        // The identifier at i spelled as the contextual keyword kw (not escaped with @).
        bool IsContextual(int i, string kw)
        {
            CSTOKEN t = Tok(i);
            // An escaped name such as '@where' is an ordinary identifier, not the keyword.
            return t.TokenID == TOKENID.IDENTIFIER && !t.IsEscapedName && t.Name == kw;
        }

        bool CurIs(string kw) { return IsContextual(cur, kw); }

        string TokText(int i)
        {
            CSTOKEN t = Tok(i);
            POSDATA e = t.StopPosition();
            // Literal tokens, ids NUMBER through CHARLIT, that fit on one line are cut from the
            // source text: line start offset plus column, with length equal to end column minus
            // start column. Other tokens give the identifier name or the kind's fixed text.
            if (t.TokenID >= TOKENID.NUMBER && t.TokenID <= TOKENID.CHARLIT && e.LineIndex == t.LineIndex)
                return lexData.SourceText.Substring(lexData.LineList[t.LineIndex] + t.CharIndex, e.CharIndex - t.CharIndex);
            return t.TokenID == TOKENID.IDENTIFIER ? t.Name : GetTokenInfo(t.TokenID).Text;
        }

        // Consumes token id when it is current.
        bool Check(TOKENID id)
        {
            if (CurTok != id) return false;
            NextTok();
            return true;
        }

        // Consumes the expected token, or reports it missing and consumes nothing; the index or -1.
        int Eat(TOKENID id)
        {
            if (CurTok == id) return NextTok();
            // Nothing is consumed on failure, so the caller goes on at the same token.
            switch (id)
            {
                case TOKENID.SEMICOLON: ErrorExpected(CSCERRID.ERR_SemicolonExpected); break;
                case TOKENID.CLOSEPAREN: ErrorExpected(CSCERRID.ERR_CloseParenExpected); break;
                case TOKENID.OPENCURLY: ErrorExpected(CSCERRID.ERR_LbraceExpected); break;
                case TOKENID.CLOSECURLY: ErrorExpected(CSCERRID.ERR_RbraceExpected); break;
                case TOKENID.IDENTIFIER: ErrorIdentifierExpected(); break;
                case TOKENID.IN: ErrorExpected(CSCERRID.ERR_InExpected); break;
                // Any other expected token is named by its text in a general syntax error.
                default: ErrorExpected(CSCERRID.ERR_SyntaxError, new ErrArg(GetTokenInfo(id).Text)); break;
            }
            return -1;
        }

        // Eats the token that closes a list; after junk, reports it missing and skips to it over nested
        // brackets, but not past ';', '{' or '}' (nor past '{' or ';' when close is '}').
        int EatClose(TOKENID close)
        {
            int end = cur, depth = 0;
            // Scans ahead without consuming. '(' and '[' raise depth, and so does '{' when closing
            // '}'; closers lower it while depth is positive; at depth 0 a ';', '{', '}' or end of
            // file stops the search.
            for (TOKENID t; (t = Tok(end).TokenID) != close || depth > 0; end++)
            {
                if (t == TOKENID.OPENPAREN || t == TOKENID.OPENSQUARE || t == TOKENID.OPENCURLY && close == TOKENID.CLOSECURLY) depth++;
                else if ((t == TOKENID.CLOSEPAREN || t == TOKENID.CLOSESQUARE || t == TOKENID.CLOSECURLY) && depth > 0) depth--;
                else if (t == TOKENID.SEMICOLON || t == TOKENID.OPENCURLY || t == TOKENID.CLOSECURLY || t == TOKENID.ENDFILE) break;
            }
            int i = Eat(close);
            // If the closer is current, it is eaten with no error. Otherwise Eat has already
            // reported it missing; if the scan reached the closer, the tokens before it are
            // skipped and the closer consumed, so '(a b)' reports at 'b' and then eats ')'. If the
            // scan stopped elsewhere, the result is -1 and nothing is skipped.
            if (i >= 0 || Tok(end).TokenID != close) return i;
            while (cur < end) NextTok();
            return NextTok();
        }

        //------------------------------------------------------------
        // Errors
        //------------------------------------------------------------

        // A language feature newer than /langversion allows is reported by CSourceParser.
        protected virtual void ReportFeatureUse(ResNo featureNo) { }

        // Reports an error at the current token (CSourceParser.ReportFeatureUse).
        internal void Error(CSCERRID id, params ErrArg[] args)
        {
            // Recovery is lifted for this one report so it is not hidden, then restored, so
            // errorLine may change but recovering does not; only the same id at the same token is
            // dropped.
            bool r = recovering;
            recovering = false;
            ErrorAt(cur, id, args);
            recovering = r;
        }

        // Whether error id at token i is to be left out: reported there already (recovery may meet a
        // token twice) or following another error. An error at or after the previous token starts recovery.
        bool IsRepeated(int i, CSCERRID id)
        {
            // During recovery the error is neither reported nor recorded, so the same error can
            // still appear once recovery ends.
            if (recovering || !reported.Add(((long)i << 16) + (int)id)) return true;
            // An assignment: recovery starts only when i is the current or previous token, and
            // errorLine then takes the current token's line; an error at an earlier token leaves
            // recovery off.
            if (recovering = i >= cur - 1) errorLine = tokens[cur].LineIndex;
            return false;
        }

        void ErrorAt(int i, CSCERRID id, params ErrArg[] args)
        {
            if (IsRepeated(i, id)) return;
            CSTOKEN t = Tok(i);
            POSDATA end = t.StopPosition();
            // The span runs from the token's start to its stop position.
            CreateNewError(id, new POSDATA(t.LineIndex, t.CharIndex), new POSDATA(end.LineIndex, end.CharIndex), args);
        }

        // A token is missing before the current one: the error goes to the end of the previous token
        // when the current one is on a later line (always for ';'), else to the current token.
        void ErrorExpected(CSCERRID id, params ErrArg[] args)
        {
            POSDATA prevEnd = cur > 0 ? tokens[cur - 1].StopPosition() : null;
            // The error sits on the current token when it shares a line with the previous one,
            // except for ';' or at end of file. Otherwise it is zero-width at the previous token's
            // end: 'int x' then 'int y' on the next line reports ';' right after 'x'.
            if (prevEnd == null || (id != CSCERRID.ERR_SemicolonExpected && CurTok != TOKENID.ENDFILE && tokens[cur].LineIndex == prevEnd.LineIndex))
                ErrorAt(cur, id, args);
            else if (!IsRepeated(cur, id))
            {
                // Overrides the line that IsRepeated set, so recovery ends at the first NextTok
                // landing below the previous token's line.
                errorLine = prevEnd.LineIndex;
                CreateNewError(id, new POSDATA(prevEnd.LineIndex, prevEnd.CharIndex), new POSDATA(prevEnd.LineIndex, prevEnd.CharIndex), args);
            }
        }

        void ErrorIdentifierExpected()
        {
            // A keyword is reported at its own place and named in the error; anything else is
            // placed by ErrorExpected.
            if (tokens[cur].IsKeyword) ErrorAt(cur, CSCERRID.ERR_IdentifierExpectedKW, new ErrArg(TokText(cur)));
            else ErrorExpected(CSCERRID.ERR_IdentifierExpected);
        }

        //------------------------------------------------------------
        // Nodes
        //------------------------------------------------------------

        // A new node of the class that kind uses.
        internal BASENODE AllocNode(NODEKIND kind, BASENODE parent, int tokenIndex)
        {
            BASENODE node;
            // Several kinds share a class, e.g. FIELD and CONST use FIELDNODE, and LIST, DOT,
            // ARROW and BINOP use BINOPNODE; an unlisted kind gets a plain BASENODE.
            switch (kind)
            {
                case NODEKIND.NAMESPACE: node = new NAMESPACENODE(); break;
                case NODEKIND.USING: node = new USINGNODE(); break;
                case NODEKIND.ATTRDECL: node = new ATTRDECLNODE(); break;
                case NODEKIND.ATTR: case NODEKIND.ATTRARG: node = new ATTRNODE(); break;
                case NODEKIND.CLASS: node = new CLASSNODE(); break;
                case NODEKIND.STRUCT: node = new STRUCTNODE(); break;
                case NODEKIND.INTERFACE: node = new INTERFACENODE(); break;
                case NODEKIND.ENUM: node = new ENUMNODE(); break;
                case NODEKIND.DELEGATE: node = new DELEGATENODE(); break;
                case NODEKIND.CONSTRAINT: node = new CONSTRAINTNODE(); break;
                case NODEKIND.ENUMMBR: node = new ENUMMBRNODE(); break;
                case NODEKIND.FIELD: case NODEKIND.CONST: node = new FIELDNODE(); break;
                case NODEKIND.METHOD: node = new METHODNODE(); break;
                case NODEKIND.CTOR: node = new CTORMETHODNODE(); break;
                case NODEKIND.DTOR: node = new METHODBASENODE(); break;
                case NODEKIND.OPERATOR: node = new OPERATORMETHODNODE(); break;
                case NODEKIND.PROPERTY: case NODEKIND.INDEXER: node = new PROPERTYNODE(); break;
                case NODEKIND.ACCESSOR: node = new ACCESSORNODE(); break;
                case NODEKIND.NESTEDTYPE: node = new NESTEDTYPENODE(); break;
                case NODEKIND.PARAMETER: node = new PARAMETERNODE(); break;
                case NODEKIND.VARDECL: node = new VARDECLNODE(); break;
                case NODEKIND.PREDEFINEDTYPE: node = new PREDEFINEDTYPENODE(); break;
                case NODEKIND.NAMEDTYPE: case NODEKIND.OPENTYPE: node = new NAMEDTYPENODE(); break;
                case NODEKIND.ARRAYTYPE: node = new ARRAYTYPENODE(); break;
                case NODEKIND.POINTERTYPE: node = new POINTERTYPENODE(); break;
                case NODEKIND.NULLABLETYPE: node = new NULLABLETYPENODE(); break;
                case NODEKIND.IMPLICITTYPE: node = new IMPLICITTYPENODE(); break;
                case NODEKIND.TYPEWITHATTR: node = new TYPEWITHATTRNODE(); break;
                case NODEKIND.NAME: case NODEKIND.ALIASNAME: node = new NAMENODE(); break;
                case NODEKIND.GENERICNAME: node = new GENERICNAMENODE(); break;
                case NODEKIND.OPENNAME: node = new OPENNAMENODE(); break;
                case NODEKIND.BLOCK: node = new BLOCKNODE(); break;
                case NODEKIND.EMPTYSTMT: node = new STATEMENTNODE(); break;
                case NODEKIND.EXPRSTMT: case NODEKIND.BREAK: case NODEKIND.CONTINUE: case NODEKIND.GOTO:
                case NODEKIND.RETURN: case NODEKIND.THROW: case NODEKIND.YIELD:
                    node = new EXPRSTMTNODE(); break;
                case NODEKIND.DECLSTMT: node = new DECLSTMTNODE(); break;
                case NODEKIND.LABEL: case NODEKIND.CHECKED: case NODEKIND.UNCHECKED: case NODEKIND.UNSAFE:
                    node = new LABELSTMTNODE(); break;
                case NODEKIND.IF: node = new IFSTMTNODE(); break;
                case NODEKIND.WHILE: case NODEKIND.DO: case NODEKIND.LOCK: node = new LOOPSTMTNODE(); break;
                case NODEKIND.FOR: case NODEKIND.FOREACH: case NODEKIND.USINGSTMT: case NODEKIND.FIXED:
                    node = new FORSTMTNODE(); break;
                case NODEKIND.SWITCH: node = new SWITCHSTMTNODE(); break;
                case NODEKIND.CASE: node = new CASENODE(); break;
                case NODEKIND.TRY: node = new TRYSTMTNODE(); break;
                case NODEKIND.CATCH: node = new CATCHNODE(); break;
                case NODEKIND.LIST: case NODEKIND.DOT: case NODEKIND.ARROW: case NODEKIND.BINOP: node = new BINOPNODE(); break;
                case NODEKIND.UNOP: case NODEKIND.ARRAYINIT: case NODEKIND.CASELABEL: node = new UNOPNODE(); break;
                case NODEKIND.CALL: case NODEKIND.DEREF: node = new CALLNODE(); break;
                case NODEKIND.CONSTVAL: node = new CONSTVALNODE(); break;
                case NODEKIND.NEW: case NODEKIND.STACKALLOC: node = new NEWNODE(); break;
                case NODEKIND.ANONBLOCK: node = new ANONBLOCKNODE(); break;
                case NODEKIND.LAMBDA: node = new LAMBDAEXPRNODE(); break;
                case NODEKIND.QUERYEXPR: node = new QUERYEXPRNODE(); break;
                case NODEKIND.FROMCLAUSE: node = new FROMCLAUSENODE(); break;
                case NODEKIND.FROMCLAUSE2: node = new FROMCLAUSENODE2(); break;
                case NODEKIND.LETCLAUSE: node = new LETCLAUSENODE(); break;
                case NODEKIND.WHERECLAUSE: node = new WHERECLAUSENODE(); break;
                case NODEKIND.JOINCLAUSE: node = new JOINCLAUSENODE(); break;
                case NODEKIND.ORDERBYCLAUSE: node = new ORDERBYCLAUSENODE(); break;
                case NODEKIND.SELECTCLAUSE: node = new SELECTCLAUSENODE(); break;
                case NODEKIND.GROUPCLAUSE: node = new GROUPCLAUSENODE(); break;
                case NODEKIND.QUERYCONTINUATION: node = new QUERYCONTINUATIONNODE(); break;
                default: node = new BASENODE(); break;
            }
            node.Kind = kind;
            node.ParentNode = parent;
            node.TokenIndex = tokenIndex;
            // Kinds in the KEYED group are registered with the derived parser's node table as they
            // are created.
            if (node.InGroup(NODEGROUP.KEYED)) AddToNodeTable(node);
            return node;
        }

        /// <summary>
        /// Passes no parent, which SetParents fills in later; the cast throws if T is not the class
        /// that kind maps to.
        /// </summary>
        T Alloc<T>(NODEKIND kind, int tokenIndex) where T : BASENODE { return (T)AllocNode(kind, null, tokenIndex); }

        BINOPNODE NewBinop(NODEKIND kind, OPERATOR op, BASENODE left, BASENODE right, int tokenIndex)
        {
            BINOPNODE node = Alloc<BINOPNODE>(kind, tokenIndex);
            node.Op = op;
            node.Operand1 = left;
            node.Operand2 = right;
            return node;
        }

        UNOPNODE NewUnop(NODEKIND kind, OPERATOR op, BASENODE operand, int tokenIndex)
        {
            UNOPNODE node = Alloc<UNOPNODE>(kind, tokenIndex);
            node.Op = op;
            node.Operand = operand;
            return node;
        }

        // Links nodes through NextNode (members, statements, namespace elements, usings).
        sealed class Chain<T> where T : BASENODE
        {
            /// <summary>
            /// First is the head of the chain; Last is the tail that new nodes are linked after.
            /// </summary>
            internal T First, Last;
            internal void Add(T node)
            {
                // A null node is skipped, so callers can add a parse result that may be null.
                if (node == null) return;
                // Each added node is linked both ways, through NextNode and PrevNode.
                if (First == null) First = node; else { Last.NextNode = node; node.PrevNode = Last; }
                Last = node;
            }
        }

        //------------------------------------------------------------
        // Tree walks: parents and extents
        //------------------------------------------------------------

        static readonly Dictionary<Type, FieldInfo[]> childFields = new Dictionary<Type, FieldInfo[]>();

        // The fields of a node class that hold child nodes (not the links to parent and siblings).
        static FieldInfo[] ChildFields(Type type)
        {
            FieldInfo[] fields;
            // The cache is static and shared by every parser, hence the lock.
            lock (childFields)
            {
                if (!childFields.TryGetValue(type, out fields))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    // Every instance field of a BASENODE type counts, except the parent and
                    // sibling links, PossibleGenericName, and the DeclarationsNode field that
                    // VARDECLNODE itself declares.
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                        if (typeof(BASENODE).IsAssignableFrom(f.FieldType) && f.Name != "ParentNode" && f.Name != "NextNode"
                            && f.Name != "PrevNode" && f.Name != "PossibleGenericName" && (f.Name != "DeclarationsNode" || f.DeclaringType != typeof(VARDECLNODE)))
                            list.Add(f);
                    childFields[type] = fields = list.ToArray();
                }
            }
            return fields;
        }

        // The direct children of node, chains followed.
        static IEnumerable<BASENODE> Children(BASENODE node)
        {
            // Each child field may head a NextNode chain, so every list member is yielded;
            // order-by orderings are walked separately and their expressions yielded.
            foreach (FieldInfo f in ChildFields(node.GetType()))
                for (BASENODE c = (BASENODE)f.GetValue(node); c != null; c = c.NextNode)
                    yield return c;
            ORDERBYCLAUSENODE orderBy = node as ORDERBYCLAUSENODE;
            if (orderBy != null)
                for (ORDERBYCLAUSENODE.Ordering o = orderBy.FirstOrdering; o != null; o = o.Next)
                    yield return o.LambdaExpressionNode;
        }

        static void SetParents(BASENODE root)
        {
            if (root == null) return;
            // Uses an explicit stack instead of recursion, so tree depth does not add call depth;
            // each child's ParentNode becomes the node whose field or chain reached it.
            Stack<BASENODE> stack = new Stack<BASENODE>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                BASENODE node = stack.Pop();
                foreach (BASENODE c in Children(node))
                {
                    c.ParentNode = node;
                    stack.Push(c);
                }
            }
        }

        // Fills start and end with the start of node's first token and the end of its last one.
        // False when node has no extent.
        internal bool GetExtent(CBasenodeLookupCache cache, BASENODE node, ExtentFlags flags, POSDATA start, POSDATA end)
        {
            // first and last track the lowest and highest token index seen; last stays -1 when
            // nothing has one.
            int first = int.MaxValue, last = -1;
            Stack<BASENODE> stack = new Stack<BASENODE>();
            if (node != null) stack.Push(node);
            while (stack.Count > 0)
            {
                BASENODE n = stack.Pop();
                // A node with a negative TokenIndex adds nothing itself, but its children are
                // still walked.
                if (n.TokenIndex >= 0)
                {
                    first = Math.Min(first, n.TokenIndex);
                    last = Math.Max(last, n.TokenIndex);
                }
                // Non-public int fields whose names end in 'Index', and OpenSquare and
                // CloseSquare, also count when in range, so brackets stored only as indexes, such
                // as a closing '>', widen the extent.
                foreach (FieldInfo f in n.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    if (f.FieldType == typeof(int) && (f.Name.EndsWith("Index") || f.Name == "OpenSquare" || f.Name == "CloseSquare"))
                    {
                        int i = (int)f.GetValue(n);
                        if (i >= 0 && i < tokens.Length) { first = Math.Min(first, i); last = Math.Max(last, i); }
                    }
                foreach (BASENODE c in Children(n)) stack.Push(c);
            }
            if (last < 0) return false;
            // Start is where the first token begins and end is where the last token stops; the
            // values are copied into the caller's objects.
            POSDATA s = Tok(first), e = Tok(last).StopPosition();
            start.LineIndex = s.LineIndex;
            start.CharIndex = s.CharIndex;
            end.LineIndex = e.LineIndex;
            end.CharIndex = e.CharIndex;
            return true;
        }
    }
}
