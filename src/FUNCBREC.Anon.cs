/*
 * Binds anonymous methods and lambdas when they are converted to delegate types, then lowers them
 * into display classes and fabricated methods. Binding runs through AnonToDelegate or
 * InferAnonReturnType into BindAnonBody, which saves and restores the binder's scope, block, loop
 * labels, switch and current function; in trial mode it also cuts back every list it appended to.
 * Only functions from reporting conversions are kept in anonMethods. LowerAnonymousMethods must
 * run after the whole method body is bound: it scans those bodies and treeCaptures for captured
 * locals, builds displays, creates host methods through MakeFrame, and then rewrites and compiles
 * the method and each function body.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Anonymous methods and lambdas. An anonymous function is bound when it is converted to a
    // delegate type. After the method is checked, the functions are lowered: each scope whose
    // locals are captured gets a display class (fields for the locals, <>outer for the enclosing
    // display, <>this for this), created when the scope's block is entered; each function becomes
    // a method of the innermost display it uses, or of the class (instance when it uses this,
    // else static), and the anonymous function expression becomes a delegate creation.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// The function whose body is being bound, or null in the method's own body; NewAnonInfo
        /// records it as the new function's outer function.
        /// </summary>
        private AnonMethInfo curAnon;
        /// <summary>
        /// Functions kept by reporting conversions; trial binds truncate this list back to its
        /// saved length.
        /// </summary>
        private readonly List<AnonMethInfo> anonMethods = new List<AnonMethInfo>();
        /// <summary>
        /// Maps a local to the function that declares it; for a local with no entry, OwnerOf gives
        /// null, meaning the method itself.
        /// </summary>
        private readonly Dictionary<LOCVARSYM, AnonMethInfo> localOwner = new Dictionary<LOCVARSYM, AnonMethInfo>();
        /// <summary>
        /// One counter shared by display, body and base-helper names, incremented before use, so
        /// the first generated name ends in 1 and no two names in this binder share a suffix.
        /// </summary>
        private int fabricatedCount;

        /// <summary>
        /// The display classes made while compiling bodies; their types are created after the
        /// types that contain them (CLSDREC creates them last).
        /// </summary>
        internal readonly List<AGGSYM> FabricatedAggs = new List<AGGSYM>();

        private EXPR BindAnonymous(ANONBLOCKNODE node)
        {
            // This expression only marks the source, typed with the lambda or anonymous-method
            // pseudo-type; its body is bound later, once per target delegate, by AnonToDelegate.
            EXPRANONMETH expr = node.Kind == NODEKIND.LAMBDA ? New<EXPRLAMBDAEXPR>(EXPRKIND.LAMBDAEXPR, node, SymMgr.GetLambdaExprType())
                : New<EXPRANONMETH>(EXPRKIND.ANONMETH, node, SymMgr.GetAnonMethType());
            expr.AnonymousMethodInfo = NewAnonInfo(node);
            return expr;
        }

        /// <summary>
        /// Records the current scope and enclosing function; AnonToDelegate and InferAnonReturnType
        /// then overwrite both with the source's values, so every bind sees the scope where the
        /// function was written.
        /// </summary>
        private AnonMethInfo NewAnonInfo(BASENODE node)
        {
            AnonMethInfo info = new AnonMethInfo();
            info.ParseTreeNode = node;
            info.ScopeSym = curScope;
            info.OuterInfo = curAnon;
            return info;
        }

        /// <summary>
        /// The conversion of an anonymous function to a delegate type: the parameters must match
        /// the Invoke method's (implicitly typed lambda parameters take its types) and the body
        /// must bind with its return type. With NoError the body is bound as a trial and dropped.
        /// </summary>
        private EXPR AnonToDelegate(EXPRANONMETH src, AGGTYPESYM del, ConvFlags flags, BASENODE tree)
        {
            // In a reporting conversion every failure is reported and yields an error expression.
            // With NoError, failures return null and success returns only a WRAP of the delegate
            // type.
            bool report = (flags & ConvFlags.NoError) == 0;
            ANONBLOCKNODE node = src.AnonymousMethodInfo.ParseTreeNode as ANONBLOCKNODE;
            METHSYM invoke = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE), del.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            // A delegate type without an Invoke method gives null in both modes, and nothing is
            // reported.
            if (invoke == null)
            {
                return null;
            }
            // The delegate's type arguments are substituted, so Invoke(T) on a delegate
            // constructed with int gives the parameter list (int).
            TypeArray ps = SymMgr.SubstTypeArray(invoke.ParameterTypes, del);
            List<PARAMETERNODE> pnodes = new List<PARAMETERNODE>();
            foreach (BASENODE p in Items(node.ArgumentsNode))
            {
                pnodes.Add(p as PARAMETERNODE);
            }
            // An anonymous method written without a parameter list fits any delegate whose
            // parameters have no out modifier; it then binds with no declared parameters.
            bool noList = node.Kind == NODEKIND.ANONBLOCK && node.CloseParenIndex < 0;
            if (noList)
            {
                for (int i = 0; i < ps.Count; i++)
                {
                    if (ps[i].IsPARAMMODSYM && (ps[i] as PARAMMODSYM).IsOut)
                    {
                        return AnonError(report, tree, CSCERRID.ERR_CantConvAnonMethNoParams, new ErrArg(del));
                    }
                }
            }
            else if (pnodes.Count != ps.Count)
            {
                // A count mismatch is reported once with the written count; two parameters for a
                // one-parameter delegate give ERR_BadDelArgCount with 2.
                return AnonError(report, tree, CSCERRID.ERR_BadDelArgCount, new ErrArg(del), new ErrArg(pnodes.Count));
            }
            else
            {
                // Each mismatched parameter is reported in detail before the conversion itself.
                bool mismatch = false;
                for (int i = 0; i < ps.Count; i++)
                {
                    PARAMMODSYM mod = ps[i] as PARAMMODSYM;
                    bool isRef = (pnodes[i].Flags & NODEFLAGS.PARAM_REF) != 0, isOut = (pnodes[i].Flags & NODEFLAGS.PARAM_OUT) != 0;
                    // The written type, if any; an implicitly typed lambda parameter has no type
                    // node and takes the delegate's type.
                    TYPESYM declared = pnodes[i].TypeNode == null ? null : BindType(pnodes[i].TypeNode);
                    string keyword = isRef ? "ref" : isOut ? "out" : "";
                    // Modifiers must agree exactly. A written ref where the delegate has out, or a
                    // missing modifier, is reported by 1-based position with the delegate's
                    // modifier.
                    if (mod != null && (mod.IsOut != isOut || mod.IsRef != isRef))
                    {
                        AnonError(report, pnodes[i].NameNode, CSCERRID.ERR_BadParamRef, new ErrArg(i + 1), new ErrArg(mod.IsOut ? "out" : "ref"));
                    }
                    else if (mod == null && (isRef || isOut))
                    {
                        AnonError(report, pnodes[i].NameNode, CSCERRID.ERR_BadParamExtraRef, new ErrArg(i + 1), new ErrArg(keyword));
                    }
                    else if (declared != null && !declared.IsERRORSYM && declared != (mod == null ? ps[i] : mod.ParamTypeSym))
                    {
                        // The type message puts the modifier and a space before both types only
                        // for a modifier parameter, giving text such as "ref int" against "ref
                        // long"; otherwise both types are shown bare.
                        keyword = mod == null ? "" : keyword + " ";
                        AnonError(report, pnodes[i].NameNode, CSCERRID.ERR_BadParamType, new ErrArg(i + 1), new ErrArg(keyword), new ErrArg(declared), new ErrArg(keyword), new ErrArg(mod == null ? ps[i] : mod.ParamTypeSym));
                    }
                    else
                    {
                        // A matching parameter skips the mismatch flag; reaching any branch above
                        // sets it.
                        continue;
                    }
                    mismatch = true;
                }
                if (mismatch)
                {
                    // After the per-parameter errors, one overall conversion error names the
                    // source pseudo-type and the delegate.
                    return AnonError(report, tree, CSCERRID.ERR_CantConvAnonMethParams, new ErrArg(src.TypeSym), new ErrArg(del));
                }
            }
            // Each conversion gets a fresh info, so converting one source to several delegate
            // types binds its body once per type.
            AnonMethInfo info = NewAnonInfo(node);
            info.ScopeSym = src.AnonymousMethodInfo.ScopeSym;
            info.OuterInfo = src.AnonymousMethodInfo.OuterInfo;
            info.DelegateTypeSym = del;
            if (!BindAnonBody(info, node, pnodes, ps, SymMgr.SubstType(invoke.ReturnTypeSym, del), !report))
            {
                // A failed reporting bind has already reported its errors, so an error expression
                // is returned without another message.
                return report ? NewError(tree) : null;
            }
            if (!report)
            {
                // A successful trial yields only a placeholder of the delegate type, and its info
                // never reaches anonMethods.
                return New<EXPRWRAP>(EXPRKIND.WRAP, tree, del);
            }
            // Only reported conversions are lowered later.
            anonMethods.Add(info);
            EXPRANONMETH result = New<EXPRANONMETH>(EXPRKIND.ANONMETH, src.TreeNode, del);
            result.AnonymousMethodInfo = info;
            return result;
        }

        /// <summary>
        /// A returned value converted to the return type of the function being bound; a missing
        /// conversion is also reported as the function's (CS1662).
        /// </summary>
        private EXPR ConvertAnonReturn(EXPR value, TYPESYM ret, BASENODE tree)
        {
            // If the conversion fails, the missing conversion is reported. The function-level
            // error is added only when the value itself bound without error, so an already broken
            // value adds no second message.
            EXPR result = Convert(value, ret, ConvFlags.None, tree);
            if (result != null)
            {
                return result;
            }
            ReportNoConv(value, ret, tree, false);
            if (value.IsOK)
            {
                // Falls back to ret when the function's info has no delegate type.
                compiler.Error(tree, CSCERRID.ERR_CantConvAnonMethReturns, new ErrArg(curAnon.ParseTreeNode.Kind == NODEKIND.LAMBDA ? SymMgr.GetLambdaExprType() : SymMgr.GetAnonMethType()), new ErrArg(curAnon.DelegateTypeSym ?? ret));
            }
            return NewError(tree);
        }

        /// <summary>
        /// When not reporting, returns null and reports nothing; callers that only report a
        /// parameter mismatch ignore the result.
        /// </summary>
        private EXPR AnonError(bool report, BASENODE tree, CSCERRID id, params ErrArg[] args)
        {
            if (report)
            {
                compiler.Error(tree, id, args);
                return NewError(tree);
            }
            return null;
        }

        /// <summary>
        /// Binds the body in a parameter scope under the scope the function was written in;
        /// a trial reports nothing and leaves no symbols behind.
        /// </summary>
        private bool BindAnonBody(AnonMethInfo info, ANONBLOCKNODE node, List<PARAMETERNODE> pnodes, TypeArray ps, TYPESYM ret, bool trial)
        {
            // Every piece of binder state changed below is saved here and restored before
            // returning, so the body binds as if nested at its written scope without moving the
            // caller's position.
            SCOPESYM savedScope = curScope;
            EXPRBLOCK savedBlock = curBlock;
            LOOPLABELS savedLoop = LoopLabels;
            EXPRSWITCH savedSwitch = curSwitch;
            AnonMethInfo savedAnon = curAnon;
            // List lengths are saved so a trial can cut off whatever the body appended; errors is
            // the count a reporting bind is compared against.
            int savedLocals = userLocals.Count, savedLabels = userLabels.Count, savedAnons = anonMethods.Count, savedCaptures = treeCaptures.Count, errors = compiler.ErrorCount();
            bool suppressed = compiler.Controller.SuppressErrors;
            // The OR keeps suppression on when the caller was already suppressing; the saved value
            // is restored at the end.
            compiler.Controller.SuppressErrors |= trial;
            curScope = info.ScopeSym;
            curAnon = info;
            info.ReturnTypeSym = ret;
            info.ParameterArray = ps;
            // The parameters live in a new scope under the written scope; after a trial it is
            // detached again.
            SCOPESYM paramScope = NewScope(node, SCOPEFLAGS.NOEXIT);
            info.ParametersScopeSym = paramScope;
            curScope = paramScope;
            // Loop labels from outside the function cannot be jump targets inside it: a fresh set
            // marked InAnon replaces them when any existed, and none stays none. curSwitch is
            // cleared for the same reason.
            LoopLabels = savedLoop == null ? null : new LOOPLABELS { InAnon = true };
            curSwitch = null;
            for (int i = 0; i < pnodes.Count; i++)
            {
                // Parameters are declared with the modifier stripped; IsReferenceParameter keeps
                // the ref or out fact, which CheckCapture uses.
                TYPESYM type = ps[i].IsPARAMMODSYM ? (ps[i] as PARAMMODSYM).ParamTypeSym : ps[i];
                LOCVARSYM same = LookupLocal(pnodes[i].NameNode.Name);
                // A name already in this parameter scope is a duplicate. A name found in an
                // enclosing scope, as a transparent identifier or in a later declaration illegally
                // shadows it. A name equal to a method type parameter is also an error. The
                // parameter is declared in every case, so the body still binds.
                if (same != null && same.ParentSym == paramScope)
                {
                    compiler.Error(pnodes[i].NameNode, CSCERRID.ERR_DuplicateParamName, new ErrArg(pnodes[i].NameNode.Name));
                }
                else if (same != null || LookupTransparent(pnodes[i].NameNode.Name, pnodes[i]) != null || DeclaredLater(pnodes[i], pnodes[i].NameNode.Name))
                {
                    compiler.Error(pnodes[i].NameNode, CSCERRID.ERR_LocalIllegallyOverrides, new ErrArg(pnodes[i].NameNode.Name));
                }
                else if (IsMethodTypeVariable(pnodes[i].NameNode.Name))
                {
                    compiler.Error(pnodes[i].NameNode, CSCERRID.ERR_LocalSameNameAsTypeParam, new ErrArg(pnodes[i].NameNode.Name));
                }
                LOCVARSYM param = NewLocal(pnodes[i].NameNode.Name, type, pnodes[i]);
                param.LocSlotInfo.IsParameter = true;
                param.LocSlotInfo.IsReferenceParameter = ps[i].IsPARAMMODSYM;
                param.IsReferenced = true;
                if (ps[i].IsPARAMMODSYM && (ps[i] as PARAMMODSYM).IsOut)
                {
                    info.OutParams.Add(param);
                }
            }
            EXPRBLOCK block = New<EXPRBLOCK>(EXPRKIND.BLOCK, node, null);
            block.ScopeSym = paramScope;
            block.OwningBlockExpr = savedBlock;
            curBlock = block;
            StmtList list = new StmtList();
            // This count is taken after the parameter errors, so the missing-return error is
            // raised only when the body itself bound without errors.
            int errorCount = compiler.ErrorCount();
            LAMBDAEXPRNODE lambda = node as LAMBDAEXPRNODE;
            LETCLAUSENODE let = null;
            // Expression-bodied lambdas, and lambdas that stand for a query clause's output, bind
            // as a single expression; for the latter, let receives the clause.
            if (lambda != null && (lambda.HasExpressionBody || queryOutputs.TryGetValue(lambda, out let)))
            {
                BASENODE exprNode = lambda.ExpressionNode ?? lambda;
                // ret is null only during inference. The expression's type becomes the return
                // type, and a method group or an unconverted anonymous function, which has no
                // usable type here, is stored as an error expression.
                if (ret == null)
                {
                    EXPR e = lambda.HasExpressionBody ? BindLambdaBody(lambda) : QueryOutputBody(lambda, let);
                    info.ReturnTypeSym = e.TypeSym;
                    list.Add(NewStmtExpr(e.Kind == EXPRKIND.MEMGRP || e.TypeSym.IsANONMETHSYM || e.TypeSym.IsLAMBDAEXPRSYM ? NewError(exprNode) : e, exprNode));
                }
                else if (ret.IsVOIDSYM)
                {
                    // For a void delegate the expression must be a statement expression: x => x +
                    // 1 gives ERR_IllegalStatement, while x => f(x) binds. Query outputs skip this
                    // check.
                    EXPR e = lambda.HasExpressionBody ? BindExpr(exprNode, true) : QueryOutputBody(lambda, let);
                    if (lambda.HasExpressionBody && e.IsOK && !IsStatementExpression(exprNode))
                    {
                        compiler.Error(exprNode, CSCERRID.ERR_IllegalStatement);
                        e = NewError(exprNode);
                    }
                    // Method groups and type names go through CheckValue instead of being kept as
                    // they are.
                    list.Add(NewStmtExpr(e.Kind == EXPRKIND.MEMGRP || e.Kind == EXPRKIND.CLASS ? CheckValue(e) : e, exprNode));
                }
                else
                {
                    // For any other return type, the expression becomes a return statement whose
                    // value is converted to ret.
                    EXPRRETURN r = New<EXPRRETURN>(EXPRKIND.RETURN, exprNode, null);
                    r.CurrentScopeSym = curScope;
                    r.ObjectExpr = ConvertAnonReturn(lambda.HasExpressionBody ? BindLambdaBody(lambda) : QueryOutputBody(lambda, let), ret, exprNode);
                    list.Add(r);
                }
            }
            else if (node.BodyNode != null)
            {
                list.Add(BindBlock(node.BodyNode));
            }
            block.StatementsExpr = list.First;
            ReachabilityChecker checker = new ReachabilityChecker(compiler);
            // Reachability and gotos are resolved before the end-point test below, which reads
            // ReachableEnd.
            checker.SetReachability(block, !trial);
            RealizeAllGotos(block.StatementsExpr, checker);
            // A reachable end with a non-void return type means some path returns nothing; during
            // inference ret is null, so this is never true there.
            bool noReturn = block.ReachableEnd() && ret != null && !ret.IsVOIDSYM;
            if (noReturn && errorCount == compiler.ErrorCount())
            {
                compiler.Error(node, CSCERRID.ERR_AnonymousReturnExpected, new ErrArg(node.Kind == NODEKIND.LAMBDA ? SymMgr.GetLambdaExprType() : SymMgr.GetAnonMethType()), new ErrArg(info.DelegateTypeSym ?? ret));
            }
            info.HasReturnAsLeave = checker.HasReturnAsLeave;
            info.BodyBlockExpr = block;
            // A trial succeeds when no error expression remains and every path returns; a
            // reporting bind succeeds when no new error was counted.
            bool ok = trial ? !ContainsError(block) && !noReturn : compiler.ErrorCount() == errors;
            compiler.Controller.SuppressErrors = suppressed;
            curScope = savedScope;
            curBlock = savedBlock;
            LoopLabels = savedLoop;
            curSwitch = savedSwitch;
            curAnon = savedAnon;
            if (trial)
            {
                // Trial rollback: the parameter scope is detached and each list is cut to its
                // saved length, so a trial leaves no symbols, labels, functions or captures
                // behind.
                info.ScopeSym.RemoveFromChildList(paramScope);
                userLocals.RemoveRange(savedLocals, userLocals.Count - savedLocals);
                userLabels.RemoveRange(savedLabels, userLabels.Count - savedLabels);
                anonMethods.RemoveRange(savedAnons, anonMethods.Count - savedAnons);
                treeCaptures.RemoveRange(savedCaptures, treeCaptures.Count - savedCaptures);
            }
            return ok;
        }

        /// <summary>
        /// The return type an anonymous function has with parameter types ps: its expression's
        /// type, or the type all its return values convert to (void without any); null when it
        /// does not bind.
        /// </summary>
        private TYPESYM InferAnonReturnType(EXPRANONMETH anon, TypeArray ps)
        {
            ANONBLOCKNODE node = anon.AnonymousMethodInfo.ParseTreeNode as ANONBLOCKNODE;
            List<PARAMETERNODE> pnodes = new List<PARAMETERNODE>();
            foreach (BASENODE p in Items(node.ArgumentsNode))
            {
                pnodes.Add(p as PARAMETERNODE);
            }
            // The counts must match unless this is an anonymous method without a parameter list,
            // which fits any count.
            if (pnodes.Count != ps.Count && !(node.Kind == NODEKIND.ANONBLOCK && node.CloseParenIndex < 0))
            {
                return null;
            }
            AnonMethInfo info = NewAnonInfo(node);
            info.ScopeSym = anon.AnonymousMethodInfo.ScopeSym;
            info.OuterInfo = anon.AnonymousMethodInfo.OuterInfo;
            // This is always a trial with ret null, so an expression body sets ReturnTypeSym
            // directly.
            if (!BindAnonBody(info, node, pnodes, ps, null, true))
            {
                return null;
            }
            if (info.ReturnTypeSym != null)
            {
                return info.ReturnTypeSym;
            }
            // A block body leaves ReturnTypeSym null, and its return values are read from
            // ReturnExprList instead.
            List<EXPR> values = ListToArray(info.ReturnExprList);
            if (values.Count == 0)
            {
                return SymMgr.GetVoid();
            }
            // Picks the first value's type that every value converts to. For values of type int
            // and long, int fails (long does not convert to int) and long is returned. With no
            // common type the result is null.
            foreach (EXPR v in values)
            {
                if (values.TrueForAll(o => Convert(o, v.TypeSym, ConvFlags.NoError, null) != null))
                {
                    return v.TypeSym;
                }
            }
            return null;
        }

        /// <summary>
        /// The return type of the method a group gives for arguments of types ps (type inference).
        /// </summary>
        private TYPESYM MethodGroupReturnType(EXPRMEMGRP grp, TypeArray ps)
        {
            // Each argument is a WRAP of one parameter type, standing for a value of that type
            // during overload resolution.
            List<EXPR> args = new List<EXPR>();
            foreach (TYPESYM p in ps.List)
            {
                args.Add(New<EXPRWRAP>(EXPRKIND.WRAP, null, p));
            }
            // The object's type narrows the lookup only for an instance receiver; a base access or
            // a missing object passes null.
            MemberSet set = LookupMembers(grp.ParentTypeSym, grp.Name, TypeArray.Size(grp.TypeArguments), SYMBMASK.METHSYM, grp.ObjectExpr == null || IsBase(grp.ObjectExpr) ? null : grp.ObjectExpr.TypeSym);
            // Only a method group is resolved; any other group, or no best method, gives null.
            METHLIST best = grp.SymKind == SYMKIND.METHSYM ? ResolveOverload(null, set.Syms, args, grp.TypeArguments, grp.Name, false) : null;
            // The return type is substituted with both the class's and the method's type
            // arguments, so T M<T>(T) resolved for an int argument gives int.
            return best == null ? null : SymMgr.SubstType((best.MethPropWithInst.Sym as METHSYM).ReturnTypeSym, best.MethPropWithInst.AggTypeSym.AllTypeArguments, best.MethPropWithInst.TypeArguments);
        }

        private static bool ContainsError(EXPR expr)
        {
            if (expr == null)
            {
                return false;
            }
            bool found = expr.Kind == EXPRKIND.ERROR;
            // Walks the whole tree through ForEachChild; the mapper returns each child unchanged,
            // so the tree is only read.
            ForEachChild(expr, e => { found |= ContainsError(e); return e; }, s => { for (; s != null; s = s.NextStatement) found |= ContainsError(s); });
            return found;
        }

        /// <summary>
        /// The function (null for the method) whose body declares local.
        /// </summary>
        private AnonMethInfo OwnerOf(LOCVARSYM local)
        {
            AnonMethInfo owner;
            localOwner.TryGetValue(local, out owner);
            return owner;
        }

        /// <summary>
        /// A local of an enclosing function used in an anonymous function: ref and out parameters
        /// may not be, nor this in a struct.
        /// </summary>
        private void CheckCapture(LOCVARSYM local, BASENODE tree)
        {
            // Nothing to check in the method's own body, or for a local the current function
            // declares itself.
            if (curAnon == null || OwnerOf(local) == curAnon)
            {
                return;
            }
            // NoteCaptured runs even when one of the errors below is reported.
            NoteCaptured(local, tree);
            if (local.IsThis && parentAgg.IsStruct)
            {
                compiler.Error(tree, CSCERRID.ERR_ThisStructNotInAnonMeth);
            }
            else if (!local.IsThis && local.LocSlotInfo.IsReferenceParameter)
            {
                compiler.Error(tree, CSCERRID.ERR_AnonDelegateCantUse, new ErrArg(local.Name));
            }
        }

        //------------------------------------------------------------
        // Lowering
        //------------------------------------------------------------

        private class Display
        {
            /// <summary>
            /// One display per scope with captured locals. Agg and Type are its class. Local is the
            /// variable holding the instance in its owning function. Parent is the nearest
            /// enclosing display, reached through Outer. Owner is the function whose body holds the
            /// scope, or null for the method. This is the field holding the method's this, set only
            /// on the method's top display.
            /// </summary>
            internal SCOPESYM Scope;
            internal AGGSYM Agg;
            internal AGGTYPESYM Type;
            internal Display Parent;
            internal LOCVARSYM Local;
            internal AnonMethInfo Owner;
            internal MEMBVARSYM Outer, This;
            /// <summary>
            /// Keys are added while captures are found, with null values; EmitDisplay then creates
            /// the fields.
            /// </summary>
            internal readonly Dictionary<LOCVARSYM, MEMBVARSYM> Fields = new Dictionary<LOCVARSYM, MEMBVARSYM>();
        }

        private class Frame
        {
            /// <summary>
            /// Info is null for the method itself. Host is the display the function becomes a
            /// method of. This is the variable standing for this in that method: the display
            /// instance for a hosted function, otherwise the method's this pointer.
            /// </summary>
            internal AnonMethInfo Info;
            internal Display Host;
            internal LOCVARSYM This;
        }

        /// <summary>
        /// Keyed by the scope whose locals the display holds; cleared at each lowering.
        /// </summary>
        private readonly Dictionary<SCOPESYM, Display> displays = new Dictionary<SCOPESYM, Display>();
        /// <summary>
        /// For each function, the scopes whose displays it must reach; MakeFrame hosts the function
        /// in the deepest of them.
        /// </summary>
        private readonly Dictionary<AnonMethInfo, HashSet<SCOPESYM>> anonUses = new Dictionary<AnonMethInfo, HashSet<SCOPESYM>>();
        private readonly Dictionary<AnonMethInfo, Frame> frames = new Dictionary<AnonMethInfo, Frame>();

        /// <summary>
        /// Lowers the anonymous functions of the method whose body is block; false after errors.
        /// </summary>
        private bool LowerAnonymousMethods(EXPRBLOCK block)
        {
            // displays is cleared even when there is nothing to lower, so IsCaptured and the block
            // rewrite never see another method's displays.
            displays.Clear();
            if (anonMethods.Count == 0 && treeCaptures.Count == 0)
            {
                return true;
            }
            anonUses.Clear();
            frames.Clear();
            foreach (AnonMethInfo info in anonMethods)
            {
                anonUses[info] = new HashSet<SCOPESYM>();
            }
            // All captures are found before any display is emitted, because a display's field set
            // must be complete when EmitDisplay creates its fields.
            foreach (AnonMethInfo info in anonMethods)
            {
                FindCaptures(info.BodyBlockExpr, info);
            }
            // Locals recorded in treeCaptures get a field too, and every function between the user
            // and the local's owner must reach that display.
            foreach (TreeCapture c in treeCaptures)
            {
                LOCVARSYM local = c.Marker.LocVarSym;
                GetDisplay(local.ParentSym as SCOPESYM).Fields[local] = null;
                for (AnonMethInfo f = c.User; f != null && f != OwnerOf(local); f = f.OuterInfo)
                {
                    anonUses[f].Add(local.ParentSym as SCOPESYM);
                }
            }
            // this needs a field only when some function both uses this and uses captured scopes,
            // so it is hosted in a display. The method's top display then carries this, and every
            // function using this is made to reach that display.
            bool needThisDisplay = false;
            foreach (AnonMethInfo info in anonMethods)
            {
                needThisDisplay |= info.UsesThis && anonUses[info].Count > 0;
            }
            if (needThisDisplay)
            {
                GetDisplay(outerScope);
                anonMethods.FindAll(i => i.UsesThis).ForEach(i => anonUses[i].Add(outerScope));
            }
            // Displays are snapshotted and all classes emitted before parents are linked, because
            // a <>outer field's type is the parent's class.
            List<Display> all = new List<Display>(displays.Values);
            foreach (Display d in all)
            {
                EmitDisplay(d);
            }
            foreach (Display d in all)
            {
                // The parent is the nearest enclosing scope that has a display; the loop stops as
                // soon as one is found.
                for (SCOPESYM scope = d.Scope.ParentSym as SCOPESYM; scope != null && d.Parent == null; scope = scope.ParentSym as SCOPESYM)
                {
                    displays.TryGetValue(scope, out d.Parent);
                }
                if (d.Parent != null)
                {
                    d.Outer = NewDisplayField(d, "<>outer", d.Parent.Type);
                    // Creating d copies the parent instance into <>outer, so each function from
                    // d's owner out to the parent's owner must reach the parent's display.
                    for (AnonMethInfo f = d.Owner; f != null && f != d.Parent.Owner; f = f.OuterInfo)
                    {
                        anonUses[f].Add(d.Parent.Scope);
                    }
                }
            }
            if (needThisDisplay)
            {
                displays[outerScope].This = NewDisplayField(displays[outerScope], "<>this", thisPointer.TypeSym);
            }
            // The method rewrites with no Info and no Host, so this stays thisPointer and captured
            // locals are reached through their display locals.
            Frame methodFrame = new Frame();
            methodFrame.This = thisPointer;
            foreach (AnonMethInfo info in anonMethods)
            {
                // All frames exist before any body is rewritten, because rewriting an anonymous
                // function expression needs its target's frame and method.
                frames[info] = MakeFrame(info);
            }
            RewriteStmts(block, methodFrame);
            foreach (AnonMethInfo info in anonMethods)
            {
                Frame frame = frames[info];
                // A call of a dropped [Conditional] method as an expression body is left out, as its statement would be.
                EXPRSTMTAS only = info.BodyBlockExpr.StatementsExpr as EXPRSTMTAS;
                if (only != null && only.Expr.Kind == EXPRKIND.CALL && IsConditionalCallDropped((only.Expr as EXPRCALL).MethodWithInst.MethSym))
                {
                    info.BodyBlockExpr.StatementsExpr = null;
                }
                // Each body is rewritten in its own frame and compiled as the method MakeFrame
                // created; when EmitMethodDef returns false, compiling is skipped.
                RewriteStmts(info.BodyBlockExpr, frame);
                METHINFO mi = new METHINFO();
                mi.MethodSym = info.MethodSym;
                mi.OuterScopeSym = info.ParametersScopeSym;
                mi.HasReturnAsLeave = info.HasReturnAsLeave;
                if (compiler.Emitter.EmitMethodDef(info.MethodSym))
                {
                    compiler.IlGenRec.Compile(info.MethodSym, mi, info.BodyBlockExpr);
                }
            }
            return true;
        }

        /// <summary>
        /// Records the locals of enclosing functions (and this) that info's body uses; an
        /// enclosing function needs the same access to make the inner delegates.
        /// </summary>
        private void FindCaptures(EXPR expr, AnonMethInfo info)
        {
            if (expr == null)
            {
                return;
            }
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                    {
                        LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                        // this has no owner, so every function from info outwards is marked as
                        // using this. A local stops the walk at the function that declares it: a
                        // method local used in a lambda nested in another lambda marks both
                        // lambdas.
                        AnonMethInfo owner = local.IsThis ? null : OwnerOf(local);
                        for (AnonMethInfo f = info; f != null && f != owner; f = f.OuterInfo)
                        {
                            if (local.IsThis)
                            {
                                f.UsesThis = true;
                            }
                            else
                            {
                                anonUses[f].Add(local.ParentSym as SCOPESYM);
                                f.UsesLocals = true;
                            }
                        }
                        // The function's own locals are not captured; any other local gets a
                        // placeholder entry in its scope's display.
                        if (!local.IsThis && owner != info)
                        {
                            Display d = GetDisplay(local.ParentSym as SCOPESYM);
                            if (!d.Fields.ContainsKey(local))
                            {
                                d.Fields[local] = null;
                            }
                        }
                        return;
                    }
                // Nested functions are not entered: each is walked by its own FindCaptures call,
                // and the loop above carries its uses outwards.
                case EXPRKIND.ANONMETH:
                    return;
            }
            ForEachChild(expr, e => { FindCaptures(e, info); return e; }, st => { for (; st != null; st = st.NextStatement) FindCaptures(st, info); });
        }

        private Display GetDisplay(SCOPESYM scope)
        {
            Display d;
            if (!displays.TryGetValue(scope, out d))
            {
                d = new Display();
                d.Scope = scope;
                displays[scope] = d;
                // Owner is the innermost function whose parameter scope encloses scope, found by
                // walking up the scope chain; if none is found, Owner stays null (the method).
                for (SCOPESYM s = scope; s != null; s = s.ParentSym as SCOPESYM)
                {
                    foreach (AnonMethInfo info in anonMethods)
                    {
                        if (info.ParametersScopeSym == s)
                        {
                            d.Owner = info;
                            return d;
                        }
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// The display class of d: a private nested class of the method's class with a field per
        /// captured local and a constructor; its type is created later.
        /// </summary>
        private void EmitDisplay(Display d)
        {
            AGGDECLSYM outerDecl = parentAgg.FirstDeclSym;
            // Named with the shared counter, such as <>c__DisplayClass3, and nested in the
            // method's class.
            AGGSYM agg = SymMgr.CreateAgg("<>c__DisplayClass" + (++fabricatedCount), outerDecl);
            AGGDECLSYM decl = SymMgr.CreateAggDecl(agg, outerDecl);
            agg.AggKind = AggKindEnum.Class;
            agg.Access = ACCESS.PRIVATE;
            agg.IsSealed = true;
            agg.IsFabricated = true;
            agg.SymbolManager = SymMgr;
            SetFabricatedTypeVars(agg);
            agg.Interfaces = agg.AllInterfaces = BSYMMGR.EmptyTypeArray;
            compiler.SetBaseType(agg, PT(PREDEFTYPE.OBJECT));
            agg.AggState = AggStateEnum.Prepared;
            d.Agg = agg;
            d.Type = agg.GetThisType();
            compiler.Emitter.EmitAggregateDef(agg);
            compiler.Emitter.EmitAggregateBases(agg);
            // Iterates a copy of the keys because the loop writes values into the same dictionary;
            // a local without a name gets the field name <>t.
            foreach (LOCVARSYM local in new List<LOCVARSYM>(d.Fields.Keys))
            {
                d.Fields[local] = NewDisplayField(d, local.Name ?? "<>t", local.TypeSym);
            }
            METHSYM ctor = SymMgr.CreateGlobalSym(SYMKIND.METHSYM, compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), agg) as METHSYM;
            ctor.Access = ACCESS.INTERNAL;
            ctor.ContainingAggDeclSym = decl;
            ctor.MethodKind = MethodKindEnum.Ctor;
            ctor.TypeVariables = ctor.ParameterTypes = BSYMMGR.EmptyTypeArray;
            ctor.ReturnTypeSym = SymMgr.GetVoid();
            ctor.IsFabricated = true;
            // The durable local holds this display's instance in its owning body.
            d.Local = NewTempLocal(d.Type, TEMP_KIND.DURABLE);
            if (compiler.Emitter.EmitMethodDef(ctor))
            {
                // The constructor's only statement calls object's constructor on this, argument 0.
                LOCVARSYM self = NewTempLocal(d.Type, TEMP_KIND.SHORTLIVED);
                self.IsThis = true;
                self.LocSlotInfo.IsParameter = true;
                self.LocSlotInfo.Index = 0;
                AGGTYPESYM obj = PT(PREDEFTYPE.OBJECT);
                METHSYM objCtor = FindMember(ctor.Name, obj.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
                EXPRBLOCK body = New<EXPRBLOCK>(EXPRKIND.BLOCK, null, null);
                EXPR call = BuildCall(null, new MethWithInst(objCtor, obj, null), NewLocalExpr(self, null), null, false);
                call.Flags |= EXPRFLAG.BASECALL;
                body.StatementsExpr = NewStmtExpr(call, null);
                METHINFO mi = new METHINFO();
                mi.MethodSym = ctor;
                compiler.IlGenRec.Compile(ctor, mi, body);
            }
            // Queued so the display's type is created after the types that contain it.
            FabricatedAggs.Add(agg);
        }

        private MEMBVARSYM NewDisplayField(Display d, string name, TYPESYM type)
        {
            MEMBVARSYM field = SymMgr.CreateGlobalSym(SYMKIND.MEMBVARSYM, name, d.Agg) as MEMBVARSYM;
            field.TypeSym = type;
            field.Access = ACCESS.INTERNAL;
            field.ContainingAggDeclSym = d.Agg.FirstDeclSym;
            field.IsFabricated = field.IsAssigned = field.IsReferenced = true;
            compiler.Emitter.EmitMembVarDef(field);
            return field;
        }

        /// <summary>
        /// The method an anonymous function becomes: in the innermost display it uses, else in the
        /// class (static unless it uses this).
        /// </summary>
        private Frame MakeFrame(AnonMethInfo info)
        {
            Frame frame = new Frame();
            frame.Info = info;
            foreach (SCOPESYM scope in anonUses[info])
            {
                // Host is the display whose scope has the largest NestingOrder, i.e. the
                // innermost. A function using x of the method scope and y of a nested block goes
                // into y's display and reaches x's through <>outer.
                if (frame.Host == null || scope.NestingOrder > frame.Host.Scope.NestingOrder)
                {
                    frame.Host = displays[scope];
                }
            }
            AGGSYM hostAgg = frame.Host != null ? frame.Host.Agg : parentAgg;
            // Named <M>b__N from the method's name and the shared counter.
            METHSYM meth = SymMgr.CreateGlobalSym(SYMKIND.METHSYM, "<" + methSym.Name + ">b__" + (++fabricatedCount), hostAgg) as METHSYM;
            meth.Access = frame.Host != null ? ACCESS.INTERNAL : ACCESS.PRIVATE;
            meth.ContainingAggDeclSym = hostAgg.FirstDeclSym;
            // A function in a display is an instance method of it; otherwise it is static unless
            // it uses this.
            meth.IsStatic = frame.Host == null && !info.UsesThis;
            meth.MethodKind = MethodKindEnum.Anonymous;
            // Hosted in a display, it gets no type variables; in the method's class, it takes the
            // method's.
            meth.TypeVariables = frame.Host != null ? BSYMMGR.EmptyTypeArray : methSym.TypeVariables;
            meth.ParameterTypes = info.ParameterArray;
            meth.ReturnTypeSym = info.ReturnTypeSym;
            meth.ParseTreeNode = info.ParseTreeNode;
            meth.IsFabricated = true;
            info.MethodSym = meth;
            // Slot 0 is this for an instance method, so parameters start at 1: (a, b) in a display
            // get indices 1 and 2, and in a static method 0 and 1.
            int index = meth.IsStatic ? 0 : 1;
            for (SYM sym = info.ParametersScopeSym.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                LOCVARSYM param = sym as LOCVARSYM;
                if (param != null && param.LocSlotInfo.IsParameter)
                {
                    param.LocSlotInfo.Index = index++;
                }
            }
            if (frame.Host != null)
            {
                // In a display, this is a fresh parameter-0 local of the display type.
                frame.This = NewTempLocal(frame.Host.Type, TEMP_KIND.SHORTLIVED);
                frame.This.IsThis = true;
                frame.This.LocSlotInfo.IsParameter = true;
                frame.This.LocSlotInfo.Index = 0;
            }
            else if (!meth.IsStatic)
            {
                frame.This = thisPointer;
            }
            return frame;
        }

        /// <summary>
        /// The display instance of d as seen from frame: its local in the function that owns it,
        /// else through the host's chain of outer displays.
        /// </summary>
        private EXPR DisplayFrom(Frame frame, Display d)
        {
            // A display owned by the function being rewritten is its own local. Any other display
            // is reached from this along the <>outer links, starting at the host: two levels up
            // gives this.<>outer.<>outer.
            if (d.Owner == frame.Info)
            {
                return NewLocalExpr(d.Local, null);
            }
            EXPR expr = NewLocalExpr(frame.This, null);
            for (Display cur = frame.Host; cur != null && cur != d; cur = cur.Parent)
            {
                expr = FieldOf(expr, cur.Outer, cur.Type);
            }
            return expr;
        }

        private EXPR ThisFrom(Frame frame)
        {
            // Without a host, this is the frame's own this; with one, it is the <>this field of
            // the method's top display.
            if (frame.Host == null)
            {
                return NewLocalExpr(frame.This, null);
            }
            Display top = displays[outerScope];
            return FieldOf(DisplayFrom(frame, top), top.This, top.Type);
        }

        private EXPR FieldOf(EXPR obj, MEMBVARSYM field, AGGTYPESYM type)
        {
            EXPRFIELD expr = New<EXPRFIELD>(EXPRKIND.FIELD, obj.TreeNode, field.TypeSym);
            expr.FieldWithType = new FieldWithType(field, type);
            expr.ObjectExpr = obj;
            return expr;
        }

        /// <summary>
        /// Rewrites a statement list for frame; the declaration of a captured local becomes the
        /// assignment of its field.
        /// </summary>
        private void RewriteStmts(EXPRSTMT first, Frame frame)
        {
            for (EXPRSTMT stmt = first; stmt != null; stmt = stmt.NextStatement)
            {
                EXPRBLOCK block = stmt as EXPRBLOCK;
                Display d;
                // A captured catch variable is moved to a temporary first, so the assignment
                // inserted into the handler is itself rewritten to the display field below.
                if (stmt.Kind == EXPRKIND.HANDLER && IsCaptured((stmt as EXPRHANDLER).ParameterSym))
                {
                    SpillCatchParameter(stmt as EXPRHANDLER);
                }
                // Children are rewritten before display creation is prepended, so the creation
                // statements, already built in final form, are not rewritten again.
                ForEachChild(stmt, c => Rewrite(c, frame), s => RewriteStmts(s, frame));
                if (block != null && block.ScopeSym != null && displays.TryGetValue(block.ScopeSym, out d))
                {
                    block.StatementsExpr = DisplayCreation(d, frame, block.StatementsExpr);
                }
                EXPRDECL decl = stmt as EXPRDECL;
                // A captured local's initializer becomes an assignment to its field, placed right
                // after the now-empty declaration; stmt moves to that assignment so the loop goes
                // on after it.
                if (decl != null && decl.InitialExpr != null && IsCaptured(decl.LocVarSym))
                {
                    EXPRSTMTAS assg = New<EXPRSTMTAS>(EXPRKIND.STMTAS, decl.TreeNode, null);
                    assg.Expr = Assign(Rewrite(NewLocalExpr(decl.LocVarSym, decl.TreeNode), frame), decl.InitialExpr);
                    decl.InitialExpr = null;
                    assg.NextStatement = decl.NextStatement;
                    decl.NextStatement = assg;
                    stmt = assg;
                }
            }
        }

        /// <summary>
        /// The exception goes to a temporary; the handler's first statement assigns the variable.
        /// </summary>
        private void SpillCatchParameter(EXPRHANDLER handler)
        {
            LOCVARSYM tmp = NewTempLocal(handler.ParameterSym.TypeSym, TEMP_KIND.SHORTLIVED);
            // Prepended to the handler block; the catch itself now stores into tmp.
            EXPRSTMT assign = NewStmtExpr(Assign(NewLocalExpr(handler.ParameterSym, null), NewLocalExpr(tmp, null)), null);
            assign.NextStatement = handler.HandlerBlock.StatementsExpr;
            handler.HandlerBlock.StatementsExpr = assign;
            handler.ParameterSym = tmp;
        }

        private bool IsCaptured(LOCVARSYM local)
        {
            Display d;
            return local != null && local.ParentSym is SCOPESYM && displays.TryGetValue(local.ParentSym as SCOPESYM, out d) && d.Fields.ContainsKey(local);
        }

        /// <summary>
        /// The statements creating display d at the start of its scope's block: new, the link to
        /// the enclosing display, this, and the captured parameters' values.
        /// </summary>
        private EXPRSTMT DisplayCreation(Display d, Frame frame, EXPRSTMT rest)
        {
            StmtList list = new StmtList();
            // Calls the display's parameterless constructor as a new-object call typed as the
            // display.
            EXPR create = BuildCall(null, new MethWithInst(FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), d.Agg, SYMBMASK.METHSYM) as METHSYM, d.Type, null), null, null, false);
            create.Flags |= EXPRFLAG.NEWOBJCALL;
            create.TypeSym = d.Type;
            list.Add(NewStmtExpr(Assign(NewLocalExpr(d.Local, null), create), null));
            if (d.Outer != null)
            {
                list.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(d.Local, null), d.Outer, d.Type), DisplayFrom(frame, d.Parent)), null));
            }
            if (d.This != null)
            {
                EXPRSTMT store = NewStmtExpr(Assign(FieldOf(NewLocalExpr(d.Local, null), d.This, d.Type), NewLocalExpr(frame.This, null)), null);
                // In a constructor the top display is created before the base constructor call, so
                // the this store goes just before the last statement: [A, B, C] becomes [A, B,
                // store, C]. With fewer than two statements it is added in order.
                if (methSym.IsCtor && d.Scope == outerScope && rest != null && rest.NextStatement != null)
                {
                    // this is not initialized before the base constructor call: store it just before the body
                    EXPRSTMT before = rest;
                    while (before.NextStatement.NextStatement != null)
                    {
                        before = before.NextStatement;
                    }
                    store.NextStatement = before.NextStatement;
                    before.NextStatement = store;
                }
                else
                {
                    list.Add(store);
                }
            }
            // Captured parameters already hold their values, so each is copied into its field once
            // the display exists; captured locals get theirs at their declarations.
            foreach (KeyValuePair<LOCVARSYM, MEMBVARSYM> pair in d.Fields)
            {
                if (pair.Key.LocSlotInfo.IsParameter)
                {
                    list.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(d.Local, null), pair.Value, d.Type), NewLocalExpr(pair.Key, null)), null));
                }
            }
            list.Add(rest);
            return list.First;
        }

        private EXPR Rewrite(EXPR expr, Frame frame)
        {
            if (expr == null)
            {
                return null;
            }
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                    {
                        LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                        // Only the method's own this is replaced, and only inside a function; in
                        // the method body it stays as it is.
                        if (local.IsThis && local == thisPointer)
                        {
                            return frame.Info == null ? expr : ThisFrom(frame);
                        }
                        // A tree capture's marker is replaced by the display instance itself, and
                        // the capture's recorded type is set to the display class.
                        TreeCapture capture = treeCaptures.Find(c => c.Marker == expr);
                        if (capture != null)
                        {
                            capture.Type.SourceTypeSym = displays[local.ParentSym as SCOPESYM].Type;
                            return DisplayFrom(frame, displays[local.ParentSym as SCOPESYM]);
                        }
                        if (IsCaptured(local))
                        {
                            Display d = displays[local.ParentSym as SCOPESYM];
                            // A captured local becomes a field of its display, keeping the local's
                            // tree node.
                            EXPR field = FieldOf(DisplayFrom(frame, d), d.Fields[local], d.Type);
                            field.TreeNode = expr.TreeNode;
                            return field;
                        }
                        return expr;
                    }
                case EXPRKIND.CALL:
                case EXPRKIND.PROP:
                    ForEachChild(expr, e => Rewrite(e, frame), st => RewriteStmts(st, frame));
                    // Calls and property accesses in a hosted function go through BaseCallHelper,
                    // which changes only base calls.
                    return frame.Host != null ? BaseCallHelper(expr) : expr;
                case EXPRKIND.ANONMETH:
                    {
                        AnonMethInfo info = (expr as EXPRANONMETH).AnonymousMethodInfo;
                        Frame target = frames[info];
                        // The delegate's target is the host display instance, nothing for a static
                        // method, or this.
                        EXPR obj = target.Host != null ? DisplayFrom(frame, target.Host) : info.MethodSym.IsStatic ? null : ThisFrom(frame);
                        return NewDelegate(expr.TreeNode, info.DelegateTypeSym, new MethWithInst(info.MethodSym, target.Host != null ? target.Host.Type : parentAgg.GetThisType(), info.MethodSym.TypeVariables), obj);
                    }
            }
            ForEachChild(expr, e => Rewrite(e, frame), st => RewriteStmts(st, frame));
            return expr;
        }

        /// <summary>
        /// A base method call (or base property access) moved into a display or iterator class
        /// would call the method non-virtually on another object, which is not verifiable: it calls
        /// instead a private method made in the class, &lt;&gt;n__N(args) { return base.M(args); }.
        /// </summary>
        private EXPR BaseCallHelper(EXPR expr)
        {
            EXPRCALL call = expr as EXPRCALL;
            EXPRPROP prop = expr as EXPRPROP;
            // Left as it is: anything that is not a base call, a base constructor call, or any
            // call in a struct.
            if (call == null && prop == null || (expr.Flags & EXPRFLAG.BASECALL) == 0 || call != null && call.MethodWithInst.MethSym.IsCtor || parentAgg.IsStruct)
            {
                return expr;
            }
            if (prop != null)
            {
                // Each existing accessor of a base property is redirected to its own helper, with
                // no type variables.
                foreach (MethWithType accessor in new MethWithType[] { prop.GetMethodWithType, prop.SetMethodWithType })
                {
                    if (accessor.Sym != null)
                    {
                        accessor.Set(BaseHelper(new MethWithInst(accessor.MethSym, accessor.AggTypeSym, null), BSYMMGR.EmptyTypeArray), parentAgg.GetThisType());
                    }
                }
                prop.Flags &= ~EXPRFLAG.BASECALL;
                return prop;
            }
            // generic in the method's type parameters, which the call may use
            METHSYM helper = BaseHelper(call.MethodWithInst, methSym.TypeVariables ?? BSYMMGR.EmptyTypeArray);
            call.MethodWithInst = new MethWithInst(helper, parentAgg.GetThisType(), helper.TypeVariables);
            call.Flags &= ~EXPRFLAG.BASECALL;
            return call;
        }

        private METHSYM BaseHelper(MethWithInst mwi, TypeArray typeVars)
        {
            // Parameter and return types are substituted, so the helper's signature is concrete
            // for the base type's instantiation.
            TypeArray ps = SymMgr.SubstTypeArray(mwi.MethSym.ParameterTypes, mwi.AggTypeSym.AllTypeArguments, mwi.TypeArguments);
            TYPESYM ret = SymMgr.SubstType(mwi.MethSym.ReturnTypeSym, mwi.AggTypeSym.AllTypeArguments, mwi.TypeArguments);
            METHSYM helper = NewFabricatedMethod(parentAgg, "<>n__" + (++fabricatedCount), ret, ps, false);
            helper.Access = ACCESS.PRIVATE;
            helper.TypeVariables = typeVars;
            List<EXPR> args = new List<EXPR>();
            for (int i = 0; i < ps.Count; i++)
            {
                PARAMMODSYM mod = ps[i] as PARAMMODSYM;
                LOCVARSYM arg = NewTempLocal(mod == null ? ps[i] : mod.ParamTypeSym, TEMP_KIND.SHORTLIVED);
                arg.LocSlotInfo.IsParameter = true;
                arg.LocSlotInfo.IsReferenceParameter = mod != null;
                // Parameter i is argument i + 1 because 0 is this; ref and out parameters are
                // passed on by address.
                arg.LocSlotInfo.Index = i + 1;
                args.Add(mod == null ? NewLocalExpr(arg, null) : NewBinop(EXPRKIND.ADDR, mod, NewLocalExpr(arg, null), null, null));
            }
            EXPR inner = BuildCall(null, mwi, NewLocalExpr(NewFabricatedThis(parentAgg.GetThisType()), null), args, false);
            inner.Flags |= EXPRFLAG.BASECALL;
            // A void method becomes a call statement; otherwise the call's value is returned.
            CompileFabricated(helper, ret.IsVOIDSYM ? NewStmtExpr(inner, null) : IterReturn(inner, false, null), false);
            return helper;
        }

        /// <summary>
        /// Replaces each child expression of expr by map's result; stmts visits each child
        /// statement list.
        /// </summary>
        private static void ForEachChild(EXPR expr, Func<EXPR, EXPR> map, Action<EXPRSTMT> stmts)
        {
            // Null children stay null and are never passed to map.
            Func<EXPR, EXPR> f = e => e == null ? null : map(e);
            switch (expr.Kind)
            {
                case EXPRKIND.BLOCK: stmts((expr as EXPRBLOCK).StatementsExpr); return;
                case EXPRKIND.STMTAS: (expr as EXPRSTMTAS).Expr = f((expr as EXPRSTMTAS).Expr); return;
                case EXPRKIND.DECL: (expr as EXPRDECL).InitialExpr = f((expr as EXPRDECL).InitialExpr); return;
                case EXPRKIND.RETURN: (expr as EXPRRETURN).ObjectExpr = f((expr as EXPRRETURN).ObjectExpr); return;
                case EXPRKIND.THROW: (expr as EXPRTHROW).ObjectExpr = f((expr as EXPRTHROW).ObjectExpr); return;
                case EXPRKIND.GOTOIF: (expr as EXPRGOTOIF).ConditionExpr = f((expr as EXPRGOTOIF).ConditionExpr); return;
                case EXPRKIND.SWITCH:
                    (expr as EXPRSWITCH).ArgumentExpr = f((expr as EXPRSWITCH).ArgumentExpr);
                    stmts((expr as EXPRSWITCH).BodiesExpr);
                    return;
                case EXPRKIND.SWITCHLABEL: stmts((expr as EXPRSWITCHLABEL).StatementsExpr); return;
                case EXPRKIND.TRY:
                    // A try visits its block and then its handler list, and each handler visits
                    // its own block.
                    stmts((expr as EXPRTRY).TryBlockExpr);
                    stmts((expr as EXPRTRY).HandlersExpr);
                    return;
                case EXPRKIND.HANDLER: stmts((expr as EXPRHANDLER).HandlerBlock); return;
                case EXPRKIND.CALL: (expr as EXPRCALL).ObjectExpr = f((expr as EXPRCALL).ObjectExpr); (expr as EXPRCALL).ArgumentsExpr = f((expr as EXPRCALL).ArgumentsExpr); return;
                case EXPRKIND.FIELD: (expr as EXPRFIELD).ObjectExpr = f((expr as EXPRFIELD).ObjectExpr); return;
                case EXPRKIND.PROP: (expr as EXPRPROP).ObjectExpr = f((expr as EXPRPROP).ObjectExpr); (expr as EXPRPROP).ArgumentsExpr = f((expr as EXPRPROP).ArgumentsExpr); return;
                case EXPRKIND.EVENT: (expr as EXPREVENT).ObjectExpr = f((expr as EXPREVENT).ObjectExpr); return;
                case EXPRKIND.FUNCPTR: (expr as EXPRFUNCPTR).ObjectExpr = f((expr as EXPRFUNCPTR).ObjectExpr); return;
                case EXPRKIND.CAST: (expr as EXPRCAST).Operand = f((expr as EXPRCAST).Operand); return;
                case EXPRKIND.STTMP: (expr as EXPRSTTMP).SourceExpr = f((expr as EXPRSTTMP).SourceExpr); return;
                case EXPRKIND.ARRINIT: (expr as EXPRARRINIT).ArgumentsExpr = f((expr as EXPRARRINIT).ArgumentsExpr); return;
                case EXPRKIND.ZEROINIT: (expr as EXPRZEROINIT).Operand = f((expr as EXPRZEROINIT).Operand); return;
                case EXPRKIND.DBLQMARK:
                    (expr as EXPRDBLQMARK).TestExpr = f((expr as EXPRDBLQMARK).TestExpr);
                    (expr as EXPRDBLQMARK).ElseExpr = f((expr as EXPRDBLQMARK).ElseExpr);
                    return;
            }
            // Any kind not listed is visited as a binary operator if it is one; otherwise its
            // children are not visited.
            EXPRBINOP bin = expr as EXPRBINOP;
            if (bin != null)
            {
                bin.Operand1 = f(bin.Operand1);
                bin.Operand2 = f(bin.Operand2);
            }
        }
    }
}
