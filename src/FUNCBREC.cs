/*
 * Sets up per-method binding state, turns a member's parse tree into a chained statement list of
 * EXPR nodes, and runs the checks that need the whole body. CompileMethod calls InitMethod to
 * reset every field and create the root scope, the `this` local and the parameter locals. It then
 * appends the constructor preamble, any generated accessor body and the bound body to a StmtList,
 * and passes the block to FinishMethod for reachability, missing-return, definite-assignment and
 * unused-symbol checks. EvaluateConstant binds constant and enum values outside a method body by
 * saving the fields with SaveContext, switching to a field context, and restoring them in finally.
 * Because the fields are restored that way, one constant can pull in another partway through
 * binding. Small factories build the nodes, temps, gotos, scopes and locals, and these attach to
 * whatever curScope holds at the time of the call.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// Binds method bodies, field initializers and constant expressions into the EXPR trees
    /// that ILGENREC reads. The class is split over the FUNCBREC.*.cs files: lookup,
    /// statements, expressions, operators, conversions, calls, flow.
    /// </summary>
    internal partial class FUNCBREC
    {
        /// <summary>
        /// The single compiler instance: error reporting, error counts, symbol managers, predefined
        /// types and names all go through it.
        /// </summary>
        private COMPILER compiler;
        /// <summary>
        /// One mutable object reused across methods. InitMethod sets IsNormal from the compiler's
        /// checked mode, and constant evaluation forces both flags to true. FieldContext saves and
        /// restores the two flags by value.
        /// </summary>
        internal CHECKEDCONTEXT CheckedContext = new CHECKEDCONTEXT();
        internal LOOPLABELS LoopLabels;

        /// <summary>
        /// Null in a field context, because SetFieldContext clears it. Code that reads
        /// methSym.ParseTreeNode, such as BackingField, assumes a method is being bound.
        /// </summary>
        private METHSYM methSym;
        private METHINFO methInfo;
        private AGGSYM parentAgg;
        /// <summary>
        /// The declaration that holds the member being bound. IsUnsafeDecl walks up from it, and
        /// BindFieldInitializers swaps it per field.
        /// </summary>
        private DECLSYM parentDecl;
        /// <summary>
        /// outerScope is the method's root scope and is also stored in METHINFO.OuterScopeSym.
        /// curScope is the parent given to every new scope and local and recorded by labels and
        /// gotos. Both are null in a field context.
        /// </summary>
        private SCOPESYM outerScope, curScope;
        private EXPRBLOCK curBlock;
        /// <summary>
        /// Null for static methods and in a field context. BindFieldInitializers also sets it to
        /// null while each initializer value is bound.
        /// </summary>
        private LOCVARSYM thisPointer;
        private EXPRSWITCH curSwitch;
        private TYPESYM curSwitchGovern;
        private EXPRSWITCHLABEL curSwitchNullLabel;
        /// <summary>
        /// Changed by SetUnsafe and ResetUnsafe as a stack discipline. InitMethod and
        /// SetFieldContext overwrite it directly without touching the stack.
        /// </summary>
        private bool isUnsafe;
        /// <summary>
        /// inFieldInit is true throughout a field context and while each field initializer is
        /// bound. inCtorPreamble is true only while the arguments of the base(...) or this(...)
        /// call are bound.
        /// </summary>
        private bool inFieldInit, inCtorPreamble;
        /// <summary>
        /// evaluatingField is the constant currently being computed. BindConstantValue passes it as
        /// the first argument of its not-constant errors.
        /// </summary>
        private MEMBVARSYM evaluatingField, unrefField;
        private readonly Stack<bool> unsafeStack = new Stack<bool>();
        /// <summary>
        /// userLocals and userLabels are what FinishMethod scans for unused-symbol warnings.
        /// assignedLocals is what separates "declared but never used" from "assigned but its value
        /// never used".
        /// </summary>
        private readonly List<LOCVARSYM> userLocals = new List<LOCVARSYM>();
        private readonly List<EXPRLABEL> userLabels = new List<EXPRLABEL>();
        private readonly HashSet<LOCVARSYM> assignedLocals = new HashSet<LOCVARSYM>();
        // Locals given to an enclosing using or lock statement: assigning one warns CS0728.
        private readonly List<LOCVARSYM> guardedLocals = new List<LOCVARSYM>();

        /// <summary>
        /// Holds only the compiler. All other state is set per member by InitMethod or
        /// SetFieldContext.
        /// </summary>
        internal FUNCBREC(COMPILER comp)
        {
            compiler = comp;
        }

        private BSYMMGR SymMgr { get { return compiler.MainSymbolManager; } }

        /// <summary>
        /// Clears every piece of state tied to one method, so nothing from the previous body leaks
        /// into the next. InitMethod calls it first. It leaves CheckedContext, isUnsafe and
        /// parentAgg alone because InitMethod assigns those afterwards.
        /// </summary>
        internal void DiscardLocalState()
        {
            methSym = null;
            methInfo = null;
            outerScope = curScope = null;
            curBlock = null;
            thisPointer = null;
            curSwitch = null;
            LoopLabels = null;
            inFieldInit = inCtorPreamble = false;
            userLocals.Clear();
            userLabels.Clear();
            assignedLocals.Clear();
            outParams.Clear();
            curAnon = null;
            tryWithCatchDepth = 0;
            anonMethods.Clear();
            localOwner.Clear();
            queryOutputs.Clear();
            treeCaptures.Clear();
            treeQuotes.Clear();
            treeLifted.Clear();
            treeConverted.Clear();
        }

        /// <summary>
        /// Saves the current flag before replacing it, so each call must be paired with a later
        /// ResetUnsafe to restore the enclosing context.
        /// </summary>
        internal void SetUnsafe(bool unsafeContext)
        {
            unsafeStack.Push(isUnsafe);
            isUnsafe = unsafeContext;
        }

        internal void ResetUnsafe()
        {
            // With an empty stack this gives false instead of throwing, so an unpaired reset falls
            // back to a safe (non-unsafe) context.
            isUnsafe = unsafeStack.Count > 0 && unsafeStack.Pop();
        }

        internal bool IsThisPointer(EXPR expr)
        {
            // Relies on every node of kind LOCAL being an EXPRLOCAL. Any other kind returns false
            // before the cast is tried.
            return expr.Kind == EXPRKIND.LOCAL && (expr as EXPRLOCAL).LocVarSym.IsThis;
        }

        internal EXPRLABEL NewExprLabel()
        {
            // The label records the scope it was created in, so gotos built later can carry it as
            // their TargetScopeSym.
            EXPRLABEL label = New<EXPRLABEL>(EXPRKIND.LABEL, null, null);
            label.ScopeSym = curScope;
            return label;
        }

        /// <summary>
        /// Orders switch labels by key; the default label (no key) sorts last, a null string first.
        /// </summary>
        internal static int CompareSwitchLabels(EXPRSWITCHLABEL e1, EXPRSWITCHLABEL e2)
        {
            // A label whose key is not a constant (the default label) is handled first, without
            // looking at any value.
            EXPRCONSTANT k1 = e1.KeyExpr as EXPRCONSTANT, k2 = e2.KeyExpr as EXPRCONSTANT;
            if (k1 == null || k2 == null)
            {
                // With only k1 missing, the result is 1 - 0 = 1, so the default label sorts after
                // every keyed label. With both missing it is 0.
                return (k1 == null ? 1 : 0) - (k2 == null ? 1 : 0);
            }
            // Any string or null key switches to ordinal string comparison. string.CompareOrdinal
            // treats null as less than any string, which puts the null label first.
            if (k1.ConstVal.IsString || k2.ConstVal.IsString || k1.ConstVal.IsNull || k2.ConstVal.IsNull)
            {
                return string.CompareOrdinal(k1.GetStringValue(), k2.GetStringValue());
            }
            // Signedness comes from the first key's type only, so both keys are expected to share
            // the governing type. A ulong key of 2^63 compared as a signed long would wrongly sort
            // before 1.
            if (k1.TypeSym.IsUnsigned())
            {
                return k1.ConstVal.GetULong().CompareTo(k2.ConstVal.GetULong());
            }
            return k1.ConstVal.GetLong().CompareTo(k2.ConstVal.GetLong());
        }

        //------------------------------------------------------------
        // Entry points
        //------------------------------------------------------------

        /// <summary>
        /// Binds the body of a method, constructor, accessor or operator. Returns null when there is
        /// nothing to generate (methods FUNCBREC made are compiled already) or when binding
        /// reported errors.
        /// </summary>
        internal EXPRBLOCK CompileMethod(METHSYM meth, METHINFO info)
        {
            // Methods marked IsFabricated never get a bound body here.
            if (meth.IsFabricated)
            {
                return null;
            }
            // Snapshot of the error count. Any error reported during binding, even a nested one,
            // makes the method return null.
            int errors = compiler.ErrorCount();
            InitMethod(meth, info);
            BASENODE tree = meth.ParseTreeNode;
            BLOCKNODE body = null;
            // Only method and accessor nodes carry a body. For other trees, and for accessors
            // without a body, body stays null and only generated statements are produced.
            if (tree is METHODBASENODE)
            {
                body = (tree as METHODBASENODE).BodyNode;
            }
            else if (tree is ACCESSORNODE)
            {
                body = (tree as ACCESSORNODE).BodyNode;
            }

            // Yield statements are detected before anything is bound, so SetupIterator runs before
            // the body is bound. Later, info.IsIterator both suppresses the missing-return error
            // and selects LowerIterator.
            if (ContainsYield(body))
            {
                SetupIterator();
            }
            // The root block is tied to outerScope, which InitMethod just created.
            EXPRBLOCK block = New<EXPRBLOCK>(EXPRKIND.BLOCK, tree, null);
            block.ScopeSym = outerScope;
            curBlock = block;
            StmtList list = new StmtList();
            // The constructor preamble is added to the list before any statement of the body, so
            // initializers and the base or this call come first.
            if (meth.IsCtor)
            {
                BindCtorPreamble(tree as CTORMETHODNODE, list);
            }
            // An auto-implemented accessor and a bodiless field-like event accessor each get one
            // generated statement. A body, if there is one, is still appended after it.
            if (meth.IsAutoImplementedAccessor)
            {
                list.Add(BindAutoAccessor(tree));
            }
            else if (meth.IsEventAccessor && body == null)
            {
                list.Add(BindFieldLikeEventAccessor(tree));
            }
            if (body != null)
            {
                // A destructor body is wrapped so the base class's destructor runs in finally.
                list.Add(meth.IsDtor ? BindDestructorBody(body) : BindBlock(body));
            }
            // StmtList links each added statement through NextStatement, so First is the head of
            // the whole chain.
            block.StatementsExpr = list.First;

            FinishMethod(block);
            // Lowering of anonymous methods is skipped once errors have appeared, thanks to the
            // short circuit. A false result from it also discards the block.
            if (compiler.ErrorCount() != errors || !LowerAnonymousMethods(block))
            {
                return null;
            }
            return info.IsIterator ? LowerIterator(block) : block;
        }

        private void InitMethod(METHSYM meth, METHINFO info)
        {
            DiscardLocalState();
            methSym = meth;
            methInfo = info;
            parentAgg = meth.ClassSym;
            // ContainingAggDeclSym can be null, so the aggregate's first declaration stands in for
            // it.
            parentDecl = meth.ContainingAggDeclSym ?? parentAgg.FirstDeclSym;
            CheckedContext.IsNormal = compiler.GetCheckedMode();
            CheckedContext.IsConstant = true;
            // The method is unsafe if it is itself marked unsafe or if any enclosing aggregate
            // declaration is.
            isUnsafe = meth.IsUnsafe || IsUnsafeDecl(parentDecl);
            // DiscardLocalState has just cleared curScope, so this root scope has no parent and
            // gets NestingOrder 0.
            outerScope = curScope = NewScope(meth.ParseTreeNode, SCOPEFLAGS.NONE);
            info.OuterScopeSym = outerScope;
            info.MethodSym = meth;

            // An instance method gets a hidden `this` in slot 0. In a struct, `this` is passed by
            // reference.
            if (!meth.IsStatic)
            {
                thisPointer = NewLocal("<this>", parentAgg.GetThisType(), meth.ParseTreeNode);
                thisPointer.IsThis = true;
                thisPointer.LocSlotInfo.IsParameter = true;
                thisPointer.LocSlotInfo.Index = 0;
                thisPointer.LocSlotInfo.IsReferenceParameter = parentAgg.IsValueType;
            }
            // Each slot index is shifted by one for instance methods. For an instance method (int
            // a, ref int b), `this` is slot 0, a is slot 1, and b is slot 2 marked
            // IsReferenceParameter.
            TypeArray ptypes = meth.ParameterTypes;
            int count = TypeArray.Size(ptypes);
            for (int i = 0; i < count; i++)
            {
                string name = i < info.ParameterInfos.Count ? info.ParameterInfos[i].Name : null;
                if (name == null)
                {
                    // An unnamed last parameter of an accessor is named `value`. Any other unnamed
                    // parameter gets a placeholder name; for example, the third one becomes
                    // "<p2>".
                    name = meth.AccessorKind != AccessorKindEnum.None && i == count - 1
                        ? compiler.NameManager.GetPredefinedName(PREDEFNAME.VALUE) : "<p" + i + ">";
                }
                TYPESYM type = ptypes[i];
                BASENODE ptree = i < info.ParameterInfos.Count ? info.ParameterInfos[i].ParameterNode : null;
                // The ref or out wrapper is removed so the local has the plain type. The
                // by-reference nature is kept only in LocSlotInfo.
                LOCVARSYM param = NewLocal(name, type.IsPARAMMODSYM ? (type as PARAMMODSYM).ParamTypeSym : type, ptree);
                param.LocSlotInfo.IsParameter = true;
                param.LocSlotInfo.Index = i + (meth.IsStatic ? 0 : 1);
                if (type.IsPARAMMODSYM)
                {
                    param.LocSlotInfo.IsReferenceParameter = true;
                    // Only out parameters are added to outParams, which DiscardLocalState empties
                    // for each method. Ref parameters are not collected.
                    if ((type as PARAMMODSYM).IsOut)
                    {
                        outParams.Add(param);
                    }
                }
                param.IsReferenced = true;
            }
        }

        /// <summary>
        /// Walks from the declaration out through ParentDeclSym, so a type nested inside an unsafe
        /// type is unsafe too. Only aggregate declarations are checked for the flag.
        /// </summary>
        private static bool IsUnsafeDecl(DECLSYM decl)
        {
            for (; decl != null; decl = decl.ParentDeclSym)
            {
                if (decl is AGGDECLSYM && (decl as AGGDECLSYM).IsUnsafe)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reachability, the missing return check, definite assignment, and the warnings about
        /// unused locals and labels.
        /// </summary>
        private void FinishMethod(EXPRBLOCK block)
        {
            // Reachability starts from the root block marked reachable.
            ReachabilityChecker checker = new ReachabilityChecker(compiler);
            checker.SetReachability(block, true);
            // Gotos are resolved only after the whole body is bound and marked, because their
            // targets may lie later in the body.
            RealizeAllGotos(block.StatementsExpr, checker);
            methInfo.HasReturnAsLeave = checker.HasReturnAsLeave;
            // Reports a missing return when the end of the block is reachable, the return type is
            // not void (and not null), and the method is not an iterator. The error is placed on
            // the method name for METHODNODE trees, otherwise on the body node found by EndNode.
            if (block.ReachableEnd() && methSym.ReturnTypeSym != null && !methSym.ReturnTypeSym.IsVOIDSYM && !methInfo.IsIterator)
            {
                compiler.Error(methSym.ParseTreeNode is METHODNODE ? (methSym.ParseTreeNode as METHODNODE).NameNode : EndNode(methSym.ParseTreeNode), CSCERRID.ERR_ReturnExpected, new ErrArg(methSym));
            }
            CheckDefiniteAssignment(block);
            // The only thing that spares a user label from the warning is the CTOR flag on its
            // expression.
            foreach (EXPRLABEL label in userLabels)
            {
                if ((label.Flags & EXPRFLAG.CTOR) == 0)
                {
                    compiler.Error(label.TreeNode, CSCERRID.WRN_UnreferencedLabel);
                }
            }
            // Const locals and locals of error type are never reported. A local never referenced
            // and never assigned gets WRN_UnreferencedVar. One that was assigned but is not IsUsed
            // gets WRN_UnreferencedVarAssg.
            foreach (LOCVARSYM local in userLocals)
            {
                if (!local.IsReferenced && !local.IsConst && !IsErrorType(local.TypeSym))
                {
                    if (!assignedLocals.Contains(local))
                    {
                        compiler.Error(local.ParseTreeNode, CSCERRID.WRN_UnreferencedVar, new ErrArg(local.Name));
                    }
                    else if (!local.IsUsed)
                    {
                        compiler.Error(local.ParseTreeNode, CSCERRID.WRN_UnreferencedVarAssg, new ErrArg(local.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Picks a node for reporting the missing-return error: the body of a method, accessor or
        /// anonymous block when there is one, otherwise the tree itself.
        /// </summary>
        private static BASENODE EndNode(BASENODE tree)
        {
            if (tree is METHODBASENODE && (tree as METHODBASENODE).BodyNode != null)
            {
                return (tree as METHODBASENODE).BodyNode;
            }
            if (tree is ACCESSORNODE && (tree as ACCESSORNODE).BodyNode != null)
            {
                return (tree as ACCESSORNODE).BodyNode;
            }
            if (tree is ANONBLOCKNODE && (tree as ANONBLOCKNODE).BodyNode != null)
            {
                return (tree as ANONBLOCKNODE).BodyNode;
            }
            return tree;
        }

        /// <summary>
        /// Recurses only into blocks, switches, switch labels, try bodies and their handlers.
        /// Statements of any other kind are not entered.
        /// </summary>
        private void RealizeAllGotos(EXPRSTMT stmt, ReachabilityChecker checker)
        {
            for (; stmt != null; stmt = stmt.NextStatement)
            {
                switch (stmt.Kind)
                {
                    case EXPRKIND.GOTO:
                    case EXPRKIND.GOTOIF:
                        // Only gotos still marked UNREALIZEDGOTO and not marked LITERALCONST are
                        // passed to the checker.
                        if ((stmt.Flags & EXPRFLAG.UNREALIZEDGOTO) != 0 && (stmt.Flags & EXPRFLAG.LITERALCONST) == 0)
                        {
                            checker.RealizeGoto(stmt as EXPRGOTO, true);
                        }
                        break;
                    case EXPRKIND.BLOCK:
                        RealizeAllGotos((stmt as EXPRBLOCK).StatementsExpr, checker);
                        break;
                    case EXPRKIND.SWITCH:
                        RealizeAllGotos((stmt as EXPRSWITCH).BodiesExpr, checker);
                        break;
                    case EXPRKIND.SWITCHLABEL:
                        RealizeAllGotos((stmt as EXPRSWITCHLABEL).StatementsExpr, checker);
                        break;
                    case EXPRKIND.TRY:
                        RealizeAllGotos((stmt as EXPRTRY).TryBlockExpr, checker);
                        RealizeAllGotos((stmt as EXPRTRY).HandlersExpr, checker);
                        break;
                    case EXPRKIND.HANDLER:
                        RealizeAllGotos((stmt as EXPRHANDLER).HandlerBlock, checker);
                        break;
                }
            }
        }

        /// <summary>
        /// Evaluates the value of a constant field or enum member (its initializer, or for an enum
        /// member without one the previous member plus one). Reports ERR_CircConstValue on cycles.
        /// Returns false when the value could not be computed.
        /// </summary>
        internal bool EvaluateConstant(MEMBVARSYM field)
        {
            // A field that has already been evaluated just reports whether a value exists. A
            // failed earlier evaluation therefore gives false again without a second error.
            if (!field.IsUnevaled)
            {
                return field.ConstVal != null;
            }
            // Catches cycles. With `const int A = B; const int B = A;`, evaluating A sets its flag
            // and binds B, which asks for A again. That second request finds the flag set, reports
            // on A, and returns false.
            if (field.IsEvaluating)
            {
                compiler.Error(field.ParseTreeNode, CSCERRID.ERR_CircConstValue, new ErrArg(field));
                return false;
            }
            // The flag is set before binding starts, and the finally block clears it and restores
            // the saved context even if binding throws.
            field.IsEvaluating = true;
            FieldContext saved = SaveContext();
            try
            {
                SetFieldContext(field);
                evaluatingField = field;
                // Constant folding always runs in checked mode, so an overflow in a constant
                // expression is reported rather than wrapped.
                CheckedContext.IsNormal = CheckedContext.IsConstant = true;
                BASENODE valueNode = null;
                ENUMMBRNODE enumNode = field.ParseTreeNode as ENUMMBRNODE;
                if (enumNode != null)
                {
                    valueNode = enumNode.ValueNode;
                }
                else if (field.ParseTreeNode is VARDECLNODE)
                {
                    valueNode = (field.ParseTreeNode as VARDECLNODE).ArgumentsNode;
                }
                CONSTVAL value = null;
                // The initializer is bound only for enum members, fixed-size buffers, or types
                // that can be constant. An enum value is bound to the enum's underlying type, and
                // a fixed-buffer length to int.
                if (valueNode != null && (enumNode != null || field.IsFixed || field.TypeSym.CanBeConst()))
                {
                    EXPR expr = BindConstantValue(valueNode, enumNode != null ? field.TypeSym.UnderlyingType() : field.IsFixed ? PT(PREDEFTYPE.INT) : field.TypeSym);
                    if (expr != null)
                    {
                        value = (expr as EXPRCONSTANT).ConstVal;
                    }
                }
                else if (enumNode != null)
                {
                    value = NextEnumValue(field, enumNode);
                }
                // For fixed-size buffers the stored value goes through CheckFixedLength. The
                // return value still reflects the value before that check.
                field.ConstVal = field.IsFixed ? CheckFixedLength(field, valueNode, value) : value;
                // IsUnevaled is cleared even when no value was produced, so later calls take the
                // early exit instead of binding again.
                field.IsUnevaled = false;
                return value != null;
            }
            finally
            {
                field.IsEvaluating = false;
                RestoreContext(saved);
            }
        }

        private CONSTVAL NextEnumValue(MEMBVARSYM field, ENUMMBRNODE node)
        {
            TYPESYM underlying = field.TypeSym.UnderlyingType();
            MEMBVARSYM prev = null;
            // Walks back through the sibling parse nodes to the nearest earlier enum member node
            // and resolves it by name within parentAgg.
            for (BASENODE n = node.PrevNode; n != null && prev == null; n = n.PrevNode)
            {
                if (n.Kind == NODEKIND.ENUMMBR)
                {
                    prev = FindMember((n as ENUMMBRNODE).NameNode.Name, parentAgg, SYMBMASK.MEMBVARSYM) as MEMBVARSYM;
                }
            }
            // The first member of an enum gets 0, converted to the underlying type.
            if (prev == null)
            {
                return new CONSTVAL(ConvertConstValue(0, underlying, false));
            }
            // The previous member is evaluated on demand. For `A, B, C` with no values, asking for
            // C evaluates B, which in turn evaluates A.
            if (!EvaluateConstant(prev))
            {
                return null;
            }
            // The increment is done in decimal and then converted with checking. In a byte-based
            // enum a previous value of 255 gives 256, the conversion yields null, and the member
            // is reported as overflowing and set to 0.
            object next = ConvertConstValue(prev.ConstVal.GetDecimal() + 1, underlying, true);
            if (next == null)
            {
                compiler.Error(node, CSCERRID.ERR_EnumeratorOverflow, new ErrArg(field));
                return new CONSTVAL(ConvertConstValue(0, underlying, false));
            }
            return new CONSTVAL(next);
        }

        /// <summary>
        /// Binds an expression that must be constant and convertible to type; returns the
        /// EXPRCONSTANT or null after reporting an error.
        /// </summary>
        private EXPR BindConstantValue(BASENODE node, TYPESYM type)
        {
            // An expression that binds with an error stops here without a second error, because
            // its error was already reported.
            EXPR expr = BindExpr(node);
            if (!expr.IsOK)
            {
                return null;
            }
            expr = MustConvert(expr, type, node);
            if (!expr.IsOK)
            {
                return null;
            }
            if (expr.Kind != EXPRKIND.CONSTANT)
            {
                // Only a constant result is accepted. For reference types other than string, where
                // only null can be constant, a different error is chosen.
                compiler.Error(node, type.IsReferenceType() && !type.IsPredefType(PREDEFTYPE.STRING) ? CSCERRID.ERR_NotNullConstRefField : CSCERRID.ERR_NotConstantExpression, new ErrArg(evaluatingField), new ErrArg(type));
                return null;
            }
            return expr;
        }

        //------------------------------------------------------------
        // Context for binding outside a method body (constants, attributes, field initializers)
        //------------------------------------------------------------

        private class FieldContext
        {
            internal METHSYM MethSym;
            internal METHINFO MethInfo;
            internal AGGSYM ParentAgg;
            internal DECLSYM ParentDecl;
            internal SCOPESYM OuterScope, CurScope;
            internal LOCVARSYM ThisPointer;
            internal bool IsUnsafe, InFieldInit, CheckedNormal, CheckedConstant;
            internal MEMBVARSYM EvaluatingField;
        }

        private FieldContext SaveContext()
        {
            FieldContext c = new FieldContext();
            c.MethSym = methSym;
            c.MethInfo = methInfo;
            c.ParentAgg = parentAgg;
            c.ParentDecl = parentDecl;
            c.OuterScope = outerScope;
            c.CurScope = curScope;
            c.ThisPointer = thisPointer;
            c.IsUnsafe = isUnsafe;
            c.InFieldInit = inFieldInit;
            c.CheckedNormal = CheckedContext.IsNormal;
            c.CheckedConstant = CheckedContext.IsConstant;
            c.EvaluatingField = evaluatingField;
            return c;
        }

        private void RestoreContext(FieldContext c)
        {
            methSym = c.MethSym;
            methInfo = c.MethInfo;
            parentAgg = c.ParentAgg;
            parentDecl = c.ParentDecl;
            outerScope = c.OuterScope;
            curScope = c.CurScope;
            thisPointer = c.ThisPointer;
            isUnsafe = c.IsUnsafe;
            inFieldInit = c.InFieldInit;
            CheckedContext.IsNormal = c.CheckedNormal;
            CheckedContext.IsConstant = c.CheckedConstant;
            evaluatingField = c.EvaluatingField;
        }

        /// <summary>
        /// Binds in the context of a type member: no locals, no this.
        /// </summary>
        private void SetFieldContext(SYM member)
        {
            // In a field context there is no method, no scope chain and no `this`, so locals
            // created here get a null scope.
            methSym = null;
            // The member is either an aggregate itself or a member whose parent is an aggregate.
            // For anything else parentAgg becomes null.
            AGGSYM agg = member as AGGSYM ?? member.ParentSym as AGGSYM;
            parentAgg = agg;
            DECLSYM decl = member.ContainingDeclaration();
            parentDecl = decl;
            outerScope = curScope = null;
            thisPointer = null;
            // Only the declaration chain decides unsafety here, because there is no method flag to
            // consult.
            isUnsafe = IsUnsafeDecl(decl);
            inFieldInit = true;
        }

        //------------------------------------------------------------
        // Node factories
        //------------------------------------------------------------

        private static T New<T>(EXPRKIND kind, BASENODE tree, TYPESYM type) where T : EXPR, new()
        {
            // Every EXPR node starts with its kind, source tree and type filled in. Any other
            // fields are left to the caller.
            T expr = new T();
            expr.Kind = kind;
            expr.TreeNode = tree;
            expr.TypeSym = type;
            return expr;
        }

        private static EXPRBINOP NewBinop(EXPRKIND kind, TYPESYM type, EXPR op1, EXPR op2, BASENODE tree)
        {
            EXPRBINOP expr = New<EXPRBINOP>(kind, tree, type);
            // Every binary node carries the BINOP flag, including LIST and SEQUENCE nodes.
            expr.Flags = EXPRFLAG.BINOP;
            expr.Operand1 = op1;
            expr.Operand2 = op2;
            return expr;
        }

        private EXPRCONSTANT NewConst(TYPESYM type, object value, BASENODE tree)
        {
            EXPRCONSTANT expr = New<EXPRCONSTANT>(EXPRKIND.CONSTANT, tree, type);
            expr.ConstVal = new CONSTVAL(value);
            return expr;
        }

        private EXPR NewError(BASENODE tree)
        {
            return New<EXPRERROR>(EXPRKIND.ERROR, tree, SymMgr.GetErrorSym());
        }

        /// <summary>
        /// Builds a right-leaning chain and drops nulls. NewList(a, null) is a, NewList(null, r) is
        /// r, and NewList(a, r) is LIST(a, r).
        /// </summary>
        private static EXPR NewList(EXPR first, EXPR rest)
        {
            if (first == null)
            {
                return rest;
            }
            return rest == null ? first : NewBinop(EXPRKIND.LIST, null, first, rest, null);
        }

        /// <summary>
        /// Builds the list from the end. [a, b, c] becomes LIST(a, LIST(b, c)), one item is
        /// returned as itself, and an empty list gives null.
        /// </summary>
        private static EXPR MakeList(List<EXPR> items)
        {
            EXPR list = null;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                list = NewList(items[i], list);
            }
            return list;
        }

        /// <summary>
        /// Inverse of MakeList. A null list gives an empty result, and a non-LIST node gives
        /// exactly one element.
        /// </summary>
        private static List<EXPR> ListToArray(EXPR list)
        {
            List<EXPR> items = new List<EXPR>();
            while (list != null)
            {
                if (list.Kind == EXPRKIND.LIST)
                {
                    items.Add(list.AsBIN.Operand1);
                    list = list.AsBIN.Operand2;
                }
                else
                {
                    items.Add(list);
                    list = null;
                }
            }
            return items;
        }

        /// <summary>
        /// The first member named name of agg in mask (LookupNextSym gives the others); agg is
        /// prepared first, which loads the members of an imported type.
        /// </summary>
        private SYM FindMember(string name, AGGSYM agg, SYMBMASK mask)
        {
            compiler.EnsureState(agg, AggStateEnum.Prepared);
            return SymMgr.LookupAggMember(name, agg, mask);
        }

        /// <summary>
        /// Returns the required predefined type as an aggregate type symbol.
        /// </summary>
        private AGGTYPESYM PT(PREDEFTYPE pt)
        {
            return compiler.GetReqPredefType(pt, true);
        }

        private EXPRCONSTANT NewBool(bool value, BASENODE tree)
        {
            return NewConst(PT(PREDEFTYPE.BOOL), value, tree);
        }

        private EXPRCONSTANT NewInt(int value, BASENODE tree)
        {
            return NewConst(PT(PREDEFTYPE.INT), value, tree);
        }

        private EXPRLOCAL NewLocalExpr(LOCVARSYM local, BASENODE tree)
        {
            EXPRLOCAL expr = New<EXPRLOCAL>(EXPRKIND.LOCAL, tree, local.TypeSym);
            expr.LocVarSym = local;
            return expr;
        }

        private EXPRSTMT NewStmtExpr(EXPR expr, BASENODE tree)
        {
            // Wraps an expression so it can sit in a statement chain. The statement node itself
            // has no type.
            EXPRSTMTAS stmt = New<EXPRSTMTAS>(EXPRKIND.STMTAS, tree, null);
            stmt.Expr = expr;
            return stmt;
        }

        private EXPRSTMT NewGoto(EXPRLABEL target, BASENODE tree)
        {
            // A goto records both the scope it is written in and its label's scope.
            EXPRGOTO gt = New<EXPRGOTO>(EXPRKIND.GOTO, tree, null);
            gt.LabelExpr = target;
            gt.CurrentScopeSym = curScope;
            gt.TargetScopeSym = target.ScopeSym;
            return gt;
        }

        private EXPRSTMT NewGotoIf(EXPR cond, EXPRLABEL target, bool sense, BASENODE tree)
        {
            EXPRGOTOIF gt = New<EXPRGOTOIF>(EXPRKIND.GOTOIF, tree, null);
            gt.LabelExpr = target;
            gt.ConditionExpr = cond;
            // The sense flag tells which condition value takes the jump.
            gt.HasSense = sense;
            gt.CurrentScopeSym = curScope;
            gt.TargetScopeSym = target.ScopeSym;
            return gt;
        }

        /// <summary>
        /// Stores a value once in a temporary. Each LoadTemp of the same store reads it back with
        /// the same tree and type, so the value is not evaluated twice.
        /// </summary>
        private EXPRSTTMP NewTemp(EXPR value)
        {
            EXPRSTTMP st = New<EXPRSTTMP>(EXPRKIND.STTMP, value.TreeNode, value.TypeSym);
            st.SourceExpr = value;
            return st;
        }

        private static EXPRLDTMP LoadTemp(EXPRSTTMP st)
        {
            EXPRLDTMP ld = New<EXPRLDTMP>(EXPRKIND.LDTMP, st.TreeNode, st.TypeSym);
            ld.TmpExpr = st;
            return ld;
        }

        /// <summary>
        /// The sequence takes the type and tree of its second operand, so its result is value and
        /// first is evaluated only for its effects.
        /// </summary>
        private static EXPR Seq(EXPR first, EXPR value)
        {
            return NewBinop(EXPRKIND.SEQUENCE, value.TypeSym, first, value, value.TreeNode);
        }

        /// <summary>
        /// Each new scope is a child of curScope, one level deeper. A root scope is at level 0.
        /// </summary>
        private SCOPESYM NewScope(BASENODE tree, SCOPEFLAGS flags)
        {
            SCOPESYM scope = compiler.LocalSymbolManager.CreateLocalSym(SYMKIND.SCOPESYM, null, curScope) as SCOPESYM;
            scope.TreeNode = tree;
            scope.ScopeFlags = flags;
            scope.NestingOrder = curScope == null ? 0 : curScope.NestingOrder + 1;
            return scope;
        }

        /// <summary>
        /// Every local belongs to curScope. While an anonymous method is being bound, localOwner
        /// also maps the local to that method.
        /// </summary>
        private LOCVARSYM NewLocal(string name, TYPESYM type, BASENODE tree)
        {
            LOCVARSYM local = compiler.LocalSymbolManager.CreateLocalSym(SYMKIND.LOCVARSYM, name, curScope) as LOCVARSYM;
            local.TypeSym = type;
            local.ParseTreeNode = tree;
            local.LocSlotInfo.TypeSym = type;
            if (curAnon != null)
            {
                localOwner[local] = curAnon;
            }
            return local;
        }

        /// <summary>
        /// A compiler-made local (foreach, using, lock, switch): always assigned, never reported.
        /// </summary>
        private LOCVARSYM NewTempLocal(TYPESYM type, TEMP_KIND kind)
        {
            // Temporaries have no name and no parse node, and are marked referenced so
            // FinishMethod never warns about them.
            LOCVARSYM local = NewLocal(null, type, null);
            local.LocSlotInfo.IsTemporary = true;
            local.LocSlotInfo.TempKind = kind;
            local.IsReferenced = true;
            return local;
        }

        /// <summary>
        /// Builds a statement chain by appending. Add ignores null, and the statement added may
        /// itself be a chain.
        /// </summary>
        private class StmtList
        {
            internal EXPRSTMT First, Last;

            internal void Add(EXPRSTMT stmt)
            {
                if (stmt == null)
                {
                    return;
                }
                if (Last == null)
                {
                    First = stmt;
                }
                else
                {
                    Last.NextStatement = stmt;
                }
                // Last moves to the end of the added chain, so the next Add links after all of it
                // rather than after its head.
                Last = stmt;
                while (Last.NextStatement != null)
                {
                    Last = Last.NextStatement;
                }
            }
        }

        /// <summary>
        /// The items of a right-leaning LIST node, or of a NextNode chain.
        /// </summary>
        private static IEnumerable<BASENODE> Items(BASENODE node)
        {
            // A LIST node yields its left operand and continues with its right. Any other node
            // yields itself and continues with its NextNode.
            while (node != null)
            {
                if (node.Kind == NODEKIND.LIST)
                {
                    BINOPNODE list = node as BINOPNODE;
                    yield return list.Operand1;
                    node = list.Operand2;
                }
                else
                {
                    // NextNode is read before the node is yielded, so the walk continues from the
                    // link as it was when the node was reached.
                    BASENODE next = node.NextNode;
                    yield return node;
                    node = next;
                }
            }
        }

        //------------------------------------------------------------
        // Generated parts of bodies: constructor preamble, field initializers, accessors
        //------------------------------------------------------------

        /// <summary>
        /// Field initializers (unless the constructor calls this(...)), then the base or this
        /// constructor call; a static constructor gets the static field initializers.
        /// </summary>
        private void BindCtorPreamble(CTORMETHODNODE tree, StmtList list)
        {
            // A static constructor cannot call another constructor. It only receives the static
            // field initializers.
            if (methSym.IsStatic)
            {
                if (tree != null && tree.ThisOrBaseCallNode != null)
                {
                    compiler.Error(tree.ThisOrBaseCallNode, CSCERRID.ERR_StaticConstructorWithExplicitConstructorCall, new ErrArg(methSym));
                }
                BindFieldInitializers(true, list);
                return;
            }
            CALLNODE call = tree == null ? null : tree.ThisOrBaseCallNode;
            // The call is a this(...) call when the node's operator is THIS or its first operand's
            // operator is THIS.
            bool isThis = call != null && (call.Op == OPERATOR.THIS || call.Operand1 != null && call.Operand1.Op == OPERATOR.THIS);
            // Initializers are skipped for this(...), so they run only once, in the constructor
            // that finally calls the base.
            if (!isThis)
            {
                BindFieldInitializers(false, list);
            }
            AGGTYPESYM thisType = parentAgg.GetThisType();
            AGGTYPESYM target = isThis ? thisType : thisType.GetBaseClass();
            // A struct without this(...) gets no constructor call at all, and an explicit
            // base(...) call in a struct is an error.
            if (parentAgg.IsStruct && !isThis)
            {
                if (call != null)
                {
                    compiler.Error(call, CSCERRID.ERR_StructWithBaseConstructorCall, new ErrArg(methSym));
                }
                return;
            }
            // Object, or a type with no base class, has nothing to call.
            if (target == null || parentAgg.IsPredefAgg(PREDEFTYPE.OBJECT))
            {
                if (call != null)
                {
                    compiler.Error(call, CSCERRID.ERR_ObjectCallingBaseConstructor, new ErrArg(parentAgg));
                }
                return;
            }
            inCtorPreamble = true;
            List<EXPR> args = call == null ? new List<EXPR>() : BindArgs(call.Operand2);
            inCtorPreamble = false;
            // A null argument list means argument binding failed, so no call is built.
            if (args == null)
            {
                return;
            }
            // this() with no arguments in a struct becomes a zero-initialization of `this` instead
            // of a call.
            if (parentAgg.IsStruct && args.Count == 0)
            {
                // this() of a struct clears it.
                EXPRZEROINIT zero = New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, call, thisType);
                zero.Operand = NewThis(call, false);
                list.Add(NewStmtExpr(zero, call));
                return;
            }
            // Errors go on the call node if there is one, else the constructor node, else the
            // method's own tree.
            BASENODE errNode = call ?? (BASENODE)tree ?? methSym.ParseTreeNode;
            List<SymWithType> ctors = new List<SymWithType>();
            METHSYM hidden = null;
            string ctorName = compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR);
            compiler.EnsureState(target, AggStateEnum.Prepared);
            // Collects the accessible instance constructors of the target. The last inaccessible
            // one is remembered so an empty result reports ERR_BadAccess instead of
            // ERR_NoConstructors.
            for (SYM sym = FindMember(ctorName, target.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM ctor = sym as METHSYM;
                if (!ctor.IsStatic && CheckAccess(ctor, target, null))
                {
                    ctors.Add(new MethPropWithInst(ctor, target, null));
                }
                else if (!ctor.IsStatic)
                {
                    hidden = ctor;
                }
            }
            if (ctors.Count == 0)
            {
                compiler.Error(errNode, hidden != null ? CSCERRID.ERR_BadAccess : CSCERRID.ERR_NoConstructors, hidden != null ? new ErrArg(hidden) : new ErrArg(target));
                return;
            }
            METHLIST best = ResolveOverload(errNode, ctors, args, BSYMMGR.EmptyTypeArray, target.GetAggregate().Name, true);
            if (best == null)
            {
                return;
            }
            // A this(...) call that resolves to the constructor being bound would call itself.
            if (best.MethPropWithInst.Sym == methSym)
            {
                compiler.Error(errNode, CSCERRID.ERR_RecursiveConstructorCall, new ErrArg(methSym));
                return;
            }
            // The chosen constructor is called on `this`, using the already bound arguments.
            list.Add(NewStmtExpr(BuildCall(errNode, best, NewThis(errNode, false), args, false), errNode));
        }

        /// <summary>
        /// A destructor body runs in try, with the base class's Finalize in finally.
        /// </summary>
        private EXPRSTMT BindDestructorBody(BLOCKNODE body)
        {
            // The body is bound inside a try scope, so the base call added in finally runs however
            // the body exits.
            AGGTYPESYM baseType = parentAgg.GetThisType().GetBaseClass();
            EXPRBLOCK tryBlock = OpenBlock(body, SCOPEFLAGS.TRYSCOPE);
            StmtList list = new StmtList();
            list.Add(BindBlock(body));
            CloseBlock(tryBlock, list);
            // A class with no base class gets only the try block, with no finally.
            if (baseType == null)
            {
                return tryBlock;
            }
            // The `this` local is retyped as the base class and flagged BASECALL, so the
            // predefined destructor name is bound on the base type.
            EXPRLOCAL baseObj = NewLocalExpr(thisPointer, body);
            baseObj.TypeSym = baseType;
            baseObj.Flags |= EXPRFLAG.BASECALL;
            EXPR call = BindPredefCall(body, baseType, compiler.NameManager.GetPredefinedName(PREDEFNAME.DTOR), baseObj, null, false);
            return NewTryFinally(body, tryBlock, NewStmtExpr(call, null));
        }

        private void BindFieldInitializers(bool isStatic, StmtList list)
        {
            // The enclosing declaration and unsafety are saved because each field may come from a
            // different partial declaration.
            DECLSYM savedDecl = parentDecl;
            bool savedUnsafe = isUnsafe;
            for (SYM sym = parentAgg.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                MEMBVARSYM field = sym as MEMBVARSYM;
                VARDECLNODE decl = field == null ? null : field.ParseTreeNode as VARDECLNODE;
                // Skips non-fields, fields of the other static-ness, declarations without an
                // initializer, and constants other than decimal ones.
                if (field == null || field.IsConst && !field.TypeSym.IsPredefType(PREDEFTYPE.DECIMAL) || field.IsStatic != isStatic || decl == null || decl.ArgumentsNode == null)
                {
                    continue;
                }
                // Each field is bound in its own declaration's context, so an unsafe partial part
                // applies only to its own fields.
                parentDecl = field.ContainingAggDeclSym ?? savedDecl;
                isUnsafe = savedUnsafe || field.IsUnsafe || IsUnsafeDecl(parentDecl);
                inFieldInit = true;
                EXPRFIELD target = New<EXPRFIELD>(EXPRKIND.FIELD, decl, field.TypeSym);
                target.FieldWithType = new FieldWithType(field, parentAgg.GetThisType());
                // The assignment target is built with `this` before thisPointer is cleared, so
                // only the initializer value loses access to `this`.
                target.ObjectExpr = isStatic ? null : NewThis(decl, true);
                LOCVARSYM savedThis = thisPointer;
                thisPointer = null;
                // Array-initializer syntax is bound as an array only on an array-typed field. On
                // any other field it yields an error node, so no assignment is added.
                EXPR value = decl.ArgumentsNode.Kind == NODEKIND.ARRAYINIT
                    ? (field.TypeSym.IsARRAYSYM ? BindArrayInit(decl.ArgumentsNode as UNOPNODE, field.TypeSym as ARRAYSYM, null) : NewError(decl))
                    : MustConvert(BindRValue(decl.ArgumentsNode), field.TypeSym, decl.ArgumentsNode);
                thisPointer = savedThis;
                inFieldInit = false;
                // Only a successfully bound value becomes an assignment and marks the field as
                // assigned.
                if (value.IsOK)
                {
                    field.IsAssigned = true;
                    list.Add(NewStmtExpr(Assign(target, value), decl));
                }
            }
            parentDecl = savedDecl;
            isUnsafe = savedUnsafe;
        }

        /// <summary>
        /// Reads the field through `this` for instance fields, or with no object for static fields,
        /// attributed to the current method's tree.
        /// </summary>
        private EXPR BackingField(MEMBVARSYM field)
        {
            EXPRFIELD expr = New<EXPRFIELD>(EXPRKIND.FIELD, methSym.ParseTreeNode, field.TypeSym);
            expr.FieldWithType = new FieldWithType(field, parentAgg.GetThisType());
            expr.ObjectExpr = field.IsStatic ? null : NewThis(methSym.ParseTreeNode, true);
            return expr;
        }

        private EXPR ValueParameter()
        {
            // Looks up the accessor's implicit parameter by its predefined name, which InitMethod
            // gives to an accessor's unnamed last parameter.
            return NewLocalExpr(LookupLocal(compiler.NameManager.GetPredefinedName(PREDEFNAME.VALUE)), methSym.ParseTreeNode);
        }

        /// <summary>
        /// get { return backingField; } or set { backingField = value; }.
        /// </summary>
        private EXPRSTMT BindAutoAccessor(BASENODE tree)
        {
            // Uses the backing field recorded on the property.
            EXPR field = BackingField(methSym.PropertySym.BackFieldSym);
            if (methSym.IsGetAccessor)
            {
                EXPRRETURN ret = New<EXPRRETURN>(EXPRKIND.RETURN, tree, null);
                ret.CurrentScopeSym = curScope;
                ret.ObjectExpr = field;
                return ret;
            }
            return NewStmtExpr(Assign(field, ValueParameter()), tree);
        }

        /// <summary>
        /// The add or remove accessor of a field-like event: the field combined with or without
        /// value.
        /// </summary>
        private EXPRSTMT BindFieldLikeEventAccessor(BASENODE tree)
        {
            EVENTSYM evt = methSym.EventSym;
            // The backing field is found by the event's own name among the aggregate's fields. If
            // none is found, no statement is produced.
            MEMBVARSYM backing = FindMember(evt.Name, parentAgg, SYMBMASK.MEMBVARSYM) as MEMBVARSYM;
            if (backing == null)
            {
                return null;
            }
            // The add accessor combines the field with value and the remove accessor removes value
            // from it, and the result is assigned back to the field.
            EXPR value = BindDelegateOperator(tree, methSym == evt.AddMethodSym ? EXPRKIND.ADD : EXPRKIND.SUB, BackingField(backing), ValueParameter());
            return NewStmtExpr(Assign(BackingField(backing), value), tree);
        }
    }
}
