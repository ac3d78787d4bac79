/*
 * Supplies helper types for binding method bodies: a callback adapter that does nothing, a
 * forwarder that passes each callback to an optional target, save-and-restore holders for loop
 * labels and the checked context, records for candidate methods, anonymous methods and arguments,
 * and static utilities. ReachabilityChecker holds the main logic. SetReachability clears old marks
 * and links every statement to its parent, then marks reachable statements by walking sibling
 * chains and a stack of pending labels, then optionally warns at the start of each unreachable
 * run. RealizeGoto resolves a goto's label and caches in the goto's flags whether the jump is
 * blocked.
 */
using System.Collections.Generic;
using System.Text;

namespace Pelnorex
{
    /// <summary>
    /// Callback shape that takes a bound binary operator expression and returns nothing.
    /// </summary>
    internal delegate void BINOPFULLFUNC(EXPRBINOP expr);
    /// <summary>
    /// Callback shape that maps one expression to an expression.
    /// </summary>
    internal delegate EXPR EXPRFUNC(EXPR expr);

    /*
     * CCompileCallbackAdapter
     * 
     * Default implementation of a COMPILER callback. Not surprisingly, this
     * one calls nothing on any other object.
     */
    internal class CCompileCallbackAdapter : ICompileCallback
    {
        /// <summary>
        /// Every member is virtual, so a subclass can override some callbacks and keep these no-op
        /// or false answers for the rest.
        /// </summary>
        public virtual bool IsStartStatementNode(BASENODE node) { return false; }
        public virtual bool IsEndStatementNode(BASENODE node) { return false; }
        public virtual void DelimCreated(EXPRDELIM delim) { }
        public virtual void StartPostBinding(EXPRBLOCK block) { }
        public virtual void ProcessExpression(EXPR expr, BitSet bset) { }
        public virtual void EndPostBinding(EXPRBLOCK block) { }
        public virtual void ResolvedUsingNode(NSDECLSYM nsDeclSym, USINGNODE usingNode, SYM sym) { }
        public virtual void BoundToUsing(NSDECLSYM nsDeclSym, SYM sym) { }
        /// <summary>
        /// Reports false, in line with the empty name-simplification handlers below.
        /// </summary>
        public virtual bool CheckForNameSimplification() { return false; }
        public virtual void CanSimplifyName(CSourceData data, BINOPNODE node) { }
        public virtual void CanSimplifyNameToPredefinedType(CSourceData pData, BASENODE node, TYPESYM typeSym) { }
    }

    /*
     * CCompileCallbackForward
     * 
     * Convenient implementation of ICompileCallback that forwards everything
     * to the specified target callback.
     */
    internal class CCompileCallbackForward : ICompileCallback
    {
        /// <summary>
        /// Target of every forwarded call; while it is null each void callback does nothing and
        /// each bool callback answers false.
        /// </summary>
        protected ICompileCallback bindCallback;

        /// <summary>
        /// Starts with no target, so a new forwarder is inert until Init is called.
        /// </summary>
        internal CCompileCallbackForward()
        {
            Reset();
        }

        internal void Reset()
        {
            bindCallback = null;
        }

        /// <summary>
        /// Replaces any previous target; passing null turns forwarding off just as Reset does.
        /// </summary>
        internal void Init(ICompileCallback bindCallback)
        {
            this.bindCallback = bindCallback;
        }

        internal bool IsForwarding()
        {
            return bindCallback != null;
        }

        internal ICompileCallback GetTarget()
        {
            return bindCallback;
        }

        /// <summary>
        /// True exactly when a target is set, whatever that target would itself answer.
        /// </summary>
        internal bool ForcePostBind()
        {
            return IsForwarding();
        }

        public bool IsStartStatementNode(BASENODE node)
        {
            // The && short-circuit keeps the target from being called when none is set.
            return bindCallback != null && bindCallback.IsStartStatementNode(node);
        }

        public bool IsEndStatementNode(BASENODE node)
        {
            return bindCallback != null && bindCallback.IsEndStatementNode(node);
        }

        public void DelimCreated(EXPRDELIM delim)
        {
            if (bindCallback != null)
            {
                bindCallback.DelimCreated(delim);
            }
        }

        public void StartPostBinding(EXPRBLOCK block)
        {
            if (bindCallback != null)
            {
                bindCallback.StartPostBinding(block);
            }
        }

        public void ProcessExpression(EXPR expr, BitSet bset)
        {
            if (bindCallback != null)
            {
                bindCallback.ProcessExpression(expr, bset);
            }
        }

        public void EndPostBinding(EXPRBLOCK block)
        {
            if (bindCallback != null)
            {
                bindCallback.EndPostBinding(block);
            }
        }

        public void ResolvedUsingNode(NSDECLSYM nsDeclSym, USINGNODE pUsing, SYM sym)
        {
            if (bindCallback != null)
            {
                bindCallback.ResolvedUsingNode(nsDeclSym, pUsing, sym);
            }
        }

        public void BoundToUsing(NSDECLSYM nsDeclSym, SYM sym)
        {
            if (bindCallback != null)
            {
                bindCallback.BoundToUsing(nsDeclSym, sym);
            }
        }

        public bool CheckForNameSimplification()
        {
            return bindCallback != null && bindCallback.CheckForNameSimplification();
        }

