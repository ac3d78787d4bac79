/*
 * Binds object and collection initializers, implicitly typed arrays and extension method calls out
 * of existing expression nodes, and decides when a call is dropped. Initializer items append
 * member assignments or Add calls to a list, and BindObjectInitializer folds that list into a
 * chain of sequence nodes whose value is the temporary. Nested member initializers recurse through
 * BindInitializerItems with the member as their target. Extension calls walk the namespace
 * declarations from innermost outward. For each one, ExtensionCandidates gathers static-class
 * methods from the namespace and its usings, AddExtensionCandidates filters them, and overload
 * resolution runs in the first namespace that yields a usable match.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // C# 3 forms that need no generated types: object and collection initializers, implicitly typed
    // arrays, extension method calls; and dropping calls to [Conditional] methods.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// new T(...) { A = x, B = { ... } } or new T(...) { a, { b, c } }: the object is kept in
        /// a temporary local, the members are assigned (or Add called), and the local is the value.
        /// </summary>
        private EXPR BindObjectInitializer(NEWNODE node, EXPR created)
        {
            // A temporary holds the new object so that every initializer item can refer to it.
            LOCVARSYM tmp = NewTempLocal(created.TypeSym, TEMP_KIND.SHORTLIVED);
            List<EXPR> seq = new List<EXPR> { Assign(NewLocalExpr(tmp, node), created) };
            // target builds a fresh local expression each time it is called, so no expression node
            // is shared between items.
            if (!BindInitializerItems(node.InitialNode, () => NewLocalExpr(tmp, node), node.HasCollectionInitializer, seq))
            {
                return NewError(node);
            }
            EXPR value = NewLocalExpr(tmp, node);
            // The list is folded from the end. With items a and b the result is Seq(tmp = new,
            // Seq(a, Seq(b, tmp))), which evaluates in order and yields the object.
            for (int i = seq.Count - 1; i >= 0; i--)
            {
                value = Seq(seq[i], value);
            }
            return value;
        }

        private static IEnumerable<BASENODE> InitializerItems(BASENODE init)
        {
            // A brace list wraps its items in an ARRAYINIT node; any other node is enumerated as
            // it stands.
            return Items(init != null && init.Kind == NODEKIND.ARRAYINIT ? (init as UNOPNODE).Operand : init);
        }

        private bool BindInitializerItems(BASENODE init, Func<EXPR> target, bool isCollection, List<EXPR> seq)
        {
            bool ok = true;
            EXPR obj = target();
            // A collection initializer needs a type that has IEnumerable as a base type.
            if (isCollection && !compiler.IsBaseType(obj.TypeSym, compiler.GetOptPredefType(PREDEFTYPE.IENUMERABLE, true)))
            {
                compiler.Error(init, CSCERRID.ERR_CollectInitRequiresIEnumerable, new ErrArg(obj.TypeSym));
                return false;
            }
            foreach (BASENODE item in InitializerItems(init))
            {
                // In a collection initializer, a binary item carrying the MOD_PRIVATE flag is
                // rejected.
                if (isCollection && item.Kind == NODEKIND.BINOP && (item.Flags & NODEFLAGS.MOD_PRIVATE) != 0)
                {
                    compiler.Error((item as BINOPNODE).Operand1, CSCERRID.ERR_InvalidInitializerDeclarator);
                    ok = false;
                    continue;
                }
                if (isCollection)
                {
                    List<EXPR> args = new List<EXPR>();
                    // A braced item { b, c } gives Add two arguments; a single expression gives
                    // one.
                    foreach (BASENODE a in item.Kind == NODEKIND.ARRAYINIT ? InitializerItems(item) : new[] { item })
                    {
                        // Arguments are bound even when no Add exists, so their own errors still
                        // appear.
                        args.Add(BindRValue(a));
                    }
                    MemberSet set = LookupMembers(obj.TypeSym, compiler.NameManager.GetPredefinedName(PREDEFNAME.ADD), 0, SYMBMASK.METHSYM, obj.TypeSym);
                    EXPR call = set.Syms.Count == 0 ? null : BindMemberSet(item, set, obj.TypeSym, target(), BSYMMGR.EmptyTypeArray, false);
                    // With no Add, a not-found error is reported. A bad argument gives an error
                    // node without resolving any overload. Otherwise an Add overload is chosen for
                    // the arguments.
                    call = call == null ? ReportNotFound(item, obj.TypeSym, set, compiler.NameManager.GetPredefinedName(PREDEFNAME.ADD))
                        : args.TrueForAll(a => a.IsOK) ? BindMethodGroupCall(item, call as EXPRMEMGRP, args) : NewError(item);
                    ok &= call.IsOK;
                    seq.Add(call);
                    continue;
                }
                BINOPNODE assg = item as BINOPNODE;
                // An object initializer item must have the form name = value.
                NAMENODE name = assg == null || assg.Op != OPERATOR.ASSIGN ? null : assg.Operand1 as NAMENODE;
                if (name == null)
                {
                    compiler.Error(item, CSCERRID.ERR_InvalidInitializerDeclarator);
                    ok = false;
                    continue;
                }
                MemberSet members = LookupMembers(obj.TypeSym, name.Name, 0, SYMBMASK.MEMBVARSYM | SYMBMASK.PROPSYM | SYMBMASK.EVENTSYM, obj.TypeSym);
                // A missing name, or a name that resolves to a group, is not a member that can be
                // initialized.
                if (members.Syms.Count == 0 || members.IsGroup)
                {
                    ReportNotFound(name, obj.TypeSym, members, name.Name);
                    ok = false;
                    continue;
                }
                // Like target, member rebuilds the member access on every call, so nested items
                // get their own nodes.
                Func<EXPR> member = () => BindMemberSet(name, members, obj.TypeSym, target(), BSYMMGR.EmptyTypeArray, false);
                EXPR lhs = member();
                if (!lhs.IsOK)
                {
                    ok = false;
                    continue;
                }
                if (assg.Operand2.Kind == NODEKIND.ARRAYINIT)
                {
                    // A field that receives a nested initializer is marked as assigned.
                    if (lhs.Kind == EXPRKIND.FIELD)
                    {
                        (lhs as EXPRFIELD).FieldWithType.FieldSym.IsAssigned = true;
                    }
                    bool nestedCollection = false;
                    foreach (BASENODE sub in InitializerItems(assg.Operand2))
                    {
                        // The first nested item decides the kind: an assignment means a nested
                        // object initializer, anything else a collection. An empty list is treated
                        // as an object initializer with no items.
                        nestedCollection = !(sub.Kind == NODEKIND.BINOP && sub.Op == OPERATOR.ASSIGN);
                        break;
                    }
                    // Nested items act on the member's current value, not on a new object.
                    ok &= BindInitializerItems(assg.Operand2, member, nestedCollection, seq);
                    continue;
                }
                EXPR value = BindRValue(assg.Operand2);
                if (!value.IsOK || !CheckLvalue(lhs, false, name))
                {
                    ok = false;
                    continue;
                }
                // The value is converted to the member's type before the assignment.
                seq.Add(Assign(lhs, MustConvert(value, lhs.TypeSym, assg.Operand2)));
            }
            return ok;
        }

        /// <summary>
        /// new[] { ... } (or new[,] and so on): the element type is the element type all others convert to.
        /// </summary>
        private EXPR BindImplicitArray(NEWNODE node)
        {
            List<EXPR> elems = new List<EXPR>();
            int rank = (node.TypeNode as ARRAYTYPENODE).Dimensions;
            EXPRARRINIT init = New<EXPRARRINIT>(EXPRKIND.ARRINIT, node, null);
            // Elements are bound against an array of the implicit type, collecting them flat into
            // elems and filling init.DimSizes.
            if (!BindArrayInitLevel(node.InitialNode as UNOPNODE, SymMgr.GetArray(SymMgr.GetImplicitType(), rank), 0, init.DimSizes, elems))
            {
                return NewError(node);
            }
            TYPESYM best = null;
            foreach (EXPR candidate in elems)
            {
                TYPESYM t = candidate.TypeSym;
                // null, repeated, void and never-same types are not candidates.
                if (t.IsNULLSYM || t == best || t.IsNeverSameType() || t.IsVOIDSYM)
                {
                    continue;
                }
                // by the types of the elements (a constant 2 is an int), anonymous functions by conversion
                if (elems.TrueForAll(e => e.Kind == EXPRKIND.ANONMETH || e.Kind == EXPRKIND.LAMBDAEXPR || e.Kind == EXPRKIND.MEMGRP
                    ? Convert(e, t, ConvFlags.NoError, node) != null : IsImplicitTypeConv(e.TypeSym, t)))
                {
                    // A candidate that every element converts to replaces the current best when
                    // the best converts to it. For {1, 2L}, int fails because 2L does not convert
                    // to int, while long succeeds, so the array becomes long[].
                    if (best != null && !IsImplicitTypeConv(best, t, true))
                    {
                        // If neither type converts to the other, the array has no best type. If t
                        // converts to the current best, the best is already the wider type and is
                        // kept.
                        if (!IsImplicitTypeConv(t, best, true))
                        {
                            best = null;
                            break;
                        }
                        continue;
                    }
                    best = t;
                }
            }
            if (best == null)
            {
                compiler.Error(node, CSCERRID.ERR_NoBestTypeForArray);
                return NewError(node);
            }
            init.TypeSym = SymMgr.GetArray(best, rank);
            // Every element is converted to the chosen type.
            init.ArgumentsExpr = MakeList(elems.ConvertAll(e => Convert(e, best, ConvFlags.None, node)));
            return init;
        }

        //------------------------------------------------------------
        // Extension methods
        //------------------------------------------------------------

        /// <summary>
        /// obj.name(args) through the extension methods of the static classes in the enclosing
        /// namespaces and their using namespaces, innermost first; null when none applies.
        /// </summary>
        private EXPR BindExtensionCall(BASENODE tree, EXPRMEMGRP grp, List<EXPR> args, bool report = false)
        {
            EXPR obj = grp.ObjectExpr;
            // No receiver, an implicit this, or a null literal cannot act as an extension
            // receiver.
            if (obj == null || (obj.Flags & EXPRFLAG.IMPLICITTHIS) != 0 || obj.TypeSym.IsNULLSYM)
            {
                return null;
            }
            // The receiver becomes the first argument, matching the static method's first
            // parameter.
            List<EXPR> allArgs = new List<EXPR> { obj };
            allArgs.AddRange(args);
            for (NSDECLSYM decl = parentDecl == null ? null : parentDecl.GetNsDecl(); decl != null; decl = decl.ParentNsDeclSym)
            {
                List<SymWithType> cands = ExtensionCandidates(decl, grp);
                if (cands.Count == 0)
                {
                    continue;
                }
                // A failed resolution stops with an error only when reporting is on; otherwise the
                // outer namespaces are tried.
                METHLIST best = ResolveOverload(tree, cands, allArgs, grp.TypeArguments, grp.Name, report);
                if (best == null)
                {
                    if (report) return NewError(tree);
                    continue;
                }
                // A method whose first parameter cannot take the receiver does not count, and the
                // search moves outward.
                if (!IsExtensionReceiver(obj, best.ParameterTypes[0]))
                {
                    continue;
                }
                METHSYM meth = best.MethPropWithInst.Sym as METHSYM;
                // A generic method must satisfy its constraints with the resolved type arguments.
                if (TypeArray.Size(meth.TypeVariables) > 0
                    && !compiler.ClsDeclRec.CheckConstraints(meth, meth.TypeVariables, best.MethPropWithInst.TypeArguments, best.MethPropWithInst.AggTypeSym.AllTypeArguments, tree))
                {
                    return NewError(tree);
                }
                // The call is built as a static call with no object.
                return BuildCall(tree, best, null, allArgs, false);
            }
            return null;
        }

        /// <summary>
        /// A delegate bound to an extension method with its receiver as the target; the receiver
        /// must be of a reference type.
        /// </summary>
        private EXPR ExtensionToDelegate(EXPRMEMGRP grp, AGGTYPESYM delType, TYPESYM delRet, List<EXPR> args, ConvFlags flags, BASENODE tree)
        {
            bool suppressed = compiler.Controller.SuppressErrors;
            // Under NoError, binding errors are suppressed, and the earlier setting is restored
            // right after.
            compiler.Controller.SuppressErrors |= (flags & ConvFlags.NoError) != 0;
            EXPR bound = BindExtensionCall(tree, grp, args);
            compiler.Controller.SuppressErrors = suppressed;
            if (bound != null && !bound.IsOK)
            {
                return (flags & ConvFlags.NoError) != 0 ? null : bound;
            }
            EXPRCALL call = bound as EXPRCALL;
            // The receiver must be of a reference type to act as the delegate target. Parameter
            // types are compared from index 1, skipping the receiver, and only when errors are
            // wanted.
            if (call == null || !grp.ObjectExpr.TypeSym.IsReferenceType()
                || (flags & ConvFlags.NoError) == 0 && !DelegateParamsMatch(args, SymMgr.SubstTypeArray(call.MethodWithInst.MethSym.ParameterTypes, call.MethodWithInst.AggTypeSym.AllTypeArguments, call.MethodWithInst.TypeArguments), 1))
            {
                return null;
            }
            // The return type must be identical to the delegate's, or a reference type implicitly
            // convertible to it.
            if (call.TypeSym != delRet && !(call.TypeSym.IsReferenceType() && IsImplicitTypeConv(call.TypeSym, delRet)))
            {
                if ((flags & ConvFlags.NoError) == 0)
                {
                    compiler.Error(tree, CSCERRID.ERR_BadRetType, new ErrArg(call.MethodWithInst.MethSym), new ErrArg(call.TypeSym));
                    return NewError(tree);
                }
                return null;
            }
            // Under NoError only a placeholder of the delegate type is returned, which marks the
            // conversion as possible.
            return (flags & ConvFlags.NoError) != 0 ? New<EXPRWRAP>(EXPRKIND.WRAP, tree, delType) : NewDelegate(tree, delType, call.MethodWithInst, grp.ObjectExpr);
        }

        private List<SymWithType> ExtensionCandidates(NSDECLSYM decl, EXPRMEMGRP grp)
        {
            List<SymWithType> cands = new List<SymWithType>();
            // The namespace itself is searched with the global alias, then each using namespace
            // with its own assembly id.
            AddExtensionCandidates(decl.NamespaceSym, UAIDConstants.Global, grp, cands);
            foreach (SYM u in decl.UsingClauseSymList)
            {
                NSAIDSYM nsa = u as NSAIDSYM;
                if (nsa != null)
                {
                    AddExtensionCandidates(nsa.NamespaceSym, nsa.GetAssemblyID(), grp, cands);
                }
            }
            return cands;
        }

        /// <summary>
        /// Whether an extension method of grp's name is in scope (an empty group may still convert).
        /// </summary>
        private bool HasExtensionCandidates(EXPRMEMGRP grp)
        {
            // A group without an object expression never has candidates.
            for (NSDECLSYM decl = parentDecl == null || grp.ObjectExpr == null ? null : parentDecl.GetNsDecl(); decl != null; decl = decl.ParentNsDeclSym)
            {
                if (ExtensionCandidates(decl, grp).Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsExtensionReceiver(EXPR obj, TYPESYM param)
        {
            // The receiver qualifies if its type is the same as the parameter type. Otherwise it
            // needs a conversion that uses no user-defined conversion, where one side is a
            // reference type, the parameter is a type variable, or the receiver is a value type.
            return obj.TypeSym == param || Convert(obj, param, ConvFlags.NoError | ConvFlags.NoUD, null) != null
                && (obj.TypeSym.IsReferenceType() || param.IsReferenceType() || param.IsTYVARSYM || obj.TypeSym.IsValueType());
        }

        private void AddExtensionCandidates(NSSYM ns, int aid, EXPRMEMGRP grp, List<SymWithType> cands)
        {
            if (ns == null)
            {
                return;
            }
            compiler.EnsureTypesInNsAid(ns, aid);
            for (SYM sym = ns.FirstChildSym; sym != null; sym = sym.NextSym)
            {
                AGGSYM agg = sym as AGGSYM;
                // Only non-generic static classes visible in the alias are searched, and imported
                // ones only when public.
                if (agg == null || !agg.IsStatic || TypeArray.Size(agg.TypeVariables) != 0 || !agg.InAlias(aid) || !agg.IsSource && agg.Access != ACCESS.PUBLIC)
                {
                    continue;
                }
                // The class must be prepared before its methods are looked up.
                compiler.EnsureState(agg, AggStateEnum.Prepared);
                for (SYM m = FindMember(grp.Name, agg, SYMBMASK.METHSYM); m != null; m = SymMgr.LookupNextSym(m, SYMBMASK.METHSYM))
                {
                    METHSYM meth = m as METHSYM;
                    METHODNODE decl = meth.ParseTreeNode as METHODNODE;
                    // An instance-form extension maps to its static form. A static method
                    // qualifies when it is declared as an extension and has at least one
                    // parameter.
                    METHSYM ext = meth.IsInstanceExtensionMethod ? meth.StaticExtensionMethodSym
                        : meth.IsStatic && decl != null && decl.IsExtensionMethod && TypeArray.Size(meth.ParameterTypes) > 0 ? meth : null;
                    // A candidate must be accessible and not already listed. When type arguments
                    // are given explicitly, it must also have the same number of type variables.
                    if (ext != null && CheckAccess(ext, agg.GetThisType(), null) && !cands.Exists(c => c.Sym == ext)
                        && (TypeArray.Size(grp.TypeArguments) == 0 || TypeArray.Size(ext.TypeVariables) == grp.TypeArguments.Count))
                    {
                        cands.Add(new MethPropWithInst(ext, agg.GetThisType(), null));
                    }
                }
            }
        }

        //------------------------------------------------------------
        // [Conditional]
        //------------------------------------------------------------

        /// <summary>
        /// Whether a call to meth is left out: it has Conditional symbols and none of them is
        /// defined in the file being compiled.
        /// </summary>
        private bool IsConditionalCallDropped(METHSYM meth)
        {
            List<string> symbols = meth.ConditionalSymbolNameList;
            // A partial method with no body is always dropped, whatever its Conditional symbols.
            if (meth.IsPartialMethod && meth.HasNoBody)
            {
                return true;
            }
            // A method without Conditional symbols is always called.
            if (symbols == null || symbols.Count == 0)
            {
                return false;
            }
            // The symbols come from the file of the enclosing declaration; when that file or its
            // symbol table is unknown, the call is kept.
            INFILESYM file = parentDecl == null ? null : parentDecl.GetNsDecl().InFileSym;
            TextModule module = file == null || file.SourceData == null ? null : file.SourceData.Module;
            foreach (string name in symbols)
            {
                // One defined symbol is enough to keep the call.
                if (module == null || module.Symbols == null || module.Symbols.IsDefined(name))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
