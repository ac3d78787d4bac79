using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Name lookup: locals, members, type parameters, types, namespaces and usings; type binding;
    // accessibility.
    internal partial class FUNCBREC
    {
        private const SYMBMASK MemberMask = SYMBMASK.MEMBVARSYM | SYMBMASK.METHSYM | SYMBMASK.PROPSYM
            | SYMBMASK.EVENTSYM | SYMBMASK.AGGSYM;

        /// <summary>
        /// The result of a member lookup: one field, property, event or type, or a group of methods
        /// or indexers, each with the type it was found in.
        /// </summary>
        private class MemberSet
        {
            internal List<SymWithType> Syms = new List<SymWithType>();
            internal SymWithType Inaccessible;
            internal SymWithType First { get { return Syms.Count > 0 ? Syms[0] : null; } }
            internal bool IsGroup
            {
                get { return Syms.Count > 0 && (Syms[0].Sym.IsMETHSYM || Syms[0].Sym.IsPROPSYM && (Syms[0].Sym as PROPSYM).IsIndexer); }
            }
        }

        //------------------------------------------------------------
        // Types
        //------------------------------------------------------------

        internal TYPESYM BindType(TYPEBASENODE node)
        {
            switch (node.Kind)
            {
                case NODEKIND.PREDEFINEDTYPE:
                    {
                        PREDEFTYPE pt = (node as PREDEFINEDTYPENODE).Type;
                        return pt == PREDEFTYPE.VOID ? (TYPESYM)SymMgr.GetVoid() : PT(pt);
                    }
                case NODEKIND.NAMEDTYPE:
                    {
                        EXPR expr = BindName((node as NAMEDTYPENODE).NameNode, true);
                        if (expr.Kind == EXPRKIND.CLASS)
                        {
                            return expr.TypeSym;
                        }
                        if (expr.IsOK)
                        {
                            compiler.Error(node, CSCERRID.ERR_BadSKknown, new ErrArgNameNode((node as NAMEDTYPENODE).NameNode, ErrArgFlagsEnum.None),
                                new ErrArg(ResNo.CSCSTR_SK_NAMESPACE), new ErrArg(ResNo.CSCSTR_SK_CLASS));
                        }
                        return SymMgr.GetErrorSym();
                    }
                case NODEKIND.ARRAYTYPE:
                    {
                        ARRAYTYPENODE array = node as ARRAYTYPENODE;
                        TYPESYM elem = BindType(array.ElementTypeNode);
                        if (elem.IsERRORSYM)
                        {
                            return elem;
                        }
                        if (elem.IsStaticClass())
                        {
                            compiler.Error(node, CSCERRID.ERR_ArrayOfStaticClass, new ErrArg(elem));
                        }
                        return SymMgr.GetArray(elem, array.Dimensions < 1 ? 1 : array.Dimensions);
                    }
                case NODEKIND.POINTERTYPE:
                    {
                        TYPESYM elem = BindType((node as POINTERTYPENODE).ElementTypeNode);
                        if (!isUnsafe)
                        {
                            compiler.Error(node, CSCERRID.ERR_UnsafeNeeded);
                        }
                        return elem.IsERRORSYM ? elem : SymMgr.GetPtrType(elem);
                    }
                case NODEKIND.NULLABLETYPE:
                    {
                        TYPESYM elem = BindType((node as NULLABLETYPENODE).ElementTypeNode);
                        if (elem.IsERRORSYM)
                        {
                            return elem;
                        }
                        if (!elem.IsNonNullableValueType())
                        {
                            compiler.Error(node, CSCERRID.ERR_BadTypeArgument, new ErrArg(elem));
                            return SymMgr.GetErrorSym();
                        }
                        return SymMgr.GetNubType(elem);
                    }
                case NODEKIND.IMPLICITTYPE:
                    return SymMgr.GetImplicitType();
                case NODEKIND.TYPEWITHATTR:
                    return BindType((node as TYPEWITHATTRNODE).TypeBaseNode);
            }
            compiler.Error(node, CSCERRID.ERR_TypeExpected);
            return SymMgr.GetErrorSym();
        }

        private TypeArray BindTypeArgs(BASENODE nameNode)
        {
            GENERICNAMENODE generic = nameNode as GENERICNAMENODE;
            if (generic == null)
            {
                return BSYMMGR.EmptyTypeArray;
            }
            List<TYPESYM> types = new List<TYPESYM>();
            foreach (BASENODE arg in Items(generic.ParametersNode))
            {
                types.Add(BindType(arg as TYPEBASENODE));
            }
            return SymMgr.AllocParams(types);
        }

        //------------------------------------------------------------
        // Names in expressions and types
        //------------------------------------------------------------

        /// <summary>
        /// Binds a name, dotted name or alias-qualified name. The result is an EXPRCLASS for a type,
        /// an EXPRNSPACE for a namespace, or (unless typeOnly) a value, member group or error.
        /// </summary>
        private EXPR BindName(BASENODE node, bool typeOnly)
        {
            switch (node.Kind)
            {
                case NODEKIND.NAME:
                case NODEKIND.GENERICNAME:
                    return BindSimpleName(node as NAMENODE, typeOnly);
                case NODEKIND.DOT:
                    {
                        BINOPNODE dot = node as BINOPNODE;
                        EXPR left;
                        if (dot.Operand1.Kind == NODEKIND.ALIASNAME)
                        {
                            left = BindAliasName(dot.Operand1 as NAMENODE);
                        }
                        else
                        {
                            left = typeOnly ? BindName(dot.Operand1, true) : BindDotLeft(dot.Operand1);
                        }
                        return BindDotRight(dot, left, typeOnly);
                    }
                case NODEKIND.PREDEFINEDTYPE:
                case NODEKIND.NAMEDTYPE:
                case NODEKIND.ARRAYTYPE:
                case NODEKIND.NULLABLETYPE:
                case NODEKIND.POINTERTYPE:
                    {
                        TYPESYM type = BindType(node as TYPEBASENODE);
                        return type.IsERRORSYM ? NewError(node) : New<EXPRCLASS>(EXPRKIND.CLASS, node, type);
                    }
            }
            if (typeOnly)
            {
                compiler.Error(node, CSCERRID.ERR_TypeExpected);
                return NewError(node);
            }
            return BindExpr(node);
        }

        private EXPR BindAliasName(NAMENODE node)
        {
            if (node.Name == compiler.NameManager.GetPredefinedName(PREDEFNAME.GLOBAL))
            {
                return NewNspace(SymMgr.GetRootNsAid(UAIDConstants.Global), node);
            }
            for (NSDECLSYM decl = parentDecl == null ? null : parentDecl.GetNsDecl(); decl != null; decl = decl.ParentNsDeclSym)
            {
                foreach (SYM sym in decl.UsingClauseSymList)
                {
                    ALIASSYM alias = sym as ALIASSYM;
                    if (alias != null && alias.Name == node.Name && alias.NsAidSym != null)
                    {
                        return NewNspace(alias.NsAidSym, node);
                    }
                }
            }
            compiler.Error(node, CSCERRID.ERR_AliasNotFound, new ErrArg(node.Name));
            return NewError(node);
        }

        private EXPR NewNspace(NSAIDSYM nsa, BASENODE tree)
        {
            EXPRNSPACE expr = New<EXPRNSPACE>(EXPRKIND.NSPACE, tree, null);
            expr.NsAidSym = nsa;
            return expr;
        }

        private EXPR NewClass(TYPESYM type, BASENODE tree)
        {
            return New<EXPRCLASS>(EXPRKIND.CLASS, tree, type);
        }

        private EXPR BindSimpleName(NAMENODE node, bool typeOnly)
        {
            string name = node.Name;
            TypeArray typeArgs = BindTypeArgs(node);
            int arity = typeArgs.Count;

            if (!typeOnly && arity == 0)
            {
                LOCVARSYM local = LookupLocal(name);
                if (local != null)
                {
                    return BindLocal(local, node);
                }
            }
            if (arity == 0 && methSym != null)
            {
                TYVARSYM tv = FindTypeVar(methSym.TypeVariables, name);
                if (tv != null)
                {
                    return NewClass(tv, node);
                }
            }
            for (AGGSYM agg = parentAgg; agg != null; agg = agg.GetOuterAgg())
            {
                if (arity == 0)
                {
                    TYVARSYM tv = FindTypeVar(agg.TypeVariables, name);
                    if (tv != null)
                    {
                        return NewClass(tv, node);
                    }
                }
                AGGTYPESYM type = agg.GetThisType();
                MemberSet set = LookupMembers(type, name, arity, typeOnly ? SYMBMASK.AGGSYM : MemberMask, null);
                if (set.Syms.Count > 0)
                {
                    if (set.First.Sym.IsAGGSYM)
                    {
                        return NewClass(InstantiateNested(set.First, typeArgs), node);
                    }
                    EXPR obj = agg == parentAgg && thisPointer != null ? NewThis(node, true) : null;
                    return BindMemberSet(node, set, type, obj, typeArgs, agg != parentAgg);
                }
            }
            SYM found = LookupInNamespaces(node, name, arity);
            if (found != null)
            {
                return BindTypeOrNs(found, typeArgs, node);
            }
            if (!compiler.IsCanceled)
            {
                compiler.Error(node, typeOnly ? CSCERRID.ERR_SingleTypeNameNotFound : CSCERRID.ERR_NameNotInContext, new ErrArg(name));
            }
            return NewError(node);
        }

        private static TYVARSYM FindTypeVar(TypeArray vars, string name)
        {
            for (int i = 0; i < TypeArray.Size(vars); i++)
            {
                if (vars[i].Name == name && vars[i].IsTYVARSYM)
                {
                    return vars[i] as TYVARSYM;
                }
            }
            return null;
        }

        private LOCVARSYM LookupLocal(string name)
        {
            for (SCOPESYM scope = curScope; scope != null; scope = scope.ParentSym as SCOPESYM)
            {
                LOCVARSYM local = compiler.LocalSymbolManager.LookupLocalSym(name, scope, SYMBMASK.LOCVARSYM) as LOCVARSYM;
                if (local != null)
                {
                    return local;
                }
            }
            return null;
        }

        private EXPR BindLocal(LOCVARSYM local, BASENODE node)
        {
            if (local.IsConst)
            {
                local.IsReferenced = true;
                return local.ConstVal == null ? NewError(node) : NewConst(local.TypeSym, local.ConstVal.GetObject(), node);
            }
            return NewLocalExpr(local, node);
        }

        private EXPR NewThis(BASENODE tree, bool implicitThis)
        {
            EXPRLOCAL expr = NewLocalExpr(thisPointer, tree);
            if (implicitThis)
            {
                expr.Flags |= EXPRFLAG.IMPLICITTHIS;
            }
            return expr;
        }

        private AGGTYPESYM InstantiateNested(SymWithType found, TypeArray typeArgs)
        {
            AGGSYM agg = found.Sym as AGGSYM;
            return SymMgr.GetInstAgg(agg, found.AggTypeSym, typeArgs, null);
        }

        private EXPR BindTypeOrNs(SYM sym, TypeArray typeArgs, BASENODE node)
        {
            switch (sym.Kind)
            {
                case SYMKIND.NSAIDSYM:
                    return NewNspace(sym as NSAIDSYM, node);
                case SYMKIND.AGGSYM:
                    {
                        AGGSYM agg = sym as AGGSYM;
                        compiler.EnsureState(agg, AggStateEnum.Prepared);
                        return NewClass(SymMgr.GetInstAgg(agg, null, typeArgs, null), node);
                    }
                case SYMKIND.AGGTYPESYM:
                case SYMKIND.ARRAYSYM:
                case SYMKIND.NUBSYM:
                case SYMKIND.TYVARSYM:
                    return NewClass(sym as TYPESYM, node);
            }
            return NewError(node);
        }

        /// <summary>
        /// Types and namespaces visible from the declaration context: each enclosing namespace
        /// declaration, then its using aliases, then the types of its using namespaces.
        /// </summary>
        private SYM LookupInNamespaces(BASENODE node, string name, int arity)
        {
            for (NSDECLSYM decl = parentDecl == null ? null : parentDecl.GetNsDecl(); decl != null; decl = decl.ParentNsDeclSym)
            {
                SYM sym = LookupInNs(decl.NamespaceSym, UAIDConstants.Global, name, arity, SYMBMASK.AGGSYM | SYMBMASK.NSSYM);
                if (sym != null)
                {
                    return sym;
                }
                if (arity == 0)
                {
                    foreach (SYM u in decl.UsingClauseSymList)
                    {
                        ALIASSYM alias = u as ALIASSYM;
                        if (alias != null && alias.Name == name && alias.Sym != null)
                        {
                            return alias.Sym;
                        }
                    }
                }
                SYM result = null;
                foreach (SYM u in decl.UsingClauseSymList)
                {
                    NSAIDSYM nsa = u as NSAIDSYM;
                    if (nsa == null)
                    {
                        continue;
                    }
                    SYM type = LookupInNs(nsa.NamespaceSym, nsa.GetAssemblyID(), name, arity, SYMBMASK.AGGSYM);
                    if (type != null && type != result)
                    {
                        if (result != null)
                        {
                            compiler.Error(node, CSCERRID.ERR_AmbigContext, new ErrArg(name), new ErrArg(result), new ErrArg(type));
                            return result;
                        }
                        result = type;
                    }
                }
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A type of the given arity, or a namespace (returned as its NSAIDSYM), named name in ns.
        /// </summary>
        private SYM LookupInNs(NSSYM ns, int aid, string name, int arity, SYMBMASK mask)
        {
            if (ns == null)
            {
                return null;
            }
            for (SYM sym = compiler.LookupInBagAid(name, ns, arity, aid, mask); sym != null; sym = compiler.LookupNextInAid(sym, aid, mask))
            {
                if (sym.IsNSSYM)
                {
                    if (arity == 0)
                    {
                        return SymMgr.GetNsAid(sym as NSSYM, aid);
                    }
                }
                else if (sym.IsAGGSYM && TypeArray.Size((sym as AGGSYM).TypeVariables) == arity)
                {
                    if (!CanAccessType(sym as AGGSYM))
                    {
                        continue;
                    }
                    return sym;
                }
            }
            return null;
        }

        /// <summary>
        /// The left side of a dot in an expression: a value, type or namespace.
        /// </summary>
        private EXPR BindDotLeft(BASENODE node)
        {
            switch (node.Kind)
            {
                case NODEKIND.NAME:
                case NODEKIND.GENERICNAME:
                    return BindSimpleName(node as NAMENODE, false);
                case NODEKIND.DOT:
                case NODEKIND.PREDEFINEDTYPE:
                    return BindName(node, false);
            }
            return BindExpr(node);
        }

        private EXPR BindDotRight(BINOPNODE dot, EXPR left, bool typeOnly)
        {
            NAMENODE nameNode = dot.Operand2 as NAMENODE;
            if (!left.IsOK || nameNode == null)
            {
                return NewError(dot);
            }
            string name = nameNode.Name;
            TypeArray typeArgs = BindTypeArgs(nameNode);
            int arity = typeArgs.Count;
            if (left.Kind == EXPRKIND.NSPACE)
            {
                NSAIDSYM nsa = (left as EXPRNSPACE).NsAidSym;
                SYM sym = LookupInNs(nsa.NamespaceSym, nsa.GetAssemblyID(), name, arity, SYMBMASK.AGGSYM | SYMBMASK.NSSYM);
                if (sym == null)
                {
                    compiler.Error(nameNode, CSCERRID.ERR_DottedTypeNameNotFoundInNS, new ErrArg(name), new ErrArg(nsa.NamespaceSym));
                    return NewError(dot);
                }
                return BindTypeOrNs(sym, typeArgs, dot);
            }
            if (left.Kind == EXPRKIND.CLASS)
            {
                TYPESYM type = left.TypeSym;
                if (type.IsTYVARSYM)
                {
                    compiler.Error(dot, CSCERRID.ERR_LookupInTypeVariable, new ErrArg(type));
                    return NewError(dot);
                }
                MemberSet set = LookupMembers(type, name, arity, typeOnly ? SYMBMASK.AGGSYM : MemberMask, null);
                if (set.Syms.Count == 0)
                {
                    return ReportNotFound(nameNode, type, set, name);
                }
                if (set.First.Sym.IsAGGSYM)
                {
                    return NewClass(InstantiateNested(set.First, typeArgs), dot);
                }
                return BindMemberSet(dot, set, type, null, typeArgs, false);
            }
            if (typeOnly)
            {
                compiler.Error(dot, CSCERRID.ERR_TypeExpected);
                return NewError(dot);
            }
            left = CheckValue(left);
            if (!left.IsOK)
            {
                return left;
            }
            if (left.TypeSym.IsVOIDSYM || left.TypeSym.IsNULLSYM)
            {
                compiler.Error(dot, CSCERRID.ERR_BadUnaryOp, new ErrArg("."), new ErrArg(left.TypeSym));
                return NewError(dot);
            }
            MemberSet members = LookupMembers(left.TypeSym, name, arity, MemberMask, left.TypeSym);
            if (members.Syms.Count == 0)
            {
                return ReportNotFound(nameNode, left.TypeSym, members, name);
            }
            if (members.First.Sym.IsAGGSYM)
            {
                compiler.Error(dot, CSCERRID.ERR_BadTypeReference, new ErrArg(name), new ErrArg(members.First.Sym));
                return NewError(dot);
            }
            return BindMemberSet(dot, members, left.TypeSym, left, typeArgs, false);
        }

        private EXPR ReportNotFound(NAMENODE node, TYPESYM type, MemberSet set, string name)
        {
            if (set.Inaccessible != null)
            {
                compiler.Error(node, CSCERRID.ERR_BadAccess, new ErrArg(set.Inaccessible.Sym));
            }
            else
            {
                compiler.Error(node, CSCERRID.ERR_NoSuchMember, new ErrArg(type), new ErrArg(name));
            }
            return NewError(node);
        }

        //------------------------------------------------------------
        // Members
        //------------------------------------------------------------

        /// <summary>
        /// The types a member lookup in type searches, most derived first.
        /// </summary>
        private List<AGGTYPESYM> LookupTypes(TYPESYM type)
        {
            List<AGGTYPESYM> types = new List<AGGTYPESYM>();
            switch (type.Kind)
            {
                case SYMKIND.NUBSYM:
                    type = (type as NUBSYM).GetAggTypeSym();
                    goto case SYMKIND.AGGTYPESYM;
                case SYMKIND.AGGTYPESYM:
                    {
                        AGGTYPESYM ats = type as AGGTYPESYM;
                        compiler.EnsureState(ats, AggStateEnum.Prepared);
                        for (AGGTYPESYM t = ats; t != null; t = t.GetBaseClass())
                        {
                            compiler.EnsureState(t, AggStateEnum.Prepared);
                            types.Add(t);
                        }
                        if (ats.IsInterfaceType())
                        {
                            TypeArray ifaces = ats.GetIfacesAll();
                            for (int i = 0; i < TypeArray.Size(ifaces); i++)
                            {
                                compiler.EnsureState(ifaces[i], AggStateEnum.Prepared);
                                types.Add(ifaces[i] as AGGTYPESYM);
                            }
                            types.Add(PT(PREDEFTYPE.OBJECT));
                        }
                        break;
                    }
                case SYMKIND.ARRAYSYM:
                    types.AddRange(LookupTypes(PT(PREDEFTYPE.ARRAY)));
                    break;
                case SYMKIND.TYVARSYM:
                    {
                        TYVARSYM tv = type as TYVARSYM;
                        if (tv.BaseClassSym != null)
                        {
                            types.AddRange(LookupTypes(tv.BaseClassSym));
                        }
                        TypeArray ifaces = tv.AllInterfaces;
                        for (int i = 0; i < TypeArray.Size(ifaces); i++)
                        {
                            types.Add(ifaces[i] as AGGTYPESYM);
                        }
                        if (types.Count == 0)
                        {
                            types.AddRange(LookupTypes(PT(PREDEFTYPE.OBJECT)));
                        }
                        break;
                    }
            }
            return types;
        }

        /// <summary>
        /// Looks up members named name in type and its bases. A non-method member found first hides
        /// everything in the bases; methods (and indexers) collect over all bases, except those
        /// overriding or hidden by the same signature. qualifier is the type of the object the
        /// access goes through (for protected access), or null.
        /// </summary>
        private MemberSet LookupMembers(TYPESYM type, string name, int arity, SYMBMASK mask, TYPESYM qualifier)
        {
            MemberSet set = new MemberSet();
            foreach (AGGTYPESYM t in LookupTypes(type))
            {
                if (t == null)
                {
                    continue;
                }
                AGGSYM agg = t.GetAggregate();
                bool addedHere = false;
                for (SYM sym = SymMgr.LookupAggMember(name, agg, mask); sym != null; sym = SymMgr.LookupNextSym(sym, mask))
                {
                    if (sym.IsAGGSYM ? TypeArray.Size((sym as AGGSYM).TypeVariables) != arity
                        : sym.IsMETHSYM ? arity != 0 && TypeArray.Size((sym as METHSYM).TypeVariables) != arity
                        : arity != 0)
                    {
                        continue;
                    }
                    METHPROPSYM mp = sym as METHPROPSYM;
                    if (mp != null && (mp.IsOverride || sym.IsMETHSYM && ((sym as METHSYM).IsAnyAccessor || (sym as METHSYM).IsCtor)))
                    {
                        continue;
                    }
                    if (compiler.CheckBogus(sym) && !sym.IsMETHSYM)
                    {
                        continue;
                    }
                    if (!CheckAccess(sym, t, qualifier))
                    {
                        if (set.Inaccessible == null)
                        {
                            set.Inaccessible = new SymWithType(sym, t);
                        }
                        continue;
                    }
                    bool isGroup = sym.IsMETHSYM || sym.IsPROPSYM && (sym as PROPSYM).IsIndexer;
                    if (set.Syms.Count > 0 && (!set.IsGroup || !isGroup))
                    {
                        if (!addedHere)
                        {
                            return set;
                        }
                        continue;
                    }
                    if (set.Syms.Count > 0 && HiddenBySignature(set, mp, t))
                    {
                        continue;
                    }
                    set.Syms.Add(sym.IsMETHSYM || sym.IsPROPSYM ? new MethPropWithInst(mp, t, null) : new SymWithType(sym, t));
                    addedHere = true;
                    if (!isGroup)
                    {
                        return set;
                    }
                }
            }
            return set;
        }

        private bool HiddenBySignature(MemberSet set, METHPROPSYM mp, AGGTYPESYM t)
        {
            TypeArray ps = SymMgr.SubstTypeArray(mp.ParameterTypes, t);
            foreach (SymWithType s in set.Syms)
            {
                METHPROPSYM other = s.Sym as METHPROPSYM;
                if (s.AggTypeSym != t && other.Kind == mp.Kind
                    && TypeArray.Size((other as METHSYM)?.TypeVariables) == TypeArray.Size((mp as METHSYM)?.TypeVariables)
                    && SymMgr.SubstTypeArray(other.ParameterTypes, s.AggTypeSym) == ps)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Binds the result of a member lookup in type. obj is the object (null for access through a
        /// type; flagged IMPLICITTHIS when the binder supplied it); fromOuter tells that the member
        /// was found in an enclosing type.
        /// </summary>
        private EXPR BindMemberSet(BASENODE tree, MemberSet set, TYPESYM type, EXPR obj, TypeArray typeArgs, bool fromOuter)
        {
            SymWithType first = set.First;
            SYM sym = first.Sym;
            if (set.IsGroup)
            {
                EXPRMEMGRP grp = New<EXPRMEMGRP>(EXPRKIND.MEMGRP, tree, SymMgr.GetMethGrpType());
                grp.Name = sym.Name;
                grp.NameNode = tree;
                grp.TypeArguments = typeArgs;
                grp.SymKind = sym.Kind;
                grp.ParentTypeSym = type;
                grp.MethPropSym = sym as METHPROPSYM;
                grp.ObjectExpr = obj;
                return grp;
            }
            bool isStatic = sym.IsMEMBVARSYM ? (sym as MEMBVARSYM).IsStatic || (sym as MEMBVARSYM).IsConst
                : sym.IsPROPSYM ? (sym as PROPSYM).IsStatic : sym.IsEVENTSYM && (sym as EVENTSYM).IsStatic;
            obj = CheckStaticAccess(tree, sym, obj, isStatic, fromOuter);
            if (obj != null && !obj.IsOK)
            {
                return obj;
            }
            switch (sym.Kind)
            {
                case SYMKIND.MEMBVARSYM:
                    return BindField(tree, new FieldWithType(sym as MEMBVARSYM, first.AggTypeSym), obj);
                case SYMKIND.PROPSYM:
                    return BindProperty(tree, first as MethPropWithInst, obj, null);
                case SYMKIND.EVENTSYM:
                    return BindEvent(tree, new EventWithType(sym as EVENTSYM, first.AggTypeSym), obj);
            }
            return NewError(tree);
        }

        /// <summary>
        /// Checks static against instance access; returns the object to use (null for static), or
        /// an error expression.
        /// </summary>
        private EXPR CheckStaticAccess(BASENODE tree, SYM sym, EXPR obj, bool isStatic, bool fromOuter)
        {
            bool implicitThis = obj != null && (obj.Flags & EXPRFLAG.IMPLICITTHIS) != 0;
            if (isStatic)
            {
                if (obj != null && !implicitThis)
                {
                    compiler.Error(tree, CSCERRID.ERR_ObjectProhibited, new ErrArg(sym));
                    return NewError(tree);
                }
                return null;
            }
            if (obj == null)
            {
                if (fromOuter)
                {
                    compiler.Error(tree, CSCERRID.ERR_WrongNestedThis, new ErrArg(sym.ParentSym), new ErrArg(parentAgg));
                }
                else
                {
                    compiler.Error(tree, CSCERRID.ERR_ObjectRequired, new ErrArg(sym));
                }
                return NewError(tree);
            }
            if (inCtorPreamble && implicitThis)
            {
                compiler.Error(tree, CSCERRID.ERR_ThisInBadContext);
            }
            return obj;
        }

        //------------------------------------------------------------
        // Accessibility
        //------------------------------------------------------------

        private bool CanAccessType(AGGSYM agg)
        {
            switch (agg.Access)
            {
                case ACCESS.INTERNAL:
                case ACCESS.PRIVATE:
                case ACCESS.PROTECTED:
                case ACCESS.INTERNALPROTECTED:
                    return agg.IsSource || agg.IsNested && CheckAccess(agg, agg.GetOuterAgg().GetThisType(), null);
            }
            return true;
        }

        /// <summary>
        /// Whether sym, found in type, is accessible from the code being bound; qualifier is the
        /// type of the object an instance member is reached through.
        /// </summary>
        private bool CheckAccess(SYM sym, AGGTYPESYM type, TYPESYM qualifier)
        {
            AGGSYM owner = type.GetAggregate();
            switch (sym.Access)
            {
                case ACCESS.PUBLIC:
                case ACCESS.UNKNOWN:
                    return true;
                case ACCESS.PRIVATE:
                    return IsInside(owner);
                case ACCESS.INTERNAL:
                    return owner.IsSource || IsInside(owner);
                case ACCESS.INTERNALPROTECTED:
                    if (owner.IsSource)
                    {
                        return true;
                    }
                    goto case ACCESS.PROTECTED;
                case ACCESS.PROTECTED:
                    for (AGGSYM agg = parentAgg; agg != null; agg = agg.GetOuterAgg())
                    {
                        if (compiler.IsBaseAggregate(agg, owner))
                        {
                            bool isStatic = sym.IsAGGSYM || sym is METHPROPSYM && (sym as METHPROPSYM).IsStatic
                                || sym.IsMEMBVARSYM && ((sym as MEMBVARSYM).IsStatic || (sym as MEMBVARSYM).IsConst)
                                || sym.IsEVENTSYM && (sym as EVENTSYM).IsStatic || sym.IsMETHSYM && (sym as METHSYM).IsCtor;
                            if (isStatic || qualifier == null || qualifier.IsTYVARSYM)
                            {
                                return true;
                            }
                            AGGSYM qagg = qualifier.GetNakedAgg(false);
                            if (qagg != null && compiler.IsBaseAggregate(qagg, agg))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
            }
            return false;
        }

        private bool IsInside(AGGSYM owner)
        {
            for (AGGSYM agg = parentAgg; agg != null; agg = agg.GetOuterAgg())
            {
                if (agg == owner)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