        public void CanSimplifyName(CSourceData data, BINOPNODE node)
        {
            if (bindCallback != null)
            {
                bindCallback.CanSimplifyName(data, node);
            }
        }

        public void CanSimplifyNameToPredefinedType(CSourceData data, BASENODE node, TYPESYM pType)
        {
            if (bindCallback != null)
            {
                bindCallback.CanSimplifyNameToPredefinedType(data, node, pType);
            }
        }
    }

    /*
     * LOOPLABELS
     * 
     * Helper for handling the label stack.
     */
    internal class LOOPLABELS
    {
        internal EXPRLABEL ContinueLabel;
        internal EXPRLABEL BreakLabel;
        internal bool InAnon; // break and continue would leave an anonymous method inside a loop

        /// <summary>
        /// Leaves both labels null and InAnon false and does not touch any binder.
        /// </summary>
        internal LOOPLABELS() { }
        /// <summary>
        /// Creates fresh break and continue labels and makes this object the binder's current
        /// LoopLabels at once. The previous LoopLabels is not kept here, so code that needs the
        /// outer loop's labels again must save and restore that reference itself.
        /// </summary>
        internal LOOPLABELS(FUNCBREC binder)
        {
            BreakLabel = binder.NewExprLabel();
            ContinueLabel = binder.NewExprLabel();
            binder.LoopLabels = this;
        }
    }

    /*
     * CHECKEDCONTEXT
     * 
     * Helper for handling the checked context.
     */
    internal class CHECKEDCONTEXT
    {
        internal bool IsNormal;
        internal bool IsConstant;

        /// <summary>
        /// Leaves both flags false without reading any binder state.
        /// </summary>
        internal CHECKEDCONTEXT() { }
        /// <summary>
        /// Saves the binder's two current flags here, then sets both binder flags to isChecked
        /// until Restore. Example: with IsNormal false and IsConstant true, new
        /// CHECKEDCONTEXT(binder, true) stores false and true and leaves both binder flags true.
        /// </summary>
        internal CHECKEDCONTEXT(FUNCBREC binder, bool isChecked)
        {
            IsNormal = binder.CheckedContext.IsNormal;
            IsConstant = binder.CheckedContext.IsConstant;
            binder.CheckedContext.IsNormal = binder.CheckedContext.IsConstant = isChecked;
        }

        /// <summary>
        /// Writes the saved flags back; since each instance keeps its own copy, nested contexts
        /// unwind correctly when restored in reverse order of creation. In the example, IsNormal
        /// becomes false and IsConstant true again.
        /// </summary>
        internal void Restore(FUNCBREC binder)
        {
            binder.CheckedContext.IsNormal = IsNormal;
            binder.CheckedContext.IsConstant = IsConstant;
        }
    }

    /*
     * METHLIST
     * 
     * Bind Function Members helper class for matching against the parameters.
     */
    internal class METHLIST
    {
        /// <summary>
        /// Each node starts with its own MethPropWithInst, so new nodes never share one.
        /// </summary>
        internal MethPropWithInst MethPropWithInst = new MethPropWithInst();
        internal TypeArray ParameterTypes = null;
        internal int LiftedTypeCount = 0;
        internal bool IsExpanded = false;
        /// <summary>
        /// Links candidates into a singly linked list; null marks the last node.
        /// </summary>
        internal METHLIST Next = null;
    }

    /*
     * AnonMethInfo
     * 
     * If OuterInfo is null, we are at the top level.
     */
    internal class AnonMethInfo
    {
        internal AnonMethInfo OuterInfo;
        internal AnonMethInfo NextInfo;
        internal AnonMethInfo ChildInfo;
        internal BASENODE ParseTreeNode;
        internal string Name;
        internal TypeArray ParameterArray;
        internal EXPR ReturnExprList; // set of expression trees
        /// <summary>
        /// Tail of the ReturnExprList chain, kept alongside the head.
        /// </summary>
        internal EXPR ReturnExprListLast;
        internal TYPESYM ReturnTypeSym;
        internal EXPRBLOCK BodyBlockExpr;
        internal SCOPESYM ParametersScopeSym;
        /// <summary>
        /// Starts empty for each instance, as does BSetEnter, so neither needs a null check.
        /// </summary>
        internal List<LOCVARSYM> OutParams = new List<LOCVARSYM>();
        internal EXPR DelegateCacheExpr;    // to cache the delegate if all arguments are compile time constant
        internal AGGTYPESYM DelegateTypeSym;
        internal SCOPESYM ScopeSym;
        internal LOCVARSYM ThisPointerSym;
        internal bool UsesLocals;
        internal bool UsesThis;
        internal bool HasReturnAsLeave;
        internal bool Seen;
        internal bool IsInCtorPreamble;
        internal int JBitMin;
        internal int JBitLim;
        internal BitSet BSetEnter = new BitSet();
        internal METHSYM MethodSym;
        internal bool ToExpressionTree; // delegate to expression tree
        internal bool ConversionCompleted;

        /// <summary>
        /// True once a body block has been stored; nothing else is checked.
        /// </summary>
        internal bool Compiled
        {
            get
            {
                return BodyBlockExpr != null;
            }
        }
    }

