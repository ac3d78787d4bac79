/*
 * Turns a method whose body contains yield statements into a compiler-made nested class whose
 * MoveNext runs the body as a state machine. SetupIterator runs first: it checks the return type
 * and parameters and records an IterInfo. BindYield then binds each yield to a flagged RETURN, and
 * it binds nothing when that IterInfo is missing. LowerIterator later hoists locals into fields
 * and rewrites the bound body through IterStmts, IterStmt and IterExpr, which gather resume labels
 * per Region. It then compiles the constructor and each interface member through CompileFabricated
 * and gives back a new method body that only builds the iterator.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Iterators. yield return binds to a RETURN flagged LITERALCONST with a value, yield break to
    // one without. The method then becomes a nested class implementing the enumerator interfaces:
    // parameters, this and every local are fields, and MoveNext runs the body as a state machine
    // (state 0 start, k after the k-th yield, -1 running or done, -2 an enumerable not yet
    // enumerated). Resuming inside a try jumps to the try first and dispatches again inside it; a
    // finally is skipped while suspended; Dispose resumes with disposing set, which returns false
    // at once and so runs the pending finally blocks.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Only read here: while it is above zero, BindYield rejects yield return with
        /// ERR_BadYieldInTryOfCatch. Yield break is not affected.
        /// </summary>
        private int tryWithCatchDepth;

        /// <summary>
        /// Walks the parse tree of statements only, never into expressions, and returns true at the
        /// first YIELD it meets. Null and any node kind not listed give false.
        /// </summary>
        private static bool ContainsYield(BASENODE node)
        {
            if (node == null)
            {
                return false;
            }
            switch (node.Kind)
            {
                case NODEKIND.YIELD:
                    return true;
                case NODEKIND.BLOCK:
                    return ContainsYieldList((node as BLOCKNODE).StatementsNode);
                // These four kinds are all read through the LABELSTMTNODE shape and its
                // StatementNode.
                case NODEKIND.LABEL:
                case NODEKIND.CHECKED:
                case NODEKIND.UNCHECKED:
                case NODEKIND.UNSAFE:
                    return ContainsYield((node as LABELSTMTNODE).StatementNode);
                case NODEKIND.IF:
                    return ContainsYield((node as IFSTMTNODE).StatementNode) || ContainsYield((node as IFSTMTNODE).ElseNode);
                case NODEKIND.WHILE:
                case NODEKIND.DO:
                case NODEKIND.LOCK:
                    return ContainsYield((node as LOOPSTMTNODE).StatementNode);
                // These four kinds share the FORSTMTNODE shape, and only their bodies are
                // searched.
                case NODEKIND.FOR:
                case NODEKIND.FOREACH:
                case NODEKIND.USINGSTMT:
                case NODEKIND.FIXED:
                    return ContainsYield((node as FORSTMTNODE).StatementNode);
                case NODEKIND.SWITCH:
                    foreach (BASENODE c in Items((node as SWITCHSTMTNODE).CasesNode))
                    {
                        if (ContainsYieldList((c as CASENODE).StatementsNode))
                        {
                            return true;
                        }
                    }
                    return false;
                // A CATCH item is searched through its block, and any other item in the handler
                // list is searched as it is. The try block itself is searched last.
                case NODEKIND.TRY:
                    foreach (BASENODE c in Items((node as TRYSTMTNODE).CatchNode))
                    {
                        if (ContainsYield(c.Kind == NODEKIND.CATCH ? (c as CATCHNODE).BlockNode : c))
                        {
                            return true;
                        }
                    }
                    return ContainsYield((node as TRYSTMTNODE).BlockNode);
            }
            return false;
        }

        /// <summary>
        /// Follows the NextStatementNode chain, so a null first statement gives false.
        /// </summary>
        private static bool ContainsYieldList(STATEMENTNODE first)
        {
            for (STATEMENTNODE s = first; s != null; s = s.NextStatementNode)
            {
                if (ContainsYield(s))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the method an iterator: its return type gives the yield type.
        /// </summary>
        private void SetupIterator()
        {
            TYPESYM ret = methSym.ReturnTypeSym;
            // Only an aggregate type can be recognised, so any other return type leaves agg null
            // and falls to the error below.
            AGGSYM agg = ret.IsAGGTYPESYM ? ret.GetAggregate() : null;
            TYPESYM yieldType = null;
            bool isEnumerable = false, isGeneric = false;
            if (agg != null && (agg.IsPredefAgg(PREDEFTYPE.IENUMERABLE) || agg.IsPredefAgg(PREDEFTYPE.IENUMERATOR)))
            {
                // A nongeneric IEnumerable or IEnumerator yields object, whereas the generic case
                // takes the single type argument. For example, IEnumerator<string> yields string.
                yieldType = PT(PREDEFTYPE.OBJECT);
                isEnumerable = agg.IsPredefAgg(PREDEFTYPE.IENUMERABLE);
            }
            else if (agg != null && (agg.IsPredefAgg(PREDEFTYPE.G_IENUMERABLE) || agg.IsPredefAgg(PREDEFTYPE.G_IENUMERATOR)))
            {
                yieldType = (ret as AGGTYPESYM).TypeArguments[0];
                isEnumerable = agg.IsPredefAgg(PREDEFTYPE.G_IENUMERABLE);
                isGeneric = true;
            }
            // On a bad return type the yield type becomes the error type and IteratorInfo stays
            // null. BindYield then drops every yield without a further error.
            if (yieldType == null)
            {
                compiler.Error(methSym.ParseTreeNode, CSCERRID.ERR_BadIteratorReturn, new ErrArg(methSym), new ErrArg(ret));
                methInfo.YieldTypeSym = SymMgr.GetErrorSym();
                return;
            }
            // Each by-ref or out parameter (PARAMMODSYM) and each unsafe parameter type is
            // reported. The error sits on the parameter node when ParameterInfos has that index
            // and on the method otherwise. Setup still goes on, so all of them are reported.
            for (int i = 0; i < TypeArray.Size(methSym.ParameterTypes); i++)
            {
                if (methSym.ParameterTypes[i].IsPARAMMODSYM || methSym.ParameterTypes[i].IsUnsafe())
                {
                    compiler.Error(methInfo.ParameterInfos.Count > i ? methInfo.ParameterInfos[i].ParameterNode : methSym.ParseTreeNode,
                        methSym.ParameterTypes[i].IsPARAMMODSYM ? CSCERRID.ERR_BadIteratorArgType : CSCERRID.ERR_UnsafeIteratorArgType);
                }
            }
            if ((methSym.ParseTreeNode.Flags & NODEFLAGS.MOD_UNSAFE) != 0)
            {
                compiler.Error(methSym.ParseTreeNode, CSCERRID.ERR_IllegalInnerUnsafe);
            }
            methInfo.YieldTypeSym = yieldType;
            methInfo.IteratorInfo = new IterInfo();
            methInfo.IteratorInfo.IsEnumerable = isEnumerable;
            methInfo.IteratorInfo.IsGeneric = isGeneric;
        }

        private EXPRSTMT BindYield(EXPRSTMTNODE node)
        {
            // Inside an anonymous method a yield is an error. Outside an iterator it is dropped
            // without an error, since SetupIterator has already reported that case.
            if (curAnon != null || methInfo.IteratorInfo == null)
            {
                if (curAnon != null)
                {
                    compiler.Error(node, CSCERRID.ERR_YieldInAnonMeth);
                }
                return null;
            }
            // Walks the scopes outward. Any yield in a finally is an error, but in a catch only
            // yield return is, so yield break may leave a catch.
            for (SCOPESYM scope = curScope; scope != null; scope = scope.ParentSym as SCOPESYM)
            {
                if ((scope.ScopeFlags & SCOPEFLAGS.FINALLYSCOPE) != 0)
                {
                    compiler.Error(node, CSCERRID.ERR_BadYieldInFinally);
                    return null;
                }
                if ((scope.ScopeFlags & SCOPEFLAGS.CATCHSCOPE) != 0 && node.ArgumentsNode != null)
                {
                    compiler.Error(node, CSCERRID.ERR_BadYieldInCatch);
                    return null;
                }
            }
            if (node.ArgumentsNode != null && tryWithCatchDepth > 0)
            {
                compiler.Error(node, CSCERRID.ERR_BadYieldInTryOfCatch);
                return null;
            }
            // The LITERALCONST flag marks this RETURN as a yield for IterStmt. A null ObjectExpr
            // means yield break.
            EXPRRETURN ret = New<EXPRRETURN>(EXPRKIND.RETURN, node, null);
            ret.Flags |= EXPRFLAG.LITERALCONST;
            ret.CurrentScopeSym = curScope;
            if (node.ArgumentsNode != null)
            {
                // The value is converted to the yield type here. For example, yield return 1 in an
                // IEnumerable<long> iterator gets an int-to-long conversion.
                ret.ObjectExpr = MustConvert(BindRValue(node.ArgumentsNode), methInfo.YieldTypeSym, node.ArgumentsNode);
            }
            return ret;
        }

        //------------------------------------------------------------
        // Lowering
        //------------------------------------------------------------

        private class IterClass
        {
            /// <summary>
            /// The class symbol and the type that IterField and NewIterator build on.
            /// </summary>
            internal AGGSYM Agg;
            internal AGGTYPESYM Type;
            /// <summary>
            /// State, Current and Disposing always exist. This and InitialThis exist only for an
            /// instance method, and InitialThis only when the method returns an enumerable and this
            /// is a value type.
            /// </summary>
            internal MEMBVARSYM State, Current, Disposing, This, InitialThis;
            /// <summary>
            /// Maps each hoisted local or parameter to its field. IterExpr and the DECL rewrite go
            /// through this map.
            /// </summary>
            internal readonly Dictionary<LOCVARSYM, MEMBVARSYM> Fields = new Dictionary<LOCVARSYM, MEMBVARSYM>();
            /// <summary>
            /// Only parameters of an enumerable iterator are keyed here. Each maps to a second
            /// field that keeps the argument value, so GetEnumerator can start another enumerator
            /// from it.
            /// </summary>
            internal readonly Dictionary<LOCVARSYM, MEMBVARSYM> Initial = new Dictionary<LOCVARSYM, MEMBVARSYM>();
            /// <summary>
            /// Self is the receiver at slot 0 in every compiled member. Suspended is a bool temp
            /// that is set just before a yield returns from inside a try.
            /// </summary>
            internal LOCVARSYM Self, Suspended;
            internal METHSYM Ctor, MoveNext;
            internal EXPRLABEL ReturnFalse;
            /// <summary>
            /// Counts yield returns, so the k-th yield return gets state k.
            /// </summary>
            internal int States;
            /// <summary>
            /// Set by IterReturn when a return is emitted inside a try. MoveNext is then compiled
            /// with HasReturnAsLeave.
            /// </summary>
            internal bool HasLeave;
        }

        private class Region
        {
            /// <summary>
            /// True for the statements of a try or its handlers. Returns made there become leaves.
            /// </summary>
            internal bool InTry;
            /// <summary>
            /// Pairs of a state and the label that this region's dispatch jumps to for that state.
            /// </summary>
            internal readonly List<KeyValuePair<int, EXPRLABEL>> Dispatch = new List<KeyValuePair<int, EXPRLABEL>>();
        }

        /// <summary>
        /// Makes and compiles the iterator class; returns the method's new body, which creates the
        /// iterator. Null after an error.
        /// </summary>
        private EXPRBLOCK LowerIterator(EXPRBLOCK body)
        {
            IterInfo ii = methInfo.IteratorInfo;
            TYPESYM yt = methInfo.YieldTypeSym;
            AGGTYPESYM intType = PT(PREDEFTYPE.INT), boolType = PT(PREDEFTYPE.BOOL), objType = PT(PREDEFTYPE.OBJECT);
            AGGTYPESYM genEnumerable = GenericIface(PREDEFTYPE.G_IENUMERABLE, yt), genEnumerator = GenericIface(PREDEFTYPE.G_IENUMERATOR, yt);
            AGGTYPESYM enumerable = compiler.GetOptPredefTypeErr(PREDEFTYPE.IENUMERABLE, true), enumerator = compiler.GetOptPredefTypeErr(PREDEFTYPE.IENUMERATOR, true);
            AGGTYPESYM disposable = compiler.GetOptPredefTypeErr(PREDEFTYPE.IDISPOSABLE, true);
            // Gives up with null when any interface the iterator would implement is unavailable.
            if (enumerator == null || disposable == null || ii.IsGeneric && (genEnumerator == null || ii.IsEnumerable && genEnumerable == null) || ii.IsEnumerable && enumerable == null)
            {
                return null;
            }
            // Interfaces are added in a fixed order: generic enumerable, enumerable, generic
            // enumerator, enumerator, IDisposable. An IEnumerable<int> iterator gets all five,
            // while a nongeneric IEnumerator iterator gets only IEnumerator and IDisposable.
            List<TYPESYM> ifaces = new List<TYPESYM>();
            if (ii.IsEnumerable)
            {
                if (ii.IsGeneric)
                {
                    ifaces.Add(genEnumerable);
                }
                ifaces.Add(enumerable);
            }
            if (ii.IsGeneric)
            {
                ifaces.Add(genEnumerator);
            }
            ifaces.Add(enumerator);
            ifaces.Add(disposable);

            IterClass ic = new IterClass();
            // The pre-incremented shared counter keeps names distinct. For example, method Foo
            // with fabricatedCount at 0 gives "<Foo>d__1".
            ic.Agg = NewFabricatedClass("<" + methSym.Name + ">d__" + (++fabricatedCount), SymMgr.AllocParams(ifaces));
            ii.IteratorAggSym = ic.Agg;
            ic.Type = ic.Agg.GetThisType();
            ic.State = NewFabricatedField(ic.Agg, "<>1__state", intType);
            ic.Current = NewFabricatedField(ic.Agg, "<>2__current", yt);
            ic.Disposing = NewFabricatedField(ic.Agg, "<>d__disposing", boolType);
            // thisPointer is non-null only for instance methods, so static iterators carry no This
            // field.
            if (thisPointer != null)
            {
                ic.This = NewFabricatedField(ic.Agg, "<>4__this", thisPointer.TypeSym);
                // a struct's this is a value each enumerator starts from afresh, like a parameter
                ic.InitialThis = ii.IsEnumerable && thisPointer.TypeSym.IsValueType() ? NewFabricatedField(ic.Agg, "<>3__this", thisPointer.TypeSym) : null;
            }
            HoistLocals(outerScope, ic);
            // Each display without an Owner also gets a field keyed by its Local, so IterExpr
            // redirects uses of that local.
            foreach (Display d in displays.Values)
            {
                if (d.Owner == null)
                {
                    ic.Fields[d.Local] = NewFabricatedField(ic.Agg, "<>8__locals" + (++fabricatedCount), d.Type);
                }
            }

            ic.Self = NewFabricatedThis(ic.Type);
            ic.Suspended = NewTempLocal(boolType, TEMP_KIND.SHORTLIVED);
            ic.ReturnFalse = NewExprLabel();

            // constructor(int state)
            LOCVARSYM stateArg = NewTempLocal(intType, TEMP_KIND.SHORTLIVED);
            stateArg.LocSlotInfo.IsParameter = true;
            stateArg.LocSlotInfo.Index = 1;
            ic.Ctor = NewFabricatedMethod(ic.Agg, compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), SymMgr.GetVoid(), SymMgr.AllocParams(intType), false);
            ic.Ctor.MethodKind = MethodKindEnum.Ctor;
            StmtList ctorBody = new StmtList();
            METHSYM objCtor = FindMember(ic.Ctor.Name, objType.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            // The constructor calls object's constructor on Self and then stores the state
            // argument.
            EXPR baseCall = BuildCall(null, new MethWithInst(objCtor, objType, null), NewLocalExpr(ic.Self, null), null, false);
            ctorBody.Add(NewStmtExpr(baseCall, null));
            ctorBody.Add(NewStmtExpr(Assign(IterField(ic, ic.State), NewLocalExpr(stateArg, null)), null));
            CompileFabricated(ic.Ctor, ctorBody.First, false);

            // MoveNext
            ic.MoveNext = NewFabricatedMethod(ic.Agg, compiler.NameManager.GetPredefinedName(PREDEFNAME.MOVENEXT), boolType, BSYMMGR.EmptyTypeArray, true);
            StmtList move = new StmtList();
            Region top = new Region();
            // The body is lowered before the dispatch is built, because lowering is what fills
            // top.Dispatch and ic.States.
            EXPRSTMT lowered = IterStmts(body.StatementsExpr, ic, top);
            // The dispatch jumps come first. For example, after the second yield the state is 2,
            // so the next call jumps to that yield's resume label, or to the entry label of the
            // try that holds it. Any other state except 0, such as -1 or -2, returns false. A call
            // in state 0 while disposing also returns false without running the body.
            move.Add(Dispatch(ic, top));
            move.Add(NewGotoIf(NewBinop(EXPRKIND.NE, boolType, IterField(ic, ic.State), NewInt(0, null), null), ic.ReturnFalse, true, null));
            move.Add(NewGotoIf(IterField(ic, ic.Disposing), ic.ReturnFalse, true, null));
            move.Add(NewStmtExpr(Assign(IterField(ic, ic.State), NewInt(-1, null)), null));
            move.Add(lowered);
            // Running off the end of the body falls into this label and returns false. The state
            // is left at -1.
            move.Add(ic.ReturnFalse);
            move.Add(IterReturn(NewBool(false, null), false, ic));
            // Returns made inside tries must be emitted as leaves, so HasLeave goes with MoveNext.
            CompileFabricated(ic.MoveNext, move.First, ic.HasLeave);

            // Current, Reset, Dispose
            if (ii.IsGeneric)
            {
                ImplementIface(ic, genEnumerator, PREDEFNAME.CURRENT, true, IterReturn(IterField(ic, ic.Current), false, ic));
            }
            // The nongeneric Current converts the stored value to object, which boxes it when the
            // yield type is a value type.
            ImplementIface(ic, enumerator, PREDEFNAME.CURRENT, true, IterReturn(Convert(IterField(ic, ic.Current), objType, ConvFlags.None, null), false, ic));
            // Reset throws NotSupportedException when that type can be found. Otherwise no Reset
            // is made.
            AGGTYPESYM notSupported = compiler.GetOptPredefTypeErr(PREDEFTYPE.NOTSUPPORTEDEXCEPTION, true);
            if (notSupported != null)
            {
                EXPRTHROW th = New<EXPRTHROW>(EXPRKIND.THROW, null, null);
                th.ObjectExpr = BindNewObject(null, notSupported, new List<EXPR>());
                ImplementIface(ic, enumerator, PREDEFNAME.RESET, false, th);
            }
            // Dispose sets Disposing and then calls MoveNext. From a suspended state, the resume
            // check returns false inside the try. In state 0 or after completion, the checks at
            // the top of MoveNext return false before any of the body runs.
            StmtList dispose = new StmtList();
            dispose.Add(NewStmtExpr(Assign(IterField(ic, ic.Disposing), NewBool(true, null)), null));
            dispose.Add(NewStmtExpr(BuildCall(null, new MethWithInst(ic.MoveNext, ic.Type, null), NewLocalExpr(ic.Self, null), null, false), null));
            ImplementIface(ic, disposable, PREDEFNAME.DISPOSE, false, dispose.First);

            // GetEnumerator
            if (ii.IsEnumerable)
            {
                StmtList get = new StmtList();
                EXPRLABEL fresh = NewExprLabel();
                // An enumerable created in state -2 hands out itself the first time it is asked,
                // moving to state 0. Any later call, or a call after the state has moved, builds a
                // fresh enumerator in state 0.
                get.Add(NewGotoIf(NewBinop(EXPRKIND.NE, boolType, IterField(ic, ic.State), NewInt(-2, null), null), fresh, true, null));
                get.Add(NewStmtExpr(Assign(IterField(ic, ic.State), NewInt(0, null)), null));
                get.Add(IterReturn(NewLocalExpr(ic.Self, null), false, ic));
                get.Add(fresh);
                LOCVARSYM copy = NewTempLocal(ic.Type, TEMP_KIND.SHORTLIVED);
                get.Add(NewStmtExpr(Assign(NewLocalExpr(copy, null), NewIterator(ic, 0)), null));
                if (ic.This != null)
                {
                    // The copy starts from InitialThis when there is one, and from This otherwise.
                    // Each parameter is copied from its Initial field, so the copy sees the
                    // original arguments even when the body has changed its own parameter fields.
                    get.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(copy, null), ic.This, ic.Type), IterField(ic, ic.InitialThis ?? ic.This)), null));
                }
                foreach (KeyValuePair<LOCVARSYM, MEMBVARSYM> pair in ic.Initial)
                {
                    get.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(copy, null), ic.Fields[pair.Key], ic.Type), IterField(ic, pair.Value)), null));
                }
                get.Add(IterReturn(NewLocalExpr(copy, null), false, ic));
                // The generic GetEnumerator holds the body, and the nongeneric one just calls it
                // on Self. Without generics the nongeneric one holds the body.
                METHSYM getEnum = ImplementIface(ic, ii.IsGeneric ? genEnumerable : enumerable, PREDEFNAME.GETENUMERATOR, false, get.First);
                if (ii.IsGeneric && getEnum != null)
                {
                    ImplementIface(ic, enumerable, PREDEFNAME.GETENUMERATOR, false,
                        IterReturn(BuildCall(null, new MethWithInst(getEnum, ic.Type, null), NewLocalExpr(ic.Self, null), null, false), false, ic));
                }
            }
            FabricatedAggs.Add(ic.Agg);

            // the method: create the iterator with this and the parameters
            EXPRBLOCK result = New<EXPRBLOCK>(EXPRKIND.BLOCK, body.TreeNode, null);
            result.ScopeSym = outerScope;
            StmtList create = new StmtList();
            LOCVARSYM iter = NewTempLocal(ic.Type, TEMP_KIND.SHORTLIVED);
            // An enumerable starts in state -2 so that its first GetEnumerator can reuse it, and
            // an enumerator starts ready in state 0.
            create.Add(NewStmtExpr(Assign(NewLocalExpr(iter, null), NewIterator(ic, ii.IsEnumerable ? -2 : 0)), null));
            if (ic.This != null)
            {
                create.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(iter, null), ic.This, ic.Type), NewLocalExpr(thisPointer, null)), null));
                if (ic.InitialThis != null)
                {
                    create.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(iter, null), ic.InitialThis, ic.Type), NewLocalExpr(thisPointer, null)), null));
                }
            }
            // Hoisted parameters are copied into their fields and, for an enumerable, into their
            // Initial fields as well. Hoisted non-parameter locals get no store here, since the
            // lowered body assigns them.
            foreach (KeyValuePair<LOCVARSYM, MEMBVARSYM> pair in ic.Fields)
            {
                MEMBVARSYM initial;
                if (pair.Key.LocSlotInfo.IsParameter)
                {
                    create.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(iter, null), pair.Value, ic.Type), NewLocalExpr(pair.Key, null)), null));
                }
                if (ic.Initial.TryGetValue(pair.Key, out initial))
                {
                    create.Add(NewStmtExpr(Assign(FieldOf(NewLocalExpr(iter, null), initial, ic.Type), NewLocalExpr(pair.Key, null)), null));
                }
            }
            EXPRRETURN ret = New<EXPRRETURN>(EXPRKIND.RETURN, null, null);
            // The iterator is returned converted to the declared return type of the method.
            ret.ObjectExpr = Convert(NewLocalExpr(iter, null), methSym.ReturnTypeSym, ConvFlags.None, null);
            create.Add(ret);
            result.StatementsExpr = create.First;
            return result;
        }

        /// <summary>
        /// Gives null when the predefined type is missing. Otherwise it gives the instance with one
        /// type argument, for example IEnumerator&lt;int&gt;.
        /// </summary>
        private AGGTYPESYM GenericIface(PREDEFTYPE pt, TYPESYM arg)
        {
            AGGSYM agg = compiler.GetOptPredefAgg(pt, true);
            return agg == null ? null : SymMgr.GetInstAgg(agg, SymMgr.AllocParams(arg));
        }

        /// <summary>
        /// Recurses through child scopes, skipping anonymous blocks. Each field name ends with the
        /// map's count before insertion, so two locals named i in different scopes get names such
        /// as "&lt;i&gt;5__0" and "&lt;i&gt;5__3".
        /// </summary>
        private void HoistLocals(SCOPESYM scope, IterClass ic)
        {
            for (SYM sym = scope.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                LOCVARSYM local = sym as LOCVARSYM;
                // the parameters of anonymous functions (delegates or expression trees) are not hoisted
                if (sym.IsSCOPESYM && !((sym as SCOPESYM).TreeNode is ANONBLOCKNODE))
                {
                    HoistLocals(sym as SCOPESYM, ic);
                }
                // (a temporary parameter belongs to a method made for a base call)
                else if (local != null && !local.IsThis && !local.IsConst && (!IsCaptured(local) || local.LocSlotInfo.IsParameter) && !(local.LocSlotInfo.IsParameter && local.LocSlotInfo.IsTemporary))
                {
                    ic.Fields[local] = NewFabricatedField(ic.Agg, "<" + (local.Name ?? "t") + ">5__" + ic.Fields.Count, local.TypeSym);
                    if (local.LocSlotInfo.IsParameter && methInfo.IteratorInfo.IsEnumerable)
                    {
                        ic.Initial[local] = NewFabricatedField(ic.Agg, "<>3__" + local.Name, local.TypeSym);
                    }
                }
            }
        }

        /// <summary>
        /// Every member body reaches the iterator's fields through the same Self local at slot 0.
        /// </summary>
        private EXPR IterField(IterClass ic, MEMBVARSYM field)
        {
            return FieldOf(NewLocalExpr(ic.Self, null), field, ic.Type);
        }

        private EXPR NewIterator(IterClass ic, int state)
        {
            // A constructor call with no object, flagged NEWOBJCALL and typed as the class, acts
            // as a new-object expression that passes the starting state.
            EXPR call = BuildCall(null, new MethWithInst(ic.Ctor, ic.Type, null), null, new List<EXPR> { NewInt(state, null) }, false);
            call.Flags |= EXPRFLAG.NEWOBJCALL;
            call.TypeSym = ic.Type;
            return call;
        }

        private EXPRSTMT IterReturn(EXPR value, bool inTry, IterClass ic)
        {
            EXPRRETURN ret = New<EXPRRETURN>(EXPRKIND.RETURN, null, null);
            ret.ObjectExpr = value;
            // A return inside a try is flagged to be emitted as a leave, and HasLeave is recorded
            // for CompileFabricated.
            if (inTry)
            {
                ret.Flags |= EXPRFLAG.CTOR | EXPRFLAG.ASFINALLYLEAVE;
                ic.HasLeave = true;
            }
            return ret;
        }

        /// <summary>
        /// Jumps to the resume label of each state the region dispatches.
        /// </summary>
        private EXPRSTMT Dispatch(IterClass ic, Region region)
        {
            // Adds one conditional goto per pair, in the order the pairs were gathered. For
            // example, (1, L1) and (3, E) give "if state == 1 goto L1" followed by "if state == 3
            // goto E".
            StmtList list = new StmtList();
            foreach (KeyValuePair<int, EXPRLABEL> pair in region.Dispatch)
            {
                list.Add(NewGotoIf(NewBinop(EXPRKIND.EQ, PT(PREDEFTYPE.BOOL), IterField(ic, ic.State), NewInt(pair.Key, null), null), pair.Value, true, null));
            }
            return list.First;
        }

        /// <summary>
        /// The statement list rewritten for MoveNext: locals and this become fields, yields
        /// become suspensions with their resume labels, tries get their inner dispatch.
        /// </summary>
        private EXPRSTMT IterStmts(EXPRSTMT first, IterClass ic, Region region)
        {
            StmtList list = new StmtList();
            for (EXPRSTMT stmt = first; stmt != null;)
            {
                // Each statement is unlinked before it is rewritten, because IterStmt may hand
                // back a chain of several statements that is appended in its place.
                EXPRSTMT next = stmt.NextStatement;
                stmt.NextStatement = null;
                list.Add(IterStmt(stmt, ic, region));
                stmt = next;
            }
            return list.First;
        }

        private EXPRSTMT IterStmt(EXPRSTMT stmt, IterClass ic, Region region)
        {
            switch (stmt.Kind)
            {
                case EXPRKIND.BLOCK:
                    (stmt as EXPRBLOCK).StatementsExpr = IterStmts((stmt as EXPRBLOCK).StatementsExpr, ic, region);
                    return stmt;
                case EXPRKIND.SWITCHLABEL:
                    (stmt as EXPRSWITCHLABEL).StatementsExpr = IterStmts((stmt as EXPRSWITCHLABEL).StatementsExpr, ic, region);
                    return stmt;
                case EXPRKIND.SWITCH:
                    {
                        EXPRSWITCH sw = stmt as EXPRSWITCH;
                        sw.ArgumentExpr = IterExpr(sw.ArgumentExpr, ic);
                        sw.BodiesExpr = IterStmts(sw.BodiesExpr, ic, region) as EXPRSWITCHLABEL;
                        return stmt;
                    }
                case EXPRKIND.HANDLER:
                    // A catch parameter that was hoisted into a field is handed to
                    // SpillCatchParameter before the handler body is rewritten.
                    if ((stmt as EXPRHANDLER).ParameterSym != null && ic.Fields.ContainsKey((stmt as EXPRHANDLER).ParameterSym))
                    {
                        SpillCatchParameter(stmt as EXPRHANDLER);
                    }
                    (stmt as EXPRHANDLER).HandlerBlock.StatementsExpr = IterStmts((stmt as EXPRHANDLER).HandlerBlock.StatementsExpr, ic, region);
                    return stmt;
                case EXPRKIND.TRY:
                    {
                        EXPRTRY tr = stmt as EXPRTRY;
                        // The try body and the handlers each get a region marked InTry so their
                        // returns become leaves. BindYield forbids yield return in catch and
                        // finally, so the handlers' region gathers no states.
                        Region inner = new Region();
                        inner.InTry = true;
                        tr.TryBlockExpr.StatementsExpr = IterStmts(tr.TryBlockExpr.StatementsExpr, ic, inner);
                        Region handlers = new Region();
                        handlers.InTry = true;
                        tr.HandlersExpr = IterStmts(tr.HandlersExpr, ic, handlers);
                        // A try with no yield return inside stays as it is.
                        if (inner.Dispatch.Count == 0)
                        {
                            return stmt;
                        }
                        // Control cannot jump into a try from outside, so every state inside this
                        // try is sent by the enclosing region to one entry label just before the
                        // try. The try's own dispatch then picks the resume label. For example,
                        // states 2 and 3 inside the try give the outer pairs (2, entry) and (3,
                        // entry) and the inner pairs (2, L2) and (3, L3).
                        EXPRLABEL entry = NewExprLabel();
                        foreach (KeyValuePair<int, EXPRLABEL> pair in inner.Dispatch)
                        {
                            region.Dispatch.Add(new KeyValuePair<int, EXPRLABEL>(pair.Key, entry));
                        }
                        StmtList body = new StmtList();
                        body.Add(Dispatch(ic, inner));
                        body.Add(tr.TryBlockExpr.StatementsExpr);
                        tr.TryBlockExpr.StatementsExpr = body.First;
                        // For a try flagged LITERALCONST the handlers are a single block. That
                        // block is wrapped so it jumps to its end while Suspended is true.
                        if ((tr.Flags & EXPRFLAG.LITERALCONST) != 0)
                        {
                            EXPRBLOCK fin = tr.HandlersExpr as EXPRBLOCK;
                            StmtList guarded = new StmtList();
                            EXPRLABEL skip = NewExprLabel();
                            guarded.Add(NewGotoIf(NewLocalExpr(ic.Suspended, null), skip, true, null));
                            guarded.Add(fin.StatementsExpr);
                            guarded.Add(skip);
                            fin.StatementsExpr = guarded.First;
                        }
                        StmtList result = new StmtList();
                        result.Add(entry);
                        result.Add(stmt);
                        return result.First;
                    }
                case EXPRKIND.RETURN:
                    {
                        EXPRRETURN ret = stmt as EXPRRETURN;
                        // A yield break becomes return false, and inside a try it becomes a leave.
                        if (ret.ObjectExpr == null)
                        {
                            return IterReturn(NewBool(false, null), region.InTry, ic);
                        }
                        // Each yield return stores Current and its state number, marks Suspended
                        // inside a try, and returns true. On resume it sets the state to -1 and
                        // carries on unless Disposing is set, in which case it returns false. For
                        // example, the third yield return uses state 3.
                        int state = ++ic.States;
                        EXPRLABEL resume = NewExprLabel(), cont = NewExprLabel();
                        region.Dispatch.Add(new KeyValuePair<int, EXPRLABEL>(state, resume));
                        StmtList list = new StmtList();
                        list.Add(NewStmtExpr(Assign(IterField(ic, ic.Current), IterExpr(ret.ObjectExpr, ic)), ret.TreeNode));
                        list.Add(NewStmtExpr(Assign(IterField(ic, ic.State), NewInt(state, null)), null));
                        if (region.InTry)
                        {
                            list.Add(NewStmtExpr(Assign(NewLocalExpr(ic.Suspended, null), NewBool(true, null)), null));
                        }
                        list.Add(IterReturn(NewBool(true, null), region.InTry, ic));
                        list.Add(resume);
                        list.Add(NewStmtExpr(Assign(IterField(ic, ic.State), NewInt(-1, null)), null));
                        list.Add(NewGotoIf(IterField(ic, ic.Disposing), cont, false, null));
                        list.Add(IterReturn(NewBool(false, null), region.InTry, ic));
                        list.Add(cont);
                        return list.First;
                    }
                case EXPRKIND.DECL:
                    {
                        EXPRDECL decl = stmt as EXPRDECL;
                        MEMBVARSYM field;
                        // A hoisted local declared with an initializer becomes an assignment to
                        // its field. A declaration without an initializer becomes a no-op because
                        // its field already exists.
                        if (decl.InitialExpr == null || !ic.Fields.TryGetValue(decl.LocVarSym, out field))
                        {
                            return New<EXPRNOOP>(EXPRKIND.NOOP, decl.TreeNode, null);
                        }
                        return NewStmtExpr(Assign(IterField(ic, field), IterExpr(decl.InitialExpr, ic)), decl.TreeNode);
                    }
            }
            // For every other statement only its child expressions are rewritten.
            ForEachChild(stmt, e => IterExpr(e, ic), s => { });
            return stmt;
        }

        private EXPR IterExpr(EXPR expr, IterClass ic)
        {
            if (expr == null)
            {
                return null;
            }
            // this is read from the This field, and hoisted locals are read from their fields.
            // Other locals, such as temporaries, stay as they are.
            if (expr.Kind == EXPRKIND.LOCAL)
            {
                LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                MEMBVARSYM field;
                if (local == thisPointer)
                {
                    return IterField(ic, ic.This);
                }
                return ic.Fields.TryGetValue(local, out field) ? IterField(ic, field) : expr;
            }
            // Children are rewritten before BaseCallHelper is applied to the node.
            ForEachChild(expr, e => IterExpr(e, ic), s => { });
            return BaseCallHelper(expr);
        }

        /// <summary>
        /// The implementation of iface's method name (or of its property name's getter)
        /// with body; returns the method.
        /// </summary>
        private METHSYM ImplementIface(IterClass ic, AGGTYPESYM iface, PREDEFNAME name, bool isProperty, EXPRSTMT body)
        {
            // The interface is prepared first so its members can be looked up. A property is
            // implemented through its getter.
            compiler.EnsureState(iface, AggStateEnum.Prepared);
            string text = compiler.NameManager.GetPredefinedName(name);
            METHSYM slot = isProperty ? (FindMember(text, iface.GetAggregate(), SYMBMASK.PROPSYM) as PROPSYM)?.GetMethodSym
                : FindMember(text, iface.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            // A missing member is reported on the iterator method, and null is returned.
            // LowerIterator treats a null from GetEnumerator by skipping the nongeneric forwarder.
            if (slot == null)
            {
                compiler.Error(methSym.ParseTreeNode, CSCERRID.ERR_MissingPredefinedMember, new ErrArg(iface), new ErrArg(text));
                return null;
            }
            // The return type is substituted with the interface's type arguments. For example, the
            // getter for IEnumerator<int>.Current returns int.
            METHSYM meth = NewFabricatedMethod(ic.Agg, slot.Name, SymMgr.SubstType(slot.ReturnTypeSym, iface), BSYMMGR.EmptyTypeArray, true);
            CompileFabricated(meth, body, false);
            return meth;
        }

        private AGGSYM NewFabricatedClass(string name, TypeArray ifaces)
        {
            // The class is nested in the containing type's first declaration as a private sealed
            // class deriving from object. It is marked Prepared and has its definition and bases
            // emitted at once.
            AGGDECLSYM outerDecl = parentAgg.FirstDeclSym;
            AGGSYM agg = SymMgr.CreateAgg(name, outerDecl);
            SymMgr.CreateAggDecl(agg, outerDecl);
            agg.AggKind = AggKindEnum.Class;
            agg.Access = ACCESS.PRIVATE;
            agg.IsSealed = true;
            agg.IsFabricated = true;
            SetFabricatedTypeVars(agg);
            agg.Interfaces = agg.AllInterfaces = ifaces;
            compiler.SetBaseType(agg, PT(PREDEFTYPE.OBJECT));
            agg.AggState = AggStateEnum.Prepared;
            compiler.Emitter.EmitAggregateDef(agg);
            compiler.Emitter.EmitAggregateBases(agg);
            return agg;
        }

        /// <summary>
        /// A class made for the method takes its type parameters (SymUtil maps them to the class's).
        /// </summary>
        private void SetFabricatedTypeVars(AGGSYM agg)
        {
            // The method's type parameters become the class's own, placed after the containing
            // type's. For example, M<U> in C<T> gives AllTypeVariables [T, U].
            agg.TypeVariables = methSym.TypeVariables ?? BSYMMGR.EmptyTypeArray;
            agg.AllTypeVariables = SymMgr.ConcatParams(parentAgg.AllTypeVariables ?? BSYMMGR.EmptyTypeArray, agg.TypeVariables);
        }

        private MEMBVARSYM NewFabricatedField(AGGSYM agg, string name, TYPESYM type)
        {
            // Each field is internal and emitted as soon as it is made, so every field exists
            // before any member body is compiled.
            MEMBVARSYM field = SymMgr.CreateGlobalSym(SYMKIND.MEMBVARSYM, name, agg) as MEMBVARSYM;
            field.TypeSym = type;
            field.Access = ACCESS.INTERNAL;
            field.ContainingAggDeclSym = agg.FirstDeclSym;
            field.IsFabricated = field.IsAssigned = field.IsReferenced = true;
            compiler.Emitter.EmitMembVarDef(field);
            return field;
        }

        /// <summary>
        /// A method FUNCBREC makes; an interface implementation (isImpl) is public, virtual and
        /// final, and implements the interface method of its name and signature.
        /// </summary>
        private METHSYM NewFabricatedMethod(AGGSYM agg, string name, TYPESYM ret, TypeArray ps, bool isImpl)
        {
            // An implementation is public and metadata-virtual, and any other method is internal.
            // Neither has type variables, and nothing is emitted until CompileFabricated.
            METHSYM meth = SymMgr.CreateGlobalSym(SYMKIND.METHSYM, name, agg) as METHSYM;
            meth.Access = isImpl ? ACCESS.PUBLIC : ACCESS.INTERNAL;
            meth.ContainingAggDeclSym = agg.FirstDeclSym;
            meth.TypeVariables = BSYMMGR.EmptyTypeArray;
            meth.ParameterTypes = ps;
            meth.ReturnTypeSym = ret;
            meth.IsFabricated = true;
            meth.IsMetadataVirtual = isImpl;
            return meth;
        }

        private LOCVARSYM NewFabricatedThis(AGGTYPESYM type)
        {
            // A temp flagged as this at parameter slot 0, used as the receiver in all the
            // iterator's members.
            LOCVARSYM self = NewTempLocal(type, TEMP_KIND.SHORTLIVED);
            self.IsThis = true;
            self.LocSlotInfo.IsParameter = true;
            self.LocSlotInfo.Index = 0;
            return self;
        }

        private void CompileFabricated(METHSYM meth, EXPRSTMT body, bool hasLeave)
        {
            // When the definition is not emitted, the body is not compiled either.
            if (!compiler.Emitter.EmitMethodDef(meth))
            {
                return;
            }
            EXPRBLOCK block = New<EXPRBLOCK>(EXPRKIND.BLOCK, null, null);
            block.StatementsExpr = body;
            // Each member gets a fresh METHINFO in which only the method and HasReturnAsLeave are
            // set.
            METHINFO mi = new METHINFO();
            mi.MethodSym = meth;
            mi.HasReturnAsLeave = hasLeave;
            compiler.IlGenRec.Compile(meth, mi, block);
        }
    }
}
