/*
 * Parses query expressions. The first from clause keeps its source as a plain expression. Every
 * later clause wraps its expressions in lambdas built by QueryLambda, over the name held in range.
 * Clauses that add a variable replace range with a product name from QueryUtil. A select or group
 * ends the body, and an "into" continuation recursively parses another body on a new single range
 * variable.
 */
namespace Pelnorex
{
    // Query expressions. Each clause keeps its expressions in lambdas over the range variable in
    // scope; after a clause that adds a variable (from, let, join) that is the transparent identifier
    // named by the clause's ParameterProductName, whose OutputLambdaExpressionNode takes the old
    // range variable and the new one (let: only the old one; its value is ExpressionNode).
    internal abstract partial class CParser
    {
        // "from" [type] identifier "in"
        bool IsQueryStart()
        {
            // from is contextual. A query starts only when "from" is followed by "x in", or by a
            // type and then "x in"; otherwise from is an ordinary identifier.
            if (!CurIs("from")) return false;
            if (PeekTok(1) == TOKENID.IDENTIFIER && PeekTok(2) == TOKENID.IN) return true;
            int end = ScanType(cur + 1);
            // ScanType gives the index just past a type, so for "from int x in" end lands on x.
            return end > 0 && Tok(end).TokenID == TOKENID.IDENTIFIER && Tok(end + 1).TokenID == TOKENID.IN;
        }

        QUERYEXPRNODE ParseQuery()
        {
            QUERYEXPRNODE query = Alloc<QUERYEXPRNODE>(NODEKIND.QUERYEXPR, cur);
            // NextTok consumes from and places the clause there. Its source is not a lambda
            // because no range variable is in scope yet.
            FROMCLAUSENODE from = Alloc<FROMCLAUSENODE>(NODEKIND.FROMCLAUSE, NextTok());
            from.ParameterNode = ParseRangeVariable();
            Eat(TOKENID.IN);
            from.ExpressionNode = ParseExpr();
            query.FromNode = from;
            query.QueryBodyNode = ParseQueryBody(from.ParameterNode.NameNode.Name);
            return query;
        }

        // [type] identifier
        PARAMETERNODE ParseRangeVariable()
        {
            // "x in" means no type was written, and the parameter stays untyped.
            TYPEBASENODE type = CurTok == TOKENID.IDENTIFIER && PeekTok(1) == TOKENID.IN ? null : ParseType();
            return NewParameter(type, ParseIdentifier());
        }