    /*
     *  ArgInfos
     * 
     *  This structure holds the arguments passed to an operation as EXPR where
     *  applicable and argument types in all applicable cases. Arguments can be 
     *  passed in three ways:
     * 
     *      (a) as a list of expressions only,
     *      (b) as a list of expressions and an array of types (this is the most
     *          general case), or
     *      (c) as an array of types only.
     * 
     *  In (a), the types are retrieved form the expressions; this applies when
     *  no optimization is involved. In (b) and (c), the types array is passed 
     *  to the method.
     */
    internal class ArgInfos
    {
        internal TypeArray ArgumentTypes = null;
        internal List<EXPR> ExprList;           // may be null
        internal bool HasExprs;

        /// <summary>
        /// Counts ArgumentTypes only: it is 0 when that array is null, even if ExprList holds
        /// expressions.
        /// </summary>
        internal int ArgumentCount
        {
            get
            {
                return ArgumentTypes != null ? ArgumentTypes.Count : 0;
            }
        }
    }

    /*
     *  ReachabilityChecker
     *  
     *  This class determines control flow reachability.
     */
    internal class ReachabilityChecker
    {
        /// <summary>
        /// Used to report errors and to look up labels by name in scopes.
        /// </summary>
        private COMPILER compiler;
        private COMPILER Compiler
        {
            get
            {
                return compiler;
            }
        }

        /// <summary>
        /// Reset by each SetReachability call and set when a reachable return carries the CTOR
        /// flag.
        /// </summary>
        private bool hasReturnAsLeave;
        internal bool HasReturnAsLeave
        {
            get
            {
                return hasReturnAsLeave;
            }
        }

        internal ReachabilityChecker(COMPILER comp)
        {
            compiler = comp;
        }

        /// <summary>
        /// Runs in a fixed order: clear marks, link parents, mark, then optionally report.
        /// SetParents must precede marking because RealizeGoto, the return handling and the
        /// end-of-list step in MarkReachableInner all climb ParentStatement links. Without the
        /// clearing, marks from an earlier run would stop MarkReachableInner early.
        /// </summary>
        internal void SetReachability(EXPRBLOCK block, bool reportWarnings)
        {
            hasReturnAsLeave = false;
            // SetParents clears only statements inside the block, so the block itself is cleared
            // here.
            block.ClearReachable();
            SetParents(block, block.StatementsExpr);
            MarkReachable(block);
            if (reportWarnings)
            {
                // Reporting starts in the reachable state, so the first unreachable statement
                // found produces a warning.
                bool isReachable = true;
                ReportUnreachable(block, ref isReachable);
            }
        }

