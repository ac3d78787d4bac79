/*
 * Binds the statement nodes of a method body into statement expressions, lowering each structured
 * construct to labels, conditional and unconditional gotos, and try/finally blocks as it goes.
 * OpenBlock and CloseBlock keep curBlock and curScope as a stack, and every construct pushes and
 * pops them in strict nesting order. LoopLabels, curSwitch, curSwitchGovern and curSwitchNullLabel
 * are saved before and restored after each loop or switch, so break, continue and goto case always
 * see the innermost one. A block's labels are declared before its statements are bound. Most
 * binders return the head of a StmtList, so a single EXPRSTMT often stands for a chain of
 * statements.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Statements. Loops and ifs are lowered to LABEL/GOTO/GOTOIF; foreach, using and lock to
    // try/finally with calls.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Pushes a new block whose owner is the current block, creates its scope and makes both
        /// current. CloseBlock undoes this by going back to OwningBlockExpr and the scope's parent,
        /// so every OpenBlock must be matched by a CloseBlock of the same block, closed in reverse
        /// order of opening.
        /// </summary>
        private EXPRBLOCK OpenBlock(BASENODE tree, SCOPEFLAGS flags)
        {
            EXPRBLOCK block = New<EXPRBLOCK>(EXPRKIND.BLOCK, tree, null);
            block.OwningBlockExpr = curBlock;
            block.ScopeSym = NewScope(tree, flags);
            curBlock = block;
            curScope = block.ScopeSym;
            return block;
        }

        /// <summary>
        /// Hangs the collected statement chain on the block and pops back to the enclosing block
        /// and scope. The block passed must be the one made current by the most recent unmatched
        /// OpenBlock; otherwise curBlock and curScope end up out of step with each other.
        /// </summary>
        private EXPRBLOCK CloseBlock(EXPRBLOCK block, StmtList list)
        {
            block.StatementsExpr = list.First;
            curBlock = block.OwningBlockExpr;
            curScope = block.ScopeSym.ParentSym as SCOPESYM;
            return block;
        }

        /// <summary>
        /// The flags become the new scope's flags. BindTry uses this to mark try and finally
        /// bodies, and ordinary blocks use NONE.
        /// </summary>
        private EXPRBLOCK BindBlock(BLOCKNODE node, SCOPEFLAGS flags = SCOPEFLAGS.NONE)
        {
            EXPRBLOCK block = OpenBlock(node, flags);
            StmtList list = new StmtList();
            // All labels of this block are declared first, so a goto earlier in the block can
            // already find a label that is bound further down.
            DeclareLabels(node.StatementsNode);
            for (STATEMENTNODE stmt = node.StatementsNode; stmt != null; stmt = stmt.NextStatementNode)
            {
                list.Add(BindStatement(stmt));
            }
            return CloseBlock(block, list);
        }

        /// <summary>
        /// Binds an embedded statement (the body of if, while, ...): a block gets its own scope.
        /// </summary>
        private EXPRSTMT BindEmbedded(STATEMENTNODE node)
        {
            if (node == null)
            {
                return null;
            }
            // A block keeps its own single scope and is not wrapped a second time.
            if (node.Kind == NODEKIND.BLOCK)
            {
                return BindBlock(node as BLOCKNODE);
            }
            // A lone embedded statement also gets a fresh scope, so any label or local it declares
            // is confined to that statement.
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            DeclareLabels(node);
            list.Add(BindStatement(node));
            return CloseBlock(block, list);
        }

        /// <summary>
        /// Labels are declared for the whole block before its statements are bound, so forward
        /// gotos find them.
        /// </summary>
        private void DeclareLabels(STATEMENTNODE first)
        {
            for (STATEMENTNODE stmt = first; stmt != null; stmt = stmt.NextStatementNode)
            {
                // Walks a chain such as "a: b: stmt", in which each label's StatementNode may
                // itself be another label, so that every label in the chain is declared.
                for (STATEMENTNODE s = stmt; s != null && s.Kind == NODEKIND.LABEL; s = (s as LABELSTMTNODE).StatementNode)
                {
                    NAMENODE name = (s as LABELSTMTNODE).LabelNode as NAMENODE;
                    if (name == null)
                    {
                        break;
                    }
                    // A second label of the same name in one scope is reported. The continue skips
                    // creating a symbol for it, so the first label stays the one the name resolves
                    // to.
                    if (compiler.LocalSymbolManager.LookupLocalSym(name.Name, curScope, SYMBMASK.LABELSYM) != null)
                    {
                        compiler.Error(name, CSCERRID.ERR_DuplicateLabel, new ErrArg(name.Name));
                        continue;
                    }
                    // A label that hides one in an enclosing scope is reported, but its symbol is
                    // still created below so that jumps to it still bind.
                    for (SCOPESYM scope = curScope.ParentSym as SCOPESYM; scope != null; scope = scope.ParentSym as SCOPESYM)
                    {
                        if (compiler.LocalSymbolManager.LookupLocalSym(name.Name, scope, SYMBMASK.LABELSYM) != null)
                        {
                            compiler.Error(name, CSCERRID.ERR_LabelShadow, new ErrArg(name.Name));
                            break;
                        }
                    }
                    // The symbol and its EXPRLABEL point at each other, and TreeNode records the
                    // declaring node. BindLabeled relies on that node to decide whether to emit
                    // the label.
                    LABELSYM sym = compiler.LocalSymbolManager.CreateLocalSym(SYMKIND.LABELSYM, name.Name, curScope) as LABELSYM;
                    EXPRLABEL label = NewExprLabel();
                    label.TreeNode = s;
                    label.LabelSym = sym;
                    sym.LabelExpr = label;
                    // Every user label is also collected in userLabels.
                    userLabels.Add(label);
                }
            }
        }

        private EXPRSTMT BindStatement(STATEMENTNODE node)
        {
            // Dispatches on the node kind. Kinds with no case fall through to the FeatureNYI error
            // after the switch and bind to null.
            switch (node.Kind)
            {
                case NODEKIND.BLOCK:
                    return BindBlock(node as BLOCKNODE);
                case NODEKIND.EMPTYSTMT:
                    return New<EXPRNOOP>(EXPRKIND.NOOP, node, null);
                case NODEKIND.EXPRSTMT:
                    return BindExprStatement(node as EXPRSTMTNODE);
                case NODEKIND.DECLSTMT:
                    return BindDeclaration(node as DECLSTMTNODE);
                case NODEKIND.LABEL:
                    return BindLabeled(node as LABELSTMTNODE);
                case NODEKIND.CHECKED:
                case NODEKIND.UNCHECKED:
                    {
                        // CHECKEDCONTEXT captures the current checked mode and switches to the
                        // requested one. Restore brings back the captured mode once the body is
                        // bound. The node is read as a LABELSTMTNODE only to reach its
                        // StatementNode.
                        CHECKEDCONTEXT saved = new CHECKEDCONTEXT(this, node.Kind == NODEKIND.CHECKED);
                        EXPRSTMT stmt = BindEmbedded((node as LABELSTMTNODE).StatementNode);
                        saved.Restore(this);
                        return stmt;
                    }
                case NODEKIND.UNSAFE:
                    {
                        // Either error is reported, but the body is still bound in unsafe mode.
                        // ResetUnsafe undoes SetUnsafe once the body is done.
                        if (!compiler.OptionManager.Unsafe)
                        {
                            compiler.Error(node, CSCERRID.ERR_IllegalUnsafe);
                        }
                        else if (methInfo.IteratorInfo != null)
                        {
                            compiler.Error(node, CSCERRID.ERR_IllegalInnerUnsafe);
                        }
                        SetUnsafe(true);
                        EXPRSTMT stmt = BindEmbedded((node as LABELSTMTNODE).StatementNode);
                        ResetUnsafe();
                        return stmt;
                    }
                case NODEKIND.IF:
                    return BindIf(node as IFSTMTNODE);
                case NODEKIND.WHILE:
                case NODEKIND.DO:
                    return BindWhile(node as LOOPSTMTNODE);
                case NODEKIND.FOR:
                    return BindFor(node as FORSTMTNODE);
                case NODEKIND.FOREACH:
                    return BindForeach(node as FORSTMTNODE);
                case NODEKIND.SWITCH:
                    return BindSwitch(node as SWITCHSTMTNODE);
                case NODEKIND.BREAK:
                case NODEKIND.CONTINUE:
                    {
                        // Without any LoopLabels both break and continue have no target. Otherwise
                        // the matching label of the innermost loop or switch is used, and it may
                        // itself be null, as with the continue label of a switch that has no
                        // enclosing loop.
                        EXPRLABEL target = LoopLabels == null ? null : node.Kind == NODEKIND.BREAK ? LoopLabels.BreakLabel : LoopLabels.ContinueLabel;
                        if (target == null)
                        {
                            // Inside an anonymous function the message is about leaving the
                            // delegate body. Otherwise it is a plain "no enclosing loop" error.
                            compiler.Error(node, LoopLabels != null && LoopLabels.InAnon ? CSCERRID.ERR_BadDelegateLeave : CSCERRID.ERR_NoBreakOrCont);
                            // For error recovery, a statement without a target still becomes a
                            // jump to the break label when one exists. For example, a continue
                            // directly in a switch that is outside any loop reports the error and
                            // then goes to the switch's break label.
                            return LoopLabels == null || LoopLabels.BreakLabel == null ? null : NewGoto(LoopLabels.BreakLabel, node);
                        }
                        return NewGoto(target, node);
                    }
                case NODEKIND.GOTO:
                    return BindGoto(node as EXPRSTMTNODE);
                case NODEKIND.RETURN:
                    return BindReturn(node as EXPRSTMTNODE);
                case NODEKIND.THROW:
                    return BindThrow(node as EXPRSTMTNODE);
                case NODEKIND.TRY:
                    return BindTry(node as TRYSTMTNODE);
                case NODEKIND.LOCK:
                    return BindLock(node as LOOPSTMTNODE);
                case NODEKIND.USINGSTMT:
                    return BindUsing(node as FORSTMTNODE);
                case NODEKIND.YIELD:
                    return BindYield(node as EXPRSTMTNODE);
                case NODEKIND.FIXED:
                    return BindFixed(node as FORSTMTNODE);
            }
            compiler.Error(node, CSCERRID.ERR_FeatureNYI, new ErrArg(node.Kind.ToString()));
            return null;
        }

        private EXPRSTMT BindLabeled(LABELSTMTNODE node)
        {
            NAMENODE name = node.LabelNode as NAMENODE;
            // DeclareLabels has already created the symbol in this scope, so a lookup is all that
            // is needed here.
            LABELSYM sym = compiler.LocalSymbolManager.LookupLocalSym(name.Name, curScope, SYMBMASK.LABELSYM) as LABELSYM;
            StmtList list = new StmtList();
            // The label is emitted only when the symbol was created for this very node. A
            // duplicate label found the first label's symbol, whose TreeNode differs, so it is not
            // emitted a second time.
            if (sym != null && sym.LabelExpr.TreeNode == node)
            {
                list.Add(sym.LabelExpr);
            }
            list.Add(BindStatement(node.StatementNode));
            // The result is the label, if any, followed by the labelled statement, returned as the
            // head of that chain.
            return list.First;
        }

        //------------------------------------------------------------
        // Expression statements and declarations
        //------------------------------------------------------------

        /// <summary>
        /// Only calls, object creations, assignments and increments or decrements may stand as
        /// statements (or as the body of an expression lambda of a void delegate).
        /// </summary>
        private static bool IsStatementExpression(BASENODE e)
        {
            switch (e.Kind)
            {
                case NODEKIND.CALL:
                case NODEKIND.NEW:
                    return true;
                case NODEKIND.BINOP:
                    // These range tests depend on the OPERATOR enum order: every simple and
                    // compound assignment lies between ASSIGN and RSHIFTEQ, and the four increment
                    // and decrement forms lie between PREINC and POSTDEC.
                    return e.Op >= OPERATOR.ASSIGN && e.Op <= OPERATOR.RSHIFTEQ;
                case NODEKIND.UNOP:
                    return e.Op >= OPERATOR.PREINC && e.Op <= OPERATOR.POSTDEC;
                default:
                    return false;
            }
        }

        private EXPRSTMT BindExprStatement(EXPRSTMTNODE node)
        {
            BASENODE e = node.ArgumentsNode;
            // An expression that cannot stand alone, such as "a + b;", is rejected before binding
            // and produces no statement.
            if (!IsStatementExpression(e))
            {
                compiler.Error(e, CSCERRID.ERR_IllegalStatement);
                return null;
            }
            EXPR expr = BindExpr(e, true);
            // When IsConditionalCallDropped is true for the called method, the whole statement is
            // dropped and binds to null.
            if (expr.Kind == EXPRKIND.CALL && IsConditionalCallDropped((expr as EXPRCALL).MethodWithInst.MethSym))
            {
                return null;
            }
            return NewStmtExpr(expr, node);
        }

        private EXPRSTMT BindDeclaration(DECLSTMTNODE node)
        {
            // A const declaration produces no statements. Each declarator only gets its constant
            // value recorded on the local.
            bool isConst = (node.Flags & NODEFLAGS.CONST_DECL) != 0;
            TYPESYM type = BindType(node.TypeNode);
            StmtList list = new StmtList();
            // An implicitly typed declaration with more than one declarator is reported, but every
            // declarator is still declared so later uses resolve.
            if (type.IsIMPLICITTYPESYM && NodeUtil.CountBinOpListNode(node.VariablesNode) > 1)
            {
                compiler.Error(node, CSCERRID.ERR_ImplicitTypeMultipleDeclarators);
            }
            foreach (BASENODE item in Items(node.VariablesNode))
            {
                VARDECLNODE decl = item as VARDECLNODE;
                // DeclareLocal returns null only for a duplicate in the same scope. That
                // declarator is then skipped, and its initializer is never bound.
                LOCVARSYM local = DeclareLocal(decl.NameNode, type, decl);
                if (local == null)
                {
                    continue;
                }
                if (isConst)
                {
                    BindLocalConst(local, decl);
                    continue;
                }
                list.Add(BindLocalInit(local, decl.ArgumentsNode, decl));
            }
            return list.First;
        }

        private LOCVARSYM DeclareLocal(NAMENODE name, TYPESYM type, BASENODE tree)
        {
            // A void local is reported and given the error type, so later uses do not raise
            // further errors.
            if (type.IsVOIDSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_NoVoidHere);
                type = SymMgr.GetErrorSym();
            }
            if (type.IsStaticClass())
            {
                compiler.Error(tree, CSCERRID.ERR_VarDeclIsStaticClass, new ErrArg(type));
            }
            LOCVARSYM existing = LookupLocal(name.Name);
            if (existing != null)
            {
                // A local of the same name in this scope is a duplicate, and no new local is made.
                // One in an enclosing scope gives a different error, but a new local is still
                // created so the rest of the body binds against it.
                compiler.Error(name, existing.ParentSym == curScope ? CSCERRID.ERR_LocalDuplicate : CSCERRID.ERR_LocalIllegallyOverrides,
                    new ErrArg(name.Name));
                if (existing.ParentSym == curScope)
                {
                    return null;
                }
            }
            else if (DeclaredLater(name, name.Name, tree))
            {
                compiler.Error(name, CSCERRID.ERR_LocalIllegallyOverrides, new ErrArg(name.Name));
            }
            else if (IsMethodTypeVariable(name.Name))
            {
                compiler.Error(name, CSCERRID.ERR_LocalSameNameAsTypeParam, new ErrArg(name.Name));
            }
            // Every created local is recorded in userLocals.
            LOCVARSYM local = NewLocal(name.Name, type, name);
            userLocals.Add(local);
            return local;
        }

        private bool IsMethodTypeVariable(string name)
        {
            // Only the current method's own type parameters are compared by name. Outside a
            // method, methSym is null and the answer is false.
            return methSym != null && methSym.TypeVariables.List.Exists(t => t.Name == name);
        }

        private void BindLocalConst(LOCVARSYM local, VARDECLNODE decl)
        {
            // IsConst is set before any validation, so even a rejected constant is treated as a
            // constant local.
            local.IsConst = true;
            if (decl.ArgumentsNode == null)
            {
                compiler.Error(decl, CSCERRID.ERR_ConstValueRequired);
                return;
            }
            if (!local.TypeSym.CanBeConst())
            {
                compiler.Error(decl, CSCERRID.ERR_BadConstType, new ErrArg(local.TypeSym));
                return;
            }
            EXPR value = BindExpr(decl.ArgumentsNode);
            if (!value.IsOK)
            {
                return;
            }
            // The value is converted to the declared type before the constant test. A conversion
            // that yields a constant folds to a CONSTANT node, while anything else keeps another
            // kind.
            value = MustConvert(value, local.TypeSym, decl.ArgumentsNode);
            if (value.Kind != EXPRKIND.CONSTANT)
            {
                // This error is given only when the conversion itself succeeded, so a failed
                // conversion does not produce a second message. A reference type other than string
                // gets the null-only message, and every other type gets the general "not constant"
                // message.
                if (value.IsOK)
                {
                    compiler.Error(decl.ArgumentsNode, local.TypeSym.IsReferenceType() && !local.TypeSym.IsPredefType(PREDEFTYPE.STRING) ? CSCERRID.ERR_NotNullConstRefField : CSCERRID.ERR_NotConstantExpression, new ErrArg(local.Name), new ErrArg(local.TypeSym));
                }
                return;
            }
            // ConstVal stays unset on every error path above.
            local.ConstVal = (value as EXPRCONSTANT).ConstVal;
        }

        /// <summary>
        /// The DECL statement of a local with its optional initializer (an expression or an array
        /// initializer); an implicitly typed local takes the initializer's type.
        /// </summary>
        private EXPRSTMT BindLocalInit(LOCVARSYM local, BASENODE init, BASENODE tree)
        {
            EXPRDECL decl = New<EXPRDECL>(EXPRKIND.DECL, tree, null);
            decl.LocVarSym = local;
            // With no initializer the result is a bare DECL. An implicitly typed local has nothing
            // to infer from, so it becomes the error type.
            if (init == null)
            {
                if (local.TypeSym.IsIMPLICITTYPESYM)
                {
                    compiler.Error(tree, CSCERRID.ERR_ImplicitTypeNotInitialized);
                    SetLocalType(local, SymMgr.GetErrorSym());
                }
                return decl;
            }
            EXPR value;
            if (init.Kind == NODEKIND.ARRAYINIT)
            {
                // An array initializer needs a declared array type. For an implicitly typed local
                // the error is the "not initialized" one, since a bare initializer has no type to
                // infer.
                if (!local.TypeSym.IsARRAYSYM)
                {
                    compiler.Error(init, local.TypeSym.IsIMPLICITTYPESYM ? CSCERRID.ERR_ImplicitTypeNotInitialized : CSCERRID.ERR_ArrayInitToNonArrayType);
                    SetLocalType(local, SymMgr.GetErrorSym());
                    return decl;
                }
                value = BindArrayInit(init as UNOPNODE, local.TypeSym as ARRAYSYM, null);
            }
            else
            {
                value = BindRValue(init);
                if (local.TypeSym.IsIMPLICITTYPESYM)
                {
                    TYPESYM type = value.TypeSym;
                    // Null, void, method groups, anonymous methods and lambdas give no usable type
                    // for an implicit local. The error is reported only when the initializer
                    // itself bound without error, and the local becomes the error type.
                    if (value.IsOK && (type == null || type.IsNULLSYM || type.IsVOIDSYM || type.IsMETHGRPSYM || type.IsANONMETHSYM || type.IsLAMBDAEXPRSYM))
                    {
                        compiler.Error(tree, CSCERRID.ERR_CannotAssignToImplicitType, new ErrArg(type ?? SymMgr.GetErrorSym()));
                        type = SymMgr.GetErrorSym();
                    }
                    SetLocalType(local, type);
                }
                // For an implicit local this converts to the type just taken from the value. For a
                // declared type it reports any failing conversion at the initializer.
                value = MustConvert(value, local.TypeSym, init);
            }
            decl.InitialExpr = value;
            NoteAssigned(local, value);
            return decl;
        }

        private static void SetLocalType(LOCVARSYM local, TYPESYM type)
        {
            // The symbol and its slot info keep the same type, so both are updated together.
            local.TypeSym = type;
            local.LocSlotInfo.TypeSym = type;
        }

        private void NoteAssigned(LOCVARSYM local, EXPR value)
        {
            // Every initialized local is recorded as assigned. A local whose only initializer is a
            // constant or a zero-init is not marked used by this step.
            assignedLocals.Add(local);
            if (value.Kind != EXPRKIND.CONSTANT && value.Kind != EXPRKIND.ZEROINIT)
            {
                local.IsUsed = true;
            }
        }

        //------------------------------------------------------------
        // if and loops
        //------------------------------------------------------------

        private EXPRSTMT BindIf(IFSTMTNODE node)
        {
            // Lowering without an else is "if !cond goto end; then; end:". With an else it is "if
            // !cond goto else; then; goto end; else: elsepart; end:". When there is no else,
            // elseLabel simply is endLabel.
            EXPR cond = BindBoolean(node.ConditionNode);
            StmtList list = new StmtList();
            EXPRLABEL endLabel = NewExprLabel();
            EXPRLABEL elseLabel = node.ElseNode == null ? endLabel : NewExprLabel();
            // The false argument makes the jump taken when cond is false, which skips the then
            // part.
            list.Add(NewGotoIf(cond, elseLabel, false, node));
            list.Add(BindEmbedded(node.StatementNode));
            if (node.ElseNode != null)
            {
                list.Add(NewGoto(endLabel, null));
                list.Add(elseLabel);
                list.Add(BindEmbedded(node.ElseNode));
            }
            list.Add(endLabel);
            return list.First;
        }

        private EXPRSTMT BindWhile(LOOPSTMTNODE node)
        {
            // The enclosing LoopLabels is saved and put back at the end, so break and continue
            // after the loop go to the outer targets again.
            LOOPLABELS saved = LoopLabels;
            LOOPLABELS labels = new LOOPLABELS(this);
            StmtList list = new StmtList();
            EXPRLABEL bodyLabel = NewExprLabel();
            EXPR cond;
            if (node.Kind == NODEKIND.WHILE)
            {
                cond = BindBoolean(node.ExpressionNode);
                list.Add(NewGoto(labels.ContinueLabel, null));
                list.Add(bodyLabel);
                list.Add(BindEmbedded(node.StatementNode));
            }
            else
            {
                // A do loop has no leading jump, so the body always runs at least once. The
                // condition is bound after the body, in source order.
                list.Add(bodyLabel);
                list.Add(BindEmbedded(node.StatementNode));
                cond = BindBoolean(node.ExpressionNode);
            }
            list.Add(labels.ContinueLabel);
            // True makes the jump to the body taken when the condition holds. Falling through
            // reaches the break label.
            list.Add(NewGotoIf(cond, bodyLabel, true, node));
            list.Add(labels.BreakLabel);
            LoopLabels = saved;
            return list.First;
        }

        private EXPRSTMT BindFor(FORSTMTNODE node)
        {
            // The for statement gets its own scope, so locals declared in the initializer are
            // visible in the condition, the increment and the body, but not after the loop.
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            if (node.InitialNode != null)
            {
                if (node.InitialNode.Kind == NODEKIND.DECLSTMT)
                {
                    list.Add(BindDeclaration(node.InitialNode as DECLSTMTNODE));
                }
                else
                {
                    list.Add(BindExprList(node.InitialNode));
                }
            }
            LOOPLABELS saved = LoopLabels;
            LOOPLABELS labels = new LOOPLABELS(this);
            EXPRLABEL bodyLabel = NewExprLabel(), testLabel = NewExprLabel();
            // The condition is bound before the body, even though it is emitted after it at
            // testLabel.
            EXPR cond = node.ExpressionNode == null ? null : BindBoolean(node.ExpressionNode);
            // The lowering is "init; goto test; body: stmt; continue: incr; test: if cond goto
            // body; break:". A continue therefore runs the increment before the test.
            list.Add(NewGoto(testLabel, null));
            list.Add(bodyLabel);
            list.Add(BindEmbedded(node.StatementNode));
            list.Add(labels.ContinueLabel);
            if (node.IncrementNode != null)
            {
                list.Add(BindExprList(node.IncrementNode));
            }
            list.Add(testLabel);
            // With no condition, the test becomes an unconditional jump back to the body, so only
            // a break, goto, return or throw leaves the loop.
            list.Add(cond == null ? NewGoto(bodyLabel, node) : NewGotoIf(cond, bodyLabel, true, node));
            list.Add(labels.BreakLabel);
            LoopLabels = saved;
            return CloseBlock(block, list);
        }

        private EXPRSTMT BindExprList(BASENODE node)
        {
            StmtList list = new StmtList();
            foreach (BASENODE e in Items(node))
            {
                // Each comma-separated expression becomes its own statement, and a null binding
                // result is skipped.
                EXPR expr = BindExpr(e, true);
                if (expr != null)
                {
                    list.Add(NewStmtExpr(expr, e));
                }
            }
            return list.First;
        }

        /// <summary>
        /// foreach over a single-rank array indexes it; otherwise the GetEnumerator pattern or
        /// IEnumerable(T) is used inside try/finally that disposes the enumerator.
        /// </summary>
        private EXPRSTMT BindForeach(FORSTMTNODE node)
        {
            // The loop leaves varNode as the last declarator in the list. In the usual foreach
            // form there is exactly one.
            DECLSTMTNODE declNode = node.InitialNode as DECLSTMTNODE;
            VARDECLNODE varNode = null;
            foreach (BASENODE v in Items(declNode.VariablesNode))
            {
                varNode = v as VARDECLNODE;
            }
            // The collection is bound before the block opens, so the iteration variable is not yet
            // in scope while it is bound.
            EXPR coll = BindRValue(node.ExpressionNode);
            TYPESYM declType = BindType(declNode.TypeNode);
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            // A collection that failed to bind gives an empty block and no loop at all.
            if (!coll.IsOK)
            {
                return CloseBlock(block, list);
            }
            // Null and typeless operands such as method groups and lambdas cannot be enumerated.
            // Each gets its own error and an empty block.
            if (coll.TypeSym.IsNULLSYM || coll.IsNull() || coll.TypeSym.IsMETHGRPSYM || coll.TypeSym.IsANONMETHSYM || coll.TypeSym.IsLAMBDAEXPRSYM)
            {
                if (coll.TypeSym.IsNULLSYM || coll.IsNull())
                {
                    compiler.Error(node.ExpressionNode, CSCERRID.ERR_NullNotValid);
                }
                else
                {
                    compiler.Error(node.ExpressionNode, CSCERRID.ERR_AnonMethGrpInForEach, new ErrArg(coll.TypeSym));
                }
                return CloseBlock(block, list);
            }
            LOOPLABELS saved = LoopLabels;
            LOOPLABELS labels = new LOOPLABELS(this);
            EXPRLABEL bodyLabel = NewExprLabel();
            ARRAYSYM array = coll.TypeSym as ARRAYSYM;
            // A single-rank array is walked by index: "arr = coll; i = 0; goto test; body: var =
            // arr[i]; stmt; continue: i = i + 1; test: if i < arr.Length goto body; break:". For a
            // three-element array the body runs with i = 0, 1 and 2, and the test fails at i = 3.
            // Arrays of higher rank take the enumerator path below.
            if (array != null && array.Rank == 1)
            {
                // The array is copied into a temp first, so the collection expression is evaluated
                // only once.
                LOCVARSYM arr = NewTempLocal(array, TEMP_KIND.FOREACH_ARRAY);
                LOCVARSYM index = NewTempLocal(PT(PREDEFTYPE.INT), TEMP_KIND.FOREACH_ARRAYINDEX);
                list.Add(NewStmtExpr(Assign(NewLocalExpr(arr, null), coll), null));
                list.Add(NewStmtExpr(Assign(NewLocalExpr(index, null), NewInt(0, null)), null));
                EXPRLABEL testLabel = NewExprLabel();
                list.Add(NewGoto(testLabel, null));
                list.Add(bodyLabel);
                EXPR elem = NewBinop(EXPRKIND.ARRINDEX, array.ElementTypeSym, NewLocalExpr(arr, null), NewLocalExpr(index, null), node);
                list.Add(BindForeachBody(node, varNode, declType, elem));
                list.Add(labels.ContinueLabel);
                list.Add(NewStmtExpr(Assign(NewLocalExpr(index, null),
                    NewBinop(EXPRKIND.ADD, PT(PREDEFTYPE.INT), NewLocalExpr(index, null), NewInt(1, null), null)), null));
                list.Add(testLabel);
                EXPR length = NewBinop(EXPRKIND.ARRLENGTH, PT(PREDEFTYPE.INT), NewLocalExpr(arr, null), null, null);
                list.Add(NewGotoIf(NewBinop(EXPRKIND.LT, PT(PREDEFTYPE.BOOL), NewLocalExpr(index, null), length, null), bodyLabel, true, node));
                list.Add(labels.BreakLabel);
                LoopLabels = saved;
                return CloseBlock(block, list);
            }

            TYPESYM elemType;
            // Any other type goes through BindGetEnumerator. A null result means an error was
            // already reported, and the loop is dropped.
            EXPR getEnum = BindGetEnumerator(node.ExpressionNode, coll, out elemType);
            if (getEnum == null)
            {
                LoopLabels = saved;
                return CloseBlock(block, list);
            }
            TYPESYM enumType = getEnum.TypeSym;
            // The enumerator is stored in a temp before the try, so the finally can dispose
            // exactly that object.
            LOCVARSYM en = NewTempLocal(enumType, TEMP_KIND.FOREACH_GETENUM);
            list.Add(NewStmtExpr(Assign(NewLocalExpr(en, null), getEnum), null));

            // The MoveNext loop runs inside a TRYSCOPE block. A break or return from the body
            // therefore leaves a try scope, which MarkLeave can see.
            EXPRBLOCK tryBlock = OpenBlock(node, SCOPEFLAGS.TRYSCOPE);
            // The continue and body labels are given the try scope, because they are placed inside
            // that block.
            labels.ContinueLabel.ScopeSym = bodyLabel.ScopeSym = curScope;
            StmtList tryList = new StmtList();
            // The lowering is "goto continue; body: var = en.Current; stmt; continue: if
            // en.MoveNext() goto body;". MoveNext is called before the first element is read.
            tryList.Add(NewGoto(labels.ContinueLabel, null));
            tryList.Add(bodyLabel);
            EXPR current = BindPredefCall(node.ExpressionNode, enumType, compiler.NameManager.GetPredefinedName(PREDEFNAME.CURRENT),
                NewLocalExpr(en, null), null, true);
            tryList.Add(BindForeachBody(node, varNode, declType, current));
            tryList.Add(labels.ContinueLabel);
            EXPR moveNext = BindPredefCall(node.ExpressionNode, enumType, compiler.NameManager.GetPredefinedName(PREDEFNAME.MOVENEXT),
                NewLocalExpr(en, null), null, false);
            tryList.Add(NewGotoIf(moveNext, bodyLabel, true, node));
            CloseBlock(tryBlock, tryList);
            LoopLabels = saved;

            // False means a type that cannot be converted to IDisposable is not an error here.
            // Without any dispose code, the try block is emitted on its own, with no finally.
            EXPRSTMT dispose = BindDispose(node, en, false);
            if (dispose == null)
            {
                list.Add(tryBlock);
            }
            else
            {
                list.Add(NewTryFinally(node, tryBlock, dispose));
            }
            // The break label sits after the try/finally, so breaking out of the body still passes
            // through the disposal.
            list.Add(labels.BreakLabel);
            return CloseBlock(block, list);
        }

        /// <summary>
        /// The iteration variable (read-only) declared and assigned from value, then the body.
        /// </summary>
        private EXPRSTMT BindForeachBody(FORSTMTNODE node, VARDECLNODE varNode, TYPESYM declType, EXPR value)
        {
            // The body gets a new scope for each binding of the iteration variable. An explicit
            // block body is bound directly inside it rather than adding a second scope.
            EXPRBLOCK block = OpenBlock(node.StatementNode, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            if (declType.IsIMPLICITTYPESYM)
            {
                // An implicitly typed iteration variable takes the type of the element expression,
                // either the array element type or the type of Current.
                declType = value.TypeSym;
            }
            LOCVARSYM local = DeclareLocal(varNode.NameNode, declType, varNode);
            if (local != null)
            {
                // The iteration variable cannot be assigned and counts as both used and assigned,
                // since the loop itself writes to it.
                local.IsNonWriteable = true;
                local.IsUsed = true;
                assignedLocals.Add(local);
                EXPRDECL decl = New<EXPRDECL>(EXPRKIND.DECL, varNode, null);
                decl.LocVarSym = local;
                // MustCast applies an explicit conversion, so an element of type object can be
                // declared as, for example, string without an error here.
                decl.InitialExpr = MustCast(value, declType, node.InitialNode);
                list.Add(decl);
            }
            if (node.StatementNode != null)
            {
                list.Add(node.StatementNode.Kind == NODEKIND.BLOCK ? BindBlock(node.StatementNode as BLOCKNODE) : BindEmbedded(node.StatementNode));
            }
            return CloseBlock(block, list);
        }

        /// <summary>
        /// coll.GetEnumerator() by the pattern (a public instance GetEnumerator whose result has
        /// MoveNext and Current) or through IEnumerable(T)/IEnumerable.
        /// </summary>
        private EXPR BindGetEnumerator(BASENODE tree, EXPR coll, out TYPESYM elemType)
        {
            elemType = null;
            string getEnumName = compiler.NameManager.GetPredefinedName(PREDEFNAME.GETENUMERATOR);
            TYPESYM collType = coll.TypeSym;
            // GetEnumerator members are looked up on the collection type itself.
            MemberSet set = LookupMembers(collType, getEnumName, 0, SYMBMASK.METHSYM, collType);
            // The pattern is tried for any non-interface type, and for an interface only when
            // exactly one GetEnumerator is found.
            if (!collType.IsInterfaceType() || set.Syms.Count == 1)
            {
                foreach (SymWithType swt in set.Syms)
                {
                    METHSYM m = swt.Sym as METHSYM;
                    // Only a public, non-static, parameterless and non-generic GetEnumerator
                    // qualifies. The first qualifying one decides the outcome, either a call or a
                    // BadGetEnumerator error.
                    if (!m.IsStatic && m.Access == ACCESS.PUBLIC && TypeArray.Size(m.ParameterTypes) == 0 && TypeArray.Size(m.TypeVariables) == 0)
                    {
                        // The return type is substituted with the type arguments of the type the
                        // method was found on, so Current and MoveNext are looked up on the
                        // constructed enumerator type.
                        TYPESYM ret = SymMgr.SubstType(m.ReturnTypeSym, swt.AggTypeSym);
                        MemberSet cur = LookupMembers(ret, compiler.NameManager.GetPredefinedName(PREDEFNAME.CURRENT), 0, SYMBMASK.PROPSYM, ret);
                        MemberSet move = LookupMembers(ret, compiler.NameManager.GetPredefinedName(PREDEFNAME.MOVENEXT), 0, SYMBMASK.METHSYM, ret);
                        if (cur.Syms.Count > 0 && move.Syms.Count > 0 && ret.IsATSorNUBSYM() || ret.IsTYVARSYM)
                        {
                            // The element type comes from the first Current property found,
                            // substituted in the same way.
                            elemType = cur.Syms.Count > 0 ? SymMgr.SubstType((cur.First.Sym as PROPSYM).ReturnTypeSym, cur.First.AggTypeSym) : null;
                            return BuildCall(tree, new MethWithInst(m, swt.AggTypeSym, null), coll, null, false);
                        }
                        compiler.Error(tree, CSCERRID.ERR_BadGetEnumerator, new ErrArg(ret), new ErrArg(m));
                        return null;
                    }
                }
            }
            // Fallback: the interfaces of the collection type and of every base class, or of a
            // type variable's base class, are gathered, with the collection type first when it is
            // itself an interface.
            AGGTYPESYM iface = null;
            AGGSYM genEnumerable = compiler.GetOptPredefAgg(PREDEFTYPE.G_IENUMERABLE, true);
            List<AGGTYPESYM> all = new List<AGGTYPESYM>();
            if (collType.IsInterfaceType())
            {
                all.Add(collType as AGGTYPESYM);
            }
            for (TYPESYM t = collType; t != null; t = t.IsAGGTYPESYM ? (t as AGGTYPESYM).GetBaseClass() : t.IsTYVARSYM ? (t as TYVARSYM).BaseClassSym : null)
            {
                compiler.EnsureState(t, AggStateEnum.Prepared);
                TypeArray ifaces = t.IsAGGTYPESYM ? (t as AGGTYPESYM).GetIfacesAll() : t.IsTYVARSYM ? (t as TYVARSYM).AllInterfaces : null;
                for (int i = 0; i < TypeArray.Size(ifaces); i++)
                {
                    all.Add(ifaces[i] as AGGTYPESYM);
                }
            }
            foreach (AGGTYPESYM t in all)
            {
                // Exactly one instantiation of the generic IEnumerable may appear. For example, a
                // type whose interfaces include both IEnumerable(int) and IEnumerable(string) is
                // reported as ambiguous, and nothing is bound.
                if (genEnumerable != null && t.GetAggregate() == genEnumerable)
                {
                    if (iface != null && iface != t)
                    {
                        compiler.Error(tree, CSCERRID.ERR_MultipleIEnumOfT, new ErrArg(collType), new ErrArg(genEnumerable));
                        return null;
                    }
                    iface = t;
                }
            }
            // With no generic interface, the non-generic IEnumerable is used when it is among the
            // gathered interfaces, or when the collection is an array.
            if (iface == null)
            {
                AGGTYPESYM enumerable = compiler.GetOptPredefType(PREDEFTYPE.IENUMERABLE, true);
                if (enumerable != null && (all.Contains(enumerable) || collType.IsARRAYSYM))
                {
                    iface = enumerable;
                }
            }
            if (iface == null)
            {
                compiler.Error(tree, CSCERRID.ERR_ForEachMissingMember, new ErrArg(collType), new ErrArg(getEnumName));
                return null;
            }
            // The collection is converted to the chosen interface, and GetEnumerator is called
            // through it. On this path elemType stays null.
            EXPR obj = MustConvert(coll, iface, tree);
            return BindPredefCall(tree, iface, getEnumName, obj, null, false);
        }

        /// <summary>
        /// The finally statement disposing local: nothing when its type cannot be disposable,
        /// a direct call when it is, a test with "as IDisposable" otherwise. mustDispose reports
        /// types that are not convertible to IDisposable (using).
        /// </summary>
        private EXPRSTMT BindDispose(BASENODE tree, LOCVARSYM local, bool mustDispose)
        {
            AGGTYPESYM disposable = compiler.GetOptPredefType(PREDEFTYPE.IDISPOSABLE, true);
            TYPESYM type = local.TypeSym;
            // With no IDisposable type available, or an error-typed local, no dispose code is
            // made, and callers then emit the try block without a finally.
            if (disposable == null || type.IsERRORSYM)
            {
                return null;
            }
            string dispose = compiler.NameManager.GetPredefinedName(PREDEFNAME.DISPOSE);
            EXPR obj = NewLocalExpr(local, tree);
            // If the local's type converts implicitly to IDisposable, Dispose is called through
            // that conversion.
            if (IsImplicitTypeConv(type, disposable))
            {
                EXPR call = BindPredefCall(tree, disposable, dispose, Convert(obj, disposable, ConvFlags.None, tree), null, false);
                EXPRSTMT stmt = NewStmtExpr(call, null);
                // A non-nullable value type is never null, so it is disposed unconditionally.
                if (type.IsValueType() && !type.IsNUBSYM)
                {
                    return stmt;
                }
                StmtList list = new StmtList();
                EXPRLABEL skip = NewExprLabel();
                // Reference types and nullable types get "if ((object)local == null) goto skip;
                // local.Dispose(); skip:", so a null resource is not disposed.
                list.Add(NewGotoIf(NewBinop(EXPRKIND.EQ, PT(PREDEFTYPE.BOOL), Convert(NewLocalExpr(local, null), PT(PREDEFTYPE.OBJECT), ConvFlags.None, tree),
                    NewConst(PT(PREDEFTYPE.OBJECT), null, null), null), skip, true, null));
                list.Add(stmt);
                list.Add(skip);
                return list.First;
            }
            // A using statement needs its resource to convert to IDisposable. Foreach passes false
            // here and falls through to the run-time test below.
            if (mustDispose)
            {
                compiler.Error(tree, CSCERRID.ERR_NoConvToIDisp, new ErrArg(type));
                return null;
            }
            // A value type or a sealed class that does not convert to IDisposable gets no dispose
            // code.
            if (type.IsValueType() || type.IsAGGTYPESYM && type.GetAggregate().IsSealed)
            {
                return null;
            }
            // Any other type is tested at run time: "d = (object)local as IDisposable; if (d ==
            // null) goto end; d.Dispose(); end:".
            LOCVARSYM d = NewTempLocal(disposable, TEMP_KIND.SHORTLIVED);
            StmtList tests = new StmtList();
            EXPRLABEL end = NewExprLabel();
            EXPR asExpr = NewBinop(EXPRKIND.AS, disposable, Convert(NewLocalExpr(local, null), PT(PREDEFTYPE.OBJECT), ConvFlags.None, tree),
                New<EXPRTYPE>(EXPRKIND.TYPE, null, disposable), null);
            tests.Add(NewStmtExpr(Assign(NewLocalExpr(d, null), asExpr), null));
            tests.Add(NewGotoIf(NewBinop(EXPRKIND.EQ, PT(PREDEFTYPE.BOOL), NewLocalExpr(d, null), NewConst(disposable, null, null), null), end, true, null));
            tests.Add(NewStmtExpr(BindPredefCall(tree, disposable, dispose, NewLocalExpr(d, null), null, false), null));
            tests.Add(end);
            return tests.First;
        }

        private EXPRTRY NewTryFinally(BASENODE tree, EXPRBLOCK tryBlock, EXPRSTMT finallyStmts)
        {
            // The finally block is opened after the caller closed the try block, so it becomes a
            // sibling scope and not one nested inside the try.
            EXPRBLOCK fin = OpenBlock(tree, SCOPEFLAGS.FINALLYSCOPE);
            StmtList list = new StmtList();
            list.Add(finallyStmts);
            CloseBlock(fin, list);
            // Linking the try scope to its finally scope lets MarkLeave flag jumps that leave the
            // try with ASFINALLYLEAVE.
            tryBlock.ScopeSym.FinallyScopeSym = fin.ScopeSym;
            EXPRTRY tryExpr = New<EXPRTRY>(EXPRKIND.TRY, tree, null);
            // LITERALCONST is set on every try/finally made here and by BindTry, and on no try
            // that only has catch handlers.
            tryExpr.Flags |= EXPRFLAG.LITERALCONST;
            tryExpr.TryBlockExpr = tryBlock;
            tryExpr.HandlersExpr = fin;
            return tryExpr;
        }

        //------------------------------------------------------------
        // switch, goto, return, throw
        //------------------------------------------------------------

        private EXPRSTMT BindSwitch(SWITCHSTMTNODE node)
        {
            // A nullable of a switchable type is stored in a temp, and the switch then runs on its
            // GetValueOrDefault. The null case is handled by a separate jump placed before the
            // switch.
            EXPR arg = BindRValue(node.ExpressionNode);
            LOCVARSYM nub = null;
            EXPR nubArg = null;
            EXPRSWITCHLABEL nullLabel = null;
            if (arg.IsOK && arg.TypeSym.IsNUBSYM && IsSwitchType((arg.TypeSym as NUBSYM).BaseTypeSym))
            {
                nub = NewTempLocal(arg.TypeSym, TEMP_KIND.SHORTLIVED);
                nubArg = arg;
                arg = BindNubMember(node, NewLocalExpr(nub, null), PREDEFNAME.GETVALUEORDEFAULT, false);
            }
            // The governing type is worked out only for a well-bound argument. Without one, govern
            // is null and every case key is skipped.
            TYPESYM govern = arg.IsOK ? SwitchGoverningType(node.ExpressionNode, ref arg) : null;
            EXPRSWITCH sw = New<EXPRSWITCH>(EXPRKIND.SWITCH, node, null);
            LOOPLABELS saved = LoopLabels;
            LOOPLABELS labels = new LOOPLABELS();
            // The switch has its own break label. Continue passes through to the enclosing loop's
            // continue label, or is null when there is no loop.
            labels.BreakLabel = sw.BreakLabelExpr = NewExprLabel();
            labels.ContinueLabel = saved == null ? null : saved.ContinueLabel;
            labels.InAnon = saved != null && saved.InAnon;
            // The current switch state is saved so that a switch nested inside a case body can
            // restore it, leaving goto case in the outer body resolving against the outer switch.
            EXPRSWITCH savedSwitch = curSwitch;
            TYPESYM savedGovern = curSwitchGovern;
            EXPRSWITCHLABEL savedNullLabel = curSwitchNullLabel;
            curSwitch = sw;
            curSwitchGovern = govern;
            sw.ArgumentExpr = arg;

            // All case sections share a single SWITCHSCOPE block.
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.SWITCHSCOPE);
            List<List<EXPRSWITCHLABEL>> sections = new List<List<EXPRSWITCHLABEL>>();
            List<CASENODE> caseNodes = new List<CASENODE>();
            bool hasDefault = false;
            foreach (BASENODE c in Items(node.CasesNode))
            {
                CASENODE caseNode = c as CASENODE;
                List<EXPRSWITCHLABEL> section = new List<EXPRSWITCHLABEL>();
                foreach (BASENODE l in Items(caseNode.LabelsNode))
                {
                    EXPRSWITCHLABEL label = New<EXPRSWITCHLABEL>(EXPRKIND.SWITCHLABEL, l, null);
                    label.ScopeSym = curScope;
                    BASENODE keyNode = (l as UNOPNODE).Operand;
                    string text;
                    // A label with no operand is default. Its KeyExpr stays null, and that is how
                    // FindSwitchLabel finds it later.
                    if (keyNode == null)
                    {
                        if (hasDefault)
                        {
                            compiler.Error(l, CSCERRID.ERR_DuplicateCaseLabel, new ErrArg("default"));
                        }
                        hasDefault = true;
                        text = "default:";
                    }
                    else if (nub != null && keyNode.Kind == NODEKIND.CONSTVAL && (keyNode as CONSTVALNODE).Value.IsNull)
                    {
                        if (nullLabel != null)
                        {
                            compiler.Error(l, CSCERRID.ERR_DuplicateCaseLabel, new ErrArg("case null:"));
                        }
                        label.LabelSym = compiler.LocalSymbolManager.CreateLocalSym(SYMKIND.LABELSYM, "case null:", curScope) as LABELSYM;
                        label.LabelSym.LabelExpr = label;
                        section.Add(nullLabel = label);
                        continue;
                    }
                    else
                    {
                        // A key that fails to bind or is not a constant is reported in
                        // BindSwitchKey and then left out of the section entirely.
                        label.KeyExpr = govern == null ? null : BindSwitchKey(keyNode, govern);
                        if (label.KeyExpr == null)
                        {
                            continue;
                        }
                        // The text, such as "case 10:", becomes the name of the label symbol. It
                        // cannot clash with a user label, because identifiers cannot contain
                        // spaces or colons.
                        text = "case " + KeyText(label.KeyExpr as EXPRCONSTANT) + ":";
                        // A repeated key is reported, but its label is still added to the switch.
                        if (FindSwitchLabel(sw, label.KeyExpr as EXPRCONSTANT) != null)
                        {
                            compiler.Error(l, CSCERRID.ERR_DuplicateCaseLabel, new ErrArg(text));
                        }
                    }
                    label.LabelSym = compiler.LocalSymbolManager.CreateLocalSym(SYMKIND.LABELSYM, text, curScope) as LABELSYM;
                    label.LabelSym.LabelExpr = label;
                    sw.LabelArray.Add(label);
                    section.Add(label);
                }
                sections.Add(section);
                caseNodes.Add(caseNode);
            }
            // Labels of every section are declared before any section body is bound, so a goto can
            // jump forward into a later section.
            foreach (CASENODE caseNode in caseNodes)
            {
                DeclareLabels(caseNode.StatementsNode);
            }
            // curSwitchNullLabel is set only now, once the null label is known and before the
            // bodies that might use "goto case null" are bound.
            curSwitchNullLabel = nullLabel;
            LoopLabels = labels;
            StmtList bodies = new StmtList();
            for (int i = 0; i < sections.Count; i++)
            {
                StmtList stmts = new StmtList();
                for (STATEMENTNODE s = caseNodes[i].StatementsNode; s != null; s = s.NextStatementNode)
                {
                    stmts.Add(BindStatement(s));
                }
                List<EXPRSWITCHLABEL> section = sections[i];
                // A section with no surviving labels is dropped after its statements were bound,
                // so their errors are still reported.
                if (section.Count == 0)
                {
                    continue;
                }
                // The section's statements hang off its last label, and an empty body gets a NOOP.
                // For "case 1: case 2: stmts", label 2 carries stmts and label 1 falls through to
                // it.
                section[section.Count - 1].StatementsExpr = stmts.First ?? New<EXPRNOOP>(EXPRKIND.NOOP, caseNodes[i], null);
                foreach (EXPRSWITCHLABEL label in section)
                {
                    bodies.Add(label);
                }
            }
            LoopLabels = saved;
            curSwitch = savedSwitch;
            curSwitchGovern = savedGovern;
            curSwitchNullLabel = savedNullLabel;
            sw.BodiesExpr = bodies.First as EXPRSWITCHLABEL;
            // Labels are sorted only after the bodies are linked. The order in BodiesExpr stays
            // the source order, while LabelArray is ordered by CCompareSwitchLabels.
            sw.LabelArray.Sort(new CCompareSwitchLabels());
            sw.LabelCount = sw.LabelArray.Count;
            if (hasDefault)
            {
                // INDEXER is set on the switch exactly when it has a default label.
                sw.Flags |= EXPRFLAG.INDEXER;
            }
            // A switch with no sections is warned about only when its governing type is valid.
            if (sections.Count == 0 && govern != null)
            {
                compiler.Error(node, CSCERRID.WRN_EmptySwitch);
            }
            StmtList list = new StmtList();
            if (nub != null)
            {
                list.Add(NewStmtExpr(Assign(NewLocalExpr(nub, null), nubArg), node));
                // Before the switch, a null value jumps to the case-null label, else to default,
                // else to the break label. For example, a null "int?" in a switch with only "case
                // 1:" and "default:" goes to default.
                list.Add(NewGotoIf(BindNubMember(node, NewLocalExpr(nub, null), PREDEFNAME.HASVALUE, true), nullLabel ?? FindSwitchLabel(sw, null) ?? sw.BreakLabelExpr, false, node));
            }
            list.Add(sw);
            CloseBlock(block, list);
            StmtList result = new StmtList();
            // The break label is placed after the whole block, so breaking out of any section
            // lands after the switch.
            result.Add(block);
            result.Add(sw.BreakLabelExpr);
            return result.First;
        }

        private static string KeyText(EXPRCONSTANT key)
        {
            // Null keys print as null, and strings are quoted: a key of "a" gives "case \"a\":".
            // Other keys use the invariant culture, so 10 gives "case 10:".
            if (key.TypeSym.IsPredefType(PREDEFTYPE.STRING) || key.ConstVal.IsNull)
            {
                return key.ConstVal.IsNull ? "null" : "\"" + key.GetStringValue() + "\"";
            }
            return System.Convert.ToString(key.ConstVal.GetObject(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For a switch on a constant, the label it goes to: the matching case, else default, else
        /// its break label; null for other switches.
        /// </summary>
        internal static EXPRLABEL ConstantSwitchTarget(EXPRSWITCH sw)
        {
            // A cast is stripped first, because SwitchGoverningType wraps an enum argument in a
            // cast to its underlying type. The constant is then looked up, falling back to default
            // and then to break. For example, "switch (3)" with cases 1 and 2 and no default
            // yields the break label.
            EXPR arg = sw.ArgumentExpr.Kind == EXPRKIND.CAST ? (sw.ArgumentExpr as EXPRCAST).Operand : sw.ArgumentExpr;
            EXPRCONSTANT key = arg.GetConst() as EXPRCONSTANT;
            return key == null ? null : FindSwitchLabel(sw, key) ?? FindSwitchLabel(sw, null) ?? sw.BreakLabelExpr;
        }

        private static EXPRSWITCHLABEL FindSwitchLabel(EXPRSWITCH sw, EXPRCONSTANT key)
        {
            foreach (EXPRSWITCHLABEL label in sw.LabelArray)
            {
                EXPRCONSTANT k = label.KeyExpr as EXPRCONSTANT;
                // A null key matches only the default label, which has no KeyExpr. Any other key
                // needs a label whose constant is equal to it.
                if (key == null ? k == null : k != null && k.IsEqual(key))
                {
                    return label;
                }
            }
            return null;
        }

        /// <summary>
        /// The governing type: integral, bool, char, string or enum (switched on as its underlying type),
        /// or the one of these that a single user-defined implicit conversion reaches.
        /// </summary>
        private TYPESYM SwitchGoverningType(BASENODE tree, ref EXPR arg)
        {
            TYPESYM type = arg.TypeSym;
            // An enum is switched on as its underlying type. The argument is cast to that type,
            // but the enum itself is returned, so BindSwitchKey converts keys to the enum first.
            if (IsSwitchType(type))
            {
                if (type.IsEnumType())
                {
                    compiler.EnsureState(type, AggStateEnum.Prepared);
                    arg = NewCast(arg, type.UnderlyingType(), 0);
                }
                return type;
            }
            // Otherwise the candidates are tried in this fixed order. The first one an implicit
            // conversion reaches wins, so a type convertible to both int and long is governed by
            // int.
            PREDEFTYPE[] order = { PREDEFTYPE.SBYTE, PREDEFTYPE.BYTE, PREDEFTYPE.SHORT, PREDEFTYPE.USHORT, PREDEFTYPE.INT, PREDEFTYPE.UINT,
                PREDEFTYPE.LONG, PREDEFTYPE.ULONG, PREDEFTYPE.CHAR, PREDEFTYPE.STRING };
            foreach (PREDEFTYPE pt in order)
            {
                EXPR conv = Convert(arg, PT(pt), ConvFlags.NoError, tree);
                // The conversion is only taken for an aggregate type that is not a simple type.
                // Otherwise every candidate is skipped, and the error below is reported.
                if (conv != null && type.IsAGGTYPESYM && !type.IsSimpleType())
                {
                    arg = conv;
                    return PT(pt);
                }
            }
            compiler.Error(tree, CSCERRID.ERR_IntegralTypeValueExpected);
            return null;
        }

        private bool IsSwitchType(TYPESYM type)
        {
            if (type.IsEnumType() || type.IsPredefType(PREDEFTYPE.STRING) || type.IsPredefType(PREDEFTYPE.CHAR) || type.IsPredefType(PREDEFTYPE.BOOL))
            {
                return true;
            }
            // Any other predefined type qualifies only when its fundamental type is integral, that
            // is, not NONE and not beyond LASTINTEGRAL.
            return type.IsPredefined() && type.FundamentalType() <= FUNDTYPE.LASTINTEGRAL && type.FundamentalType() != FUNDTYPE.NONE;
        }

        /// <summary>
        /// A case key converted to the governing type (enums to their underlying type).
        /// </summary>
        private EXPR BindSwitchKey(BASENODE keyNode, TYPESYM govern, bool isGotoCase = false)
        {
            EXPR key = BindExpr(keyNode);
            if (!key.IsOK)
            {
                return null;
            }
            // For goto case, a constant that needs an explicit conversion to the governing type
            // triggers a warning and is cast explicitly, rather than failing as it would for a
            // case label.
            if (isGotoCase && key.Kind == EXPRKIND.CONSTANT && Convert(key, govern, ConvFlags.NoError, keyNode) == null
                && Convert(key, govern, ConvFlags.NoError | ConvFlags.Explicit, keyNode) != null)
            {
                compiler.Error(keyNode, CSCERRID.WRN_GotoCaseShouldConvert, new ErrArg(govern));
                key = MustCast(key, govern, keyNode);
            }
            key = MustConvert(key, govern, keyNode);
            if (!key.IsOK)
            {
                return null;
            }
            // The key must fold to a constant after conversion. A variable or a method call is
            // reported and yields null.
            if (key.Kind != EXPRKIND.CONSTANT)
            {
                compiler.Error(keyNode, CSCERRID.ERR_ConstantExpected);
                return null;
            }
            // Enum keys are rebuilt as constants of the underlying type to match the cast
            // argument. For example, with "enum E : byte", a key E.A whose value is 2 becomes a
            // byte constant 2.
            if (govern.IsEnumType())
            {
                key = NewConst(govern.UnderlyingType(), ConvertConstValue((key as EXPRCONSTANT).ConstVal.GetObject(), govern.UnderlyingType(), false), keyNode);
            }
            return key;
        }

        private EXPRSTMT BindGoto(EXPRSTMTNODE node)
        {
            // A plain goto keeps only the label name and current scope, and is marked
            // UNREALIZEDGOTO. The label is not looked up here.
            if ((node.Flags & NODEFLAGS.GOTO_CASE) == 0)
            {
                EXPRGOTO gt = New<EXPRGOTO>(EXPRKIND.GOTO, node, null);
                gt.LabelName = (node.ArgumentsNode as NAMENODE).Name;
                gt.CurrentScopeSym = curScope;
                gt.Flags |= EXPRFLAG.UNREALIZEDGOTO;
                return gt;
            }
            if (curSwitch == null)
            {
                compiler.Error(node, CSCERRID.ERR_InvalidGotoCase);
                // Error paths for goto case return a THROW statement node with no operand.
                return New<EXPRTHROW>(EXPRKIND.THROW, node, null);
            }
            EXPRCONSTANT key = null;
            string text = "default:";
            // "goto case null" is only valid in a switch on a nullable that has a case-null label,
            // and it jumps straight to that label.
            if (curSwitchNullLabel != null && node.ArgumentsNode != null && node.ArgumentsNode.Kind == NODEKIND.CONSTVAL && (node.ArgumentsNode as CONSTVALNODE).Value.IsNull)
            {
                return NewGoto(curSwitchNullLabel, node);
            }
            if (node.ArgumentsNode != null)
            {
                key = curSwitchGovern == null ? null : BindSwitchKey(node.ArgumentsNode, curSwitchGovern, true) as EXPRCONSTANT;
                if (key == null)
                {
                    return New<EXPRTHROW>(EXPRKIND.THROW, node, null);
                }
                text = "case " + KeyText(key) + ":";
            }
            // With no argument (goto default), key stays null, and FindSwitchLabel returns the
            // default label if there is one.
            EXPRSWITCHLABEL target = FindSwitchLabel(curSwitch, key);
            if (target == null)
            {
                compiler.Error(node, CSCERRID.ERR_LabelNotFound, new ErrArg(text));
                return New<EXPRTHROW>(EXPRKIND.THROW, node, null);
            }
            return NewGoto(target, node);
        }

        /// <summary>
        /// Marks a jump leaving try or catch scopes (CTOR, and ASFINALLYLEAVE through a finally);
        /// a jump out of a finally is an error.
        /// </summary>
        private bool MarkLeave(EXPRSTMT stmt, SCOPESYM target)
        {
            // Walks outward from the current scope until it reaches the target scope, a NOEXIT
            // scope or the outermost scope. A null target, as in BindReturn, means walking all the
            // way out until a NOEXIT scope stops it.
            for (SCOPESYM scope = curScope; scope != null && scope != target && (scope.ScopeFlags & SCOPEFLAGS.NOEXIT) == 0; scope = scope.ParentSym as SCOPESYM)
            {
                // Passing through a finally scope is an error, and the flags set so far are kept.
                if ((scope.ScopeFlags & SCOPEFLAGS.FINALLYSCOPE) != 0)
                {
                    compiler.Error(stmt.TreeNode, CSCERRID.ERR_BadFinallyLeave);
                    return false;
                }
                if ((scope.ScopeFlags & (SCOPEFLAGS.TRYSCOPE | SCOPEFLAGS.CATCHSCOPE)) != 0)
                {
                    // CTOR marks a jump that leaves a try or catch. ASFINALLYLEAVE is added when
                    // that try has a finally, as linked by NewTryFinally or BindTry.
                    stmt.Flags |= EXPRFLAG.CTOR;
                    if (scope.FinallyScopeSym != null)
                    {
                        stmt.Flags |= EXPRFLAG.ASFINALLYLEAVE;
                    }
                }
            }
            return true;
        }

        private EXPRSTMT BindReturn(EXPRSTMTNODE node)
        {
            EXPRRETURN ret = New<EXPRRETURN>(EXPRKIND.RETURN, node, null);
            ret.CurrentScopeSym = curScope;
            // In an iterator method's own body a return is rejected, and no statement is produced.
            // A lambda inside an iterator is unaffected.
            if (curAnon == null && methInfo.IsIterator)
            {
                compiler.Error(node, CSCERRID.ERR_ReturnInIterator);
                return null;
            }
            TYPESYM retType = curAnon != null ? curAnon.ReturnTypeSym : methSym.ReturnTypeSym;
            // An anonymous function whose return type is still unknown only collects its return
            // values in ReturnExprList, without conversions, errors or leave marking.
            if (curAnon != null && retType == null)
            {
                ret.ObjectExpr = node.ArgumentsNode == null ? null : BindRValue(node.ArgumentsNode);
                if (ret.ObjectExpr != null)
                {
                    curAnon.ReturnExprList = NewList(ret.ObjectExpr, curAnon.ReturnExprList);
                }
                return ret;
            }
            if (node.ArgumentsNode != null)
            {
                EXPR value = BindRValue(node.ArgumentsNode);
                // A value returned from a void method or delegate is reported only when the value
                // itself bound without error.
                if (retType == null || retType.IsVOIDSYM)
                {
                    if (value.IsOK)
                    {
                        compiler.Error(node, CSCERRID.ERR_RetNoObjectRequired, new ErrArg((SYM)curAnon?.DelegateTypeSym ?? methSym));
                    }
                }
                else
                {
                    // In an anonymous function the value goes through ConvertAnonReturn; in a
                    // method it gets an ordinary implicit conversion.
                    ret.ObjectExpr = curAnon != null ? ConvertAnonReturn(value, retType, node.ArgumentsNode) : MustConvert(value, retType, node.ArgumentsNode);
                }
            }
            else if (retType != null && !retType.IsVOIDSYM)
            {
                compiler.Error(node, CSCERRID.ERR_RetObjectRequired, new ErrArg(retType));
            }
            // The result of MarkLeave is ignored here. Only the flags it sets on the return
            // matter.
            MarkLeave(ret, null);
            // A method-body return that leaves a try or catch sets HasReturnAsLeave on the method.
            // Returns inside anonymous functions never do.
            if ((ret.Flags & EXPRFLAG.CTOR) != 0 && curAnon == null)
            {
                methInfo.HasReturnAsLeave = true;
            }
            return ret;
        }

        private EXPRSTMT BindThrow(EXPRSTMTNODE node)
        {
            EXPRTHROW th = New<EXPRTHROW>(EXPRKIND.THROW, node, null);
            if (node.ArgumentsNode != null)
            {
                EXPR value = BindRValue(node.ArgumentsNode);
                if (value.IsOK)
                {
                    AGGTYPESYM exception = PT(PREDEFTYPE.EXCEPTION);
                    // The operand must be the null literal or convert implicitly to Exception.
                    // When it does not, ObjectExpr stays null.
                    if (!value.TypeSym.IsNULLSYM && !IsImplicitTypeConv(value.TypeSym, exception))
                    {
                        compiler.Error(node.ArgumentsNode, CSCERRID.ERR_BadExceptionType);
                    }
                    else
                    {
                        th.ObjectExpr = Convert(value, exception, ConvFlags.None, node);
                    }
                }
                return th;
            }
            bool inFinally = false;
            // A rethrow needs an enclosing catch within the current NOEXIT boundary. inFinally
            // notes whether a finally lies between the throw and that catch, which is a separate
            // error.
            for (SCOPESYM scope = curScope; scope != null && (scope.ScopeFlags & SCOPEFLAGS.NOEXIT) == 0; scope = scope.ParentSym as SCOPESYM)
            {
                inFinally |= (scope.ScopeFlags & SCOPEFLAGS.FINALLYSCOPE) != 0;
                if ((scope.ScopeFlags & SCOPEFLAGS.CATCHSCOPE) != 0)
                {
                    if (inFinally) compiler.Error(node, CSCERRID.ERR_BadEmptyThrowInFinally);
                    return th;
                }
            }
            compiler.Error(node, CSCERRID.ERR_BadEmptyThrow);
            return th;
        }

        //------------------------------------------------------------
        // try, lock, using
        //------------------------------------------------------------

        private EXPRSTMT BindTry(TRYSTMTNODE node)
        {
            // The catch list holds catch clauses and at most one finally block, which are
            // separated here.
            List<CATCHNODE> catches = new List<CATCHNODE>();
            BLOCKNODE finallyNode = null;
            foreach (BASENODE c in Items(node.CatchNode))
            {
                if (c.Kind == NODEKIND.CATCH)
                {
                    catches.Add(c as CATCHNODE);
                }
                else
                {
                    finallyNode = c as BLOCKNODE;
                }
            }
            EXPRBLOCK outer = null;
            // With both catches and a finally, an extra TRYSCOPE block wraps the try/catch, giving
            // "try { try {...} catch {...} } finally {...}".
            if (finallyNode != null && catches.Count > 0)
            {
                outer = OpenBlock(node, SCOPEFLAGS.TRYSCOPE);
            }
            EXPRSTMT result;
            if (catches.Count > 0)
            {
                // tryWithCatchDepth counts only while the protected block is bound, not the
                // handlers.
                tryWithCatchDepth++;
                EXPRBLOCK tryBlock = BindBlock(node.BlockNode, SCOPEFLAGS.TRYSCOPE);
                tryWithCatchDepth--;
                EXPRTRY tryExpr = New<EXPRTRY>(EXPRKIND.TRY, node, null);
                tryExpr.TryBlockExpr = tryBlock;
                StmtList handlers = new StmtList();
                List<TYPESYM> caught = new List<TYPESYM>();
                // Handlers are bound in source order, and caught accumulates their types so that
                // later clauses can be checked against earlier ones.
                foreach (CATCHNODE c in catches)
                {
                    handlers.Add(BindCatch(c, caught));
                }
                tryExpr.HandlersExpr = handlers.First;
                result = tryExpr;
            }
            else
            {
                // With only a finally, the try body block itself is the protected block.
                result = BindBlock(node.BlockNode, SCOPEFLAGS.TRYSCOPE);
            }
            if (finallyNode == null)
            {
                return result;
            }
            EXPRBLOCK protectedBlock;
            if (outer != null)
            {
                StmtList inner = new StmtList();
                inner.Add(result);
                protectedBlock = CloseBlock(outer, inner);
            }
            else
            {
                protectedBlock = result as EXPRBLOCK;
            }
            // The finally is bound after the protected block is closed, so it is a sibling scope
            // and not inside the try.
            EXPRBLOCK fin = BindBlock(finallyNode, SCOPEFLAGS.FINALLYSCOPE);
            protectedBlock.ScopeSym.FinallyScopeSym = fin.ScopeSym;
            EXPRTRY tryFinally = New<EXPRTRY>(EXPRKIND.TRY, node, null);
            tryFinally.Flags |= EXPRFLAG.LITERALCONST;
            tryFinally.TryBlockExpr = protectedBlock;
            tryFinally.HandlersExpr = fin;
            return tryFinally;
        }

        private EXPRSTMT BindCatch(CATCHNODE node, List<TYPESYM> caught)
        {
            EXPRHANDLER handler = New<EXPRHANDLER>(EXPRKIND.HANDLER, node, null);
            AGGTYPESYM exception = PT(PREDEFTYPE.EXCEPTION);
            // A catch without a type is recorded as object. A declared type that does not derive
            // from Exception is reported and replaced with the error type.
            TYPESYM type = node.TypeNode == null ? PT(PREDEFTYPE.OBJECT) : BindType(node.TypeNode as TYPEBASENODE);
            if (node.TypeNode != null && !type.IsERRORSYM && !compiler.IsBaseType(type, exception))
            {
                compiler.Error(node.TypeNode, CSCERRID.ERR_BadExceptionType);
                type = SymMgr.GetErrorSym();
            }
            // Once a general catch (recorded as object) has appeared, any later clause is an
            // error.
            if (caught.Exists(prev => prev.IsPredefType(PREDEFTYPE.OBJECT)))
            {
                compiler.Error(node, CSCERRID.ERR_TooManyCatches);
            }
            else foreach (TYPESYM prev in caught)
            {
                // A clause whose type derives from an earlier caught type can never run. For
                // example, catch (Exception) followed by catch (IOException) reports the second. A
                // general catch after catch (Exception) only gets a warning.
                if (!type.IsERRORSYM && (compiler.IsBaseType(type, prev) || node.TypeNode == null && prev == exception))
                {
                    if (node.TypeNode == null)
                    {
                        compiler.Error(node, CSCERRID.WRN_UnreachableGeneralCatch);
                    }
                    else
                    {
                        compiler.Error(node.TypeNode, CSCERRID.ERR_UnreachableCatch, new ErrArg(prev));
                    }
                    break;
                }
            }
            caught.Add(node.TypeNode == null ? PT(PREDEFTYPE.OBJECT) : type);
            handler.TypeSym = type;
            // The catch variable lives in a CATCHSCOPE block that wraps the handler body, so it is
            // visible throughout the body.
            EXPRBLOCK scopeBlock = OpenBlock(node, SCOPEFLAGS.CATCHSCOPE);
            if (node.NameNode != null)
            {
                LOCVARSYM local = DeclareLocal(node.NameNode, type, node.NameNode);
                if (local != null)
                {
                    handler.ParameterSym = local;
                }
            }
            StmtList list = new StmtList();
            list.Add(BindBlock(node.BlockNode));
            handler.HandlerBlock = CloseBlock(scopeBlock, list);
            return handler;
        }

        private EXPRSTMT BindLock(LOOPSTMTNODE node)
        {
            EXPR obj = BindRValue(node.ExpressionNode);
            // The lock operand must be a reference type other than the null literal. Otherwise it
            // becomes an error expression, and no Enter or Exit is generated.
            if (obj.IsOK && (!obj.TypeSym.IsReferenceType() || obj.TypeSym.IsNULLSYM))
            {
                compiler.Error(node.ExpressionNode, CSCERRID.ERR_LockNeedsReference, new ErrArg(obj.TypeSym));
                obj = NewError(node);
            }
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            AGGTYPESYM monitor = compiler.GetOptPredefTypeErr(PREDEFTYPE.CRITICAL, true);
            // The operand is copied into an object temp once, and both ENTER and EXIT are called
            // on that same temp.
            LOCVARSYM tmp = NewTempLocal(PT(PREDEFTYPE.OBJECT), TEMP_KIND.LOCK);
            if (obj.IsOK && monitor != null)
            {
                list.Add(NewStmtExpr(Assign(NewLocalExpr(tmp, null), Convert(obj, PT(PREDEFTYPE.OBJECT), ConvFlags.None, node)), node));
                List<EXPR> args = new List<EXPR> { NewLocalExpr(tmp, null) };
                list.Add(NewStmtExpr(BindPredefCall(node, monitor, compiler.NameManager.GetPredefinedName(PREDEFNAME.ENTER), null, args, false), null));
            }
            EXPRBLOCK tryBlock = OpenBlock(node, SCOPEFLAGS.TRYSCOPE);
            StmtList body = new StmtList();
            // guardedLocals gets one entry per lock while its body is bound: the locked local, or
            // null when the operand is not a local. The entry is removed right after the body is
            // bound.
            guardedLocals.Add(obj.Kind == EXPRKIND.LOCAL ? (obj as EXPRLOCAL).LocVarSym : null);
            body.Add(BindEmbedded(node.StatementNode));
            guardedLocals.RemoveAt(guardedLocals.Count - 1);
            CloseBlock(tryBlock, body);
            // With a valid operand this gives "tmp = obj; ENTER(tmp); try { body } finally {
            // EXIT(tmp); }". Otherwise only the body's try block is emitted.
            if (obj.IsOK && monitor != null)
            {
                List<EXPR> args = new List<EXPR> { NewLocalExpr(tmp, null) };
                list.Add(NewTryFinally(node, tryBlock, NewStmtExpr(BindPredefCall(node, monitor, compiler.NameManager.GetPredefinedName(PREDEFNAME.EXIT), null, args, false), null)));
            }
            else
            {
                list.Add(tryBlock);
            }
            return CloseBlock(block, list);
        }

        private EXPRSTMT BindUsing(FORSTMTNODE node)
        {
            EXPRBLOCK block = OpenBlock(node, SCOPEFLAGS.NONE);
            StmtList list = new StmtList();
            // Each declared resource, or the single temp for the expression form, gets its own
            // nested try/finally, with the first resource outermost.
            List<LOCVARSYM> resources = new List<LOCVARSYM>();
            List<EXPRSTMT> inits = new List<EXPRSTMT>(); // inits[i] declares resources[i + 1], inside the try of resources[i]
            // The guardedLocals count is recorded so that anything pushed for this using is
            // removed after the body.
            int guards = guardedLocals.Count;
            if (node.InitialNode != null && node.InitialNode.Kind == NODEKIND.DECLSTMT)
            {
                DECLSTMTNODE decl = node.InitialNode as DECLSTMTNODE;
                TYPESYM type = BindType(decl.TypeNode);
                foreach (BASENODE item in Items(decl.VariablesNode))
                {
                    VARDECLNODE v = item as VARDECLNODE;
                    LOCVARSYM local = DeclareLocal(v.NameNode, type, v);
                    if (local == null)
                    {
                        continue;
                    }
                    if (v.ArgumentsNode == null)
                    {
                        compiler.Error(v, CSCERRID.ERR_FixedMustInit);
                    }
                    EXPRSTMT init = BindLocalInit(local, v.ArgumentsNode, v);
                    // Only the first resource is initialized before any try. Every later
                    // initializer runs inside the try of the previous resource, so an exception
                    // while creating the second still disposes the first.
                    if (resources.Count == 0) list.Add(init); else inits.Add(init);
                    // Resource locals cannot be assigned and count as used.
                    local.IsNonWriteable = local.IsUsed = true;
                    resources.Add(local);
                }
            }
            else
            {
                // The expression form stores its value in a temp. A value that failed to bind gets
                // no temp, so the body is emitted with no try.
                EXPR value = BindRValue(node.ExpressionNode ?? node.InitialNode);
                if (value.Kind == EXPRKIND.LOCAL)
                {
                    guardedLocals.Add((value as EXPRLOCAL).LocVarSym);
                }
                if (value.IsOK)
                {
                    LOCVARSYM tmp = NewTempLocal(value.TypeSym, TEMP_KIND.USING);
                    list.Add(NewStmtExpr(Assign(NewLocalExpr(tmp, null), value), node));
                    resources.Add(tmp);
                }
            }
            // One TRYSCOPE block is opened per resource, each nested inside the previous one, and
            // the body is bound in the innermost.
            List<EXPRBLOCK> tryBlocks = new List<EXPRBLOCK>();
            foreach (LOCVARSYM r in resources)
            {
                tryBlocks.Add(OpenBlock(node, SCOPEFLAGS.TRYSCOPE));
            }
            EXPRSTMT body = BindEmbedded(node.StatementNode);
            // Everything added to guardedLocals since this using began is removed once the body is
            // bound.
            guardedLocals.RemoveRange(guards, guardedLocals.Count - guards);
            // The try blocks are closed from the innermost out, matching OpenBlock order. For two
            // resources the result is "r0 = a; try { r1 = b; try { body } finally { dispose r1 } }
            // finally { dispose r0 }".
            for (int i = resources.Count - 1; i >= 0; i--)
            {
                StmtList inner = new StmtList();
                if (i < inits.Count) inner.Add(inits[i]);
                inner.Add(body);
                EXPRBLOCK tryBlock = CloseBlock(tryBlocks[i], inner);
                EXPRSTMT dispose = BindDispose(node, resources[i], true);
                // A resource with no dispose code, after an error, leaves its try block without a
                // finally.
                body = dispose == null ? (EXPRSTMT)tryBlock : NewTryFinally(node, tryBlock, dispose);
            }
            list.Add(body);
            return CloseBlock(block, list);
        }
    }
}
