using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Query expressions, translated clause by clause into calls (Where, Select, SelectMany, Join,
    // GroupJoin, OrderBy, ThenBy, GroupBy, Cast) on the source, with the lambdas the parser made.
    // A clause that adds a range variable makes a transparent identifier: an anonymous object of
    // the old range variable and the new one, built by the clause's output lambda; a name inside
    // a lambda whose parameter is such a product is its member.
    internal partial class FUNCBREC
    {
        private readonly Dictionary<LAMBDAEXPRNODE, LETCLAUSENODE> queryOutputs = new Dictionary<LAMBDAEXPRNODE, LETCLAUSENODE>();

        private EXPR BindQuery(QUERYEXPRNODE node)
        {
            EXPR current = BindQuerySource(node.FromNode);
            return BindQueryBody(node.QueryBodyNode, current);
        }

        private EXPR BindQuerySource(FROMCLAUSENODE from)
        {
            return QueryCast(from, BindRValue(from.ExpressionNode));
        }

        /// <summary>
        /// source.Cast&lt;T&gt;() when the range variable of from has a type T.
        /// </summary>
        private EXPR QueryCast(FROMCLAUSENODE from, EXPR source)
        {
            if (!source.IsOK || from.ParameterNode.TypeNode == null)
            {
                return source;
            }
            TYPESYM type = BindType(from.ParameterNode.TypeNode);
            return type.IsERRORSYM ? NewError(from) : QueryCall(from, source, "Cast", SymMgr.AllocParams(type));
        }

        /// <summary>
        /// The body of an expression lambda; the collection of a second from is cast by QueryCast.
        /// </summary>
        private EXPR BindLambdaBody(LAMBDAEXPRNODE lambda)
        {
            FROMCLAUSENODE2 from = lambda.ParentNode as FROMCLAUSENODE2;
            EXPR body = BindRValue(lambda.ExpressionNode);
            return from != null && from.ExpressionNode == lambda ? QueryCast(from, body) : body;
        }

        /// <summary>
        /// Whether the body of a query lambda is its range variable alone (select x, group x by k).
        /// </summary>
        private static bool IsRangeVariableAlone(LAMBDAEXPRNODE lambda)
        {
            return lambda.ExpressionNode.Kind == NODEKIND.NAME && (lambda.ExpressionNode as NAMENODE).Name == (lambda.ArgumentsNode as PARAMETERNODE).NameNode.Name;
        }

        private EXPR BindQueryBody(BASENODE body, EXPR current)
        {
            for (BASENODE clause = body; clause != null && current.IsOK; clause = clause.NextNode)
            {
                switch (clause.Kind)
                {
                    case NODEKIND.FROMCLAUSE2:
                        {
                            FROMCLAUSENODE2 from = clause as FROMCLAUSENODE2;
                            current = QueryCall(clause, current, "SelectMany", null, QueryLambda(from.ExpressionNode as LAMBDAEXPRNODE), QueryOutput(from.OutputLambdaExpressionNode, null));
                            break;
                        }
                    case NODEKIND.LETCLAUSE:
                        {
                            LETCLAUSENODE let = clause as LETCLAUSENODE;
                            current = QueryCall(clause, current, "Select", null, QueryOutput(let.OutputLambdaExpressionNode, let));
                            break;
                        }
                    case NODEKIND.WHERECLAUSE:
                        current = QueryCall(clause, current, "Where", null, QueryLambda((clause as WHERECLAUSENODE).LambdaExpressionNode));
                        break;
                    case NODEKIND.JOINCLAUSE:
                        {
                            JOINCLAUSENODE join = clause as JOINCLAUSENODE;
                            EXPR inner = BindQuerySource(join.InNode);
                            current = !inner.IsOK ? inner : QueryCall(clause, current, join.IsJoinIntoClause ? "GroupJoin" : "Join", null, inner,
                                QueryLambda(join.EqualLeftLambdaExpressionNode), QueryLambda(join.EqualRightLambdaExpressionNode), QueryOutput(join.OutputLambdaExpressionNode, null));
                            break;
                        }
                    case NODEKIND.ORDERBYCLAUSE:
                        for (ORDERBYCLAUSENODE.Ordering o = (clause as ORDERBYCLAUSENODE).FirstOrdering; o != null && current.IsOK; o = o.Next)
                        {
                            string name = (o == (clause as ORDERBYCLAUSENODE).FirstOrdering ? "OrderBy" : "ThenBy") + (o.ByDescending ? "Descending" : "");
                            current = QueryCall(clause, current, name, null, QueryLambda(o.LambdaExpressionNode));
                        }
                        break;
                    case NODEKIND.SELECTCLAUSE:
                        {
                            LAMBDAEXPRNODE select = (clause as SELECTCLAUSENODE).LambdaExpressionNode;
                            // a select of the range variable alone after other clauses is left out
                            if (clause != body && IsRangeVariableAlone(select))
                            {
                                break;
                            }
                            current = QueryCall(clause, current, "Select", null, QueryLambda(select));
                            break;
                        }
                    case NODEKIND.GROUPCLAUSE:
                        {
                            GROUPCLAUSENODE group = clause as GROUPCLAUSENODE;
                            LAMBDAEXPRNODE element = group.ElementExpressionNode;
                            // group x by k of the range variable x: GroupBy(x => k)
                            current = IsRangeVariableAlone(element)
                                ? QueryCall(clause, current, "GroupBy", null, QueryLambda(group.ByExpressionNode))
                                : QueryCall(clause, current, "GroupBy", null, QueryLambda(group.ByExpressionNode), QueryLambda(element));
                            break;
                        }
                    case NODEKIND.QUERYCONTINUATION:
                        current = BindQueryBody((clause as QUERYCONTINUATIONNODE).QueryBodyNode, current);
                        break;
                }
            }
            return current;
        }

        private EXPR QueryLambda(LAMBDAEXPRNODE node)
        {
            return BindAnonymous(node);
        }

        /// <summary>
        /// The output lambda of a clause: its body is made by BindAnonBody (QueryOutputBody).
        /// </summary>
        private EXPR QueryOutput(LAMBDAEXPRNODE node, LETCLAUSENODE let)
        {
            queryOutputs[node] = let;
            return BindAnonymous(node);
        }

        /// <summary>
        /// source.name(args) by the query pattern: a method of the source's type or an extension
        /// method; ERR_QueryPatternNotImplemented when there is none.
        /// </summary>
        private EXPR QueryCall(BASENODE tree, EXPR source, string name, TypeArray typeArgs, params EXPR[] args)
        {
            if (source.Kind == EXPRKIND.CLASS || source.Kind == EXPRKIND.NSPACE || source.TypeSym == null || source.TypeSym.IsNULLSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_QueryPatternNotImplemented, new ErrArg(source.TypeSym ?? SymMgr.GetErrorSym()), new ErrArg(name));
                return NewError(tree);
            }
            EXPRMEMGRP grp = New<EXPRMEMGRP>(EXPRKIND.MEMGRP, tree, SymMgr.GetMethGrpType());
            grp.Name = name;
            grp.NameNode = tree;
            grp.TypeArguments = typeArgs ?? BSYMMGR.EmptyTypeArray;
            grp.SymKind = SYMKIND.METHSYM;
            grp.ParentTypeSym = source.TypeSym;
            grp.ObjectExpr = source;
            MemberSet set = LookupMembers(source.TypeSym, name, TypeArray.Size(typeArgs), SYMBMASK.METHSYM, source.TypeSym);
            List<EXPR> list = new List<EXPR>(args);
            if (set.Syms.Count == 0)
            {
                EXPR ext = BindExtensionCall(tree, grp, list);
                if (ext == null)
                {
                    bool exists = QueryElementType(source.TypeSym) != null && HasExtensionCandidates(grp);
                    if (!exists || !ReportExtensionAnonErrors(grp, list) && !ReportLambdaErrors(source, list))
                    {
                        compiler.Error(tree, exists ? CSCERRID.ERR_QueryTypeInferenceFailed : CSCERRID.ERR_QueryPatternNotImplemented,
                            exists ? new ErrArg(ClauseName(tree)) : new ErrArg(source.TypeSym), new ErrArg(name));
                    }
                    return NewError(tree);
                }
                return ext;
            }
            grp.MethPropSym = set.First.Sym as METHPROPSYM;
            if (ResolveOverload(tree, set.Syms, list, grp.TypeArguments, name, false) == null)
            {
                if (!ReportLambdaErrors(source, list) && !ReportAnonArgErrors(set.Syms, list, grp.TypeArguments))
                {
                    compiler.Error(tree, CSCERRID.ERR_QueryTypeInferenceFailed, new ErrArg(ClauseName(tree)), new ErrArg(name));
                }
                return NewError(tree);
            }
            return BindMethodGroupCall(tree, grp, list);
        }

        /// <summary>
        /// The errors of the lambda bodies that alone keep an extension method whose type arguments
        /// are inferred from applying (a where clause that is no bool); whether any were reported.
        /// </summary>
        private bool ReportExtensionAnonErrors(EXPRMEMGRP grp, List<EXPR> args)
        {
            List<EXPR> allArgs = new List<EXPR> { grp.ObjectExpr };
            allArgs.AddRange(args);
            for (NSDECLSYM decl = parentDecl.GetNsDecl(); decl != null; decl = decl.ParentNsDeclSym)
            {
                List<SymWithType> inferred = ExtensionCandidates(decl, grp).FindAll(c => TypeArray.Size(grp.TypeArguments) > 0 || InferTypeArgs(c.Sym as METHSYM, c.AggTypeSym, allArgs) != null);
                if (ReportAnonArgErrors(inferred, allArgs, grp.TypeArguments))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Binds the one-parameter lambdas of a failed query call with the element type of their
        /// source (the inner source for a join's right key), reporting the errors of their bodies;
        /// the output lambda of a second from also takes the element of its collection, that of a
        /// join the inner element (a join into: their sequence).
        /// </summary>
        private bool ReportLambdaErrors(EXPR source, List<EXPR> args)
        {
            int errors = compiler.ErrorCount();
            TYPESYM collection = null;
            for (int i = 0; i < args.Count && compiler.ErrorCount() == errors; i++)
            {
                EXPRANONMETH anon = args[i] as EXPRANONMETH;
                ANONBLOCKNODE node = anon == null ? null : anon.AnonymousMethodInfo.ParseTreeNode as ANONBLOCKNODE;
                TYPESYM elem = QueryElementType(i == 2 && node != null && node.ParentNode is JOINCLAUSENODE ? args[0].TypeSym : source.TypeSym);
                JOINCLAUSENODE join = i == 3 && node != null ? node.ParentNode as JOINCLAUSENODE : null;
                TYPESYM inner = join == null ? null : QueryElementType(args[0].TypeSym);
                TYPESYM second = i == 1 && collection != null && node != null && node.ParentNode is FROMCLAUSENODE2 ? QueryElementType(collection)
                    : inner != null && join.IsJoinIntoClause ? SymMgr.GetInstAgg(compiler.GetOptPredefAgg(PREDEFTYPE.G_IENUMERABLE, true), SymMgr.AllocParams(inner)) : inner;
                if (node != null && elem != null && node.ArgumentsNode != null && (node.ArgumentsNode.Kind == NODEKIND.PARAMETER || second != null))
                {
                    AnonMethInfo info = NewAnonInfo(node);
                    info.ScopeSym = anon.AnonymousMethodInfo.ScopeSym;
                    info.OuterInfo = anon.AnonymousMethodInfo.OuterInfo;
                    List<PARAMETERNODE> pnodes = new List<PARAMETERNODE>();
                    foreach (BASENODE p in Items(node.ArgumentsNode))
                    {
                        pnodes.Add(p as PARAMETERNODE);
                    }
                    BindAnonBody(info, node, pnodes, second != null ? SymMgr.AllocParams(elem, second) : SymMgr.AllocParams(elem), null, false);
                    collection = info.ReturnTypeSym;
                }
            }
            return compiler.ErrorCount() != errors;
        }

        private TYPESYM QueryElementType(TYPESYM type)
        {
            if (type.IsARRAYSYM)
            {
                return (type as ARRAYSYM).ElementTypeSym;
            }
            AGGSYM enumerable = compiler.GetOptPredefAgg(PREDEFTYPE.G_IENUMERABLE, true);
            AGGTYPESYM found = enumerable == null || !type.IsAGGTYPESYM ? null : FindInstance(type, enumerable);
            return found == null ? null : found.TypeArguments[0];
        }

        private static string ClauseName(BASENODE clause)
        {
            switch (clause.Kind)
            {
                case NODEKIND.WHERECLAUSE: return "where";
                case NODEKIND.SELECTCLAUSE: return "select";
                case NODEKIND.JOINCLAUSE: return "join";
                case NODEKIND.ORDERBYCLAUSE: return "orderby";
                case NODEKIND.GROUPCLAUSE: return "group";
                case NODEKIND.LETCLAUSE: return "let";
                default: return "from";
            }
        }

        /// <summary>
        /// The anonymous object an output lambda returns: its parameters (and a let's value) under
        /// their names.
        /// </summary>
        private EXPR QueryOutputBody(LAMBDAEXPRNODE node, LETCLAUSENODE let)
        {
            List<string> names = new List<string>();
            List<EXPR> values = new List<EXPR>();
            foreach (BASENODE p in Items(node.ArgumentsNode))
            {
                PARAMETERNODE param = p as PARAMETERNODE;
                names.Add(param.NameNode.Name);
                values.Add(BindLocal(LookupLocal(param.NameNode.Name), param));
            }
            if (let != null)
            {
                if (LookupLocal(let.NameNode.Name) != null || LookupTransparent(let.NameNode.Name, let) != null || DeclaredLater(let, let.NameNode.Name))
                {
                    compiler.Error(let.NameNode, CSCERRID.ERR_LocalIllegallyOverrides, new ErrArg(let.NameNode.Name));
                }
                names.Add(let.NameNode.Name);
                values.Add(BindRValue(let.ExpressionNode));
            }
            if (!values.TrueForAll(v => v.IsOK && !v.TypeSym.IsNULLSYM && !v.TypeSym.IsVOIDSYM && v.Kind != EXPRKIND.MEMGRP && !v.TypeSym.IsANONMETHSYM && !v.TypeSym.IsLAMBDAEXPRSYM))
            {
                return values.Find(v => !v.IsOK) ?? NewError(node);
            }
            return NewAnonymousObject(names, values, node);
        }

        /// <summary>
        /// name as a member of a transparent identifier in scope (a lambda parameter whose name is
        /// a parameter product); null when there is none.
        /// </summary>
        private EXPR LookupTransparent(string name, BASENODE node)
        {
            for (SCOPESYM scope = curScope; scope != null; scope = scope.ParentSym as SCOPESYM)
            {
                for (SYM sym = scope.FirstChildSym; sym != null; sym = sym.NextSym)
                {
                    LOCVARSYM local = sym as LOCVARSYM;
                    if (local != null && IsProduct(local.Name))
                    {
                        EXPR found = FindInProduct(NewLocalExpr(local, node), local.Name, name, node);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        private static bool IsProduct(string name)
        {
            return name != null && name.StartsWith("<", StringComparison.Ordinal) && name.IndexOf(">ParameterProduct<", StringComparison.Ordinal) > 0;
        }

        private EXPR FindInProduct(EXPR obj, string product, string name, BASENODE node)
        {
            foreach (string part in ProductParts(product))
            {
                if (part != name && !IsProduct(part))
                {
                    continue;
                }
                MemberSet set = LookupMembers(obj.TypeSym, part, 0, SYMBMASK.PROPSYM, obj.TypeSym);
                if (set.Syms.Count == 0)
                {
                    continue;
                }
                EXPR member = BindProperty(node, set.First as MethPropWithInst, obj, null);
                EXPR found = part == name ? member : FindInProduct(member, part, name, node);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The names a parameter product joins: "&lt;a&gt;&lt;b&gt;ParameterProduct&lt;0&gt;" gives a and b;
        /// a part may itself be a product.
        /// </summary>
        private static List<string> ProductParts(string product)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < product.Length; i++)
            {
                if (product[i] == '<')
                {
                    if (depth++ == 0)
                    {
                        start = i + 1;
                    }
                }
                else if (product[i] == '>' && --depth == 0)
                {
                    parts.Add(product.Substring(start, i - start));
                    if (product.Substring(i + 1).StartsWith("ParameterProduct", StringComparison.Ordinal))
                    {
                        break;
                    }
                }
            }
            return parts;
        }
    }
}