        /// <summary>
        /// Returns true when the jump can reach its label and false when it is blocked or in error.
        /// The outcome is cached in the goto's flags: BLOCKEDGOTO or ERROR mean false,
        /// GOTONOTBLOCKED means true, so later calls return at once. With fFull false the finally
        /// check is skipped and a crossed finally gives false without caching.
        /// </summary>
        internal bool RealizeGoto(EXPRGOTO gotoExpr, bool fFull)
        {
            // If we've already determined that it's blocked, we're done.
            if ((gotoExpr.Flags & (EXPRFLAG.BLOCKEDGOTO | EXPRFLAG.ERROR)) != 0)
            {
                return false;
            }

            // If we've already determined that it's unblocked, we're done.
            if ((gotoExpr.Flags & EXPRFLAG.GOTONOTBLOCKED) != 0)
            {
                return true;
            }

            // First, find the label being referred to.
            if ((gotoExpr.Flags & EXPRFLAG.UNREALIZEDGOTO) != 0)
            {
                LABELSYM label = null;
                // With INDEXER set the label is looked up only in TargetScopeSym; otherwise the
                // search climbs from CurrentScopeSym through each parent and records the first
                // scope holding the label as TargetScopeSym.
                if ((gotoExpr.Flags & EXPRFLAG.INDEXER) != 0)
                {
                    label = compiler.LocalSymbolManager.LookupLocalSym(gotoExpr.LabelName, gotoExpr.TargetScopeSym, SYMBMASK.LABELSYM) as LABELSYM;
                }
                else
                {
                    for (SCOPESYM scope = gotoExpr.CurrentScopeSym; scope != null; scope = scope.ParentSym as SCOPESYM)
                    {
                        label = compiler.LocalSymbolManager.LookupLocalSym(gotoExpr.LabelName, scope, SYMBMASK.LABELSYM) as LABELSYM;
                        if (label != null)
                        {
                            gotoExpr.TargetScopeSym = scope;
                            break;
                        }
                    }
                }

                // An unknown label is reported, the goto is flagged, and the answer is false.
                if (label == null)
                {
                    compiler.Error(gotoExpr.TreeNode,
                        CSCERRID.ERR_LabelNotFound, new ErrArg(gotoExpr.LabelName));
                    gotoExpr.Flags |= EXPRFLAG.LITERALCONST | EXPRFLAG.UNREALIZEDGOTO;
                    return false;
                }

                // Clearing UNREALIZEDGOTO once the label is found means the name lookup runs only
                // once per goto.
                gotoExpr.LabelExpr = label.LabelExpr;
                gotoExpr.Flags &= ~EXPRFLAG.UNREALIZEDGOTO;

                // Make sure the label points out the JumpNote.
                gotoExpr.LabelExpr.Flags |= EXPRFLAG.CTOR;
            }

            // Without both scopes the checks below cannot run, so the jump is cached as unblocked.
            if (gotoExpr.TargetScopeSym == null || gotoExpr.CurrentScopeSym == null)
            {
                gotoExpr.Flags |= EXPRFLAG.GOTONOTBLOCKED;
                return true;
            }

            // Now, check the information about scopes and ctor-goto's.
            for (SCOPESYM scope = gotoExpr.CurrentScopeSym; scope != gotoExpr.TargetScopeSym; scope = scope.ParentSym as SCOPESYM)
            {
                // Each scope from the goto up to, but not including, the target scope is
                // inspected. Leaving a finally scope reports ERR_BadFinallyLeave, leaving a NOEXIT
                // scope ERR_ExitLabelInFlow; the goto is flagged LITERALCONST and answers false.
                if ((scope.ScopeFlags & (SCOPEFLAGS.NOEXIT | SCOPEFLAGS.FINALLYSCOPE)) != 0)
                {
                    compiler.Error(gotoExpr.TreeNode,
                        (((scope.ScopeFlags & SCOPEFLAGS.FINALLYSCOPE) != 0) ? CSCERRID.ERR_BadFinallyLeave : CSCERRID.ERR_ExitLabelInFlow));
                    gotoExpr.Flags |= EXPRFLAG.LITERALCONST;
                    return false;
                }
                // Leaving a try or catch scope sets CTOR, plus ASFINALLYLEAVE when that scope has
                // a finally; the latter triggers the statement walk below.
                if ((scope.ScopeFlags & (SCOPEFLAGS.TRYSCOPE | SCOPEFLAGS.CATCHSCOPE)) != 0)
                {
                    gotoExpr.Flags |= EXPRFLAG.CTOR;
                    if (scope.FinallyScopeSym != null)
                    {
                        gotoExpr.Flags |= EXPRFLAG.ASFINALLYLEAVE;
                    }
                }
            }

            // No finally was crossed, so nothing can block the jump.
            if ((gotoExpr.Flags & EXPRFLAG.ASFINALLYLEAVE) == 0)
            {
                gotoExpr.Flags |= EXPRFLAG.GOTONOTBLOCKED;
                return true;
            }

            // A partial check stops here without setting GOTONOTBLOCKED, so a later full call
            // redoes the scope walk and then the statement walk.
            if (!fFull)
            {
                return false;
            }

            // Now we know this has an 'and'ed EXPRFLAG.ASFINALLYLEAVE. The only
            // catch is that this doesn't get to the finallyblock, because of
            // a ctor jump note. Thus we need to look at the try-finally statements
            // higher in the tree and make sure that they use a ctor jump note.

            for (EXPRSTMT stmt = gotoExpr.ParentStatement; stmt != gotoExpr.LabelExpr.ParentStatement;
                stmt = stmt.ParentStatement)
            {
                // The climb runs from the goto's parent up to, but not including, the label's
                // parent, and stops at the root if that parent is never met.
                if (stmt == null)
                {
                    break;
                }
                // A try with LITERALCONST and a blocked finally sets OPERATOR and answers false;
                // BLOCKEDGOTO is not set, so a later call runs the checks again.
                if (stmt.Kind == EXPRKIND.TRY && ((stmt.Flags & EXPRFLAG.LITERALCONST) != 0) && ((EXPRTRY)stmt).IsFinallyBlocked())
                {
                    gotoExpr.Flags |= EXPRFLAG.OPERATOR;
                    return false;
                }
            }

            // No blocking try was met, so the unblocked result is cached.
            gotoExpr.Flags |= EXPRFLAG.GOTONOTBLOCKED;
            return true;
        }

