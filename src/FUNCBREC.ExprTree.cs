/*
 * Turns a lambda converted to Expression<D> into bound calls that build the same lambda as a
 * System.Linq.Expressions tree at run time. LambdaToExpressionTree checks that the lambda can
 * become a tree, binds its body again against D, and passes it to TreeLambda. TreeLambda makes one
 * Parameter temporary per parameter and walks the body with ToTree, which maps each bound node to
 * a factory call and recurses on operands. Before its switch, ToTree checks side tables filled
 * during binding: nested tree lambdas, nullable conversions and lifted operators. Instance fields
 * carry state across these calls, so treeParams must be set before ToTree reads any local.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Lambdas converted to expression trees (Expression<D>): the bound body is rebuilt as calls of
    // the System.Linq.Expressions.Expression factory methods. Members are named by string and found
    // by the factory at run time; locals of the enclosing method are captured as constants.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// The Parameter temporaries of the lambdas being turned into trees, by parameter. A fresh
        /// map is made for each outer conversion, and nested lambdas add their parameters to the
        /// same map, so a use of an outer parameter inside a nested lambda loads the outer
        /// temporary. ToTree's LOCAL case reads this map, so it must be non-null before any ToTree
        /// call.
        /// </summary>
        private Dictionary<LOCVARSYM, EXPR> treeParams;
        /// <summary>
        /// The tree of the value that a SEQUENCE stores into a temporary, keyed by that store.
        /// Every later LDTMP of the same temporary returns this same tree expression instead of
        /// reading the temporary. Entries are never removed.
        /// </summary>
        private readonly Dictionary<EXPRSTTMP, EXPR> treeTemps = new Dictionary<EXPRSTTMP, EXPR>();

        /// <summary>
        /// A local of the enclosing code used in a tree: the tree reads its field in the display
        /// (Field(Constant(display), name)); lowering puts the local in a display and fills in
        /// the marker (its display) and the typeof (the display's type).
        /// </summary>
        private class TreeCapture
        {
            /// <summary>
            /// Marker is retyped to object when it is made, and Type starts as typeof(object). Both
            /// stay as made until lowering sets them to the display and its type.
            /// </summary>
            internal EXPRLOCAL Marker;
            internal EXPRTYPEOF Type;
            /// <summary>
            /// The anonymous method being bound (curAnon) when the local was captured.
            /// </summary>
            internal AnonMethInfo User;
        }

        /// <summary>
        /// Every capture made by ToTree, in the order made. LambdaToExpressionTree compares it with
        /// a snapshot to find the captures of one tree. A Quote removes the captures of the tree it
        /// rebuilds, because the rebuilt body records new ones.
        /// </summary>
        private readonly List<TreeCapture> treeCaptures = new List<TreeCapture>();

        // a tree built inside a lambda body, by the lambda and the captures it made: a Quote of
        // the lambda when that body becomes a tree too
        private readonly Dictionary<EXPR, KeyValuePair<AnonMethInfo, List<TreeCapture>>> treeQuotes = new Dictionary<EXPR, KeyValuePair<AnonMethInfo, List<TreeCapture>>>();

        // a lifted operator as bound, by the operator on its operands typed as the nullable they are lifted to:
        // a tree keeps the operator on the nullables (a < b, not a.HasValue && ...)
        private readonly Dictionary<EXPR, EXPRBINOP> treeLifted = new Dictionary<EXPR, EXPRBINOP>();

        // a conversion from a nullable (S? to T?, T? to T) as bound, by the value converted: a tree converts it
        private readonly Dictionary<EXPR, EXPR> treeConverted = new Dictionary<EXPR, EXPR>();

        /// <summary>
        /// The delegate type D of Expression&lt;D&gt;, or null.
        /// </summary>
        private AGGTYPESYM ExpressionTreeDelegate(TYPESYM type)
        {
            // Only the predefined generic Expression type counts, and its first type argument must
            // be a delegate type. Expression<int>, or a type that is not an aggregate, such as an
            // array, gives null.
            AGGTYPESYM ats = type as AGGTYPESYM;
            return ats != null && ats.IsPredefType(PREDEFTYPE.G_EXPRESSION) && ats.TypeArguments[0].IsDelegateType() ? ats.TypeArguments[0] as AGGTYPESYM : null;
        }

        /// <summary>
        /// Gives null when flags has NoError and the conversion fails. When errors are reported, a
        /// failure gives an error expression instead. Only lambdas with an expression body, or
        /// lambdas registered in queryOutputs, qualify. With NoError set and success, only a WRAP
        /// typed as treeType comes back and no tree is built.
        /// </summary>
        private EXPR LambdaToExpressionTree(EXPRANONMETH src, AGGTYPESYM treeType, ConvFlags flags, BASENODE tree)
        {
            AGGTYPESYM del = ExpressionTreeDelegate(treeType);
            LAMBDAEXPRNODE node = src.AnonymousMethodInfo.ParseTreeNode as LAMBDAEXPRNODE;
            // An anonymous method without lambda syntax, or a statement-bodied lambda that is not
            // a query output, cannot become a tree.
            if (node == null || !node.HasExpressionBody && !queryOutputs.ContainsKey(node))
            {
                if ((flags & ConvFlags.NoError) == 0)
                {
                    compiler.Error(tree, CSCERRID.ERR_CannotConvertToExprTree);
                    return NewError(tree);
                }
                return null;
            }
            bool report = (flags & ConvFlags.NoError) == 0;
            // The delegate conversion is first tried silently. If it fails and errors are wanted,
            // it is repeated with the caller's flags so its own diagnostics are reported, and an
            // error node is used if that call still gives null.
            if (AnonToDelegate(src, del, flags | ConvFlags.NoError, tree) == null)
            {
                return report ? AnonToDelegate(src, del, flags, tree) ?? NewError(tree) : null;
            }
            // Under NoError the caller only asks whether the conversion exists, so a WRAP of
            // treeType answers without binding the body as a tree.
            if (!report)
            {
                return New<EXPRWRAP>(EXPRKIND.WRAP, tree, treeType);
            }
            // D's Invoke supplies the parameter and return types the body is bound against,
            // substituted with D's type arguments. For Func<int, bool> these are the parameters
            // (int) and the return type bool.
            METHSYM invoke = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE), del.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            List<PARAMETERNODE> pnodes = new List<PARAMETERNODE>();
            foreach (BASENODE p in Items(node.ArgumentsNode))
            {
                pnodes.Add(p as PARAMETERNODE);
            }
            // A new info binds the body afresh, apart from src's own binding. It keeps src's scope
            // and outer method, so names and outer locals resolve as they did in the source
            // lambda.
            AnonMethInfo info = NewAnonInfo(node);
            info.ScopeSym = src.AnonymousMethodInfo.ScopeSym;
            info.OuterInfo = src.AnonymousMethodInfo.OuterInfo;
            TypeArray ps = SymMgr.SubstTypeArray(invoke.ParameterTypes, del);
            if (!BindAnonBody(info, node, pnodes, ps, SymMgr.SubstType(invoke.ReturnTypeSym, del), false))
            {
                return NewError(tree);
            }
            // Without the predefined Expression type no factory can be called, so the conversion
            // gives an error.
            AGGTYPESYM exprType = compiler.GetOptPredefTypeErr(PREDEFTYPE.EXPRESSION, true);
            if (exprType == null)
            {
                return NewError(tree);
            }
            // Reset here, so each outer conversion starts with no parameters; the TreeLambda calls
            // made from within ToTree for nested lambdas add to this map.
            treeParams = new Dictionary<LOCVARSYM, EXPR>();
            // A snapshot of the captures made so far, used below to find the captures that belong
            // to this tree.
            List<TreeCapture> before = new List<TreeCapture>(treeCaptures);
            EXPR result = TreeLambda(info, del, exprType, tree);
            // The captures made while building this tree are the ones not in the snapshot. They
            // are recorded with info under the result. If this result later appears inside another
            // tree's body, ToTree can then rebuild it as a Quote and drop these captures.
            treeQuotes[result] = new KeyValuePair<AnonMethInfo, List<TreeCapture>>(info, treeCaptures.FindAll(c => !before.Contains(c)));
            return result;
        }

        /// <summary>
        /// Expression.Lambda&lt;del&gt;(body, parameters) for a bound lambda with an expression body.
        /// </summary>
        private EXPR TreeLambda(AnonMethInfo info, AGGTYPESYM del, AGGTYPESYM exprType, BASENODE tree)
        {
            // Each parameter becomes Expression.Parameter(typeof(T), "name"), stored once in a
            // temporary. Every use in the body loads that one ParameterExpression, which must be
            // the same object Lambda receives in its parameter list.
            List<EXPR> stores = new List<EXPR>();
            List<EXPR> paramExprs = new List<EXPR>();
            // Only locals marked as parameters in the parameters scope count. Scope order gives
            // the order of the Lambda parameter array.
            for (SYM sym = info.ParametersScopeSym.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                LOCVARSYM param = sym as LOCVARSYM;
                if (param != null && param.LocSlotInfo.IsParameter)
                {
                    EXPRSTTMP st = NewTemp(Factory(tree, exprType, "Parameter", TypeOf(param.TypeSym, tree), NewConst(PT(PREDEFTYPE.STRING), param.Name, tree)));
                    stores.Add(st);
                    treeParams[param] = st;
                    paramExprs.Add(LoadTemp(st));
                }
            }
            // An expression-bodied lambda binds to a single statement: a return of the value, or
            // otherwise an EXPRSTMTAS whose Expr is the value. The value inside becomes the tree
            // body.
            EXPRSTMT body = info.BodyBlockExpr.StatementsExpr;
            EXPR value = body is EXPRRETURN ? (body as EXPRRETURN).ObjectExpr : (body as EXPRSTMTAS).Expr;
            EXPR treeBody = ToTree(value, exprType, tree);
            // A failed body is returned as is, so no Lambda overload resolution runs on an error.
            if (!treeBody.IsOK)
            {
                return treeBody;
            }
            // The parameter array's element type is the return type of Expression.Parameter, or
            // Expression when no such member is found.
            EXPRARRINIT array = TreeArray(ParameterExpressionType(exprType), paramExprs, tree);
            // The Lambda factories with one type parameter are resolved with type argument D,
            // giving Lambda<D>(body, parameters) of type Expression<D>.
            MemberSet set = LookupMembers(exprType, "Lambda", 1, SYMBMASK.METHSYM, null);
            List<EXPR> args = new List<EXPR> { treeBody, array };
            METHLIST best = ResolveOverload(tree, set.Syms, args, SymMgr.AllocParams(del), "Lambda", true);
            // WithStores attaches the Parameter stores to the call, so the temporaries that the
            // body and the array load are filled.
            return best == null ? NewError(tree) : WithStores(stores, BuildCall(tree, best, null, args, false));
        }

        /// <summary>
        /// An object or collection initializer (tmp = new T(), assignments or Add calls on tmp, tmp)
        /// as MemberInit (Bind of each field or property) or ListInit (ElementInit of each Add).
        /// </summary>
        private EXPR InitializerTree(EXPRBINOP seq, AGGTYPESYM exprType, BASENODE tree)
        {
            // The bound initializer is a SEQUENCE whose Operand1 is tmp = new T(...), followed by
            // nested SEQUENCEs ending in tmp. For example, new P { X = 1, Y = 2 } is SEQ(tmp = new
            // P(), SEQ(tmp.X = 1, SEQ(tmp.Y = 2, tmp))). This gives items [tmp.X = 1, tmp.Y = 2]
            // with rest tmp.
            EXPRBINOP create = seq.Operand1 as EXPRBINOP;
            EXPRLOCAL tmp = create == null || create.Kind != EXPRKIND.ASSG ? null : create.Operand1 as EXPRLOCAL;
            List<EXPR> items = new List<EXPR>();
            EXPR rest = seq.Operand2;
            for (; rest.Kind == EXPRKIND.SEQUENCE; rest = (rest as EXPRBINOP).Operand2)
            {
                items.Add((rest as EXPRBINOP).Operand1);
            }
            int next = 0;
            bool isList = false;
            // Bindings start from an empty member chain, so every item must act on tmp or on a
            // member reached from it. The chain must end in a local.
            EXPR list = tmp == null || !(rest is EXPRLOCAL) ? null : InitializerBindings(items, tmp.LocVarSym, new List<EXPR>(), ref next, out isList, exprType, tree);
            // Every item must be consumed. A null list means an item was not on tmp, an item
            // failed, or there were no items at all.
            if (list == null || next < items.Count)
            {
                compiler.Error(seq.TreeNode ?? tree, CSCERRID.ERR_CannotConvertToExprTree);
                return NewError(tree);
            }
            // The first argument is the tree of the new T(...) that creates tmp. isList picks
            // ListInit for Add calls and MemberInit for assignments.
            return Factory(tree, exprType, isList ? "ListInit" : "MemberInit", ToTree(create.Operand2, exprType, tree), list);
        }

        /// <summary>
        /// The array of the ElementInit or MemberBinding of the items from items[next] on that act on
        /// the member chain prefix of tmp; the items on a longer chain as the ListBind or MemberBind
        /// of a nested initializer. Null when an item is not on tmp or one fails.
        /// </summary>
        private EXPR InitializerBindings(List<EXPR> items, LOCVARSYM tmp, List<EXPR> prefix, ref int next, out bool isList, AGGTYPESYM exprType, BASENODE tree)
        {
            List<EXPR> inits = new List<EXPR>();
            isList = false;
            AGGTYPESYM typeType = PT(PREDEFTYPE.TYPE), str = PT(PREDEFTYPE.STRING);
            // Builds typeof(owner).GetField(name) or GetProperty(name) for a field or property
            // node. This gives the MemberInfo that Bind, MemberBind and ListBind take.
            Func<EXPR, EXPR> member = m => BindPredefCall(tree, typeType, m is EXPRFIELD ? "GetField" : "GetProperty", TypeOf(m.GetSymWithType().AggTypeSym, tree),
                new List<EXPR> { NewConst(str, m.GetSymWithType().Sym.Name, tree) }, false);
            // Items are read in order from next. Each pass consumes one item, recurses over a run
            // of items on a deeper member, or stops at an item outside the prefix and leaves it
            // for the caller.
            while (next < items.Count)
            {
                EXPR item = items[next];
                EXPRCALL add = item as EXPRCALL;
                EXPR lhs = item.Kind == EXPRKIND.ASSG ? (item as EXPRBINOP).Operand1 : null;
                // The receiver the item acts on: the Add call's object, or the object of the field
                // or property assigned. Anything else gives null and fails the check below.
                EXPR obj = add != null ? add.ObjectExpr : lhs is EXPRFIELD ? (lhs as EXPRFIELD).ObjectExpr : lhs is EXPRPROP ? (lhs as EXPRPROP).ObjectExpr : null;
                List<EXPR> path = new List<EXPR>();
                // Field accesses and property accesses without arguments are stripped from the
                // receiver, inserting each at the front. Path then lists the member chain from tmp
                // outward; tmp.A.B.Add(x) gives obj tmp and path [A, B].
                for (; obj is EXPRFIELD || obj is EXPRPROP && (obj as EXPRPROP).ArgumentsExpr == null; obj = obj is EXPRFIELD ? (obj as EXPRFIELD).ObjectExpr : (obj as EXPRPROP).ObjectExpr)
                {
                    path.Insert(0, obj);
                }
                // Any item whose chain does not start at tmp, such as one through an indexer, a
                // call or another local, makes the initializer unconvertible.
                if (!(obj is EXPRLOCAL) || (obj as EXPRLOCAL).LocVarSym != tmp)
                {
                    return null;
                }
                int same = 0;
                // Counts the leading members of path that match prefix by symbol.
                while (same < prefix.Count && same < path.Count && prefix[same].GetSymWithType().Sym == path[same].GetSymWithType().Sym)
                {
                    same++;
                }
                // An item that is not under the whole prefix belongs to an outer level, so the
                // loop stops without consuming it.
                if (same < prefix.Count)
                {
                    break;
                }
                // A longer path means the item acts on a member nested under the prefix. The
                // method recurses with the prefix extended by one member; the recursion consumes
                // the run of items under that member, and the result is wrapped as ListBind or
                // MemberBind. For example, tmp.A.B = 1 with an empty prefix has path [A], so it
                // recurses with prefix [A] and gives MemberBind(A, [Bind(B, 1)]).
                if (path.Count > prefix.Count)
                {
                    bool nestedList;
                    EXPR nested = InitializerBindings(items, tmp, path.GetRange(0, prefix.Count + 1), ref next, out nestedList, exprType, tree);
                    if (nested == null)
                    {
                        return null;
                    }
                    inits.Add(Factory(tree, exprType, nestedList ? "ListBind" : "MemberBind", member(path[prefix.Count]), nested));
                    // The recursion has already advanced next, so the loop goes on without
                    // consuming an item here.
                    continue;
                }
                next++;
                // isList ends as the kind of the last item consumed directly at this level.
                isList = add != null;
                if (add != null)
                {
                    // An Add call becomes ElementInit of the Add method and the argument trees.
                    // The method is found by name with typeof(C).GetMethod, using the arguments'
                    // static types as its parameter types.
                    List<EXPR> args = ListToArray(add.ArgumentsExpr).ConvertAll(a => ToTree(a, exprType, tree));
                    EXPRARRINIT array = TreeArray(exprType, args, tree);
                    List<EXPR> types = ListToArray(add.ArgumentsExpr).ConvertAll(a => TypeOf(a.TypeSym, tree));
                    EXPRARRINIT typeArray = TreeArray(typeType, types, tree);
                    EXPR method = BindPredefCall(tree, typeType, "GetMethod", TypeOf(add.MethodWithInst.AggTypeSym, tree), new List<EXPR> { NewConst(str, add.MethodWithInst.MethSym.Name, tree), typeArray }, false);
                    inits.Add(Factory(tree, exprType, "ElementInit", method, array));
                }
                else
                {
                    // An assignment becomes Bind(member, tree of the assigned value).
                    inits.Add(Factory(tree, exprType, "Bind", member(lhs), ToTree((item as EXPRBINOP).Operand2, exprType, tree)));
                }
            }
            // Gives null when there are no bindings or any binding failed; the caller then reports
            // the error.
            if (inits.Count == 0 || !inits.TrueForAll(i => i.IsOK))
            {
                return null;
            }
            // the bindings of a member initializer are of their common base type MemberBinding
            return TreeArray(isList ? inits[0].TypeSym : (inits[0].TypeSym as AGGTYPESYM).GetBaseClass(), inits, tree);
        }

        /// <summary>
        /// A one-dimensional array of elemType holding items, as the tree factories take them.
        /// </summary>
        private EXPRARRINIT TreeArray(TYPESYM elemType, List<EXPR> items, BASENODE tree)
        {
            // A rank-1 array of elemType, sized to the item count, with the items as its
            // initializer list. Three argument trees give new Expression[3] { a, b, c } when
            // elemType is Expression.
            EXPRARRINIT array = New<EXPRARRINIT>(EXPRKIND.ARRINIT, tree, SymMgr.GetArray(elemType, 1));
            array.DimSizes.Add(items.Count);
            array.ArgumentsExpr = MakeList(items);
            return array;
        }

        /// <summary>
        /// The element type of the lambda's parameter array: the return type of the member named
        /// Parameter found on the Expression aggregate, or Expression itself when none is found.
        /// </summary>
        private TYPESYM ParameterExpressionType(AGGTYPESYM exprType)
        {
            METHSYM parameter = FindMember("Parameter", exprType.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            return parameter == null ? exprType : parameter.ReturnTypeSym;
        }

        /// <summary>
        /// A typeof(type) node of type System.Type that carries GetTypeFromHandle as the method
        /// used to produce it. It is a plain typeof, not a factory call.
        /// </summary>
        private EXPR TypeOf(TYPESYM type, BASENODE tree)
        {
            AGGTYPESYM typeType = PT(PREDEFTYPE.TYPE);
            EXPRTYPEOF expr = New<EXPRTYPEOF>(EXPRKIND.TYPEOF, tree, typeType);
            expr.SourceTypeSym = type;
            expr.MethodSym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.GETTYPEFROMHANDLE), typeType.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            return expr;
        }

        /// <summary>
        /// A static call of the Expression factory with the given name. Among same-named overloads,
        /// the choice is made by binding the call with these arguments; Factory(tree, exprType,
        /// "Add", a, b) calls Expression.Add(a, b).
        /// </summary>
        private EXPR Factory(BASENODE tree, AGGTYPESYM exprType, string name, params EXPR[] args)
        {
            return BindPredefCall(tree, exprType, name, null, new List<EXPR>(args), false);
        }

        /// <summary>
        /// The factory name for a built-in operator node kind, or null for any other kind; ToTree
        /// reports null as an unconvertible node. Both ! and ~ map to Not.
        /// </summary>
        private static string TreeOperator(EXPRKIND kind)
        {
            switch (kind)
            {
                case EXPRKIND.ADD: return "Add";
                case EXPRKIND.SUB: return "Subtract";
                case EXPRKIND.MUL: return "Multiply";
                case EXPRKIND.DIV: return "Divide";
                case EXPRKIND.MOD: return "Modulo";
                case EXPRKIND.BITAND: return "And";
                case EXPRKIND.BITOR: return "Or";
                case EXPRKIND.BITXOR: return "ExclusiveOr";
                case EXPRKIND.LSHIFT: return "LeftShift";
                case EXPRKIND.RSHIFT: return "RightShift";
                case EXPRKIND.EQ: return "Equal";
                case EXPRKIND.NE: return "NotEqual";
                case EXPRKIND.LT: return "LessThan";
                case EXPRKIND.LE: return "LessThanOrEqual";
                case EXPRKIND.GT: return "GreaterThan";
                case EXPRKIND.GE: return "GreaterThanOrEqual";
                case EXPRKIND.LOGAND: return "AndAlso";
                case EXPRKIND.LOGOR: return "OrElse";
                case EXPRKIND.NEG: return "Negate";
                case EXPRKIND.LOGNOT: case EXPRKIND.BITNOT: return "Not";
                case EXPRKIND.ARRINDEX: return "ArrayIndex";
                case EXPRKIND.ARRLENGTH: return "ArrayLength";
            }
            return null;
        }

        /// <summary>
        /// The factory name for a user-defined operator, by its metadata name. Both conversion
        /// operators map to Convert. Any other name gives null, and the call is then built as a
        /// plain Call.
        /// </summary>
        private static string TreeUserOperator(string name)
        {
            switch (name)
            {
                case "op_Addition": return "Add";
                case "op_Subtraction": return "Subtract";
                case "op_Multiply": return "Multiply";
                case "op_Division": return "Divide";
                case "op_Modulus": return "Modulo";
                case "op_BitwiseAnd": return "And";
                case "op_BitwiseOr": return "Or";
                case "op_ExclusiveOr": return "ExclusiveOr";
                case "op_LeftShift": return "LeftShift";
                case "op_RightShift": return "RightShift";
                case "op_Equality": return "Equal";
                case "op_Inequality": return "NotEqual";
                case "op_LessThan": return "LessThan";
                case "op_LessThanOrEqual": return "LessThanOrEqual";
                case "op_GreaterThan": return "GreaterThan";
                case "op_GreaterThanOrEqual": return "GreaterThanOrEqual";
                case "op_UnaryNegation": return "Negate";
                case "op_UnaryPlus": return "UnaryPlus";
                case "op_LogicalNot": case "op_OnesComplement": return "Not";
                case "op_Implicit": case "op_Explicit": return "Convert";
            }
            return null;
        }

        /// <summary>
        /// The factory calls that build the tree of a bound expression.
        /// </summary>
        private EXPR ToTree(EXPR expr, AGGTYPESYM exprType, BASENODE tree)
        {
            AGGTYPESYM str = PT(PREDEFTYPE.STRING), obj = PT(PREDEFTYPE.OBJECT);
            KeyValuePair<AnonMethInfo, List<TreeCapture>> quote;
            // A node that is itself a tree built for an inner lambda is rebuilt from its lambda
            // info and quoted, so the outer tree holds Quote(Lambda<D>(...)). Its old captures are
            // removed because the rebuilt body records new ones.
            if (treeQuotes.TryGetValue(expr, out quote))
            {
                quote.Value.ForEach(c => treeCaptures.Remove(c));
                return Factory(tree, exprType, "Quote", TreeLambda(quote.Key, ExpressionTreeDelegate(expr.TypeSym), exprType, tree));
            }
            EXPR converted;
            // A recorded nullable conversion becomes Convert of the unconverted value to the
            // node's type, or ConvertChecked under CHECKOVERFLOW. An int? converted to long? gives
            // Convert(tree of x, typeof(long?)).
            if (treeConverted.TryGetValue(expr, out converted))
            {
                return Factory(tree, exprType, (expr.Flags & EXPRFLAG.CHECKOVERFLOW) != 0 ? "ConvertChecked" : "Convert", ToTree(converted, exprType, tree), TypeOf(expr.TypeSym, tree));
            }
            EXPRBINOP lifted;
            if (treeLifted.TryGetValue(expr, out lifted))
            {
                // Lift makes each operand a tree of type t. A null literal becomes Constant(null,
                // typeof(t)), an operand already of type t is used directly, and any other operand
                // is converted. With operator type int? and an int operand b, b becomes Convert(b,
                // typeof(int?)).
                Func<EXPR, TYPESYM, EXPR> lift = (e, t) => e.TypeSym.IsNULLSYM ? Factory(tree, exprType, "Constant", NewConst(obj, null, tree), TypeOf(t, tree))
                    : e.TypeSym == t ? ToTree(e, exprType, tree) : Factory(tree, exprType, "Convert", ToTree(e, exprType, tree), TypeOf(t, tree));
                // a shift count stays an int (or int?)
                TYPESYM count = lifted.Operand2 == null || lifted.Operand2.TypeSym.IsNUBSYM ? SymMgr.GetNubType(PT(PREDEFTYPE.INT)) : PT(PREDEFTYPE.INT);
                // A lifted unary operator has no Operand2. A shift count is converted to int, or
                // to int? when the count is nullable, and not to the operator's type.
                return lifted.Operand2 == null ? Factory(tree, exprType, TreeOperator(lifted.Kind), lift(lifted.Operand1, lifted.TypeSym))
                    : Factory(tree, exprType, TreeOperator(lifted.Kind), lift(lifted.Operand1, lifted.TypeSym),
                        lift(lifted.Operand2, lifted.Kind == EXPRKIND.LSHIFT || lifted.Kind == EXPRKIND.RSHIFT ? count : lifted.TypeSym));
            }
            switch (expr.Kind)
            {
                // A parameter of a lambda being converted loads its Parameter temporary. This
                // becomes a Constant of itself boxed to object, typed with its own type. Any other
                // local is captured and read as Field(Constant(marker, typeof(object)), name).
                case EXPRKIND.LOCAL:
                    {
                        EXPR param;
                        LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                        if (treeParams.TryGetValue(local, out param))
                        {
                            return LoadTemp(param as EXPRSTTMP);
                        }
                        if (local.IsThis)
                        {
                            return Factory(tree, exprType, "Constant", Convert(expr, obj, ConvFlags.None, tree), TypeOf(expr.TypeSym, tree));
                        }
                        // The marker is a new local expression retyped to object, so Constant's
                        // object parameter accepts it until lowering sets it. The capture records
                        // curAnon as the method it was made in.
                        TreeCapture capture = new TreeCapture { Marker = NewLocalExpr(local, tree) as EXPRLOCAL, Type = TypeOf(obj, tree) as EXPRTYPEOF, User = curAnon };
                        capture.Marker.TypeSym = obj;
                        treeCaptures.Add(capture);
                        return Factory(tree, exprType, "Field", Factory(tree, exprType, "Constant", capture.Marker, capture.Type), NewConst(str, local.Name, tree));
                    }
                case EXPRKIND.CONSTANT:
                    // A constant's value is boxed to object and its static type is passed
                    // separately, so 5 gives Constant(5, typeof(int)). The null literal has no
                    // type of its own and gives Constant(null, typeof(object)).
                    return Factory(tree, exprType, "Constant", expr.TypeSym.IsNULLSYM ? NewConst(obj, null, tree) : Convert(expr, obj, ConvFlags.None, tree), TypeOf(expr.TypeSym.IsNULLSYM ? obj : expr.TypeSym, tree));
                case EXPRKIND.CAST:
                    if ((expr.Flags & (EXPRFLAG.BOX | EXPRFLAG.UNBOX | EXPRFLAG.REFCHECK | EXPRFLAG.LITERALCONST)) == 0 && expr.TypeSym.IsReferenceType() && (expr as EXPRCAST).Operand.TypeSym.IsReferenceType())
                    {
                        // an implicit reference conversion that is not written is no node of the tree
                        return ToTree((expr as EXPRCAST).Operand, exprType, tree);
                    }
                    // Every other cast, including boxing, unboxing and numeric conversions,
                    // becomes Convert to the target type, or ConvertChecked in a checked context.
                    return Factory(tree, exprType, (expr.Flags & EXPRFLAG.CHECKOVERFLOW) != 0 ? "ConvertChecked" : "Convert", ToTree((expr as EXPRCAST).Operand, exprType, tree), TypeOf(expr.TypeSym, tree));
                case EXPRKIND.FIELD:
                case EXPRKIND.PROP:
                    {
                        EXPR target = expr.Kind == EXPRKIND.FIELD ? (expr as EXPRFIELD).ObjectExpr : (expr as EXPRPROP).ObjectExpr;
                        // A base property access has no operator name, so breaking here leads to
                        // the error after the switch.
                        if (expr.Kind == EXPRKIND.PROP && (expr.Flags & EXPRFLAG.BASECALL) != 0)
                        {
                            break;
                        }
                        if (expr.Kind == EXPRKIND.PROP && (expr as EXPRPROP).ArgumentsExpr != null)
                        {
                            // an indexer: a call of its getter
                            EXPRCALL get = New<EXPRCALL>(EXPRKIND.CALL, tree, expr.TypeSym);
                            get.ObjectExpr = target;
                            get.ArgumentsExpr = (expr as EXPRPROP).ArgumentsExpr;
                            get.MethodWithInst.Set((expr as EXPRPROP).GetMethodWithType.MethSym, (expr as EXPRPROP).GetMethodWithType.AggTypeSym, null);
                            return ToTree(get, exprType, tree);
                        }
                        string name = expr.GetSymWithType().Sym.Name;
                        // Length on a one-dimensional array becomes ArrayLength and not a property
                        // read.
                        if (expr.Kind == EXPRKIND.PROP && name == "Length" && target != null && target.TypeSym.IsARRAYSYM && (target.TypeSym as ARRAYSYM).Rank == 1)
                        {
                            return Factory(tree, exprType, "ArrayLength", ToTree(target, exprType, tree));
                        }
                        string factory = expr.Kind == EXPRKIND.FIELD ? "Field" : "Property";
                        // A static member has no target and becomes Field or Property(null,
                        // typeof(owner), name). An instance member becomes Field or
                        // Property(target tree, name).
                        return target == null ? Factory(tree, exprType, factory, NewConst(exprType, null, tree), TypeOf(expr.GetSymWithType().AggTypeSym, tree), NewConst(str, name, tree))
                            : Factory(tree, exprType, factory, ToTree(target, exprType, tree), NewConst(str, name, tree));
                    }
                case EXPRKIND.CALL:
                    {
                        EXPRCALL call = expr as EXPRCALL;
                        // a tree can call a member of base only virtually
                        if (IsConditionalCallDropped(call.MethodWithInst.MethSym) || (call.Flags & EXPRFLAG.BASECALL) != 0)
                        {
                            compiler.Error(expr.TreeNode ?? tree, CSCERRID.ERR_CannotConvertToExprTree);
                            return NewError(tree);
                        }
                        if (expr.TypeSym.IsTYVARSYM && expr.TreeNode != null && expr.TreeNode.Kind == NODEKIND.NEW)
                        {
                            // new T(), bound as Activator.CreateInstance<T>()
                            return Factory(tree, exprType, "New", TypeOf(expr.TypeSym, tree));
                        }
                        // A delegate creation from a method group is bound as a constructor call
                        // whose argument 1 is the method pointer and argument 0 the target.
                        EXPRFUNCPTR fn = (call.Flags & EXPRFLAG.NEWOBJCALL) != 0 && expr.TypeSym.IsDelegateType() ? ListToArray(call.ArgumentsExpr)[1] as EXPRFUNCPTR : null;
                        if (fn != null)
                        {
                            // a method group converted to a delegate: Convert(Constant(method).CreateDelegate(D, target), D), the
                            // method found from its token (a FUNCPTR typed as the handle)
                            TYPESYM methodInfo = (FindMember("GetMethod", PT(PREDEFTYPE.TYPE).GetAggregate(), SYMBMASK.METHSYM) as METHSYM).ReturnTypeSym;
                            MemberSet fromHandle = LookupMembers(methodInfo, "GetMethodFromHandle", 0, SYMBMASK.METHSYM, null);
                            EXPRFUNCPTR handle = New<EXPRFUNCPTR>(EXPRKIND.FUNCPTR, tree, (fromHandle.First.Sym as METHSYM).ParameterTypes[0]);
                            handle.MethWithInst = fn.MethWithInst;
                            // The method is found from its handle together with the declaring
                            // type's TypeHandle, typeof(owner).TypeHandle.
                            EXPR method = BindPredefCall(tree, methodInfo, "GetMethodFromHandle", null, new List<EXPR> { handle,
                                BindPredefCall(tree, PT(PREDEFTYPE.TYPE), "TypeHandle", TypeOf(fn.MethWithInst.AggTypeSym, tree), null, true) }, false);
                            // Finds MethodInfo.CreateDelegate(Type, object) by name and parameter
                            // types.
                            EXPR create = BindPredefCall(tree, PT(PREDEFTYPE.TYPE), "GetMethod", TypeOf(methodInfo, tree), new List<EXPR> { NewConst(str, "CreateDelegate", tree),
                                TreeArray(PT(PREDEFTYPE.TYPE), new List<EXPR> { TypeOf(PT(PREDEFTYPE.TYPE), tree), TypeOf(obj, tree) }, tree) }, false);
                            EXPR delegateType = Factory(tree, exprType, "Constant", TypeOf(expr.TypeSym, tree), TypeOf(PT(PREDEFTYPE.TYPE), tree));
                            // The tree calls CreateDelegate on the constant method with typeof(D)
                            // and the target's tree, then converts the object result to D.
                            EXPR created = Factory(tree, exprType, "Call", Factory(tree, exprType, "Constant", method, TypeOf(methodInfo, tree)), create,
                                TreeArray(exprType, new List<EXPR> { delegateType, ToTree(ListToArray(call.ArgumentsExpr)[0], exprType, tree) }, tree));
                            return Factory(tree, exprType, "Convert", created, TypeOf(expr.TypeSym, tree));
                        }
                        // Each argument becomes a tree. typeArray holds the method's declared
                        // parameter types substituted with its containing type's arguments, so
                        // List<int>.Add gives [typeof(int)].
                        List<EXPR> args = ListToArray(call.ArgumentsExpr).ConvertAll(a => ToTree(a, exprType, tree));
                        EXPRARRINIT argArray = TreeArray(exprType, args, tree);
                        List<EXPR> types = new List<EXPR>();
                        for (int i = 0; i < TypeArray.Size(call.MethodWithInst.MethSym.ParameterTypes); i++)
                        {
                            types.Add(TypeOf(SymMgr.SubstType(call.MethodWithInst.MethSym.ParameterTypes[i], call.MethodWithInst.AggTypeSym), tree));
                        }
                        EXPRARRINIT typeArray = TreeArray(PT(PREDEFTYPE.TYPE), types, tree);
                        // Invoke on a delegate instance becomes Invoke(delegate tree, arguments)
                        // with no method lookup.
                        if (call.ObjectExpr != null && call.MethodWithInst.AggTypeSym.IsDelegateType() && call.MethodWithInst.MethSym.Name == compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE))
                        {
                            return Factory(tree, exprType, "Invoke", ToTree(call.ObjectExpr, exprType, tree), argArray);
                        }
                        // A nullable constructor call not written as new wraps a value in its
                        // nullable, so it becomes Convert(value, typeof(T?)).
                        if ((call.Flags & EXPRFLAG.NEWOBJCALL) != 0 && expr.TypeSym.IsNUBSYM && (expr.TreeNode == null || expr.TreeNode.Kind != NODEKIND.NEW))
                        {
                            // a value converted to its nullable
                            return Factory(tree, exprType, "Convert", args[0], TypeOf(expr.TypeSym, tree));
                        }
                        if ((call.Flags & EXPRFLAG.NEWOBJCALL) != 0)
                        {
                            // The constructor is found with GetConstructor and the parameter
                            // types.
                            EXPR ctor = BindPredefCall(tree, PT(PREDEFTYPE.TYPE), "GetConstructor", TypeOf(expr.TypeSym, tree), new List<EXPR> { typeArray }, false);
                            // An anonymous type's key lists its property names separated by ';'.
                            // Each name is resolved with GetProperty on the type, and the results
                            // are passed as the members that New pairs with the arguments. The key
                            // "A;B" gives [GetProperty("A"), GetProperty("B")].
                            foreach (KeyValuePair<string, AGGSYM> anon in anonTypes)
                            {
                                if (expr.TypeSym.IsAGGTYPESYM && anon.Value == expr.TypeSym.GetAggregate() && args.Count > 0)
                                {
                                    // an anonymous object: New with the properties its arguments set
                                    List<EXPR> props = new List<string>(anon.Key.Split(';')).ConvertAll(n => BindPredefCall(tree, PT(PREDEFTYPE.TYPE), "GetProperty", TypeOf(expr.TypeSym, tree), new List<EXPR> { NewConst(str, n, tree) }, false));
                                    return Factory(tree, exprType, "New", ctor, argArray, TreeArray(props[0].TypeSym, props, tree));
                                }
                            }
                            return Factory(tree, exprType, "New", ctor, argArray);
                        }
                        if (TypeArray.Size(call.MethodWithInst.TypeArguments) == 0 && call.MethodWithInst.MethSym.Access == ACCESS.PUBLIC)
                        {
                            // a public method is found by its parameter types, so overloads cannot be confused
                            EXPR info = BindPredefCall(tree, PT(PREDEFTYPE.TYPE), "GetMethod", TypeOf(call.MethodWithInst.AggTypeSym, tree),
                                new List<EXPR> { NewConst(str, call.MethodWithInst.MethSym.Name, tree), typeArray }, false);
                            // string.Concat with two arguments becomes Add(a, b, method), the tree
                            // form of string +.
                            if (call.MethodWithInst.AggTypeSym == str && call.MethodWithInst.MethSym.Name == "Concat" && args.Count == 2)
                            {
                                return Factory(tree, exprType, "Add", args[0], args[1], info);
                            }
                            // The operator factory is used only when the method is an operator and
                            // its name maps to a factory; otherwise the call is built as a plain
                            // Call.
                            string userOp = call.MethodWithInst.MethSym.IsOperator ? TreeUserOperator(call.MethodWithInst.MethSym.Name) : null;
                            if (userOp != null)
                            {
                                // a user-defined operator is the operator's node with its method (comparisons: not lifted to null)
                                return userOp == "Convert" ? Factory(tree, exprType, userOp, args[0], TypeOf(expr.TypeSym, tree), info)
                                    : args.Count == 1 ? Factory(tree, exprType, userOp, args[0], info)
                                    : userOp.Contains("Than") || userOp.Contains("Equal") ? Factory(tree, exprType, userOp, args[0], args[1], NewConst(PT(PREDEFTYPE.BOOL), false, tree), info)
                                    : Factory(tree, exprType, userOp, args[0], args[1], info);
                            }
                            // A plain Call(instance tree, or null for a static method, method,
                            // arguments).
                            return Factory(tree, exprType, "Call", call.ObjectExpr == null ? NewConst(exprType, null, tree) : ToTree(call.ObjectExpr, exprType, tree), info, argArray);
                        }
                        // A generic method, or one that is not public, is named instead of looked
                        // up: Call(type or instance tree, name, type arguments, arguments).
                        List<EXPR> typeArgList = new List<EXPR>();
                        for (int i = 0; i < TypeArray.Size(call.MethodWithInst.TypeArguments); i++)
                        {
                            typeArgList.Add(TypeOf(call.MethodWithInst.TypeArguments[i], tree));
                        }
                        EXPRARRINIT typeArgs = TreeArray(PT(PREDEFTYPE.TYPE), typeArgList, tree);
                        EXPR name = NewConst(str, call.MethodWithInst.MethSym.Name, tree);
                        return call.ObjectExpr == null ? Factory(tree, exprType, "Call", TypeOf(call.MethodWithInst.AggTypeSym, tree), name, typeArgs, argArray)
                            : Factory(tree, exprType, "Call", ToTree(call.ObjectExpr, exprType, tree), name, typeArgs, argArray);
                    }
                case EXPRKIND.QMARK:
                    {
                        // Operand2 of the QMARK is the pair holding the two branches.
                        EXPRBINOP colon = (expr as EXPRBINOP).Operand2 as EXPRBINOP;
                        if (expr.TreeNode != null && expr.TreeNode.Op == OPERATOR.VALORDEF)
                        {
                            // a ?? b of a nullable a: HasValue of the temporary holding a
                            return Factory(tree, exprType, "Coalesce", ToTree(((expr as EXPRBINOP).Operand1 as EXPRPROP).ObjectExpr, exprType, tree), ToTree(colon.Operand2, exprType, tree));
                        }
                        // each branch keeps its conversion to the type of the whole (Condition wants both of that type)
                        Func<EXPR, EXPR> exact = e => e.Kind == EXPRKIND.CAST && e.TypeSym.IsReferenceType() ? Factory(tree, exprType, "Convert", ToTree((e as EXPRCAST).Operand, exprType, tree), TypeOf(e.TypeSym, tree)) : ToTree(e, exprType, tree);
                        // Condition(test, whenTrue, whenFalse), with each branch passed through
                        // exact so both keep the type of the whole.
                        return Factory(tree, exprType, "Condition", ToTree((expr as EXPRBINOP).Operand1, exprType, tree), exact(colon.Operand1), exact(colon.Operand2));
                    }
                case EXPRKIND.IS:
                case EXPRKIND.AS:
                    // TypeIs or TypeAs, taking the type to test from Operand2's type.
                    return Factory(tree, exprType, expr.Kind == EXPRKIND.IS ? "TypeIs" : "TypeAs", ToTree((expr as EXPRBINOP).Operand1, exprType, tree), TypeOf((expr as EXPRBINOP).Operand2.TypeSym, tree));
                // Assignments, and the SEQREV nodes bound for assigning forms, cannot appear in a
                // tree.
                case EXPRKIND.ASSG:
                case EXPRKIND.SEQREV:
                    compiler.Error(expr.TreeNode ?? tree, CSCERRID.ERR_ExprTreeContainsAssignment);
                    return NewError(tree);
                case EXPRKIND.ZEROINIT:
                    // A null literal converted to a nullable gives Constant(null, typeof(T?)). A
                    // written new T() gives New(typeof(T)). Any other zero value gives
                    // Default(typeof(T)).
                    if (expr.TreeNode != null && expr.TreeNode.Kind == NODEKIND.CONSTVAL)
                    {
                        // null converted to a nullable
                        return Factory(tree, exprType, "Constant", NewConst(obj, null, tree), TypeOf(expr.TypeSym, tree));
                    }
                    return Factory(tree, exprType, expr.TreeNode != null && expr.TreeNode.Kind == NODEKIND.NEW ? "New" : "Default", TypeOf(expr.TypeSym, tree));
                case EXPRKIND.TYPEOF:
                    // A typeof inside the lambda becomes a Constant of that typeof, typed as
                    // System.Type.
                    return Factory(tree, exprType, "Constant", expr, TypeOf(PT(PREDEFTYPE.TYPE), tree));
                case EXPRKIND.ARRINIT:
                case EXPRKIND.NEWARRAY:
                    {
                        // A one-dimensional initializer gives NewArrayInit(element type, items). A
                        // NEWARRAY gives NewArrayBounds(element type, sizes), taking its sizes
                        // from Operand1. A multi-dimensional initializer breaks to the error.
                        ARRAYSYM array = expr.TypeSym as ARRAYSYM;
                        List<EXPR> items = ListToArray(expr.Kind == EXPRKIND.ARRINIT ? (expr as EXPRARRINIT).ArgumentsExpr : (expr as EXPRBINOP).Operand1);
                        if (array.Rank != 1 && expr.Kind == EXPRKIND.ARRINIT)
                        {
                            break;
                        }
                        EXPRARRINIT elems = TreeArray(exprType, items.ConvertAll(e => ToTree(e, exprType, tree)), tree);
                        return Factory(tree, exprType, expr.Kind == EXPRKIND.ARRINIT ? "NewArrayInit" : "NewArrayBounds", TypeOf(array.ElementTypeSym, tree), elems);
                    }
                case EXPRKIND.SEQUENCE:
                    {
                        // A SEQUENCE that stores a temporary records the tree of the stored value
                        // and converts the rest of the sequence; later loads of that temporary
                        // return the recorded tree. Any other SEQUENCE is an object or collection
                        // initializer.
                        EXPRSTTMP st = (expr as EXPRBINOP).Operand1 as EXPRSTTMP;
                        if (st == null)
                        {
                            return InitializerTree(expr as EXPRBINOP, exprType, tree);
                        }
                        treeTemps[st] = ToTree(st.SourceExpr, exprType, tree);
                        return ToTree((expr as EXPRBINOP).Operand2, exprType, tree);
                    }
                case EXPRKIND.LDTMP:
                    {
                        EXPR value;
                        // A load of a temporary with no recorded store breaks to the error.
                        if (treeTemps.TryGetValue((expr as EXPRLDTMP).TmpExpr, out value))
                        {
                            return value;
                        }
                        break;
                    }
                case EXPRKIND.ARRINDEX:
                    // A rectangular array access passes its index list as an array. A single index
                    // falls through to the operator mapping, giving ArrayIndex(array, index).
                    if ((expr as EXPRBINOP).Operand2.Kind == EXPRKIND.LIST)
                    {
                        // an element of a rectangular array: ArrayIndex(array, indexes)
                        List<EXPR> indexes = ListToArray((expr as EXPRBINOP).Operand2);
                        EXPRARRINIT indexArray = TreeArray(exprType, indexes.ConvertAll(e => ToTree(e, exprType, tree)), tree);
                        return Factory(tree, exprType, "ArrayIndex", ToTree((expr as EXPRBINOP).Operand1, exprType, tree), indexArray);
                    }
                    break;
                case EXPRKIND.DBLQMARK:
                    // Coalesce(tree of the test, tree of the else value).
                    return Factory(tree, exprType, "Coalesce", ToTree((expr as EXPRDBLQMARK).TestExpr, exprType, tree), ToTree((expr as EXPRDBLQMARK).ElseExpr, exprType, tree));
                case EXPRKIND.ANONMETH:
                    {
                        // A nested lambda is removed from anonMethods, so it is not emitted as a
                        // method of its own. An expression-bodied lambda or a query output becomes
                        // a Lambda inside the tree; any other nested anonymous method breaks to
                        // the error.
                        AnonMethInfo inner = (expr as EXPRANONMETH).AnonymousMethodInfo;
                        anonMethods.Remove(inner);
                        LAMBDAEXPRNODE lambda = inner.ParseTreeNode as LAMBDAEXPRNODE;
                        if (lambda != null && (lambda.HasExpressionBody || queryOutputs.ContainsKey(lambda)))
                        {
                            return TreeLambda(inner, inner.DelegateTypeSym, exprType, tree);
                        }
                        break;
                    }
            }
            string op = TreeOperator(expr.Kind);
            EXPRBINOP bin = expr as EXPRBINOP;
            // In a checked context, arithmetic takes the checked factory: checked(a * b) gives
            // MultiplyChecked.
            if ((expr.Flags & EXPRFLAG.CHECKOVERFLOW) != 0 && (op == "Add" || op == "Subtract" || op == "Multiply" || op == "Negate"))
            {
                op += "Checked";
            }
            // Unary operators are also EXPRBINOP nodes, with a null Operand2. Any kind without a
            // factory name, or any node that is not an EXPRBINOP, is an error.
            if (op == null || bin == null)
            {
                compiler.Error(expr.TreeNode ?? tree, CSCERRID.ERR_CannotConvertToExprTree);
                return NewError(tree);
            }
            // A shift count bound as an AND whose right operand has no source node is the mask the
            // binder added. It is dropped so the tree shows the count as written: x << (n & mask)
            // gives LeftShift(x, n).
            if ((expr.Kind == EXPRKIND.LSHIFT || expr.Kind == EXPRKIND.RSHIFT) && bin.Operand2.Kind == EXPRKIND.BITAND && (bin.Operand2 as EXPRBINOP).Operand2.TreeNode == null)
            {
                // the mask of a shift count is the shift instruction's own rule, no node of the tree
                return Factory(tree, exprType, op, ToTree(bin.Operand1, exprType, tree), ToTree((bin.Operand2 as EXPRBINOP).Operand1, exprType, tree));
            }
            // A unary operator gives op(operand); a binary one gives op(left, right).
            return bin.Operand2 == null ? Factory(tree, exprType, op, ToTree(bin.Operand1, exprType, tree))
                : Factory(tree, exprType, op, ToTree(bin.Operand1, exprType, tree), ToTree(bin.Operand2, exprType, tree));
        }
    }
}
