/*
 * Turns parse-tree expression nodes into typed EXPR trees for the FUNCBREC binder. BindExpr
 * dispatches on the node kind, and BindRValue and CheckValue then reject results that are not
 * values. Calls, element access and `new` look up members, run overload resolution and end in
 * BuildCall, which fixes the receiver for base calls, boxing and struct overrides. Assignments,
 * compound assignments and ++/-- check the target with CheckLvalue and evaluate it once through
 * SaveLvalue, SaveValue and WithStores. Binding reads shared binder state (thisPointer, methSym,
 * parentAgg, inFieldInit, curAnon, the checked context) and passes unrefField from BindField to
 * BindAssignment. Failures are reported through compiler.Error and returned as error nodes, so
 * every caller tests IsOK before going on.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Expressions: literals, names, this/base, calls, element access, new, assignments, ++/--,
    // casts, is/as, typeof/sizeof/default, ?:, ??, checked/unchecked.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Binds an expression. The result may be a type (CLASS), namespace (NSPACE) or member group
        /// (MEMGRP); BindRValue checks that it is a value. valueUnused is set for expression
        /// statements, where ++, -- and compound assignments need no temporaries.
        /// </summary>
        private EXPR BindExpr(BASENODE node, bool valueUnused = false)
        {
            // Name-like nodes and every type-syntax node go to BindName, so the result can be a
            // type or namespace rather than a value. valueUnused is passed on only for BINOP and
            // UNOP nodes, the only ones that contain assignments and ++/--.
            switch (node.Kind)
            {
                case NODEKIND.NAME:
                case NODEKIND.GENERICNAME:
                case NODEKIND.DOT:
                case NODEKIND.PREDEFINEDTYPE:
                case NODEKIND.NAMEDTYPE:
                case NODEKIND.ARRAYTYPE:
                case NODEKIND.NULLABLETYPE:
                case NODEKIND.POINTERTYPE:
                    return BindName(node);
                case NODEKIND.CONSTVAL:
                    return BindLiteral(node as CONSTVALNODE);
                case NODEKIND.OP:
                    return BindThisOrBase(node);
                case NODEKIND.BINOP:
                    return BindBinopNode(node as BINOPNODE, valueUnused);
                case NODEKIND.UNOP:
                    return BindUnopNode(node as UNOPNODE, valueUnused);
                case NODEKIND.CALL:
                    return BindCall(node as CALLNODE);
                case NODEKIND.DEREF:
                    return BindElementAccess(node as CALLNODE);
                case NODEKIND.NEW:
                    return BindNew(node as NEWNODE);
                // BindArrayInitLevel handles nested initializers itself and never passes them
                // through here. An ARRAYINIT that reaches BindExpr is therefore a bare `{...}`
                // outside an array creation.
                case NODEKIND.ARRAYINIT:
                    compiler.Error(node, CSCERRID.ERR_ArrayInitInBadPlace);
                    return NewError(node);
                case NODEKIND.ANONBLOCK:
                case NODEKIND.LAMBDA:
                    return BindAnonymous(node as ANONBLOCKNODE);
                case NODEKIND.QUERYEXPR:
                    return BindQuery(node as QUERYEXPRNODE);
                case NODEKIND.ARROW:
                    return BindArrow(node as BINOPNODE);
                case NODEKIND.STACKALLOC:
                    return BindStackAlloc(node as NEWNODE);
            }
            // Any node kind not matched above is reported as not implemented, with the enum name
            // of the kind as the argument. The error node that comes back makes the caller's IsOK
            // test fail.
            compiler.Error(node, CSCERRID.ERR_FeatureNYI, new ErrArg(node.Kind.ToString()));
            return NewError(node);
        }

        /// <summary>
        /// Used wherever only a value can appear: operands, arguments, conditions and the right
        /// side of assignments. It differs from BindExpr only in the CheckValue pass.
        /// </summary>
        private EXPR BindRValue(BASENODE node)
        {
            return CheckValue(BindExpr(node));
        }

        /// <summary>
        /// Reports a type, namespace or method group used as a value, and a property without a get
        /// accessor.
        /// </summary>
        private EXPR CheckValue(EXPR expr)
        {
            // Each rejected kind returns a fresh error node at the same tree node. LOCAL, FIELD,
            // CALL, CONSTANT and other value kinds fall out of the switch and are returned
            // unchanged.
            switch (expr.Kind)
            {
                case EXPRKIND.CLASS:
                    compiler.Error(expr.TreeNode, CSCERRID.ERR_BadSKknown, new ErrArg(expr.TypeSym), new ErrArg(ResNo.CSCSTR_SK_CLASS), new ErrArg(ResNo.CSCSTR_SK_VARIABLE));
                    return NewError(expr.TreeNode);
                case EXPRKIND.NSPACE:
                    compiler.Error(expr.TreeNode, CSCERRID.ERR_BadSKknown, new ErrArg((expr as EXPRNSPACE).NsAidSym.NamespaceSym),
                        new ErrArg(ResNo.CSCSTR_SK_NAMESPACE), new ErrArg(ResNo.CSCSTR_SK_VARIABLE));
                    return NewError(expr.TreeNode);
                case EXPRKIND.MEMGRP:
                    // With no method or property symbol and no extension candidates, lookup found
                    // nothing by this name. The no-such-member error is skipped when the parent
                    // type has an unresolved base, but an error node is still returned either way.
                    if ((expr as EXPRMEMGRP).MethPropSym == null && !HasExtensionCandidates(expr as EXPRMEMGRP))
                    {
                        EXPRMEMGRP grp = expr as EXPRMEMGRP;
                        if (!HasUnresolvedBase(grp.ParentTypeSym as AGGTYPESYM))
                        compiler.Error(expr.TreeNode, CSCERRID.ERR_NoSuchMember, new ErrArg(grp.ParentTypeSym), new ErrArg(grp.Name));
                        return NewError(expr.TreeNode);
                    }
                    // A group of properties cannot be read directly as a value. A method group is
                    // returned as it is, and BindArgs, for example, keeps such groups as
                    // arguments.
                    if ((expr as EXPRMEMGRP).SymKind == SYMKIND.PROPSYM)
                    {
                        compiler.Error(expr.TreeNode, CSCERRID.ERR_BadSKknown, new ErrArg((expr as EXPRMEMGRP).MethPropSym),
                            new ErrArg(ResNo.CSCSTR_SK_PROPERTY), new ErrArg(ResNo.CSCSTR_SK_VARIABLE));
                        return NewError(expr.TreeNode);
                    }
                    return expr;
                case EXPRKIND.PROP:
                    {
                        EXPRPROP prop = expr as EXPRPROP;
                        // BindProperty fills GetMethodWithType only when the property has a getter
                        // that is accessible from here. Checking the property's own GetMethodSym
                        // then tells "has no getter" apart from "getter not accessible".
                        if (prop.GetMethodWithType.Sym == null)
                        {
                            compiler.Error(expr.TreeNode, prop.SlotPropWithType.PropSym.GetMethodSym == null ? CSCERRID.ERR_PropertyLacksGet : CSCERRID.ERR_InaccessibleGetter,
                                new ErrArg(prop.SlotPropWithType.PropSym));
                            return NewError(expr.TreeNode);
                        }
                        return expr;
                    }
                case EXPRKIND.EVENT:
                    // Any event expression that reaches this point is an error, because BindEvent
                    // already turns accessible field-like events into their backing field. An
                    // event declared through a PROPERTYNODE gets the "no field" message.
                    EVENTSYM evt = (expr as EXPREVENT).EventWithType.Sym as EVENTSYM;
                    compiler.Error(expr.TreeNode, evt.ParseTreeNode is PROPERTYNODE ? CSCERRID.ERR_BadEventUsageNoField : CSCERRID.ERR_BadEventUsage, new ErrArg(evt), new ErrArg(evt.ClassSym));
                    return NewError(expr.TreeNode);
            }
            return expr;
        }

        private EXPR BindBoolean(BASENODE node)
        {
            // Binds a condition (if, while, ?:) and tries, in order: an implicit conversion to
            // bool, then the user-defined true operator through BindUserTrueFalse, then
            // MustConvert.
            EXPR expr = BindRValue(node);
            if (!expr.IsOK)
            {
                return expr;
            }
            AGGTYPESYM boolType = PT(PREDEFTYPE.BOOL);
            // Warns on `if (x = true)`: a bool-typed assignment whose right side is a constant.
            if (expr.Kind == EXPRKIND.ASSG && expr.AsBIN.Operand2.Kind == EXPRKIND.CONSTANT && expr.TypeSym == boolType)
            {
                compiler.Error(node, CSCERRID.WRN_IncorrectBooleanAssg);
            }
            EXPR conv = Convert(expr, boolType, ConvFlags.None, node);
            if (conv != null)
            {
                return conv;
            }
            EXPR opTrue = BindUserTrueFalse(node, expr, true);
            return opTrue ?? MustConvert(expr, boolType, node);
        }

        private EXPR BindLiteral(CONSTVALNODE node)
        {
            // The literal's kind comes from the CLR type code of its boxed value. For example, 5L
            // boxes as Int64 and becomes a LONG constant, and a null value gets the null type.
            // Other type codes (byte, short and so on) return an error node without reporting
            // anything here.
            object value = node.Value.GetObject();
            if (value == null)
            {
                return NewConst(SymMgr.GetNullType(), null, node);
            }
            PREDEFTYPE pt;
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean: pt = PREDEFTYPE.BOOL; break;
                case TypeCode.Char: pt = PREDEFTYPE.CHAR; break;
                case TypeCode.Int32: pt = PREDEFTYPE.INT; break;
                case TypeCode.UInt32: pt = PREDEFTYPE.UINT; break;
                case TypeCode.Int64: pt = PREDEFTYPE.LONG; break;
                case TypeCode.UInt64: pt = PREDEFTYPE.ULONG; break;
                case TypeCode.Single: pt = PREDEFTYPE.FLOAT; break;
                case TypeCode.Double: pt = PREDEFTYPE.DOUBLE; break;
                case TypeCode.Decimal: pt = PREDEFTYPE.DECIMAL; break;
                case TypeCode.String: pt = PREDEFTYPE.STRING; break;
                default:
                    return NewError(node);
            }
            return NewConst(PT(pt), value, node);
        }

        private EXPR BindThisOrBase(BASENODE node)
        {
            // OP nodes other than this and base are not expected here and return an error node
            // without a message.
            if (node.Op != OPERATOR.THIS && node.Op != OPERATOR.BASE)
            {
                return NewError(node);
            }
            bool isBase = node.Op == OPERATOR.BASE;
            // With no this local, the message depends on context. With no method at all, or inside
            // an instance field initializer, it is "bad context"; otherwise it is "in a static
            // method". For example, `this` in a static method gives ERR_ThisInStaticMeth, and in
            // `int a = this.b;` it gives ERR_ThisInBadContext.
            if (thisPointer == null)
            {
                compiler.Error(node, methSym == null || inFieldInit && !methSym.IsStatic ? (isBase ? CSCERRID.ERR_BaseInBadContext : CSCERRID.ERR_ThisInBadContext)
                    : (isBase ? CSCERRID.ERR_BaseInStaticMeth : CSCERRID.ERR_ThisInStaticMeth));
                return NewError(node);
            }
            // While inCtorPreamble is set, this and base are rejected even though a this local
            // exists.
            if (inCtorPreamble)
            {
                compiler.Error(node, isBase ? CSCERRID.ERR_BaseInBadContext : CSCERRID.ERR_ThisInBadContext);
                return NewError(node);
            }
            EXPRLOCAL expr = NewLocalExpr(thisPointer, node);
            // `base` is the this local retyped to the direct base class and flagged BASECALL.
            // IsBase recognises that flag, and BindField and BuildCall clear it once they use it.
            if (isBase)
            {
                AGGTYPESYM baseType = parentAgg.GetThisType().GetBaseClass();
                if (baseType == null)
                {
                    compiler.Error(node, CSCERRID.ERR_NoBaseClass);
                    return NewError(node);
                }
                expr.TypeSym = baseType;
                expr.Flags |= EXPRFLAG.BASECALL;
            }
            // Both this and base count as a use of the this local, and CheckCapture is told the
            // local was used at this node.
            thisPointer.IsReferenced = true;
            CheckCapture(thisPointer, node);
            return expr;
        }

        private static bool IsBase(EXPR obj)
        {
            // Null-safe, so callers can pass the receiver of a static access (null) without
            // testing it first.
            return obj != null && obj.Kind == EXPRKIND.LOCAL && (obj.Flags & EXPRFLAG.BASECALL) != 0;
        }

        //------------------------------------------------------------
        // Members
        //------------------------------------------------------------

        private EXPR BindField(BASENODE tree, FieldWithType fwt, EXPR obj)
        {
            MEMBVARSYM field = fwt.FieldSym;
            // The declared field type is substituted with the containing type's arguments, so a
            // field of type T read through a type constructed with int has type int.
            TYPESYM type = SymMgr.SubstType(field.TypeSym, fwt.AggTypeSym);
            CheckObsolete(tree, field);
            CheckUnsafeMember(tree, type, null);
            // A constant field is evaluated on demand. If evaluation fails or leaves no value, the
            // access becomes an error node, and the obsolete and unsafe checks above have already
            // run.
            if (field.IsConst)
            {
                if (field.IsUnevaled && !EvaluateConstant(field) || field.ConstVal == null)
                {
                    return NewError(tree);
                }
                field.IsReferenced = true;
                // While a field of the same enum is being evaluated, enum members are typed by the
                // enum's underlying type, so `B = A + 1` inside the enum is computed as integer
                // arithmetic.
                if (evaluatingField != null && evaluatingField.ClassSym == field.ClassSym && field.ClassSym.IsEnum)
                {
                    type = type.UnderlyingType();
                }
                // Decimal, value-typed, null-valued and string constants are folded into constant
                // nodes. A non-null constant of any other reference type falls through and is
                // bound as an ordinary field load.
                if (type.IsPredefType(PREDEFTYPE.DECIMAL) || !type.IsReferenceType() || field.ConstVal.IsNull || type.IsPredefType(PREDEFTYPE.STRING))
                {
                    return NewConst(type, field.ConstVal.GetObject(), tree);
                }
            }
            // `base.f` reads the field through the this value, so the BASECALL flag has no meaning
            // for a field and is cleared.
            if (obj != null && IsBase(obj))
            {
                obj.Flags &= ~EXPRFLAG.BASECALL;
            }
            // unrefField is set only when this access is the field's first reference.
            // BindAssignment uses it to reset IsReferenced when the field turns out to be just the
            // target of an assignment.
            unrefField = field.IsReferenced ? null : field;
            field.IsReferenced = true;
            if (IsErrorType(type))
            {
                return NewError(tree);
            }
            EXPRFIELD expr = New<EXPRFIELD>(EXPRKIND.FIELD, tree, type);
            expr.FieldWithType = fwt;
            // a field through a type parameter (constrained to a class) is reached on the boxed value
            expr.ObjectExpr = obj != null && obj.TypeSym.IsTYVARSYM ? NewCast(obj, fwt.AggTypeSym, EXPRFLAG.BOX) : obj;
            // A fixed-size buffer field is passed to BindFixedBuffer, which builds the access to
            // the buffer.
            if (field.FixedAggSym != null)
            {
                return BindFixedBuffer(expr);
            }
            return expr;
        }

        private EXPR BindProperty(BASENODE tree, MethPropWithInst pwt, EXPR obj, EXPR args)
        {
            PROPSYM prop = pwt.Sym as PROPSYM;
            CheckObsolete(tree, prop);
            CheckUnsafeMember(tree, prop.ReturnTypeSym, prop.ParameterTypes);
            EXPRPROP expr = New<EXPRPROP>(EXPRKIND.PROP, tree, SymMgr.SubstType(prop.ReturnTypeSym, pwt.AggTypeSym));
            expr.SlotPropWithType.Set(prop, pwt.AggTypeSym);
            expr.ObjectExpr = obj;
            expr.ArgumentsExpr = args;
            // The access-check qualifier is the receiver's type, or null for a static access or a
            // base access, so base.P is checked as access from the derived class itself.
            TYPESYM qualifier = obj == null || IsBase(obj) ? null : obj.TypeSym;
            // An accessor slot is filled only when the accessor exists and passes CheckAccess.
            // CheckValue and CheckLvalue later read an empty slot as "missing or inaccessible".
            if (prop.GetMethodSym != null && CheckAccess(prop.GetMethodSym, pwt.AggTypeSym, qualifier))
            {
                expr.GetMethodWithType.Set(prop.GetMethodSym, pwt.AggTypeSym);
            }
            if (prop.SetMethodSym != null && CheckAccess(prop.SetMethodSym, pwt.AggTypeSym, qualifier))
            {
                expr.SetMethodWithType.Set(prop.SetMethodSym, pwt.AggTypeSym);
            }
            // For base.P, each filled accessor is replaced by the most derived override found from
            // the base type downward by FindOverride, and the property is flagged BASECALL.
            if (IsBase(obj))
            {
                expr.Flags |= EXPRFLAG.BASECALL;
                foreach (MethWithType accessor in new MethWithType[] { expr.GetMethodWithType, expr.SetMethodWithType })
                {
                    if (accessor.Sym != null)
                    {
                        MethWithInst found = FindOverride(new MethWithInst(accessor.MethSym, accessor.AggTypeSym, null), obj.TypeSym as AGGTYPESYM);
                        accessor.Set(found.MethSym, found.AggTypeSym);
                    }
                }
            }
            return expr;
        }

        private EXPR BindEvent(BASENODE tree, EventWithType ewt, EXPR obj)
        {
            EVENTSYM evt = ewt.Sym as EVENTSYM;
            CheckObsolete(tree, evt);
            // Inside the declaring class, as judged by IsInside, a field-like event has a
            // same-named MEMBVARSYM flagged IsEvent. The access then binds as that field, so it
            // can be read, compared or invoked like a delegate.
            if (IsInside(evt.ClassSym))
            {
                MEMBVARSYM backing = FindMember(evt.Name, evt.ClassSym, SYMBMASK.MEMBVARSYM) as MEMBVARSYM;
                if (backing != null && backing.IsEvent)
                {
                    return BindField(tree, new FieldWithType(backing, ewt.AggTypeSym), obj);
                }
            }
            EXPREVENT expr = New<EXPREVENT>(EXPRKIND.EVENT, tree, SymMgr.SubstType(evt.TypeSym, ewt.AggTypeSym));
            expr.EventWithType.Set(evt, ewt.AggTypeSym);
            expr.ObjectExpr = obj;
            return expr;
        }

        private void CheckObsolete(BASENODE tree, SYM sym)
        {
            // No obsolete diagnostics are given inside a method or an enclosing class that is
            // itself obsolete.
            if (!IsInsideObsolete())
            {
                ReportObsolete(tree, sym);
            }
        }

        internal void ReportObsolete(BASENODE tree, SYM sym)
        {
            // A null message means the symbol is not obsolete. An empty message without the error
            // flag gives the plain deprecation warning. Any other case includes the message, as an
            // error when IsObsoleteError holds, so an error-flagged attribute with an empty
            // message uses the message form with empty text.
            string message = AttrUtil.ObsoleteMessage(sym);
            if (message != null)
            {
                if (message.Length == 0 && !AttrUtil.IsObsoleteError(sym))
                {
                    compiler.Error(tree, CSCERRID.WRN_DeprecatedSymbol, new ErrArg(sym));
                }
                else
                {
                    compiler.Error(tree, AttrUtil.IsObsoleteError(sym) ? CSCERRID.ERR_DeprecatedSymbolStr : CSCERRID.WRN_DeprecatedSymbolStr, new ErrArg(sym), new ErrArg(message));
                }
            }
        }

        private bool IsInsideObsolete()
        {
            // The current method is checked first, then each aggregate from parentAgg outward
            // through its outer aggregates.
            if (methSym != null && methSym.deprecatedMessage != null)
            {
                return true;
            }
            for (AGGSYM agg = parentAgg; agg != null; agg = agg.GetOuterAgg())
            {
                if (agg.deprecatedMessage != null)
                {
                    return true;
                }
            }
            return false;
        }

        //------------------------------------------------------------
        // Calls
        //------------------------------------------------------------

        /// <summary>
        /// Whether a and b are the same local, or the same field of the same variable (or static).
        /// </summary>
        private static bool SameVariable(EXPR a, EXPR b)
        {
            // Two null receivers count as the same (both static), and one null against one
            // non-null does not.
            if (a == null || b == null)
            {
                return a == b;
            }
            // Locals compare by symbol. Fields compare by symbol and then by their receivers,
            // recursively. For example, `this.x` against `this.x` is true, `a.x` against `b.x` is
            // false, and any other kinds, such as two array elements, give false.
            return a.Kind == EXPRKIND.LOCAL && b.Kind == EXPRKIND.LOCAL ? (a as EXPRLOCAL).LocVarSym == (b as EXPRLOCAL).LocVarSym
                : a.Kind == EXPRKIND.FIELD && b.Kind == EXPRKIND.FIELD && (a as EXPRFIELD).FieldWithType.Sym == (b as EXPRFIELD).FieldWithType.Sym
                    && SameVariable((a as EXPRFIELD).ObjectExpr, (b as EXPRFIELD).ObjectExpr);
        }

        private EXPR BindCall(CALLNODE node)
        {
            // In `a.b(...)` the left side is bound by BindDotLeft and the right side by
            // BindDotRight with its flag set. When the left side is a namespace, the whole dotted
            // name goes to BindName instead. A left side that is an ALIASNAME (`alias::x`) is
            // bound as a whole by BindExpr.
            BINOPNODE dot = node.Operand1.Kind == NODEKIND.DOT && node.Operand1.AsDOT.Operand1.Kind != NODEKIND.ALIASNAME ? node.Operand1.AsDOT : null;
            EXPR fn = dot == null ? BindExpr(node.Operand1) : BindDotLeft(dot.Operand1);
            if (dot != null)
            {
                fn = fn.Kind == EXPRKIND.NSPACE ? BindName(dot) : BindDotRight(dot, fn, true);
            }
            // Arguments are bound even when the callee failed, so errors in both are reported
            // before the error node is returned.
            List<EXPR> args = BindArgs(node.Operand2);
            if (!fn.IsOK || args == null)
            {
                return NewError(node);
            }
            // Only method groups go to overload resolution. Anything else must be a value, and it
            // is then either a delegate or an error.
            if (fn.Kind == EXPRKIND.MEMGRP && (fn as EXPRMEMGRP).SymKind == SYMKIND.METHSYM)
            {
                return BindMethodGroupCall(node, fn as EXPRMEMGRP, args);
            }
            fn = CheckValue(fn);
            if (!fn.IsOK)
            {
                return fn;
            }
            // A delegate value is called through its Invoke method. A wrong argument count is
            // reported first unless Invoke takes a params array; otherwise overload resolution
            // runs over the single Invoke candidate with reporting on, and the delegate value
            // becomes the receiver. If Invoke is not found, the code falls through to the errors
            // below.
            if (fn.TypeSym.IsDelegateType())
            {
                AGGTYPESYM del = fn.TypeSym as AGGTYPESYM;
                METHSYM invoke = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE), del.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
                if (invoke != null && args.Count != invoke.ParameterTypes.Count && !invoke.IsParameterArray)
                {
                    compiler.Error(node, CSCERRID.ERR_BadDelArgCount, new ErrArg(del), new ErrArg(args.Count));
                    return NewError(node);
                }
                if (invoke != null)
                {
                    List<SymWithType> cands = new List<SymWithType> { new MethPropWithInst(invoke, del, null) };
                    METHLIST best = ResolveOverload(node, cands, args, BSYMMGR.EmptyTypeArray, null, true);
                    return best == null ? NewError(node) : BuildCall(node, best, fn, args, false);
                }
            }
            // A property or field used as a method, such as `obj.Count()` where Count is a
            // property, is reported with its kind. Any other value gets "method name expected".
            SYM member = fn.Kind == EXPRKIND.PROP || fn.Kind == EXPRKIND.FIELD ? fn.GetSymWithType().Sym : null;
            if (member != null)
            {
                compiler.Error(node.Operand1, CSCERRID.ERR_BadSKknown, new ErrArg(member), new ErrArg(member.IsPROPSYM ? ResNo.CSCSTR_SK_PROPERTY : ResNo.CSCSTR_SK_FIELD), new ErrArg(ResNo.CSCSTR_SK_METHOD));
                return NewError(node);
            }
            compiler.Error(node.Operand1, CSCERRID.ERR_MethodNameExpected);
            return NewError(node);
        }

        /// <summary>
        /// Binds call arguments; ref and out arguments become ADDR nodes typed with the matching
        /// PARAMMODSYM. Returns null if an argument had errors.
        /// </summary>
        private List<EXPR> BindArgs(BASENODE argsNode)
        {
            List<EXPR> args = new List<EXPR>();
            bool ok = true;
            // All arguments are bound even after one fails, so every bad argument is reported.
            // Null is returned only at the end, when any argument was not OK.
            foreach (BASENODE a in Items(argsNode))
            {
                EXPR arg;
                // A ref or out argument must pass CheckLvalue in by-ref mode. It becomes an ADDR
                // node typed with the parameter-modifier type for the target's type, with separate
                // types for out and ref, which overload resolution can match against parameters.
                if (a.Kind == NODEKIND.UNOP && (a.Op == OPERATOR.REF || a.Op == OPERATOR.OUT))
                {
                    EXPR target = BindExpr((a as UNOPNODE).Operand);
                    if (target.IsOK && CheckLvalue(target, true, a))
                    {
                        arg = NewBinop(EXPRKIND.ADDR, SymMgr.GetParamModifier(target.TypeSym, a.Op == OPERATOR.OUT), target, null, a);
                    }
                    else
                    {
                        arg = NewError(a);
                    }
                }
                else
                {
                    arg = BindRValue(a);
                    // A method-group argument gets the argument's own node as its tree node, so
                    // later conversion errors point at the argument.
                    if (arg.Kind == EXPRKIND.MEMGRP)
                    {
                        arg.TreeNode = a;
                    }
                }
                ok &= arg.IsOK;
                args.Add(arg);
            }
            return ok ? args : null;
        }

        private EXPR BindMethodGroupCall(BASENODE tree, EXPRMEMGRP grp, List<EXPR> args)
        {
            // Access-check qualifier: null for static or base access, otherwise the receiver's
            // type.
            TYPESYM qualifier = grp.ObjectExpr == null || IsBase(grp.ObjectExpr) ? null : grp.ObjectExpr.TypeSym;
            // Lookup is limited to methods with as many type parameters as the group has type
            // arguments, and the first resolution runs without reporting errors.
            MemberSet set = LookupMembers(grp.ParentTypeSym, grp.Name, TypeArray.Size(grp.TypeArguments), SYMBMASK.METHSYM, qualifier);
            METHLIST best = ResolveOverload(tree, set.Syms, args, grp.TypeArguments, grp.Name, false);
            if (best == null)
            {
                // On failure, extension methods are tried before any error is produced.
                EXPR ext = BindExtensionCall(tree, grp, args);
                if (ext != null)
                {
                    return ext;
                }
                // When no method of this arity exists, members of any arity and kind (MemberMask)
                // are looked up again to explain why. A method found this way means wrong generic
                // arity; a property, event or field is reported as "not a method".
                MemberSet other = set.Syms.Count == 0 ? LookupMembers(grp.ParentTypeSym, grp.Name, 0, MemberMask, qualifier) : set;
                if (other.Syms.Count > 0 && set.Syms.Count == 0)
                {
                    SYM sym = other.First.Sym;
                    if (sym.IsMETHSYM)
                    {
                        return ReportArity(grp.NameNode, sym as METHSYM);
                    }
                    compiler.Error(grp.NameNode, CSCERRID.ERR_BadSKknown, new ErrArg(sym), new ErrArg(sym.IsPROPSYM ? ResNo.CSCSTR_SK_PROPERTY : sym.IsEVENTSYM ? ResNo.CSCSTR_SK_EVENT : ResNo.CSCSTR_SK_FIELD),
                        new ErrArg(ResNo.CSCSTR_SK_METHOD));
                    return NewError(tree);
                }
                // Nothing by this name at all: extension candidates are retried with reporting on,
                // and otherwise the name is reported as not found. The name node is either a
                // simple NAMENODE or the right operand of a dotted name.
                if (set.Syms.Count == 0)
                {
                    if (HasExtensionCandidates(grp)) return BindExtensionCall(tree, grp, args, true) ?? NewError(tree);
                    return ReportNotFound(grp.NameNode as NAMENODE ?? (grp.NameNode as BINOPNODE)?.Operand2 as NAMENODE, grp.ParentTypeSym, set, grp.Name);
                }
                // Methods exist but none fit, so resolution runs again with reporting on only to
                // produce its diagnostic, and the call becomes an error.
                ResolveOverload(tree, set.Syms, args, grp.TypeArguments, grp.Name, true);
                return NewError(tree);
            }
            METHSYM meth = best.MethPropWithInst.Sym as METHSYM;
            // For a generic method, constraints are checked against the chosen method type
            // arguments together with the containing type's arguments.
            if (TypeArray.Size(meth.TypeVariables) > 0
                && !compiler.ClsDeclRec.CheckConstraints(meth, meth.TypeVariables, best.MethPropWithInst.TypeArguments, best.MethPropWithInst.AggTypeSym.AllTypeArguments, tree))
            {
                return NewError(tree);
            }
            // The receiver is passed through CheckStaticAccess. An error result stops binding, and
            // a null result means the call has no receiver.
            EXPR obj = CheckStaticAccess(grp.NameNode, meth, grp.ObjectExpr, meth.IsStatic, false);
            if (obj != null && !obj.IsOK)
            {
                return obj;
            }
            // For base.M(), the override reached from the base type is looked up. If that is
            // abstract, an error is reported, but the call is still built.
            METHSYM impl = IsBase(obj) ? FindOverride(new MethWithInst(meth, best.MethPropWithInst.AggTypeSym, null), obj.TypeSym as AGGTYPESYM).MethSym : null;
            if (impl != null && impl.IsAbstract)
            {
                compiler.Error(tree, CSCERRID.ERR_AbstractBaseCall, new ErrArg(impl));
            }
            return BuildCall(tree, best, obj, args, IsBase(obj));
        }

        /// <summary>
        /// The call of the chosen candidate: arguments converted to its parameters (the trailing
        /// ones gathered into the params array in expanded form), the receiver boxed when the
        /// method belongs to a class but the receiver is a value.
        /// </summary>
        private EXPR BuildCall(BASENODE tree, METHLIST best, EXPR obj, List<EXPR> args, bool isBase)
        {
            // Converts the arguments to the chosen candidate's parameters with ConvertArgs, then
            // builds the call with the candidate's method, type and method type arguments.
            MethWithInst mwi = new MethWithInst(best.MethPropWithInst.Sym as METHSYM, best.MethPropWithInst.AggTypeSym, best.MethPropWithInst.TypeArguments);
            return BuildCall(tree, mwi, obj, ConvertArgs(tree, best, args), isBase);
        }

        private EXPR BuildCall(BASENODE tree, MethWithInst mwi, EXPR obj, List<EXPR> args, bool isBase)
        {
            METHSYM meth = mwi.MethSym;
            CheckObsolete(tree, meth);
            CheckUnsafeMember(tree, meth.ReturnTypeSym, meth.ParameterTypes);
            // The return type is substituted with both class and method type arguments, so a
            // method declared `T M<T>()` and called as M<int>() has type int.
            EXPRCALL call = New<EXPRCALL>(EXPRKIND.CALL, tree, SymMgr.SubstType(meth.ReturnTypeSym, mwi.AggTypeSym.AllTypeArguments, mwi.TypeArguments));
            call.MethodWithInst = mwi;
            // Only instance calls keep the receiver. A static call gets no ObjectExpr even if obj
            // was given.
            if (!meth.IsStatic && obj != null)
            {
                // For a base call, the BASECALL flag moves from the receiver to the call, and the
                // method is replaced by the most derived override below the base type.
                if (IsBase(obj))
                {
                    obj.Flags &= ~EXPRFLAG.BASECALL;
                    call.Flags |= EXPRFLAG.BASECALL;
                    mwi = FindOverride(mwi, obj.TypeSym as AGGTYPESYM);
                    call.MethodWithInst = mwi;
                    // In a struct, `this` is first retyped to the struct and then boxed to the
                    // base method's type, because base methods of a struct are class methods.
                    if (parentAgg.IsStruct) // base.M() in a struct boxes the value
                    {
                        obj.TypeSym = parentAgg.GetThisType();
                        obj = NewCast(obj, mwi.AggTypeSym, EXPRFLAG.BOX);
                    }
                }
                // This applies when the receiver's type is a value type other than a type
                // parameter and the method is declared in a class. If the struct has its own
                // override, that override is called on the value; otherwise the value is boxed.
                // For example, s.ToString() calls S.ToString when S overrides it and boxes s when
                // it does not.
                if ((obj.TypeSym.IsValueType() || obj.TypeSym.IsTYVARSYM) && meth.ClassSym != null && !meth.ClassSym.IsValueType && !obj.TypeSym.IsTYVARSYM)
                {
                    // A struct's own override is called on the value itself.
                    MethWithInst own = FindOverride(mwi, obj.TypeSym.AsATSorNUBSYM());
                    if (own.MethSym.ClassSym == obj.TypeSym.AsATSorNUBSYM().GetAggregate())
                    {
                        call.MethodWithInst = own;
                    }
                    else
                    {
                        obj = NewCast(obj, mwi.AggTypeSym, EXPRFLAG.BOX);
                    }
                }
                else if (meth.IsCtor)
                {
                    call.Flags |= EXPRFLAG.BASECALL;
                }
                // A method called on a struct field (not a readonly copy) gets its address and may assign it.
                for (EXPRFIELD o = obj as EXPRFIELD; o != null && o.TypeSym.IsValueType() && (!o.FieldWithType.FieldSym.IsReadOnly || CanAssignReadonly(o)); o = o.ObjectExpr as EXPRFIELD)
                {
                    o.FieldWithType.FieldSym.IsAssigned = true;
                }
                call.ObjectExpr = obj;
            }
            // args is null for the parameterless Activator call built by BindNewTypeVar, and the
            // call then has no argument list.
            call.ArgumentsExpr = args == null ? null : MakeList(args);
            return call;
        }

        /// <summary>
        /// For a base call, the most derived override of the method in the base type's hierarchy.
        /// </summary>
        private MethWithInst FindOverride(MethWithInst mwi, AGGTYPESYM type)
        {
            METHSYM meth = mwi.MethSym;
            // Methods that are neither virtual nor override, or a missing start type, are returned
            // unchanged.
            if (!meth.IsVirtual && !meth.IsOverride || type == null)
            {
                return mwi;
            }
            TypeArray ps = SymMgr.SubstTypeArray(meth.ParameterTypes, mwi.AggTypeSym);
            // The walk goes from the given type toward its base classes and stops at the declaring
            // class. At each class, same-named methods are scanned for an override with the same
            // generic arity and equal substituted parameter types. The first match is the most
            // derived. For example, with A.M virtual, B : A overriding it and C : B not, a walk
            // starting at C finds B.M.
            for (AGGTYPESYM t = type; t != null && t.GetAggregate() != meth.ClassSym; t = t.GetBaseClass())
            {
                for (SYM sym = FindMember(meth.Name, t.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
                {
                    METHSYM m = sym as METHSYM;
                    // The candidate's parameters are substituted with the current type and the
                    // original method's type variables, so method type parameters compare in the
                    // same form as ps.
                    if (m.IsOverride && TypeArray.Size(m.TypeVariables) == TypeArray.Size(meth.TypeVariables) && SymMgr.SubstTypeArray(m.ParameterTypes, new SubstContext(t, meth.TypeVariables, SubstTypeFlagsEnum.NormNone)) == ps)
                    {
                        return new MethWithInst(m, t, mwi.TypeArguments);
                    }
                }
            }
            return mwi;
        }

        /// <summary>
        /// Calls the method (or reads the property) name of type with arguments that need no
        /// conversion errors; used for the calls foreach, using and lock make.
        /// </summary>
        private EXPR BindPredefCall(BASENODE tree, TYPESYM type, string name, EXPR obj, List<EXPR> args, bool isProperty)
        {
            // For a property, exactly one property symbol must be found; it is bound and must be
            // readable. For a method, overload resolution runs silently and a static winner gets
            // no receiver. Any other outcome is reported as a missing predefined member. Null args
            // stand for no arguments.
            MemberSet set = LookupMembers(type, name, 0, isProperty ? SYMBMASK.PROPSYM : SYMBMASK.METHSYM, null);
            if (isProperty)
            {
                if (set.Syms.Count == 1 && set.First.Sym.IsPROPSYM)
                {
                    return CheckValue(BindProperty(tree, set.First as MethPropWithInst, obj, null));
                }
            }
            else if (set.Syms.Count > 0)
            {
                METHLIST best = ResolveOverload(tree, set.Syms, args ?? new List<EXPR>(), BSYMMGR.EmptyTypeArray, name, false);
                if (best != null)
                {
                    return BuildCall(tree, best, (best.MethPropWithInst.Sym as METHSYM).IsStatic ? null : obj, args ?? new List<EXPR>(), false);
                }
            }
            compiler.Error(tree, CSCERRID.ERR_MissingPredefinedMember, new ErrArg(type), new ErrArg(name));
            return NewError(tree);
        }

        //------------------------------------------------------------
        // Element access
        //------------------------------------------------------------

        private EXPR BindElementAccess(CALLNODE node)
        {
            EXPR obj = BindRValue(node.Operand1);
            List<EXPR> args = BindArgs(node.Operand2);
            if (!obj.IsOK || args == null)
            {
                return NewError(node);
            }
            // For an array, the index count must equal the rank, each index goes through
            // ConvertIndex, and the result is an ARRINDEX of the element type. For example, a[1]
            // on an int[,] reports the bad index count with rank 2.
            if (obj.TypeSym.IsARRAYSYM)
            {
                ARRAYSYM array = obj.TypeSym as ARRAYSYM;
                if (args.Count != array.Rank)
                {
                    compiler.Error(node, CSCERRID.ERR_BadIndexCount, new ErrArg(array.Rank));
                    return NewError(node);
                }
                for (int i = 0; i < args.Count; i++)
                {
                    args[i] = ConvertIndex(args[i]);
                }
                return NewBinop(EXPRKIND.ARRINDEX, array.ElementTypeSym, obj, MakeList(args), node);
            }
            // A pointer with one index is read as `*(p + i)`. When BindPointerOperator gives null,
            // MustConvert of the index to int produces the error, and the indirection is built
            // only if the address is OK.
            if (obj.TypeSym.IsPTRSYM && args.Count == 1)
            {
                EXPR address = BindPointerOperator(node, EXPRKIND.ADD, obj, args[0]) ?? MustConvert(args[0], PT(PREDEFTYPE.INT), args[0].TreeNode);
                return address.IsOK ? Indirect(address, node) : address;
            }
            // Anything else looks up indexers by their internal name. Resolution reports errors
            // (under the name `this`), and a static indexer is rejected without a message.
            MemberSet set = LookupMembers(obj.TypeSym, compiler.NameManager.GetPredefinedName(PREDEFNAME.INDEXERINTERNAL), 0, SYMBMASK.PROPSYM, IsBase(obj) ? null : obj.TypeSym);
            if (set.Syms.Count == 0)
            {
                compiler.Error(node, CSCERRID.ERR_BadIndexLHS, new ErrArg(obj.TypeSym));
                return NewError(node);
            }
            METHLIST best = ResolveOverload(node, set.Syms, args, BSYMMGR.EmptyTypeArray, compiler.NameManager.GetPredefinedName(PREDEFNAME.THIS), true);
            if (best == null)
            {
                return NewError(node);
            }
            if ((best.MethPropWithInst.Sym as PROPSYM).IsStatic)
            {
                return NewError(node);
            }
            return BindProperty(node, best.MethPropWithInst, obj, MakeList(ConvertArgs(node, best, args)));
        }

        /// <summary>
        /// An array index (or, isSize, an array size) converted to int, uint, long or ulong, the first that works.
        /// </summary>
        private EXPR ConvertIndex(EXPR index, bool isSize = false)
        {
            // Implicit conversions are tried to int, uint, long and ulong, in that order, and the
            // first that works wins. So byte becomes int, uint stays uint and long stays long. A
            // negative int constant warns only for indexes; BindNewArray reports sizes itself.
            // When none works, MustConvert to int produces the error.
            foreach (PREDEFTYPE pt in new[] { PREDEFTYPE.INT, PREDEFTYPE.UINT, PREDEFTYPE.LONG, PREDEFTYPE.ULONG })
            {
                EXPR conv = Convert(index, PT(pt), ConvFlags.None, index.TreeNode);
                if (conv != null)
                {
                    if (!isSize && conv.Kind == EXPRKIND.CONSTANT && conv.TypeSym.IsPredefType(PREDEFTYPE.INT) && (conv as EXPRCONSTANT).ConstVal.GetInt() < 0)
                    {
                        compiler.Error(index.TreeNode, CSCERRID.WRN_NegativeArrayIndex);
                    }
                    return conv;
                }
            }
            return MustConvert(index, PT(PREDEFTYPE.INT), index.TreeNode);
        }

        //------------------------------------------------------------
        // new
        //------------------------------------------------------------

        private EXPR BindNew(NEWNODE node)
        {
            // Order matters: implicitly typed arrays and anonymous objects have no TypeNode, so
            // they are handled before the missing-type case, and array types before binding the
            // type itself.
            if (node.IsImplicitlyTypedArray)
            {
                return BindImplicitArray(node);
            }
            if (node.IsAnonymousObjectCreation)
            {
                return BindAnonymousObject(node);
            }
            if (node.TypeNode == null)
            {
                compiler.Error(node, CSCERRID.ERR_FeatureNYI, new ErrArg("new"));
                return NewError(node);
            }
            if (node.TypeNode.Kind == NODEKIND.ARRAYTYPE)
            {
                return BindNewArray(node);
            }
            TYPESYM type = BindType(node.TypeNode);
            if (type.IsERRORSYM)
            {
                return NewError(node);
            }
            List<EXPR> args = BindArgs(node.ArgumentsNode);
            if (args == null)
            {
                return NewError(node);
            }
            EXPR result;
            if (type.IsDelegateType())
            {
                result = BindNewDelegate(node, type as AGGTYPESYM, args);
            }
            else if (type.IsTYVARSYM)
            {
                result = BindNewTypeVar(node, type as TYVARSYM, args);
            }
            else if (!type.IsAGGTYPESYM && !type.IsNUBSYM)
            {
                compiler.Error(node, CSCERRID.ERR_BadNewExpr);
                return NewError(node);
            }
            else
            {
                // A nullable type is created through its underlying aggregate type (its Nullable
                // form) and then retyped back to the NUBSYM, so `new int?(5)` calls the
                // aggregate's constructor.
                result = BindNewObject(node, type.IsNUBSYM ? (type as NUBSYM).GetAggTypeSym() : type as AGGTYPESYM, args);
                if (result.IsOK && type.IsNUBSYM)
                {
                    result.TypeSym = type;
                }
            }
            // Object and collection initializers are applied only to a successful creation, and
            // they receive the created expression.
            if (result.IsOK && (node.HasObjectInitializer || node.HasCollectionInitializer))
            {
                result = BindObjectInitializer(node, result);
            }
            return result;
        }

        private EXPR BindNewObject(BASENODE tree, AGGTYPESYM type, List<EXPR> args)
        {
            AGGSYM agg = type.GetAggregate();
            // A COM-import interface whose underlying type is a class is created through that
            // class, and the result is cast back to the interface.
            if (agg.IsInterface && agg.IsComImport && agg.UnderlyingTypeSym is AGGTYPESYM)
            {
                EXPR made = BindNewObject(tree, agg.UnderlyingTypeSym as AGGTYPESYM, args);
                return made.IsOK ? MustCast(made, type, tree) : made;
            }
            // Abstract types and interfaces cannot be created. A static class takes this branch
            // and gets its own message.
            if (agg.IsAbstract || agg.IsInterface)
            {
                compiler.Error(tree, agg.IsStatic ? CSCERRID.ERR_InstantiatingStaticClass : CSCERRID.ERR_NoNewAbstract, new ErrArg(type));
                return NewError(tree);
            }
            // A struct with no arguments needs no constructor call and becomes a zero value
            // through NewZero.
            if (agg.IsValueType && args.Count == 0)
            {
                return NewZero(type, tree);
            }
            MemberSet set = LookupMembers(type, compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), 0, SYMBMASK.METHSYM, null);
            List<SymWithType> ctors = new List<SymWithType>(), hidden = new List<SymWithType>();
            // The aggregate is brought to the Prepared state before its constructors are
            // enumerated directly with FindMember.
            compiler.EnsureState(agg, AggStateEnum.Prepared);
            for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), agg, SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM ctor = sym as METHSYM;
                if (ctor.IsStatic)
                {
                    continue;
                }
                // Inaccessible constructors are kept aside in hidden, and set.Inaccessible records
                // the last one, so it can be named when nothing accessible exists.
                if (!CheckAccess(ctor, type, null))
                {
                    set.Inaccessible = new SymWithType(ctor, type);
                    hidden.Add(new MethPropWithInst(ctor, type, null));
                    continue;
                }
                ctors.Add(new MethPropWithInst(ctor, type, null));
            }
            if (ctors.Count == 0)
            {
                if (set.Inaccessible != null)
                {
                    compiler.Error(tree, CSCERRID.ERR_BadAccess, new ErrArg(set.Inaccessible.Sym));
                }
                else
                {
                    compiler.Error(tree, CSCERRID.ERR_NoConstructors, new ErrArg(type));
                }
                return NewError(tree);
            }
            // Errors are reported on the first resolution only when no constructor was hidden.
            // Otherwise reporting waits until the hidden ones have been tried.
            METHLIST best = ResolveOverload(tree, ctors, args, BSYMMGR.EmptyTypeArray, agg.Name, hidden.Count == 0);
            if (best == null && hidden.Count > 0)
            {
                // no accessible constructor fits: one that fits is inaccessible, else the accessible ones are reported
                METHLIST fits = ResolveOverload(tree, hidden, args, BSYMMGR.EmptyTypeArray, agg.Name, false);
                // When a hidden constructor fits the arguments, the real problem is access, so
                // that constructor is named. Otherwise resolution over the accessible ones runs
                // again with reporting on.
                if (fits != null)
                {
                    compiler.Error(tree, CSCERRID.ERR_BadAccess, new ErrArg(fits.MethPropWithInst.Sym));
                    return NewError(tree);
                }
                ResolveOverload(tree, ctors, args, BSYMMGR.EmptyTypeArray, agg.Name, true);
            }
            if (best == null)
            {
                return NewError(tree);
            }
            EXPR call = BuildCall(tree, best, null, args, false);
            // The constructor call is flagged NEWOBJCALL and typed as the created type rather than
            // the constructor's return type.
            call.Flags |= EXPRFLAG.NEWOBJCALL;
            call.TypeSym = type;
            return call;
        }

        private EXPR BindNewTypeVar(BASENODE tree, TYVARSYM tv, List<EXPR> args)
        {
            // `new T()` for a type parameter needs an empty argument list and a type parameter
            // that passes CanNew.
            if (args.Count != 0 || !tv.CanNew())
            {
                compiler.Error(tree, args.Count != 0 ? CSCERRID.ERR_NewTyvarWithArgs : CSCERRID.ERR_NoNewTyvar, new ErrArg(tv));
                return NewError(tree);
            }
            AGGTYPESYM activator = compiler.GetOptPredefTypeErr(PREDEFTYPE.ACTIVATOR, true);
            if (activator == null)
            {
                return NewError(tree);
            }
            // The creation is bound as a call to Activator's CreateInstance overload that has one
            // type parameter and no parameters, instantiated with T, with no receiver. Without
            // that overload, a missing-member error is reported.
            string name = "CreateInstance";
            for (SYM sym = FindMember(name, activator.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM m = sym as METHSYM;
                if (TypeArray.Size(m.TypeVariables) == 1 && TypeArray.Size(m.ParameterTypes) == 0)
                {
                    return BuildCall(tree, new MethWithInst(m, activator, SymMgr.AllocParams(tv)), null, null, false);
                }
            }
            compiler.Error(tree, CSCERRID.ERR_MissingPredefinedMember, new ErrArg(activator), new ErrArg(name));
            return NewError(tree);
        }

        private EXPR NewZero(TYPESYM type, BASENODE tree)
        {
            // Simple types, enums and decimal get a constant 0 converted to the underlying type,
            // so an enum's default is constant 0 of the enum type. Reference and pointer types get
            // a null constant. Other structs and type parameters get a ZEROINIT node.
            if (type.IsSimpleOrEnum() || type.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                return NewConst(type, ConvertConstValue(0, type.UnderlyingType(), false), tree);
            }
            if (type.IsReferenceType() || type.IsPTRSYM)
            {
                return NewConst(type, null, tree);
            }
            return New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, tree, type);
        }

        /// <summary>
        /// new T[n] (with optional initializer), new T[a, b], new T[] {...}. Jagged element types
        /// are in the type node; the sizes are the arguments.
        /// </summary>
        private EXPR BindNewArray(NEWNODE node)
        {
            // Jagged dimensions are part of the bound array type, so only the rank of the
            // outermost array is checked against the sizes.
            TYPESYM type = BindType(node.TypeNode);
            if (!type.IsARRAYSYM)
            {
                return NewError(node);
            }
            ARRAYSYM array = type as ARRAYSYM;
            List<EXPR> sizes = new List<EXPR>();
            foreach (BASENODE a in Items(node.ArgumentsNode))
            {
                EXPR size = BindRValue(a);
                if (!size.IsOK)
                {
                    return NewError(node);
                }
                // Sizes use ConvertIndex in size mode so a negative constant is not warned about
                // as an index. Instead it is reported as an error below, and binding continues.
                size = ConvertIndex(size, true);
                if (size.Kind == EXPRKIND.CONSTANT && size.TypeSym.IsPredefType(PREDEFTYPE.INT) && (size as EXPRCONSTANT).ConstVal.GetInt() < 0)
                {
                    compiler.Error(a, CSCERRID.ERR_NegativeArraySize);
                }
                sizes.Add(size);
            }
            // When sizes are given, there must be one per dimension. For example, `new int[2][,]`
            // has rank 1 and one size.
            if (sizes.Count > 0 && sizes.Count != array.Rank)
            {
                compiler.Error(node, CSCERRID.ERR_BadIndexCount, new ErrArg(array.Rank));
                return NewError(node);
            }
            // With an initializer, the sizes are passed on so they can be checked against the
            // initializer's shape. Without one, sizes are required, and a NEWARRAY of the size
            // list is built.
            if (node.InitialNode != null)
            {
                return BindArrayInit(node.InitialNode as UNOPNODE, array, sizes);
            }
            if (sizes.Count == 0)
            {
                compiler.Error(node, CSCERRID.ERR_MissingArraySize);
                return NewError(node);
            }
            return NewBinop(EXPRKIND.NEWARRAY, array, MakeList(sizes), null, node);
        }

        /// <summary>
        /// An array initializer: the elements, row-major, converted to the element type; given
        /// sizes must be constants matching the initializer.
        /// </summary>
        private EXPR BindArrayInit(UNOPNODE init, ARRAYSYM array, List<EXPR> sizes)
        {
            EXPRARRINIT expr = New<EXPRARRINIT>(EXPRKIND.ARRINIT, init, array);
            List<EXPR> elems = new List<EXPR>();
            // BindArrayInitLevel fills DimSizes with the length of each level it visits, and the
            // elements in row-major order.
            bool ok = BindArrayInitLevel(init, array, 0, expr.DimSizes, elems);
            if (ok && sizes != null)
            {
                // Each given size must be a constant equal to the length found. For example, `new
                // int[2] {1, 2, 3}` reports InvalidArray with 3.
                for (int i = 0; i < sizes.Count; i++)
                {
                    if (sizes[i].Kind != EXPRKIND.CONSTANT)
                    {
                        compiler.Error(sizes[i].TreeNode, CSCERRID.ERR_ConstantExpected);
                        ok = false;
                    }
                    else if (i < expr.DimSizes.Count && (sizes[i] as EXPRCONSTANT).ConstVal.GetLong() != expr.DimSizes[i])
                    {
                        compiler.Error(init, CSCERRID.ERR_InvalidArray, new ErrArg(expr.DimSizes[i]));
                        ok = false;
                    }
                }
            }
            if (!ok)
            {
                return NewError(init);
            }
            // Levels never visited, such as inner dimensions of an empty initializer, are padded
            // from the constant sizes, or with 0 when none were given. So `new int[,] {}` ends
            // with DimSizes [0, 0].
            while (expr.DimSizes.Count < array.Rank)
            {
                expr.DimSizes.Add(sizes != null && sizes.Count > 0 ? (sizes[expr.DimSizes.Count] as EXPRCONSTANT).ConstVal.GetInt() : 0);
            }
            expr.ArgumentsExpr = MakeList(elems);
            return expr;
        }

        private bool BindArrayInitLevel(UNOPNODE init, ARRAYSYM array, int dim, List<int> dims, List<EXPR> elems)
        {
            int count = 0;
            bool ok = true;
            // The first time a dimension is reached, its length is -1, meaning not yet known. The
            // first row at that depth fixes the length, and every later row must match it.
            if (dims.Count <= dim)
            {
                dims.Add(-1);
            }
            foreach (BASENODE item in Items(init.Operand))
            {
                count++;
                // Above the innermost dimension, every item must itself be a nested initializer.
                // Non-initializer items are reported and skipped, and the count still includes
                // them.
                if (dim + 1 < array.Rank)
                {
                    if (item.Kind != NODEKIND.ARRAYINIT)
                    {
                        compiler.Error(item, CSCERRID.ERR_InvalidArray, new ErrArg(array.Rank));
                        ok = false;
                        continue;
                    }
                    ok &= BindArrayInitLevel(item as UNOPNODE, array, dim + 1, dims, elems);
                }
                else if (item.Kind == NODEKIND.ARRAYINIT)
                {
                    // At the innermost dimension, a nested initializer is allowed only when the
                    // element type is itself an array. It is then bound as a separate jagged array
                    // with no sizes.
                    if (array.ElementTypeSym.IsARRAYSYM)
                    {
                        elems.Add(BindArrayInit(item as UNOPNODE, array.ElementTypeSym as ARRAYSYM, null));
                    }
                    else
                    {
                        compiler.Error(item, CSCERRID.ERR_ArrayInitInBadPlace);
                        ok = false;
                    }
                }
                else
                {
                    EXPR elem = BindRValue(item);
                    // Elements are converted to the element type unless that type is implicit, in
                    // which case BindImplicitArray deals with the types.
                    elem = elem.IsOK && !array.ElementTypeSym.IsIMPLICITTYPESYM ? MustConvert(elem, array.ElementTypeSym, item) : elem;
                    ok &= elem.IsOK;
                    elems.Add(elem);
                }
            }
            // For example, with `{{1, 2}, {3}}`, the first row sets dimension 1 to 2, and the
            // second row's count of 1 reports InvalidArray with 2.
            if (dims[dim] < 0)
            {
                dims[dim] = count;
            }
            else if (dims[dim] != count)
            {
                compiler.Error(init, CSCERRID.ERR_InvalidArray, new ErrArg(dims[dim]));
                ok = false;
            }
            return ok;
        }

        //------------------------------------------------------------
        // Assignment
        //------------------------------------------------------------

        private static EXPR Assign(EXPR lhs, EXPR rhs)
        {
            // The assignment has the target's type and, for now, the right side's tree node;
            // callers that have the whole node replace TreeNode.
            EXPRBINOP expr = NewBinop(EXPRKIND.ASSG, lhs.TypeSym, lhs, rhs, rhs.TreeNode);
            expr.Flags |= EXPRFLAG.ASSGOP;
            return expr;
        }

        /// <summary>
        /// Whether expr may be assigned (isRefOut: passed by ref or out); reports why not.
        /// member: expr is a struct local whose member is assigned.
        /// </summary>
        private bool CheckLvalue(EXPR expr, bool isRefOut, BASENODE tree, bool member = false)
        {
            // Returns true only for assignable targets, and reports the reason for every false
            // except an ERROR operand, which is already reported.
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                    {
                        LOCVARSYM local = (expr as EXPRLOCAL).LocVarSym;
                        if (local.IsNonWriteable)
                        {
                            // To explain why a local is read-only, the parse tree is walked up to
                            // the enclosing foreach, using or fixed. If none is found, the message
                            // names foreach.
                            BASENODE p = local.ParseTreeNode;
                            while (p != null && p.Kind != NODEKIND.FOREACH && p.Kind != NODEKIND.USINGSTMT && p.Kind != NODEKIND.FIXED)
                            {
                                p = p.ParentNode;
                            }
                            // member picks the "2" messages, which say a member of the local is
                            // being assigned rather than the local itself.
                            compiler.Error(tree, isRefOut ? (member ? CSCERRID.ERR_RefReadonlyLocal2Cause : CSCERRID.ERR_RefReadonlyLocalCause)
                                : member ? CSCERRID.ERR_AssgReadonlyLocal2Cause : CSCERRID.ERR_AssgReadonlyLocalCause, new ErrArg(local.Name),
                                new ErrArg(p == null || p.Kind == NODEKIND.FOREACH ? ResNo.CSCSTR_FOREACHLOCAL : p.Kind == NODEKIND.USINGSTMT ? ResNo.CSCSTR_USINGLOCAL : ResNo.CSCSTR_FIXEDLOCAL));
                            return false;
                        }
                        // `this` can be assigned only in a value type, and in a class it is
                        // reported as read-only.
                        if (local.IsThis && !parentAgg.IsValueType)
                        {
                            compiler.Error(tree, isRefOut ? CSCERRID.ERR_RefReadonlyLocal : CSCERRID.ERR_AssgReadonlyLocal, new ErrArg("this"));
                            return false;
                        }
                        // A `base` local breaks out of the switch and gets the generic "lvalue
                        // expected" error at the end.
                        if (IsBase(expr))
                        {
                            break;
                        }
                        // Assigning a local in guardedLocals only warns, and the assignment is
                        // still allowed.
                        if (guardedLocals.Contains(local))
                        {
                            compiler.Error(tree, CSCERRID.WRN_AssignmentToLockOrDispose, new ErrArg(local.Name));
                        }
                        return true;
                    }
                case EXPRKIND.FIELD:
                    {
                        EXPRFIELD field = expr as EXPRFIELD;
                        MEMBVARSYM sym = field.FieldWithType.FieldSym;
                        // A readonly field is assignable only where CanAssignReadonly allows it,
                        // with separate messages for static fields and for ref/out use.
                        if (sym.IsReadOnly && !CanAssignReadonly(field))
                        {
                            CSCERRID id = sym.IsStatic ? (isRefOut ? CSCERRID.ERR_RefReadonlyStatic : CSCERRID.ERR_AssgReadonlyStatic)
                                : (isRefOut ? CSCERRID.ERR_RefReadonly : CSCERRID.ERR_AssgReadonly);
                            compiler.Error(tree, id);
                            return false;
                        }
                        // Each enclosing struct field on the receiver chain must also be writable,
                        // because writing a struct's member writes the struct.
                        for (EXPRFIELD o = field.ObjectExpr as EXPRFIELD; o != null && o.TypeSym.IsValueType(); o = o.ObjectExpr as EXPRFIELD)
                        {
                            if (o.FieldWithType.FieldSym.IsReadOnly && !CanAssignReadonly(o))
                            {
                                compiler.Error(tree, o.FieldWithType.FieldSym.IsStatic ? (isRefOut ? CSCERRID.ERR_RefReadonlyStatic2 : CSCERRID.ERR_AssgReadonlyStatic2)
                                    : (isRefOut ? CSCERRID.ERR_RefReadonly2 : CSCERRID.ERR_AssgReadonly2), new ErrArg(o.FieldWithType.FieldSym));
                                return false;
                            }
                        }
                        // A field of a struct held in a foreach, using or fixed local is reported
                        // as a member of that local, through a recursive check with member set.
                        if (ReadonlyStructLocal(field.ObjectExpr) is EXPRLOCAL root)
                        {
                            return CheckLvalue(root, isRefOut, tree, true);
                        }
                        // A struct that is not storage, such as a method result, cannot have a
                        // field assigned. An unboxing cast gets its own message; otherwise the
                        // message names the receiver's symbol, or the field when the receiver has
                        // none.
                        if (field.ObjectExpr != null && field.ObjectExpr.TypeSym.IsValueType() && !IsVariable(field.ObjectExpr))
                        {
                            if (field.ObjectExpr.Kind == EXPRKIND.CAST && (field.ObjectExpr.Flags & EXPRFLAG.UNBOX) != 0)
                            {
                                compiler.Error(tree, CSCERRID.ERR_UnboxNotLValue);
                                return false;
                            }
                            compiler.Error(tree, CSCERRID.ERR_ReturnNotLValue, new ErrArg(field.ObjectExpr.GetSymWithType() != null ? field.ObjectExpr.GetSymWithType().Sym : field.FieldWithType.Sym));
                            return false;
                        }
                        if (sym.IsVolatile && isRefOut)
                        {
                            compiler.Error(tree, CSCERRID.WRN_VolatileByRef, new ErrArg(sym));
                        }
                        // On success, the field and every struct field on its receiver chain are
                        // marked assigned.
                        sym.IsAssigned = true;
                        for (EXPR o = field.ObjectExpr; o is EXPRFIELD && o.TypeSym.IsValueType(); o = (o as EXPRFIELD).ObjectExpr) (o as EXPRFIELD).FieldWithType.FieldSym.IsAssigned = true;
                        return true;
                    }
                case EXPRKIND.ARRINDEX:
                case EXPRKIND.INDIR:
                    return true;
                case EXPRKIND.PROP:
                    {
                        EXPRPROP prop = expr as EXPRPROP;
                        // Properties cannot be passed by ref or out. For assignment, the setter
                        // slot must have been filled by BindProperty, and an empty slot
                        // distinguishes "no setter" from "setter not accessible".
                        if (isRefOut)
                        {
                            compiler.Error(tree, CSCERRID.ERR_RefProperty);
                            return false;
                        }
                        if (prop.SetMethodWithType.Sym == null)
                        {
                            compiler.Error(tree, prop.SlotPropWithType.PropSym.SetMethodSym == null ? CSCERRID.ERR_AssgReadonlyProp : CSCERRID.ERR_InaccessibleSetter,
                                new ErrArg(prop.SlotPropWithType.PropSym));
                            return false;
                        }
                        // The same struct-receiver rules as for fields apply, so `p.Prop = 1` on a
                        // foreach struct local or a returned struct is rejected.
                        if (ReadonlyStructLocal(prop.ObjectExpr) is EXPRLOCAL root)
                        {
                            return CheckLvalue(root, false, tree, true);
                        }
                        if (prop.ObjectExpr != null && prop.ObjectExpr.TypeSym.IsValueType() && !IsVariable(prop.ObjectExpr))
                        {
                            compiler.Error(tree, CSCERRID.ERR_ReturnNotLValue, new ErrArg(prop.ObjectExpr.GetSymWithType() != null ? prop.ObjectExpr.GetSymWithType().Sym : prop.SlotPropWithType.PropSym));
                            return false;
                        }
                        return true;
                    }
                case EXPRKIND.ERROR:
                    return false;
                // For an event, CheckValue reports the misuse and the result is false.
                case EXPRKIND.EVENT:
                    CheckValue(expr);
                    return false;
                case EXPRKIND.MEMGRP:
                    if ((expr as EXPRMEMGRP).MethPropSym == null && !HasExtensionCandidates(expr as EXPRMEMGRP))
                        goto case EXPRKIND.EVENT; // CS0117
                    // An existing method group is reported as a read-only "method group" under its
                    // name.
                    compiler.Error(tree, isRefOut ? CSCERRID.ERR_RefReadonlyLocalCause : CSCERRID.ERR_AssgReadonlyLocalCause, new ErrArg((expr as EXPRMEMGRP).Name), new ErrArg(ResNo.CSCSTR_MethodGroup));
                    return false;
            }
            compiler.Error(tree, isRefOut ? CSCERRID.ERR_RefLvalueExpected : CSCERRID.ERR_AssgLvalueExpected);
            return false;
        }

        /// <summary>
        /// The foreach, using or fixed struct local that holds obj (obj itself or a struct field of it, nested), or null.
        /// </summary>
        private static EXPRLOCAL ReadonlyStructLocal(EXPR obj)
        {
            // Struct fields are peeled off outward until a non-field or a reference-typed field is
            // reached. For example, for `a.b.c`, where a is a non-writeable struct local and b and
            // c are struct fields, the result is a. A class-typed field in the chain gives null.
            while (obj is EXPRFIELD && obj.TypeSym.IsValueType())
            {
                obj = (obj as EXPRFIELD).ObjectExpr;
            }
            return obj is EXPRLOCAL local && local.TypeSym.IsValueType() && local.LocVarSym.IsNonWriteable ? local : null;
        }

        /// <summary>
        /// Whether expr denotes storage (a local, parameter, array element, or a field of one).
        /// </summary>
        private static bool IsVariable(EXPR expr)
        {
            switch (expr.Kind)
            {
                case EXPRKIND.LOCAL:
                case EXPRKIND.ARRINDEX:
                case EXPRKIND.INDIR:
                    return true;
                case EXPRKIND.FIELD:
                    {
                        EXPRFIELD field = expr as EXPRFIELD;
                        // A field is storage when it is static, when its receiver is a reference,
                        // or when its struct receiver is itself storage. `GetPoint().X` is not,
                        // because the receiver is a call.
                        return field.ObjectExpr == null || !field.ObjectExpr.TypeSym.IsValueType() || IsVariable(field.ObjectExpr);
                    }
            }
            return false;
        }

        /// <summary>
        /// A readonly field may be assigned in a constructor (static or instance, matching) of its
        /// class, through this, and in field initializers.
        /// </summary>
        private bool CanAssignReadonly(EXPRFIELD field)
        {
            MEMBVARSYM sym = field.FieldWithType.FieldSym;
            // Only fields of the class being bound qualify, and never inside an anonymous function
            // (curAnon set).
            if (sym.ClassSym != parentAgg || curAnon != null)
            {
                return false;
            }
            if (inFieldInit)
            {
                return true;
            }
            // Inside a constructor, its static-ness must match the field's, and an instance field
            // must be reached through `this`.
            return methSym != null && methSym.IsCtor && methSym.IsStatic == sym.IsStatic
                && (sym.IsStatic || field.ObjectExpr != null && IsThisPointer(field.ObjectExpr));
        }

        private EXPR BindAssignment(BINOPNODE node)
        {
            // When the target is a simple name for a local, its IsReferenced flag is saved before
            // binding and restored after, so writing the local does not count as using it.
            LOCVARSYM target = node.Operand1 is NAMENODE ? LookupLocal((node.Operand1 as NAMENODE).Name) : null;
            bool wasReferenced = target != null && target.IsReferenced;
            EXPR lhs = BindExpr(node.Operand1);
            if (target != null)
            {
                target.IsReferenced = wasReferenced;
            }
            // unrefField is set by BindField only when this target was the field's first
            // reference, so the write alone leaves the field unreferenced.
            if (lhs is EXPRFIELD && (lhs as EXPRFIELD).FieldWithType.FieldSym == unrefField)
            {
                unrefField.IsReferenced = false;
            }
            EXPR rhs = BindRValue(node.Operand2);
            if (!lhs.IsOK || !rhs.IsOK)
            {
                return NewError(node);
            }
            if (!CheckLvalue(lhs, false, node.Operand1))
            {
                return NewError(node);
            }
            // The value is converted to the target type before the self-assignment test, so `x =
            // x` compares the two locals directly.
            rhs = MustConvert(rhs, lhs.TypeSym, node.Operand2);
            if (!rhs.IsOK)
            {
                return rhs;
            }
            if (lhs.Kind == EXPRKIND.LOCAL)
            {
                NoteAssigned((lhs as EXPRLOCAL).LocVarSym, rhs);
            }
            if (SameVariable(lhs, rhs))
            {
                compiler.Error(node, CSCERRID.WRN_AssignmentToSelf);
            }
            EXPR assg = Assign(lhs, rhs);
            assg.TreeNode = node;
            return assg;
        }

        /// <summary>
        /// Splits the side effects out of an lvalue so it can be read and written: returns the
        /// lvalue to use and adds the temporaries to store first.
        /// </summary>
        private EXPR SaveLvalue(EXPR lhs, List<EXPR> stores)
        {
            // The returned lvalue can be both read and written while its receiver and indexes are
            // evaluated only once. For example, in `a[i()] += 1`, i() is stored once and both the
            // read and the write use the temporary.
            switch (lhs.Kind)
            {
                case EXPRKIND.FIELD:
                    {
                        EXPRFIELD field = lhs as EXPRFIELD;
                        if (field.ObjectExpr == null)
                        {
                            return lhs;
                        }
                        EXPRFIELD copy = New<EXPRFIELD>(EXPRKIND.FIELD, lhs.TreeNode, lhs.TypeSym);
                        copy.FieldWithType = field.FieldWithType;
                        // A struct receiver is saved as an lvalue so the same storage is written.
                        // A reference receiver is evaluated once into a temporary.
                        copy.ObjectExpr = field.ObjectExpr.TypeSym.IsValueType() ? SaveLvalue(field.ObjectExpr, stores) : SaveValue(field.ObjectExpr, stores);
                        return copy;
                    }
                case EXPRKIND.ARRINDEX:
                    {
                        EXPRBINOP index = lhs as EXPRBINOP;
                        // For array elements, both the array and every index are saved as values.
                        EXPR array = SaveValue(index.Operand1, stores);
                        List<EXPR> indexes = ListToArray(index.Operand2);
                        for (int i = 0; i < indexes.Count; i++)
                        {
                            indexes[i] = SaveValue(indexes[i], stores);
                        }
                        return NewBinop(EXPRKIND.ARRINDEX, lhs.TypeSym, array, MakeList(indexes), lhs.TreeNode);
                    }
                case EXPRKIND.PROP:
                    {
                        EXPRPROP prop = lhs as EXPRPROP;
                        EXPRPROP copy = New<EXPRPROP>(EXPRKIND.PROP, lhs.TreeNode, lhs.TypeSym);
                        copy.Flags = prop.Flags;
                        copy.SlotPropWithType = prop.SlotPropWithType;
                        copy.GetMethodWithType = prop.GetMethodWithType;
                        copy.SetMethodWithType = prop.SetMethodWithType;
                        // The property copy keeps the accessor slots. Its receiver stays an lvalue
                        // for structs, and for type parameters held in an array element or field.
                        // Its indexer arguments are saved as values.
                        copy.ObjectExpr = prop.ObjectExpr == null ? null
                            : prop.ObjectExpr.TypeSym.IsValueType() || prop.ObjectExpr.TypeSym.IsTYVARSYM && (prop.ObjectExpr.Kind == EXPRKIND.ARRINDEX || prop.ObjectExpr.Kind == EXPRKIND.FIELD)
                            ? SaveLvalue(prop.ObjectExpr, stores) : SaveValue(prop.ObjectExpr, stores);
                        List<EXPR> args = ListToArray(prop.ArgumentsExpr);
                        for (int i = 0; i < args.Count; i++)
                        {
                            args[i] = SaveValue(args[i], stores);
                        }
                        copy.ArgumentsExpr = MakeList(args);
                        return copy;
                    }
                case EXPRKIND.INDIR:
                    // A pointer indirection saves the pointer value, so `*p++ += 1` style targets
                    // compute their address once.
                    return NewBinop(EXPRKIND.INDIR, lhs.TypeSym, SaveValue((lhs as EXPRBINOP).Operand1, stores), null, lhs.TreeNode);
            }
            return lhs;
        }

        private EXPR SaveValue(EXPR value, List<EXPR> stores)
        {
            // Constants, locals and temporary loads are returned as they are because reading them
            // twice has no side effects.
            if (value.Kind == EXPRKIND.CONSTANT || value.Kind == EXPRKIND.LOCAL || value.Kind == EXPRKIND.LDTMP)
            {
                return value;
            }
            EXPRSTTMP st = NewTemp(value);
            stores.Add(st);
            return LoadTemp(st);
        }

        private static EXPR WithStores(List<EXPR> stores, EXPR value)
        {
            // Stores are wrapped from last to first, so stores[0] ends up outermost and runs
            // first. For example, [s0, s1] around v gives Seq(s0, Seq(s1, v)).
            for (int i = stores.Count - 1; i >= 0; i--)
            {
                value = Seq(stores[i], value);
            }
            return value;
        }

        /// <summary>
        /// a op= b: a is evaluated once; a predefined result is cast back to a's type when b
        /// converts to it.
        /// </summary>
        private EXPR BindCompoundAssignment(BINOPNODE node, EXPRKIND kind)
        {
            EXPR lhs = BindExpr(node.Operand1);
            EXPR rhs = BindRValue(node.Operand2);
            if (!lhs.IsOK || !rhs.IsOK)
            {
                return NewError(node);
            }
            // An EVENT target becomes a call of its add or remove accessor, with add chosen for
            // ADD. `+=` or `-=` on a field-like event's backing field converts the right side to
            // the delegate type and then continues as an ordinary compound assignment.
            if (lhs.Kind == EXPRKIND.EVENT || lhs.Kind == EXPRKIND.FIELD && (lhs as EXPRFIELD).FieldWithType.FieldSym.IsEvent && (kind == EXPRKIND.ADD || kind == EXPRKIND.SUB))
            {
                if (lhs.Kind == EXPRKIND.EVENT)
                {
                    return BindEventAccessorCall(node, lhs as EXPREVENT, rhs, kind == EXPRKIND.ADD);
                }
                rhs = MustConvert(rhs, lhs.TypeSym, node);
                if (!rhs.IsOK)
                {
                    return rhs;
                }
            }
            if (!CheckLvalue(lhs, false, node.Operand1))
            {
                return NewError(node);
            }
            List<EXPR> stores = new List<EXPR>();
            // The target is saved once, and the operator reads it through CheckValue, so a
            // property target needs a getter as well as a setter.
            EXPR target = SaveLvalue(lhs, stores);
            EXPR op = BindBinaryOperator(node, kind, CheckValue(target), rhs);
            if (!op.IsOK)
            {
                return op;
            }
            // Conversion back to the target's type: implicit first. Failing that, for a result
            // that is not a CALL, an explicit cast is used for shifts or when the right side
            // converts to the target type. For example, `byte b; b += 1` adds in int and casts
            // back, because the constant 1 converts to byte.
            EXPR value = Convert(op, lhs.TypeSym, ConvFlags.None, node);
            if (value == null && op.Kind != EXPRKIND.CALL && (kind == EXPRKIND.LSHIFT || kind == EXPRKIND.RSHIFT || Convert(rhs, lhs.TypeSym, ConvFlags.NoError, node) != null))
            {
                value = Convert(op, lhs.TypeSym, ConvFlags.Explicit, node);
            }
            // When only an explicit conversion exists and the rule above did not allow it, the
            // error names the right operand. For example, `b += i` with an int variable i reports
            // that i does not convert to byte.
            if (value == null && op.Kind != EXPRKIND.CALL && Convert(op, lhs.TypeSym, ConvFlags.Explicit | ConvFlags.NoError, node) != null)
            {
                ReportNoConv(rhs, lhs.TypeSym, node, false);
                return NewError(node);
            }
            if (value == null)
            {
                value = MustConvert(op, lhs.TypeSym, node);
                if (!value.IsOK)
                {
                    return value;
                }
            }
            // A local is both written and read by a compound assignment, so it is noted as
            // assigned and marked used.
            if (lhs.Kind == EXPRKIND.LOCAL)
            {
                NoteAssigned((lhs as EXPRLOCAL).LocVarSym, value);
                (lhs as EXPRLOCAL).LocVarSym.IsUsed = true;
            }
            EXPR assg = Assign(target, value);
            assg.TreeNode = node;
            return WithStores(stores, assg);
        }

        private EXPR BindEventAccessorCall(BASENODE tree, EXPREVENT evt, EXPR value, bool isAdd)
        {
            EVENTSYM sym = evt.EventWithType.Sym as EVENTSYM;
            METHSYM accessor = isAdd ? sym.AddMethodSym : sym.RemoveMethodSym;
            // The value is converted to the event's delegate type. A missing accessor returns an
            // error node without a message here. The accessor is called with the event's receiver,
            // as a base call when that receiver is base.
            value = MustConvert(value, evt.TypeSym, tree);
            if (!value.IsOK || accessor == null)
            {
                return NewError(tree);
            }
            return BuildCall(tree, new MethWithInst(accessor, evt.EventWithType.AggTypeSym, null), evt.ObjectExpr, new List<EXPR> { value }, IsBase(evt.ObjectExpr));
        }

        /// <summary>
        /// ++ and --: the operation in the operand's type (in int for the small integral types,
        /// cast back), user-defined op_Increment/op_Decrement otherwise. A postfix whose value is
        /// used keeps the old value in a temporary.
        /// </summary>
        private EXPR BindIncDec(UNOPNODE node, bool valueUnused)
        {
            bool isInc = node.Op == OPERATOR.PREINC || node.Op == OPERATOR.POSTINC;
            bool isPost = node.Op == OPERATOR.POSTINC || node.Op == OPERATOR.POSTDEC;
            EXPR lhs = BindExpr(node.Operand);
            // The operand must be assignable before anything is read or stored.
            if (!lhs.IsOK || !CheckLvalue(lhs, false, node.Operand))
            {
                return NewError(node);
            }
            TYPESYM type = lhs.TypeSym;
            List<EXPR> stores = new List<EXPR>();
            EXPR target = SaveLvalue(lhs, stores);
            EXPR read = CheckValue(target);
            if (!read.IsOK)
            {
                return read;
            }
            EXPR old = null;
            // When a postfix result is used, the old value is stored in a temporary. Both the
            // result and the operand of the addition read from it, so the target is read only
            // once.
            if (isPost && !valueUnused)
            {
                EXPRSTTMP st = NewTemp(read);
                stores.Add(st);
                old = LoadTemp(st);
                read = LoadTemp(st);
            }
            EXPR newValue = BindIncDecValue(node, read, isInc);
            if (!newValue.IsOK)
            {
                return newValue;
            }
            if (lhs.Kind == EXPRKIND.LOCAL)
            {
                NoteAssigned((lhs as EXPRLOCAL).LocVarSym, newValue);
            }
            EXPR assg = Assign(target, newValue);
            assg.TreeNode = node;
            // For a used postfix, the old value and the assignment are combined in a SEQREV node.
            // Otherwise the result is the assignment itself, which yields the new value.
            if (old != null)
            {
                assg = NewBinop(EXPRKIND.SEQREV, type, old, assg, node);
            }
            return WithStores(stores, assg);
        }

        private EXPR BindIncDecValue(BASENODE tree, EXPR value, bool isInc)
        {
            TYPESYM type = value.TypeSym;
            // A pointer moves by one element through PointerAdd.
            if (type.IsPTRSYM)
            {
                return PointerAdd(tree, isInc ? EXPRKIND.ADD : EXPRKIND.SUB, value, NewInt(1, null));
            }
            // A nullable simple or enum type uses the nullable binary operator with 1, and the
            // result is cast back to the nullable type. Any other nullable type is lifted with
            // LiftUnary around a recursive call on the underlying value.
            if (type.IsNUBSYM && (type as NUBSYM).BaseTypeSym.IsSimpleOrEnum())
            {
                EXPR r = BindBinaryOperator(tree, isInc ? EXPRKIND.ADD : EXPRKIND.SUB, value, NewInt(1, null));
                return r.IsOK ? MustCast(r, type, tree) : r;
            }
            if (type.IsNUBSYM)
            {
                return LiftUnary(tree, value, v => BindIncDecValue(tree, v, isInc)) ?? NewError(tree);
            }
            // Decimal and non-simple types need a user-defined ++ or --. A result of another type
            // is converted back to the operand's type, and when no such operator exists the
            // operator is reported as not applicable.
            if (type.IsPredefType(PREDEFTYPE.DECIMAL) || !type.IsSimpleOrEnum())
            {
                EXPR ud = BindUserUnaryOperator(tree, isInc ? OPERATOR.PREINC : OPERATOR.PREDEC, value);
                if (ud != null)
                {
                    return ud.IsOK && ud.TypeSym != type ? MustConvert(ud, type, tree) : ud;
                }
                compiler.Error(tree, CSCERRID.ERR_BadUnaryOp, new ErrArg(isInc ? "++" : "--"), new ErrArg(type));
                return NewError(tree);
            }
            TYPESYM opType = type.UnderlyingType();
            if (opType.IsPredefType(PREDEFTYPE.BOOL))
            {
                compiler.Error(tree, CSCERRID.ERR_BadUnaryOp, new ErrArg(isInc ? "++" : "--"), new ErrArg(type));
                return NewError(tree);
            }
            FUNDTYPE ft = opType.FundamentalType();
            // Fundamental types ordered before I4, and U1 and U2, are computed in int. So `byte b;
            // ++b` becomes `(byte)((int)b + 1)`.
            if (ft < FUNDTYPE.I4 || ft == FUNDTYPE.U1 || ft == FUNDTYPE.U2)
            {
                opType = PT(PREDEFTYPE.INT);
            }
            EXPR one = NewConst(opType, ConvertConstValue(1, opType, false), null);
            EXPR operand = type == opType ? value : NewCast(value, opType, 0);
            EXPR result = NewBinop(isInc ? EXPRKIND.ADD : EXPRKIND.SUB, opType, operand, one, tree);
            // When CheckedContext.IsNormal is true, both the addition and the narrowing cast back
            // are flagged for overflow checking.
            if (CheckedContext.IsNormal)
            {
                result.Flags |= EXPRFLAG.CHECKOVERFLOW;
            }
            return type == opType ? result : NewCast(result, type, CheckedContext.IsNormal ? EXPRFLAG.CHECKOVERFLOW : 0);
        }

        private EXPR NewCast(EXPR operand, TYPESYM type, EXPRFLAG flags)
        {
            // The cast takes its operand's tree node, so diagnostics on it point at the operand.
            EXPRCAST cast = New<EXPRCAST>(EXPRKIND.CAST, operand.TreeNode, type);
            cast.Operand = operand;
            cast.Flags |= flags;
            return cast;
        }

        //------------------------------------------------------------
        // Operator nodes
        //------------------------------------------------------------

        private EXPR BindBinopNode(BINOPNODE node, bool valueUnused)
        {
            switch (node.Op)
            {
                case OPERATOR.ASSIGN:
                    return BindAssignment(node);
                case OPERATOR.ADDEQ: return BindCompoundAssignment(node, EXPRKIND.ADD);
                case OPERATOR.SUBEQ: return BindCompoundAssignment(node, EXPRKIND.SUB);
                case OPERATOR.MULEQ: return BindCompoundAssignment(node, EXPRKIND.MUL);
                case OPERATOR.DIVEQ: return BindCompoundAssignment(node, EXPRKIND.DIV);
                case OPERATOR.MODEQ: return BindCompoundAssignment(node, EXPRKIND.MOD);
                case OPERATOR.ANDEQ: return BindCompoundAssignment(node, EXPRKIND.BITAND);
                case OPERATOR.XOREQ: return BindCompoundAssignment(node, EXPRKIND.BITXOR);
                case OPERATOR.OREQ: return BindCompoundAssignment(node, EXPRKIND.BITOR);
                case OPERATOR.LSHIFTEQ: return BindCompoundAssignment(node, EXPRKIND.LSHIFT);
                case OPERATOR.RSHIFTEQ: return BindCompoundAssignment(node, EXPRKIND.RSHIFT);
                case OPERATOR.QUESTION:
                    return BindConditional(node);
                case OPERATOR.VALORDEF:
                    return BindCoalesce(node);
                case OPERATOR.IS:
                case OPERATOR.AS:
                    return BindIsAs(node);
                case OPERATOR.CAST:
                    return BindCast(node);
            }
            // All remaining operators must map to a binary EXPRKIND; an unknown one returns an
            // error node without a message.
            EXPRKIND kind = BinopKind(node.Op);
            if (kind == EXPRKIND.ERROR)
            {
                return NewError(node);
            }
            // The left operand is bound with BindExpr rather than BindRValue, so a type name on
            // the left can be recognised before CheckValue rejects it.
            EXPR a = BindExpr(node.Operand1);
            BASENODE left = node.Operand1;
            while (left.Kind == NODEKIND.DOT) left = (left as BINOPNODE).Operand2;
            // The check takes the rightmost name of a dotted left operand and requires the `-`
            // token to sit two tokens after it, name then `)` then `-`. This matches `(E)-x`,
            // where E is a type.
            if (kind == EXPRKIND.SUB && a.Kind == EXPRKIND.CLASS && left.Kind == NODEKIND.NAME && node.TokenIndex == left.TokenIndex + 2)
            {
                // "(E)-x" is a subtraction from a parenthesised type, not a cast
                compiler.Error(node.Operand1, CSCERRID.ERR_PossibleBadNegCast);
                a = NewError(node.Operand1);
            }
            a = CheckValue(a);
            EXPR b = BindRValue(node.Operand2);
            // Only comparisons of one local with itself warn, such as `x == x` or `x < x`; fields
            // and other expressions are not compared.
            if (IsCompare(kind) && a.Kind == EXPRKIND.LOCAL && b.Kind == EXPRKIND.LOCAL && (a as EXPRLOCAL).LocVarSym == (b as EXPRLOCAL).LocVarSym)
            {
                compiler.Error(node, CSCERRID.WRN_ComparisonToSelf);
            }
            return BindBinaryOperator(node, kind, a, b);
        }

        private static EXPRKIND BinopKind(OPERATOR op)
        {
            switch (op)
            {
                case OPERATOR.ADD: return EXPRKIND.ADD;
                case OPERATOR.SUB: return EXPRKIND.SUB;
                case OPERATOR.MUL: return EXPRKIND.MUL;
                case OPERATOR.DIV: return EXPRKIND.DIV;
                case OPERATOR.MOD: return EXPRKIND.MOD;
                case OPERATOR.BITAND: return EXPRKIND.BITAND;
                case OPERATOR.BITOR: return EXPRKIND.BITOR;
                case OPERATOR.BITXOR: return EXPRKIND.BITXOR;
                case OPERATOR.LSHIFT: return EXPRKIND.LSHIFT;
                case OPERATOR.RSHIFT: return EXPRKIND.RSHIFT;
                case OPERATOR.LOGAND: return EXPRKIND.LOGAND;
                case OPERATOR.LOGOR: return EXPRKIND.LOGOR;
                case OPERATOR.EQ: return EXPRKIND.EQ;
                case OPERATOR.NEQ: return EXPRKIND.NE;
                case OPERATOR.LT: return EXPRKIND.LT;
                case OPERATOR.LE: return EXPRKIND.LE;
                case OPERATOR.GT: return EXPRKIND.GT;
                case OPERATOR.GE: return EXPRKIND.GE;
            }
            return EXPRKIND.ERROR;
        }

        private EXPR BindUnopNode(UNOPNODE node, bool valueUnused)
        {
            switch (node.Op)
            {
                case OPERATOR.PREINC:
                case OPERATOR.PREDEC:
                case OPERATOR.POSTINC:
                case OPERATOR.POSTDEC:
                    return BindIncDec(node, valueUnused);
                case OPERATOR.UPLUS:
                    return BindUnaryOperator(node, EXPRKIND.UPLUS, BindRValue(node.Operand));
                case OPERATOR.NEG:
                    return BindUnaryOperator(node, EXPRKIND.NEG, BindRValue(node.Operand));
                case OPERATOR.BITNOT:
                    return BindUnaryOperator(node, EXPRKIND.BITNOT, BindRValue(node.Operand));
                case OPERATOR.LOGNOT:
                    return BindUnaryOperator(node, EXPRKIND.LOGNOT, BindRValue(node.Operand));
                case OPERATOR.TYPEOF:
                    return BindTypeof(node);
                case OPERATOR.SIZEOF:
                    return BindSizeof(node);
                case OPERATOR.DEFAULT:
                    {
                        // default(T) is bound as the zero value of T through NewZero.
                        TYPESYM type = BindType(node.Operand as TYPEBASENODE);
                        return type.IsERRORSYM ? NewError(node) : NewZero(type, node);
                    }
                case OPERATOR.CHECKED:
                case OPERATOR.UNCHECKED:
                    {
                        // Constructing CHECKEDCONTEXT switches the checked mode for the operand,
                        // and Restore puts the previous mode back, so only the parenthesised
                        // operand is affected.
                        CHECKEDCONTEXT saved = new CHECKEDCONTEXT(this, node.Op == OPERATOR.CHECKED);
                        EXPR expr = BindRValue(node.Operand);
                        saved.Restore(this);
                        return expr;
                    }
                case OPERATOR.INDIR:
                    return BindIndirection(node);
                case OPERATOR.ADDR:
                    return BindAddressOf(node);
            }
            // Operators not listed are reported as not implemented, with the operator's enum name
            // as the argument.
            compiler.Error(node, CSCERRID.ERR_FeatureNYI, new ErrArg(node.Op.ToString()));
            return NewError(node);
        }

        private EXPR BindTypeof(UNOPNODE node)
        {
            TYPESYM type = BindType(node.Operand as TYPEBASENODE);
            if (type.IsERRORSYM)
            {
                return NewError(node);
            }
            // typeof is typed as the predefined Type type, and it records the source type and the
            // method found under the GETTYPEFROMHANDLE name.
            AGGTYPESYM typeType = PT(PREDEFTYPE.TYPE);
            EXPRTYPEOF expr = New<EXPRTYPEOF>(EXPRKIND.TYPEOF, node, typeType);
            expr.SourceTypeSym = type;
            expr.MethodSym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.GETTYPEFROMHANDLE), typeType.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            return expr;
        }

        private EXPR BindSizeof(UNOPNODE node)
        {
            TYPESYM type = BindType(node.Operand as TYPEBASENODE);
            if (type.IsERRORSYM)
            {
                return NewError(node);
            }
            int size = 0;
            // Sizes come from the underlying fundamental type: 1, 2, 4 or 8 bytes, with decimal
            // set to 16. For example, an enum over a 2-byte integer gives 2.
            switch (type.UnderlyingType().FundamentalType())
            {
                case FUNDTYPE.I1: case FUNDTYPE.U1: size = 1; break;
                case FUNDTYPE.I2: case FUNDTYPE.U2: size = 2; break;
                case FUNDTYPE.I4: case FUNDTYPE.U4: case FUNDTYPE.R4: size = 4; break;
                case FUNDTYPE.I8: case FUNDTYPE.U8: case FUNDTYPE.R8: size = 8; break;
            }
            if (type.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                size = 16;
            }
            // Simple types, enums and decimal fold to an int constant. Every other type must pass
            // CheckElementType and be used in an unsafe context, and it becomes a SIZEOF node
            // typed int.
            if (size != 0 && type.IsSimpleOrEnum() || type.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                return NewInt(size, node);
            }
            if (!CheckElementType(type, node))
            {
                return NewError(node);
            }
            if (!isUnsafe)
            {
                compiler.Error(node, CSCERRID.ERR_SizeofUnsafe, new ErrArg(type));
                return NewError(node);
            }
            EXPRSIZEOF expr = New<EXPRSIZEOF>(EXPRKIND.SIZEOF, node, PT(PREDEFTYPE.INT));
            expr.SourceTypeSym = type;
            return expr;
        }

        private EXPR BindCast(BINOPNODE node)
        {
            TYPESYM type = BindType(node.Operand1 as TYPEBASENODE);
            EXPR value = BindRValue(node.Operand2);
            if (type.IsERRORSYM || !value.IsOK)
            {
                return NewError(node);
            }
            if (type.IsStaticClass())
            {
                compiler.Error(node, CSCERRID.ERR_ConvertToStaticClass, new ErrArg(type));
                return NewError(node);
            }
            // When MustCast returns the operand itself (an identity cast of a non-constant), an
            // explicit CAST node is added, so the cast still appears in the tree.
            EXPR result = MustCast(value, type, node);
            if (result.IsOK && result == value && value.Kind != EXPRKIND.CONSTANT)
            {
                result = NewCast(value, type, 0);
            }
            // A constant result is rebuilt at the cast node so it carries the cast's position. A
            // CAST result is flagged LITERALCONST.
            if (result.IsOK && result.Kind == EXPRKIND.CONSTANT)
            {
                result = NewConst(result.TypeSym, (result as EXPRCONSTANT).ConstVal.GetObject(), node);
            }
            else if (result.Kind == EXPRKIND.CAST)
            {
                result.Flags |= EXPRFLAG.LITERALCONST;
            }
            return result;
        }

        private EXPR BindIsAs(BINOPNODE node)
        {
            EXPR value = BindRValue(node.Operand1);
            TYPESYM type = BindType(node.Operand2 as TYPEBASENODE);
            if (!value.IsOK || type.IsERRORSYM)
            {
                return NewError(node);
            }
            bool isAs = node.Op == OPERATOR.AS;
            // Operand types for which IsNeverSameType holds cannot be tested with is or as.
            // Pointers are also rejected on either side.
            if (value.TypeSym.IsNeverSameType())
            {
                compiler.Error(node, CSCERRID.ERR_BadUnaryOp, new ErrArg(isAs ? "as" : "is"), new ErrArg(value.TypeSym));
                return NewError(node);
            }
            if (type.IsPTRSYM || value.TypeSym.IsPTRSYM)
            {
                compiler.Error(node, CSCERRID.ERR_PointerInAsOrIs);
                return NewError(node);
            }
            // `as` needs a reference or nullable target type, and a type parameter target gets its
            // own message.
            if (isAs && !type.IsReferenceType() && !type.IsNUBSYM)
            {
                compiler.Error(node, type.IsTYVARSYM ? CSCERRID.ERR_AsWithTypeVar : CSCERRID.ERR_AsMustHaveReferenceType, new ErrArg(type));
                return NewError(node);
            }
            TYPESYM from = value.TypeSym;
            // A value-typed operand is boxed to object for the runtime test, while reference
            // values and the null literal are used as they are.
            EXPR obj = from.IsReferenceType() || from.IsNULLSYM ? value : NewCast(value, PT(PREDEFTYPE.OBJECT), EXPRFLAG.BOX);
            EXPRTYPE typeExpr = New<EXPRTYPE>(EXPRKIND.TYPE, node.Operand2, type);
            if (isAs)
            {
                // When a reference-typed value already converts implicitly to the target, `as`
                // becomes that plain conversion with no runtime test.
                if (Convert(value, type, ConvFlags.NoUD | ConvFlags.NoError, node) != null && value.TypeSym.IsReferenceType() && IsImplicitTypeConv(from, type))
                {
                    return Convert(value, type, ConvFlags.None, node);
                }
                // Without even an explicit built-in conversion, `as` is an error. A null literal
                // or a type-parameter operand or target skips this check.
                if (!from.IsNULLSYM && Convert(value, type, ConvFlags.Explicit | ConvFlags.NoUD | ConvFlags.NoError, node) == null && !from.IsTYVARSYM && !type.IsTYVARSYM)
                {
                    compiler.Error(node, CSCERRID.ERR_NoExplicitBuiltinConv, new ErrArg(from), new ErrArg(type));
                    return NewError(node);
                }
                return NewBinop(EXPRKIND.AS, type, obj, typeExpr, node);
            }
            EXPR result = NewBinop(EXPRKIND.IS, PT(PREDEFTYPE.BOOL), obj, typeExpr, node);
            if (!from.IsTYVARSYM && !type.IsTYVARSYM)
            {
                // A value is of the type only through identity, nullable wrapping or boxing.
                TYPESYM s = from.StripNubs();
                // A value-typed operand is an instance of the target only through identity, its
                // nullable form, or boxing to a reference type. For example, `i is object` (i an
                // int) warns always-true, `i is string` warns always-false, and `int? n; n is int`
                // gives no warning because n can be null.
                bool boxes = type == s || type.IsNUBSYM && (type as NUBSYM).BaseTypeSym == s || type.IsReferenceType() && IsImplicitTypeConv(s, type, true);
                // A reference operand warns always-false only when no explicit built-in conversion
                // exists, and the null literal always does.
                if (from.IsNULLSYM || (from.IsValueType() ? !boxes : Convert(value, type, ConvFlags.Explicit | ConvFlags.NoUD | ConvFlags.NoError, node) == null))
                {
                    compiler.Error(node, CSCERRID.WRN_IsAlwaysFalse, new ErrArg(type));
                }
                else if (from.IsValueType() && !from.IsNUBSYM)
                {
                    compiler.Error(node, CSCERRID.WRN_IsAlwaysTrue, new ErrArg(type));
                }
            }
            // A void operand is kept for its side effects and then yields constant false.
            return from.IsVOIDSYM ? Seq(value, NewBool(false, node)) : result;
        }

        /// <summary>
        /// c ? x : y: the type is x's or y's, whichever the other converts to implicitly.
        /// </summary>
        private EXPR BindConditional(BINOPNODE node)
        {
            BINOPNODE colon = node.Operand2 as BINOPNODE;
            EXPR cond = BindBoolean(node.Operand1);
            EXPR x = BindRValue(colon.Operand1);
            EXPR y = BindRValue(colon.Operand2);
            if (!cond.IsOK || !x.IsOK || !y.IsOK)
            {
                return NewError(node);
            }
            TYPESYM type;
            if (x.TypeSym == y.TypeSym)
            {
                type = x.TypeSym;
            }
            else
            {
                // Each direction is tested silently, and one-way convertibility decides the type.
                bool xy = Convert(x, y.TypeSym, ConvFlags.NoError, node) != null;
                bool yx = Convert(y, x.TypeSym, ConvFlags.NoError, node) != null;
                // When both directions convert, a constant's conversion gives way to the
                // conversion between the types themselves. Trace `b ? s : 5` with s short: short
                // to int gives xy true, and 5 to short gives yx true; then xy = short to int
                // (true) and yx = int to short (false), so the type is int.
                if (xy && yx)
                {
                    // b ? s : 5 (s short): the constant's conversion gives way to the one of the types
                    xy = IsImplicitTypeConv(x.TypeSym, y.TypeSym);
                    yx = !xy || IsImplicitTypeConv(y.TypeSym, x.TypeSym);
                }
                if (xy && yx)
                {
                    compiler.Error(node, CSCERRID.ERR_AmbigQM, new ErrArg(x.TypeSym), new ErrArg(y.TypeSym));
                    return NewError(node);
                }
                if (!xy && !yx)
                {
                    compiler.Error(node, CSCERRID.ERR_InvalidQM, new ErrArg(x.TypeSym), new ErrArg(y.TypeSym));
                    return NewError(node);
                }
                type = xy ? y.TypeSym : x.TypeSym;
            }
            // Two null literals leave the null type, which has no usable type, so the conditional
            // is reported as invalid.
            if (type.IsNULLSYM)
            {
                compiler.Error(node, CSCERRID.ERR_InvalidQM, new ErrArg(x.TypeSym), new ErrArg(y.TypeSym));
                return NewError(node);
            }
            x = Convert(x, type, ConvFlags.None, node);
            y = Convert(y, type, ConvFlags.None, node);
            // When the condition and both branches are constants, the chosen branch is folded into
            // a constant of the result type.
            if (cond.Kind == EXPRKIND.CONSTANT && x.Kind == EXPRKIND.CONSTANT && y.Kind == EXPRKIND.CONSTANT)
            {
                EXPR chosen = (cond as EXPRCONSTANT).ConstVal.GetBool() ? x : y;
                return NewConst(type, (chosen as EXPRCONSTANT).ConstVal.GetObject(), node);
            }
            return NewBinop(EXPRKIND.QMARK, type, cond, NewBinop(EXPRKIND.COLON, type, x, y, colon), node);
        }

        /// <summary>
        /// a ?? b for reference types (DBLQMARK) and nullable types (temporary, HasValue test).
        /// </summary>
        private EXPR BindCoalesce(BINOPNODE node)
        {
            EXPR a = BindRValue(node.Operand1);
            EXPR b = BindRValue(node.Operand2);
            if (!a.IsOK || !b.IsOK)
            {
                return NewError(node);
            }
            TYPESYM ta = a.TypeSym;
            if (ta.IsNUBSYM)
            {
                TYPESYM underlying = (ta as NUBSYM).BaseTypeSym;
                // Result type for a nullable left side: the underlying type when b converts to it,
                // else the nullable type when b converts to that, else b's type when the
                // underlying type converts to it. For example, `int? a`: `a ?? 0` is int, `a ??
                // (int?)x` is int?, and `a ?? 1L` is long.
                TYPESYM type = Convert(b, underlying, ConvFlags.NoError, node) != null ? underlying : Convert(b, ta, ConvFlags.NoError, node) != null ? ta
                    : IsImplicitTypeConv(underlying, b.TypeSym) ? b.TypeSym : null;
                if (type == null)
                {
                    compiler.Error(node, CSCERRID.ERR_BadBinaryOps, new ErrArg("??"), new ErrArg(ta), new ErrArg(b.TypeSym));
                    return NewError(node);
                }
                // a is stored once in a temporary, and the HasValue test reads it. The value
                // branch either loads the temporary directly (nullable result) or calls
                // GetValueOrDefault and converts.
                EXPRSTTMP st = NewTemp(a);
                EXPR hasValue = BindNubMember(node, LoadTemp(st), PREDEFNAME.HASVALUE, true);
                EXPR value = type == ta ? LoadTemp(st) : Convert(BindNubMember(node, LoadTemp(st), PREDEFNAME.GETVALUEORDEFAULT, false), type, ConvFlags.None, node);
                EXPR other = Convert(b, type, ConvFlags.None, node);
                return Seq(st, NewBinop(EXPRKIND.QMARK, type, hasValue, NewBinop(EXPRKIND.COLON, type, value, other, null), node));
            }
            if (!ta.IsReferenceType() && !ta.IsNULLSYM)
            {
                compiler.Error(node, CSCERRID.ERR_BadBinaryOps, new ErrArg("??"), new ErrArg(ta), new ErrArg(b.TypeSym));
                return NewError(node);
            }
            TYPESYM result;
            // For reference types, a's type wins when b converts to it and a is not the null
            // literal. Otherwise b's type is used when a converts to it, and when neither holds
            // the operator is reported as not applicable.
            if (Convert(b, ta, ConvFlags.NoError, node) != null && !ta.IsNULLSYM)
            {
                result = ta;
            }
            else if (!b.TypeSym.IsNULLSYM && Convert(a, b.TypeSym, ConvFlags.NoError, node) != null)
            {
                result = b.TypeSym;
            }
            else
            {
                compiler.Error(node, CSCERRID.ERR_BadBinaryOps, new ErrArg("??"), new ErrArg(ta), new ErrArg(b.TypeSym));
                return NewError(node);
            }
            EXPRDBLQMARK expr = New<EXPRDBLQMARK>(EXPRKIND.DBLQMARK, node, result);
            expr.TestExpr = Convert(a, result, ConvFlags.None, node);
            expr.ElseExpr = Convert(b, result, ConvFlags.None, node);
            return expr;
        }

        /// <summary>
        /// value.HasValue (property) or value.GetValueOrDefault() of a nullable value.
        /// </summary>
        private EXPR BindNubMember(BASENODE tree, EXPR value, PREDEFNAME name, bool isProperty)
        {
            // The member is looked up on the nullable's aggregate type, with the nullable value
            // itself as receiver. HasValue is read as a property with no arguments, and
            // GetValueOrDefault is called with an empty argument list.
            AGGTYPESYM nullable = (value.TypeSym as NUBSYM).GetAggTypeSym();
            EXPR obj = value;
            if (isProperty)
            {
                return BindPredefCall(tree, nullable, compiler.NameManager.GetPredefinedName(name), obj, null, true);
            }
            return BindPredefCall(tree, nullable, compiler.NameManager.GetPredefinedName(name), obj, new List<EXPR>(), false);
        }
    }
}