        /// <summary>
        /// Gives each statement in one sibling list its enclosing parent and clears its marks, then
        /// recurses into the child lists of blocks, switches, switch labels, handlers and tries. A
        /// try is parent to both its try block and its handler list.
        /// </summary>
        private void SetParents(EXPRSTMT parentStatement, EXPRSTMT firstStatement)
        {
            for (EXPRSTMT statement = firstStatement; statement != null; statement = statement.NextStatement)
            {
                statement.ClearReachable();
                statement.ParentStatement = parentStatement;
                switch (statement.Kind)
                {
                    case EXPRKIND.BLOCK:
                        SetParents(statement, ((EXPRBLOCK)statement).StatementsExpr);
                        break;
                    case EXPRKIND.SWITCH:
                        SetParents(statement, ((EXPRSWITCH)statement).BodiesExpr);
                        break;
                    case EXPRKIND.SWITCHLABEL:
                        SetParents(statement, ((EXPRSWITCHLABEL)statement).StatementsExpr);
                        break;
                    case EXPRKIND.HANDLER:
                        SetParents(statement, ((EXPRHANDLER)statement).HandlerBlock);
                        break;
                    case EXPRKIND.TRY:
                        SetParents(statement, ((EXPRTRY)statement).TryBlockExpr);
                        SetParents(statement, ((EXPRTRY)statement).HandlersExpr);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Marks from one statement, then drains the stack of labels pushed by conditional jumps;
        /// each popped label not yet reachable starts a new run, which may push more. Example: a
        /// GOTOIF that may jump to L lets the run continue and pushes L; once that run ends, L is
        /// popped and marked from there unless already reached. A null statement changes nothing.
        /// </summary>
        private void MarkReachable(EXPRSTMT statementExpr)
        {
            if (statementExpr == null)
            {
                return;
            }

            EXPRLABEL topLabelExpr = null;
            MarkReachableInner(statementExpr, ref topLabelExpr);
            while (topLabelExpr != null)
            {
                EXPRLABEL labelExpr = EXPRLABEL.PopFromStack(ref topLabelExpr);
                if (labelExpr.Reachable())
                {
                    continue;
                }
                MarkReachableInner(labelExpr, ref topLabelExpr);   // works off stack iteratively
            }
        }

        /// <summary>
        /// Follows one sibling chain, setting reachable and reachable-end marks by kind and moving
        /// on only while the end is reachable. Gotos and always-taken GOTOIFs continue in place at
        /// their label instead of recursing. If the chain's last statement completes, control falls
        /// out to the parent, handled after the loop.
        /// </summary>
        private void MarkReachableInner(EXPRSTMT statementExpr, ref EXPRLABEL topLabelExpr)
        {
            while (true)
            {
                // An already-marked statement ends the run, which also stops a goto loop that
                // jumps back to a marked label.
                if (statementExpr.Reachable())
                {
                    return;
                }

                switch (statementExpr.Kind)
                {
                    // These statements always let control reach the next statement.
                    case EXPRKIND.STMTAS:
                    case EXPRKIND.DECL:
                    case EXPRKIND.LABEL:
                    case EXPRKIND.NOOP:
                    case EXPRKIND.DEBUGNOOP:
                    case EXPRKIND.DELIM:
                        statementExpr.SetReachableEnd();
                        break;

                    case EXPRKIND.THROW:
                        statementExpr.SetReachable();
                        return; // throws don't have next stmts.

                    // A return flagged LITERALCONST with a value lets control continue after it
                    // and sets HASYIELDRETURN on enclosing scopes until it meets one already
                    // flagged. Any other return ends the run.
                    case EXPRKIND.RETURN:
                        if ((statementExpr.Flags & EXPRFLAG.LITERALCONST) != 0 && ((EXPRRETURN)statementExpr).ObjectExpr != null)
                        {
                            statementExpr.SetReachableEnd();
                            // mark enclosing scopes
                            for (SCOPESYM scopeSym = ((EXPRRETURN)statementExpr).CurrentScopeSym;
                                scopeSym != null && (scopeSym.ScopeFlags & SCOPEFLAGS.HASYIELDRETURN) == 0; scopeSym = scopeSym.ParentSym as SCOPESYM)
                            {
                                scopeSym.ScopeFlags |= SCOPEFLAGS.HASYIELDRETURN;
                            }
                        }
                        else
                        {
                            statementExpr.SetReachable();
                        }

                        // A CTOR-flagged return sets hasReturnAsLeave; with ASFINALLYLEAVE too,
                        // the parents are climbed and the first try with LITERALCONST and a
                        // blocked finally sets OPERATOR on the return, the same test RealizeGoto
                        // applies.
                        if ((statementExpr.Flags & EXPRFLAG.CTOR) != 0)
                        {
                            hasReturnAsLeave = true;
                            if ((statementExpr.Flags & EXPRFLAG.ASFINALLYLEAVE) != 0)
                            {
                                EXPRSTMT stmt = statementExpr.ParentStatement;
                                while (stmt != null)
                                {
                                    if (stmt.Kind == EXPRKIND.TRY && ((stmt.Flags & EXPRFLAG.LITERALCONST) != 0) && ((EXPRTRY)stmt).IsFinallyBlocked())
                                    {
                                        statementExpr.Flags |= EXPRFLAG.OPERATOR;
                                        break;
                                    }
                                    stmt = stmt.ParentStatement;
                                }
                            }
                        }

                        break;

                    case EXPRKIND.BLOCK:
                        // A block whose end cannot be reached ends the run.
                        if (!MarkBlock((EXPRBLOCK)statementExpr))
                        {
                            return;
                        }
                        break;

                    case EXPRKIND.GOTO:
                        // A goto's end is never reachable; an allowed jump makes the label the
                        // next statement, a blocked one ends the run.
                        statementExpr.SetReachable();
                        if (!RealizeGoto((EXPRGOTO)statementExpr, true))
                        {
                            return;
                        }

                        statementExpr = ((EXPRGOTO)statementExpr).LabelExpr;
                        continue;

                    case EXPRKIND.GOTOIF:
                        // A GOTOIF that never jumps acts like a plain statement, though
                        // RealizeGoto still runs so label errors are reported. One that always
                        // jumps acts like a goto. Otherwise both paths are live: the run continues
                        // to the next statement and an allowed jump's label is pushed unless
                        // already marked or already on the stack, so it is pushed at most once.
                        if (((EXPRGOTOIF)statementExpr).FNeverJumps())
                        {
                            statementExpr.SetReachableEnd();
                            RealizeGoto((EXPRGOTOIF)statementExpr, true);
                        }
                        else
                        {
                            if (((EXPRGOTOIF)statementExpr).AlwaysJumps())
                            {
                                statementExpr.SetReachable();
                                if (!RealizeGoto((EXPRGOTOIF)statementExpr, true))
                                {
                                    return;
                                }

                                statementExpr = ((EXPRGOTOIF)statementExpr).LabelExpr;
                                continue;
                            }

                            statementExpr.SetReachableEnd();
                            // If the conditional jump is not allowed, only the fall-through path
                            // counts.
                            if (!RealizeGoto((EXPRGOTOIF)statementExpr, true))
                            {
                                break;
                            }

                            EXPRLABEL labelExpr = ((EXPRGOTOIF)statementExpr).LabelExpr;
                            if (!labelExpr.Reachable() && !labelExpr.InStack())
                            {
                                labelExpr.PushOnStack(ref topLabelExpr);
                            }
                        }
                        break;

                    case EXPRKIND.SWITCH:
                        // INDEXER on a switch means its end is not reached by falling past the
                        // cases; otherwise the end is reachable, for example when no case matches.
                        // A switch on a constant reaches only the label it goes to.
                        EXPRLABEL target = FUNCBREC.ConstantSwitchTarget((EXPRSWITCH)statementExpr);
                        // Without a constant target the end is reachable unless INDEXER is set;
                        // with one, only when the target is the break label.
                        if (target == null ? (statementExpr.Flags & EXPRFLAG.INDEXER) == 0 : target == ((EXPRSWITCH)statementExpr).BreakLabelExpr)
                        {
                            statementExpr.SetReachableEnd();
                        }
                        else
                        {
                            statementExpr.SetReachable();
                        }
                        // IMPLICITSTRUCTASSG is set on the switch only while its sections are
                        // marked, as MarkBlock and the switch-label case also do. With a constant
                        // target only the matching section is marked; otherwise every section is.
                        statementExpr.Flags |= EXPRFLAG.IMPLICITSTRUCTASSG;
                        for (EXPRSTMT stmt = ((EXPRSWITCH)statementExpr).BodiesExpr; stmt != null; stmt = stmt.NextStatement)
                        {
                            if (target == null || stmt == target)
                            {
                                MarkReachable(stmt);
                            }
                        }
                        statementExpr.Flags &= ~EXPRFLAG.IMPLICITSTRUCTASSG;
                        break;

                    case EXPRKIND.SWITCHLABEL:
                        statementExpr.SetReachable();
                        // A label with statements marks them. An empty label followed by another
                        // label passes control on, as with stacked case labels; an empty label at
                        // the end of the list is a fall-through error and ends the run.
                        if (((EXPRSWITCHLABEL)statementExpr).StatementsExpr != null)
                        {
                            statementExpr.Flags |= EXPRFLAG.IMPLICITSTRUCTASSG;
                            MarkReachable(((EXPRSWITCHLABEL)statementExpr).StatementsExpr);
                            statementExpr.Flags &= ~EXPRFLAG.IMPLICITSTRUCTASSG;
                        }
                        else if (statementExpr.NextStatement == null)
                        {
                            this.Compiler.Error(statementExpr.TreeNode,
                                        CSCERRID.ERR_SwitchFallThrough,
                                        new ErrArg(((EXPRSWITCHLABEL)statementExpr).LabelSym));
                            return;
                        }
                        else
                        {
                            statementExpr.SetReachableEnd();
                        }
                        break;

                    case EXPRKIND.TRY:
                        // With LITERALCONST the end is reachable only if both the HandlersExpr
                        // block, marked first, and the try block complete. Otherwise the end is
                        // reachable if the try block or any handler block completes, and each
                        // handler gains a reachable end when its own block completes.
                        if ((statementExpr.Flags & EXPRFLAG.LITERALCONST) != 0)
                        {
                            statementExpr.SetReachableEnd();
                            if (!MarkBlock((EXPRBLOCK)((EXPRTRY)statementExpr).HandlersExpr))
                            {
                                statementExpr.ClearReachableEnd();
                            }
                            if (!MarkBlock(((EXPRTRY)statementExpr).TryBlockExpr))
                            {
                                statementExpr.ClearReachableEnd();
                            }
                        }
                        else
                        {
                            statementExpr.SetReachable();
                            if (MarkBlock(((EXPRTRY)statementExpr).TryBlockExpr))
                            {
                                statementExpr.SetReachableEnd();
                            }
                            for (EXPRSTMT stmt = ((EXPRTRY)statementExpr).HandlersExpr; stmt != null; stmt = stmt.NextStatement)
                            {
                                EXPRSTMT s = stmt;
                                if (MarkBlock(((EXPRHANDLER)s).HandlerBlock))
                                {
                                    s.SetReachableEnd();
                                    statementExpr.SetReachableEnd();
                                }
                                else
                                {
                                    s.SetReachable();
                                }
                            }
                        }
                        break;

                    // Handlers are marked only through their try, and unlisted kinds stay
                    // unmarked; both end the run.
                    case EXPRKIND.HANDLER:
                    default:
                        return;
                }

                // If the end of this statement is reachable, move on to the next statement.
                if (!statementExpr.ReachableEnd())
                {
                    return;
                }
                // The chain ended with a completing statement, so control falls out to the parent.
                if (statementExpr.NextStatement == null)
                {
                    break;
                }
                statementExpr = statementExpr.NextStatement;
            } // End of while loop

            // Falling off the end completes a parent block, which is how MarkBlock gets its
            // result; falling off the end of a case section is a fall-through error. Switch, try
            // and handler parents set their own end marks above.
            EXPRSTMT parentStmt = statementExpr.ParentStatement;
            if (parentStmt == null)
            {
                return;
            }

            switch (parentStmt.Kind)
            {
                case EXPRKIND.BLOCK:
                    parentStmt.SetReachableEnd();
                    break;

                case EXPRKIND.SWITCHLABEL:
                    this.Compiler.Error(parentStmt.TreeNode,
                        CSCERRID.ERR_SwitchFallThrough,
                        new ErrArg(((EXPRSWITCHLABEL)parentStmt).LabelSym));
                    break;

                case EXPRKIND.HANDLER:
                case EXPRKIND.SWITCH:
                case EXPRKIND.TRY:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns whether control passes the end of the block. A null block counts as completing,
        /// and an empty block gets its end marked. Otherwise the end mark comes from the fall-off
        /// step in MarkReachableInner.
        /// </summary>
        internal bool MarkBlock(EXPRBLOCK blockExpr)
        {
            if (blockExpr == null)
            {
                return true;
            }
            if (blockExpr.StatementsExpr == null)
            {
                blockExpr.SetReachableEnd();
                return true;
            }
            blockExpr.SetReachable();
            blockExpr.Flags |= EXPRFLAG.IMPLICITSTRUCTASSG;
            MarkReachable(blockExpr.StatementsExpr);
            blockExpr.Flags &= ~EXPRFLAG.IMPLICITSTRUCTASSG;
            return blockExpr.ReachableEnd();
        }

        /// <summary>
        /// Walks statements in tree order with isReachable shared by reference, flipping it at each
        /// counted statement whose mark differs and warning only on a flip to unreachable, so each
        /// unreachable run gets one warning. Example: after return; x = 1; y = 2; the first
        /// assignment is warned about and flips the state, the second matches and is skipped.
        /// </summary>
        internal void ReportUnreachable(EXPRSTMT stmtExpr, ref bool isReachable)
        {
            for (; stmtExpr != null; stmtExpr = stmtExpr.NextStatement)
            {
                // True only when the statement's mark differs from the current state.
                if (!isReachable != !stmtExpr.Reachable())
                {
                    // Statements with no tree node or flagged NEWSTRUCTASSG never flip the state.
                    if (stmtExpr.TreeNode != null && (stmtExpr.Flags & EXPRFLAG.NEWSTRUCTASSG) == 0)
                    {
                        switch (stmtExpr.Kind)
                        {
                            case EXPRKIND.BLOCK:
                            case EXPRKIND.NOOP:
                            case EXPRKIND.DEBUGNOOP:
                            case EXPRKIND.DELIM:
                                // Ignore these.
                                break;

                            case EXPRKIND.STMTAS:
                            case EXPRKIND.RETURN:
                            case EXPRKIND.DECL:
                            case EXPRKIND.GOTO:
                            case EXPRKIND.TRY:
                            case EXPRKIND.HANDLER:
                            case EXPRKIND.THROW:
                                if (isReachable)
                                {
                                    compiler.Error(stmtExpr.TreeNode, CSCERRID.WRN_UnreachableCode);
                                }
                                isReachable = !isReachable;
                                break;

                            case EXPRKIND.GOTOIF:
                                {
                                    if (isReachable)
                                    {
                                        // For a do loop with a condition, the warning points at
                                        // the condition rather than the whole loop.
                                        BASENODE node = stmtExpr.TreeNode;
                                        if (node != null && node.Kind == NODEKIND.DO && node.AsDO.ExpressionNode != null)
                                        {
                                            node = node.AsDO.ExpressionNode;
                                        }
                                        compiler.Error(node, CSCERRID.WRN_UnreachableCode);
                                    }
                                    isReachable = !isReachable;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }

                // Children are visited after the statement itself, so a run starting inside a
                // nested block carries into the statements after it.
                switch (stmtExpr.Kind)
                {
                    case EXPRKIND.BLOCK:
                        ReportUnreachable(((EXPRBLOCK)stmtExpr).StatementsExpr, ref isReachable);
                        break;
                    case EXPRKIND.SWITCH:
                        ReportUnreachable(((EXPRSWITCH)stmtExpr).BodiesExpr, ref isReachable);
                        break;
                    case EXPRKIND.SWITCHLABEL:
                        ReportUnreachable(((EXPRSWITCHLABEL)stmtExpr).StatementsExpr, ref isReachable);
                        break;
                    case EXPRKIND.HANDLER:
                        ReportUnreachable(((EXPRHANDLER)stmtExpr).HandlerBlock, ref isReachable);
                        break;
                    case EXPRKIND.TRY:
                        ReportUnreachable(((EXPRTRY)stmtExpr).TryBlockExpr, ref isReachable);
                        ReportUnreachable(((EXPRTRY)stmtExpr).HandlersExpr, ref isReachable);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /*
     *  FncBindUtil
     * 
     *  Helper functions used by the binder.
     */
    internal static class FncBindUtil
    {
        /// <summary>
        /// Locals match by symbol; fields by field symbol and containing type, with no object on
        /// either side or objects matching by the same rule recursively. Other kinds, or a kind
        /// mismatch, give false. Example: s.f against t.f with different locals s and t recurses on
        /// the locals and answers false.
        /// </summary>
        internal static bool IsSameLocalOrField(EXPR expr1, EXPR expr2)
        {
            if (expr1.Kind != expr2.Kind)
                return false;
            if (expr1.Kind == EXPRKIND.LOCAL)
                return ((EXPRLOCAL)expr1).LocVarSym == ((EXPRLOCAL)expr2).LocVarSym;
            if (expr1.Kind == EXPRKIND.FIELD)
            {
                EXPRFIELD field1 = (EXPRFIELD)expr1;
                EXPRFIELD field2 = (EXPRFIELD)expr2;
                return
                    field1.FieldWithType.FieldSym == field2.FieldWithType.FieldSym
                    && field1.FieldWithType.AggTypeSym == field2.FieldWithType.AggTypeSym
                    && (field1.ObjectExpr == null) == (field2.ObjectExpr == null)
                    && (field1.ObjectExpr == null || IsSameLocalOrField(field1.ObjectExpr, field2.ObjectExpr));
            }
            return false;
        }

        /// <summary>
        /// Each listed character becomes a backslash plus one character, both quote kinds included,
        /// so the result fits char and string literals; anything else is appended unchanged.
        /// Example: a newline appends backslash and n.
        /// </summary>
        internal static void EscapeChar(StringBuilder builder, char src)
        {
            switch (src)
            {
                case '\0':
                    builder.Append('\\').Append('0');
                    break;
                case '\'':
                    builder.Append('\\').Append('\'');
                    break;
                case '"':
                    builder.Append('\\').Append('"');
                    break;
                case '\\':
                    builder.Append('\\').Append('\\');
                    break;
                case '\a':
                    builder.Append('\\').Append('a');
                    break;
                case '\b':
                    builder.Append('\\').Append('b');
                    break;
                case '\f':
                    builder.Append('\\').Append('f');
                    break;
                case '\n':
                    builder.Append('\\').Append('n');
                    break;
                case '\r':
                    builder.Append('\\').Append('r');
                    break;
                case '\t':
                    builder.Append('\\').Append('t');
                    break;
                case '\v':
                    builder.Append('\\').Append('v');
                    break;
                default:
                    builder.Append(src);
                    break;
            }
        }

        /// <summary>
        /// Flags every scope nested anywhere below scopeSym, but not scopeSym itself; non-scope
        /// children are skipped.
        /// </summary>
        internal static void SetDisposeScopeFlagInner(SCOPESYM scopeSym)
        {
            for (SYM sym = scopeSym.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                if (sym.IsSCOPESYM)
                {
                    ((SCOPESYM)sym).ScopeFlags |= SCOPEFLAGS.DISPOSESCOPE;
                    SetDisposeScopeFlagInner((SCOPESYM)sym);
                }
            }
        }

        /// <summary>
        /// Clears debug positions on this and every nested scope and resets each local's first-use
        /// data and slot type. IsUsed is kept in dispose scopes and cleared elsewhere. Cache, label
        /// and anonymous-scope symbols are skipped; other kinds raise a debug failure.
        /// </summary>
        internal static void EraseDebugInfo(SCOPESYM scopeSym)
        {
            scopeSym.DebugStartBBlock = scopeSym.DebugEndBBlock = null;
            scopeSym.DebugStartOffset = scopeSym.DebugEndOffset = 0;
            for (SYM sym = scopeSym.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                switch (sym.Kind)
                {
                    case SYMKIND.CACHESYM:
                    case SYMKIND.LABELSYM:
                    case SYMKIND.ANONSCOPESYM:
                        break;

                    case SYMKIND.LOCVARSYM:
                        {
                            LOCVARSYM locSym = (LOCVARSYM)sym;
                            locSym.DebugBlockFirstUsed = null;
                            locSym.DebugOffsetFirstUsed = 0;
                            locSym.LocSlotInfo.TypeSym = null;
                            if ((scopeSym.ScopeFlags & SCOPEFLAGS.DISPOSESCOPE) == 0)
                            {
                                locSym.LocSlotInfo.IsUsed = false;
                            }
                        }
                        break;

                    case SYMKIND.SCOPESYM:
                        EraseDebugInfo((SCOPESYM)sym);
                        break;

                    case SYMKIND.MISCSYM:
                    case SYMKIND.GLOBALATTRSYM:
                    default:
                        DebugUtil.VsFail("Unexpected sym kind");
                        break;
                }
            }
        }

        /// <summary>
        /// Climbs OwningBlockExpr until a block has a scope, expecting one to be found, then flags
        /// that scope, each ancestor scope and, through SetDisposeScopeFlagInner, each scope below
        /// it. Example: for a scopeless block inside a block with scope S, S, every parent of S and
        /// every scope nested in S are flagged.
        /// </summary>
        internal static void SetDisposeScopeFlag(EXPRBLOCK blockExpr)
        {
            SCOPESYM scopeSym = blockExpr.ScopeSym;
            while (scopeSym == null)
            {
                blockExpr = blockExpr.OwningBlockExpr;
                scopeSym = blockExpr.ScopeSym;
            }
            for (SCOPESYM s = scopeSym; s != null; s = s.ParentSym as SCOPESYM)
            {
                s.ScopeFlags |= SCOPEFLAGS.DISPOSESCOPE;
            }
            SetDisposeScopeFlagInner(scopeSym);
        }
    }
}