        // The clauses after "from" up to select or group, then an "into" continuation: a NextNode chain.
        BASENODE ParseQueryBody(string range)
        {
            // range names the parameter that the clauses' lambdas take. Clauses are chained in
            // source order.
            Chain<BASENODE> body = new Chain<BASENODE>();
            while (true)
            {
                int tok = cur;
                if (CurIs("from"))
                {
                    FROMCLAUSENODE2 from = Alloc<FROMCLAUSENODE2>(NODEKIND.FROMCLAUSE2, NextTok());
                    from.ParameterNode = ParseRangeVariable();
                    Eat(TOKENID.IN);
                    // Worked example: in "from a in A from b in B", the second clause's source is
                    // a lambda over a. Its output lambda takes (a, b) with no body yet, and range
                    // becomes the product name of a and b for the clauses after it.
                    from.ExpressionNode = QueryLambda(tok, ParseExpr(), range);
                    string name = from.ParameterNode.NameNode.Name;
                    from.OutputLambdaExpressionNode = QueryLambda(tok, null, range, name);
                    range = from.ParameterProductName = QueryUtil.CreateParameterProductName(range, name);
                    body.Add(from);
                }
                else if (CurIs("let"))
                {
                    LETCLAUSENODE let = Alloc<LETCLAUSENODE>(NODEKIND.LETCLAUSE, NextTok());
                    let.NameNode = ParseIdentifier();
                    Eat(TOKENID.EQUAL);
                    let.ExpressionNode = ParseExpr();
                    // The output lambda takes only the old range variable; the let value is the
                    // clause's ExpressionNode, not a lambda body.
                    let.OutputLambdaExpressionNode = QueryLambda(tok, null, range);
                    range = let.ParameterProductName = QueryUtil.CreateParameterProductName(range, let.NameNode.Name);
                    body.Add(let);
                }
                else if (CurIs("where"))
                {
                    WHERECLAUSENODE where = Alloc<WHERECLAUSENODE>(NODEKIND.WHERECLAUSE, NextTok());
                    where.LambdaExpressionNode = QueryLambda(tok, ParseExpr(), range);
                    body.Add(where);
                }
                else if (CurIs("join"))
                {
                    JOINCLAUSENODE join = Alloc<JOINCLAUSENODE>(NODEKIND.JOINCLAUSE, NextTok());
                    join.InNode = Alloc<FROMCLAUSENODE>(NODEKIND.FROMCLAUSE, cur);
                    join.InNode.ParameterNode = ParseRangeVariable();
                    Eat(TOKENID.IN);
                    join.InNode.ExpressionNode = ParseExpr();
                    string name = join.InNode.ParameterNode.NameNode.Name;
                    EatContextual("on");
                    // The outer key is a lambda over the range in scope, and the inner key a
                    // lambda over the joined variable alone.
                    join.EqualLeftLambdaExpressionNode = QueryLambda(tok, ParseExpr(), range);
                    EatContextual("equals");
                    join.EqualRightLambdaExpressionNode = QueryLambda(tok, ParseExpr(), name);
                    // With into, the group name takes the joined variable's place in the output
                    // lambda and in the new range.
                    if (CurIs("into"))
                    {
                        NextTok();
                        join.IntoNameNode = ParseIdentifier();
                        name = join.IntoNameNode.Name;
                    }
                    join.OutputLambdaExpressionNode = QueryLambda(tok, null, range, name);
                    range = join.ParameterProductName = QueryUtil.CreateParameterProductName(range, name);
                    body.Add(join);
                }
                else if (CurIs("orderby"))
                {
                    ORDERBYCLAUSENODE order = Alloc<ORDERBYCLAUSENODE>(NODEKIND.ORDERBYCLAUSE, NextTok());
                    do
                    {
                        // Each key is its own lambda at the key's first token. Ascending is the
                        // default, so its keyword is optional.
                        LAMBDAEXPRNODE key = QueryLambda(cur, ParseExpr(), range);
                        bool descending = CurIs("descending");
                        if (descending || CurIs("ascending")) NextTok();
                        order.Add(key, descending);
                    } while (Check(TOKENID.COMMA));
                    body.Add(order);
                }
                else break;
            }
            // end keeps the select or group keyword's index, at which those clauses' lambdas are
            // placed.
            int end = cur;
            if (CurIs("select") && (body.Last is FROMCLAUSENODE2 || body.Last is JOINCLAUSENODE))
            {
                // from x2 in e2 select v: one SelectMany, whose output lambda (x1, x2) => v is the select;
                // so too a join (into) and its Join (GroupJoin)
                NextTok();
                (body.Last is JOINCLAUSENODE ? (body.Last as JOINCLAUSENODE).OutputLambdaExpressionNode : (body.Last as FROMCLAUSENODE2).OutputLambdaExpressionNode).ExpressionNode = ParseExpr();
            }
            else if (CurIs("select"))
            {
                SELECTCLAUSENODE select = Alloc<SELECTCLAUSENODE>(NODEKIND.SELECTCLAUSE, NextTok());
                select.LambdaExpressionNode = QueryLambda(end, ParseExpr(), range);
                body.Add(select);
            }
            else if (CurIs("group"))
            {
                GROUPCLAUSENODE group = Alloc<GROUPCLAUSENODE>(NODEKIND.GROUPCLAUSE, NextTok());
                // The element and the key are separate lambdas over the same range.
                group.ElementExpressionNode = QueryLambda(end, ParseExpr(), range);
                EatContextual("by");
                group.ByExpressionNode = QueryLambda(end, ParseExpr(), range);
                body.Add(group);
            }
            else ErrorAt(cur, CSCERRID.ERR_QueryBodyHasNoSelectOrGroup);
            if (CurIs("into"))
            {
                QUERYCONTINUATIONNODE into = Alloc<QUERYCONTINUATIONNODE>(NODEKIND.QUERYCONTINUATION, NextTok());
                into.NameNode = ParseIdentifier();
                // A continuation parses a whole new body whose only range variable is the into
                // name, and is chained after the select or group.
                into.QueryBodyNode = ParseQueryBody(into.NameNode.Name);
                body.Add(into);
            }
            // The body is the first clause; the rest follow it in the chain.
            return body.First;
        }

        void EatContextual(string keyword)
        {
            // A contextual keyword is matched by text. A missing one is reported with the expected
            // word, and nothing is consumed.
            if (CurIs(keyword)) NextTok();
            else ErrorExpected(CSCERRID.ERR_SyntaxError, new ErrArg(keyword));
        }

        // A lambda made for a query clause: implicitly typed parameters named names, body expression.
        LAMBDAEXPRNODE QueryLambda(int tok, BASENODE body, params string[] names)
        {
            LAMBDAEXPRNODE node = Alloc<LAMBDAEXPRNODE>(NODEKIND.LAMBDA, tok);
            // CloseParenIndex -1 marks a lambda with no parentheses in the source. Each name
            // becomes an untyped parameter at tok, and body may be null for the caller to fill in
            // later.
            node.CloseParenIndex = -1;
            CListMaker list = new CListMaker(this);
            foreach (string name in names) list.Add(NewParameter(null, NewName(tok, name)), tok);
            node.ArgumentsNode = list.GetList(node);
            node.ExpressionNode = body;
            return node;
        }
    }
}
