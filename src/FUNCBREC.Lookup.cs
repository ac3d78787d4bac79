/*
 * Resolves names in expressions for the method binder. A simple name is tried in order as a local,
 * as a transparent identifier of an anonymous scope, as a member of each enclosing aggregate, and
 * finally as a type or namespace through CLSDREC. A dotted name binds its left side as a value,
 * type or namespace and then looks the right side up in it. LookupMembers walks the types from
 * LookupTypes, most derived first, filtering by arity, overrides, bogus symbols and CheckAccess,
 * and BindMemberSet turns the result into a member group or a field, property or event access
 * after CheckStaticAccess. Several methods set and restore the compiler's SuppressErrors flag
 * around speculative lookups.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Name lookup: locals, members, type parameters, types, namespaces and usings; type binding;
    // accessibility.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// The symbol kinds a name lookup in a type considers. Nested types (AGGSYM) are included
        /// so that a type found in a class stops the member search and the name is handed to
        /// CLSDREC instead.
        /// </summary>
        private const SYMBMASK MemberMask = SYMBMASK.MEMBVARSYM | SYMBMASK.METHSYM | SYMBMASK.PROPSYM
            | SYMBMASK.EVENTSYM | SYMBMASK.AGGSYM;

        /// <summary>
        /// The result of a member lookup: one field, property, event or type, or a group of methods
        /// or indexers, each with the type it was found in.
        /// </summary>
        private class MemberSet
        {
            /// <summary>
            /// The accessible members found, in lookup order. LookupMembers keeps either exactly
            /// one non-group member or only methods or indexers, never a mix of the two.
            /// </summary>
            internal List<SymWithType> Syms = new List<SymWithType>();
            /// <summary>
            /// The first member CheckAccess rejected, kept for error reporting even when no
            /// accessible member is found.
            /// </summary>
            internal SymWithType Inaccessible;
            /// <summary>
            /// Set only when the rejected member is accessible without a qualifier, meaning it
            /// failed only the protected rule on the object's type.
            /// </summary>
            internal TYPESYM ProtectedQualifier;
            internal SymWithType First { get { return Syms.Count > 0 ? Syms[0] : null; } }
            internal bool IsGroup
            {
                // Decided by the first entry alone, which is enough because LookupMembers never
                // mixes a group with a non-group member.
                get { return Syms.Count > 0 && (Syms[0].Sym.IsMETHSYM || Syms[0].Sym.IsPROPSYM && (Syms[0].Sym as PROPSYM).IsIndexer); }
            }
        }

        //------------------------------------------------------------
        // Types and names (types and namespaces are looked up through CLSDREC.BindName)
        //------------------------------------------------------------

        /// <summary>
        /// The context types and namespaces are seen from: the method, else the declaration.
        /// </summary>
        private PARENTSYM TypeContext
        {
            // Inside a method, lookups start from the method so that its type parameters are
            // visible; otherwise they start from the declaration being bound.
            get { return methSym != null ? (PARENTSYM)methSym : parentDecl; }
        }

        private TYPESYM BindType(TYPEBASENODE node)
        {
            // For var, a type literally named var is looked up with no type arguments in
            // TypeContext. If one is in scope it is used; otherwise the implicit type symbol is
            // returned. The synthetic NAMENODE carries the original token index and parent, so any
            // location it reports points at the source.
            if (node.Kind == NODEKIND.IMPLICITTYPE)
            {
                // var is a type named var when one is in scope
                NAMENODE name = new NAMENODE { Kind = NODEKIND.NAME, Name = "var", TokenIndex = node.TokenIndex, ParentNode = node };
                return compiler.ClsDeclRec.LookupSimple(name, BSYMMGR.EmptyTypeArray, TypeContext, null) as TYPESYM ?? SymMgr.GetImplicitType();
            }
            // An explicit type is bound by CLSDREC, then checked for pointer use and obsolete
            // parts, in that order.
            TYPESYM type = compiler.ClsDeclRec.BindType(node, TypeContext);
            CheckPointerType(type, node);
            CheckObsoleteType(node, type);
            return type;
        }

        // The obsolete types in type, its element types and its type arguments.
        private void CheckObsoleteType(BASENODE node, TYPESYM type)
        {
            // Strips arrays, nullables and pointers through ParentSym to reach the innermost
            // element type; for example, Foo?[] reduces to Foo.
            while (type.IsARRAYSYM || type.IsNUBSYM || type.IsPTRSYM)
            {
                type = type.ParentSym as TYPESYM;
            }
            if (type.IsAGGTYPESYM)
            {
                CheckObsolete(node, type.GetAggregate());
                // AllTypeArguments includes the arguments of outer types as well, so for
                // Outer<A>.Inner<B> both A and B are checked recursively.
                foreach (TYPESYM arg in (type as AGGTYPESYM).AllTypeArguments.List)
                {
                    CheckObsoleteType(node, arg);
                }
            }
        }

        private TypeArray BindTypeArgs(BASENODE nameNode)
        {
            GENERICNAMENODE generic = nameNode as GENERICNAMENODE;
            // A name written without type arguments binds to the shared empty array, giving arity
            // 0.
            if (generic == null)
            {
                return BSYMMGR.EmptyTypeArray;
            }
            List<TYPESYM> types = new List<TYPESYM>();
            foreach (BASENODE arg in Items(generic.ParametersNode))
            {
                // Each argument is bound as a full type (with its own obsolete and pointer checks)
                // before CLSDREC checks it as a type argument.
                types.Add(compiler.ClsDeclRec.CheckTypeArg(BindType(arg as TYPEBASENODE), arg));
            }
            return SymMgr.AllocParams(types);
        }

        /// <summary>
        /// A type or namespace found by CLSDREC.BindName as an expression (CLASS or NSPACE).
        /// </summary>
        private EXPR SymToExpr(SYM sym, BASENODE node)
        {
            if (sym == null)
            {
                return NewError(node);
            }
            // A namespace or alias becomes an NSPACE expression holding the NSAIDSYM, so a later
            // dot can continue lookup in it.
            if (sym.IsNSAIDSYM)
            {
                EXPRNSPACE expr = New<EXPRNSPACE>(EXPRKIND.NSPACE, node, null);
                expr.NsAidSym = sym as NSAIDSYM;
                return expr;
            }
            if (sym.IsAGGTYPESYM)
            {
                // The aggregate is brought to the Prepared state before its members can be used;
                // the location is set so errors during preparation point at node, then popped.
                compiler.SetLocation(node);
                compiler.EnsureState(sym as AGGTYPESYM, AggStateEnum.Prepared);
                compiler.PopLocation();
                CheckObsolete(node, (sym as AGGTYPESYM).GetAggregate());
            }
            // Anything other than a non-error type, such as an error symbol, yields an error
            // expression.
            return sym is TYPESYM && !sym.IsERRORSYM ? NewClass(sym as TYPESYM, node) : NewError(node);
        }

        private EXPR NewClass(TYPESYM type, BASENODE tree)
        {
            return New<EXPRCLASS>(EXPRKIND.CLASS, tree, type);
        }

        /// <summary>
        /// Binds a name, dotted name or alias-qualified name in an expression: a value, member
        /// group, type (CLASS), namespace (NSPACE) or error.
        /// </summary>
        private EXPR BindName(BASENODE node)
        {
            switch (node.Kind)
            {
                case NODEKIND.NAME:
                case NODEKIND.GENERICNAME:
                    return BindSimpleName(node as NAMENODE);
                case NODEKIND.DOT:
                    {
                        BINOPNODE dot = node as BINOPNODE;
                        // For an alias-qualified left side (X::Y), the whole dotted name goes to
                        // CLSDREC. The same happens when the left side binds to a namespace, so
                        // N.T and nested namespace paths are resolved as types or namespaces.
                        EXPR left = dot.Operand1.Kind == NODEKIND.ALIASNAME ? null : BindDotLeft(dot.Operand1);
                        if (left == null || left.Kind == EXPRKIND.NSPACE)
                        {
                            return SymToExpr(compiler.ClsDeclRec.BindName(dot, TypeContext, null), node);
                        }
                        return BindDotRight(dot, left);
                    }
            }
            // Other node kinds, such as predefined, array or nullable types, can only be types
            // here.
            TYPESYM type = BindType(node as TYPEBASENODE);
            return type.IsERRORSYM ? NewError(node) : NewClass(type, node);
        }

        private EXPR BindSimpleName(NAMENODE node)
        {
            string name = node.Name;
            TypeArray typeArgs = BindTypeArgs(node);
            int arity = typeArgs.Count;

            // Locals and transparent identifiers can never take type arguments, so they are tried
            // only at arity 0.
            if (arity == 0)
            {
                LOCVARSYM local = LookupLocal(name);
                // A var local whose type has not yet been inferred cannot be read, so the use
                // reports ERR_VariableNotDeclared instead of binding.
                if (local != null && local.TypeSym != null && local.TypeSym.IsIMPLICITTYPESYM)
                {
                    compiler.Error(node, CSCERRID.ERR_VariableNotDeclared, new ErrArg(name));
                    return NewError(node);
                }
                if (local != null)
                {
                    return BindLocal(local, node);
                }
                // Transparent identifiers exist only inside an anonymous scope, so
                // LookupTransparent runs only when curAnon is set.
                EXPR member = curAnon == null ? null : LookupTransparent(name, node);
                if (member != null)
                {
                    return member;
                }
            }
            SymWithType inaccessible = null;
            // Walks from the innermost enclosing aggregate outward; the first aggregate with a
            // matching member decides the result.
            for (AGGSYM agg = parentAgg; agg != null; agg = agg.GetOuterAgg())
            {
                // A type parameter of the current method (checked only at the innermost aggregate)
                // or of this aggregate with the same name shadows members. The search stops so
                // that CLSDREC binds the name as that type parameter.
                if (arity == 0 && (agg == parentAgg && methSym != null && FindTypeVar(methSym.TypeVariables, name) != null || FindTypeVar(agg.TypeVariables, name) != null))
                {
                    break;
                }
                AGGTYPESYM type = agg.GetThisType();
                MemberSet set = LookupMembers(type, name, arity, MemberMask, null);
                // The innermost inaccessible member is kept; outer ones do not overwrite it.
                inaccessible = inaccessible ?? set.Inaccessible;
                if (set.Syms.Count > 0)
                {
                    // A nested type ends the member search, and the name is bound as a type
                    // through CLSDREC below.
                    if (set.First.Sym.IsAGGSYM)
                    {
                        break;
                    }
                    // An implicit this is supplied only for members of the innermost aggregate,
                    // and only when a this pointer exists. Members found in outer aggregates get
                    // no object, with fromOuter set, so an instance member there reports
                    // ERR_WrongNestedThis.
                    EXPR obj = agg == parentAgg && thisPointer != null ? NewThis(node, true) : null;
                    return BindMemberSet(node, set, type, obj, typeArgs, agg != parentAgg);
                }
            }
            // The type and namespace lookup is a probe run with errors suppressed; the previous
            // flag value is restored rather than cleared.
            bool suppressed = compiler.Controller.SuppressErrors;
            compiler.Controller.SuppressErrors = true;
            SYM found = compiler.ClsDeclRec.BindName(node, TypeContext, null);
            compiler.Controller.SuppressErrors = suppressed;
            // When nothing matched with type arguments, the arity-0 lookup still returns every
            // method named name (see the arity filter in LookupMembers). Finding one means the
            // arity was wrong for a method.
            MemberSet methods = found == null && arity > 0 && parentAgg != null ? LookupMembers(parentAgg.GetThisType(), name, 0, SYMBMASK.METHSYM, null) : null;
            if (methods != null && methods.Syms.Count > 0)
            {
                return ReportArity(node, methods.First.Sym as METHSYM);
            }
            // Errors are chosen in order: an inaccessible member, then a type of another arity
            // (ReportOtherArity reports it and returns true), then a name declared later in an
            // enclosing block, and otherwise the name is not in context.
            if (found == null && inaccessible != null)
            {
                compiler.Error(node, CSCERRID.ERR_BadAccess, new ErrArg(inaccessible.Sym));
            }
            else if (found == null && !compiler.ClsDeclRec.ReportOtherArity(node, arity, a => compiler.ClsDeclRec.LookupSimple(node, a, TypeContext, null)))
            {
                compiler.Error(node, arity == 0 && DeclaredLater(node, name) ? CSCERRID.ERR_VariableNotDeclared : CSCERRID.ERR_NameNotInContext, new ErrArg(name));
            }
            else if (found != null)
            {
                // The probe ran with errors suppressed, so binding is repeated to report the
                // errors of the found type or namespace once.
                found = compiler.ClsDeclRec.BindName(node, TypeContext, null); // again, with its errors
            }
            return SymToExpr(found, node);
        }

        private static TYVARSYM FindTypeVar(TypeArray vars, string name)
        {
            // Returns the first entry with the name that is a type variable, or null.
            for (int i = 0; i < TypeArray.Size(vars); i++)
            {
                if (vars[i].Name == name && vars[i].IsTYVARSYM)
                {
                    return vars[i] as TYVARSYM;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether a block around node declares a local name further on (CS0841), or (CS0136) a
        /// block around the declaration self other than its own.
        /// </summary>
        private static bool DeclaredLater(BASENODE node, string name, BASENODE self = null)
        {
            // Walks every ancestor of node and scans the declaration statements of each enclosing
            // BLOCK, over the whole block rather than only past node.
            for (BASENODE p = node.ParentNode; p != null; p = p.ParentNode)
            {
                bool found = false, own = false;
                // Only DECLSTMT statements contribute names; other statements yield an empty
                // sequence.
                for (STATEMENTNODE s = p.Kind == NODEKIND.BLOCK ? (p as BLOCKNODE).StatementsNode : null; s != null; s = s.NextStatementNode)
                    foreach (BASENODE v in s.Kind == NODEKIND.DECLSTMT ? Items((s as DECLSTMTNODE).VariablesNode) : new BASENODE[0])
                    {
                        own |= v == self;
                        found |= v != self && (v as VARDECLNODE).NameNode.Name == name;
                    }
                // A block that contains self itself is skipped, so CS0136 is only raised for
                // declarations in other enclosing blocks. With self null, own stays false and any
                // enclosing block declaring name returns true.
                if (found && !own)
                    return true;
            }
            return false;
        }

        private LOCVARSYM LookupLocal(string name)
        {
            // Searches from the current scope outward through parent scopes and stops at the first
            // non-scope parent. The innermost declaration wins, so an inner local shadows an outer
            // one.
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
            // A constant local binds to its value, with no capture check. A null ConstVal, such as
            // one whose initializer did not evaluate, gives an error expression instead.
            if (local.IsConst)
            {
                local.IsReferenced = true;
                return local.ConstVal == null ? NewError(node) : NewConst(local.TypeSym, local.ConstVal.GetObject(), node);
            }
            // The capture check runs before the local is marked referenced, for every non-constant
            // use.
            CheckCapture(local, node);
            local.IsReferenced = true;
            // A local whose type already carries a reported error binds to an error expression, so
            // its uses add no further errors.
            return IsErrorType(local.TypeSym) ? NewError(node) : NewLocalExpr(local, node);
        }

        /// <summary>
        /// A type whose error (in it or a type argument) was reported where it was written (so uses
        /// of it report nothing).
        /// </summary>
        private static bool IsErrorType(TYPESYM type)
        {
            // A null type counts as not being in error.
            return type != null && type.HasErrors;
        }

        private EXPR NewThis(BASENODE tree, bool implicitThis)
        {
            EXPRLOCAL expr = NewLocalExpr(thisPointer, tree);
            if (implicitThis)
            {
                // IMPLICITTHIS lets CheckStaticAccess accept static members reached this way and
                // apply the constructor-preamble check.
                expr.Flags |= EXPRFLAG.IMPLICITTHIS;
            }
            return expr;
        }

        private AGGTYPESYM InstantiateNested(SymWithType found, TypeArray typeArgs)
        {
            AGGSYM agg = found.Sym as AGGSYM;
            // found.AggTypeSym supplies the enclosing type's arguments, and typeArgs supplies the
            // nested type's own.
            return SymMgr.GetInstAgg(agg, found.AggTypeSym, typeArgs, null);
        }

        /// <summary>
        /// The left side of a dot in an expression: a value, type or namespace.
        /// </summary>
        private EXPR BindDotLeft(BASENODE node)
        {
            switch (node.Kind)
            {
                case NODEKIND.NAME:
                    // Only a plain simple name can be a Color Color case; when BindColorColor
                    // returns null, the name binds normally.
                    return BindColorColor(node as NAMENODE) ?? BindName(node);
                case NODEKIND.GENERICNAME:
                case NODEKIND.DOT:
                case NODEKIND.PREDEFINEDTYPE:
                    return BindName(node);
            }
            // Any other left side, such as a call or a parenthesized expression, is bound as a
            // value.
            return BindExpr(node);
        }

        /// <summary>
        /// E.I where the simple name E is a local or member whose type is also named E: the type
        /// when I names only static members (or types), else null (E is the value).
        /// </summary>
        private EXPR BindColorColor(NAMENODE node)
        {
            // Applies only when the parent is a dot whose right side is a name. The left name is
            // first bound as a type with errors suppressed, and the flag is restored afterwards.
            NAMENODE right = (node.ParentNode as BINOPNODE)?.Operand2 as NAMENODE;
            bool suppressed = compiler.Controller.SuppressErrors;
            compiler.Controller.SuppressErrors = true;
            AGGTYPESYM type = right == null ? null : compiler.ClsDeclRec.BindName(node, TypeContext, null) as AGGTYPESYM;
            compiler.Controller.SuppressErrors = suppressed;
            LOCVARSYM local = type == null ? null : LookupLocal(node.Name);
            TYPESYM valueType = local != null ? local.TypeSym : null;
            // Without a local, the value's type comes from the first enclosing aggregate that has
            // any member with the name. MemberType returns void rather than null for methods, so
            // the loop stops there too.
            for (AGGSYM agg = parentAgg; type != null && local == null && valueType == null && agg != null; agg = agg.GetOuterAgg())
            {
                MemberSet found = LookupMembers(agg.GetThisType(), node.Name, 0, MemberMask, null);
                valueType = found.Syms.Count > 0 ? MemberType(found.First) : null;
            }
            // The value's type must be the same symbol as the type the name binds to; otherwise
            // this is not a Color Color case and the value reading applies.
            if (valueType != type || type == null)
            {
                return null;
            }
            MemberSet set = LookupMembers(type, right.Name, 0, MemberMask, null);
            // A single instance member named right makes the left side a value; only static
            // members, constants and nested types keep the type reading. An empty set also falls
            // back to the value.
            foreach (SymWithType swt in set.Syms)
            {
                SYM s = swt.Sym;
                if (!(s.IsAGGSYM || s.IsMETHSYM && (s as METHSYM).IsStatic || s.IsMEMBVARSYM && ((s as MEMBVARSYM).IsStatic || (s as MEMBVARSYM).IsConst)
                    || s.IsPROPSYM && (s as PROPSYM).IsStatic || s.IsEVENTSYM && (s as EVENTSYM).IsStatic))
                {
                    return null;
                }
            }
            return set.Syms.Count > 0 ? SymToExpr(type, node) : null;
        }

        /// <summary>
        /// left.name; invoked: the member is called, so a member that cannot be called gives way
        /// to extension methods.
        /// </summary>
        private EXPR BindDotRight(BINOPNODE dot, EXPR left, bool invoked = false)
        {
            NAMENODE nameNode = dot.Operand2 as NAMENODE;
            // An erroneous left side or a non-name right side yields an error expression at the
            // dot.
            if (!left.IsOK || nameNode == null)
            {
                return NewError(dot);
            }
            string name = nameNode.Name;
            TypeArray typeArgs = BindTypeArgs(nameNode);
            int arity = typeArgs.Count;
            // default(T).x on a reference type reads a member of a null value, so the warning is
            // given on the default expression.
            if (dot.Operand1.Kind == NODEKIND.UNOP && (dot.Operand1 as UNOPNODE).Op == OPERATOR.DEFAULT && left.TypeSym.IsReferenceType())
            {
                compiler.Error(dot.Operand1, CSCERRID.WRN_DotOnDefault, new ErrArg(left.TypeSym));
            }
            // Lookup through a type uses no qualifier, and its members get no object.
            if (left.Kind == EXPRKIND.CLASS)
            {
                TYPESYM type = left.TypeSym;
                if (type.IsTYVARSYM)
                {
                    compiler.Error(dot, CSCERRID.ERR_LookupInTypeVariable, new ErrArg(type));
                    return NewError(dot);
                }
                MemberSet set = LookupMembers(type, name, arity, MemberMask, null);
                // As for simple names, with type arguments and no match, an arity-0 method lookup
                // detects a method named with the wrong number of type arguments.
                MemberSet methods = set.Syms.Count == 0 && arity > 0 ? LookupMembers(type, name, 0, SYMBMASK.METHSYM, null) : set;
                if (methods.Syms.Count > 0 && set.Syms.Count == 0)
                {
                    return ReportArity(nameNode, methods.First.Sym as METHSYM);
                }
                // The callback looks up nested types of other arities so ReportOtherArity can name
                // the right one; it returns true when it reported.
                if (set.Syms.Count == 0 && compiler.ClsDeclRec.ReportOtherArity(nameNode, arity, a =>
                    { MemberSet t = LookupMembers(type, name, a.Count, SYMBMASK.AGGSYM, null); return t.Syms.Count > 0 ? (t.First.Sym as AGGSYM).GetThisType() : null; }))
                {
                    return NewError(dot);
                }
                if (set.Syms.Count == 0)
                {
                    return ReportNotFound(nameNode, type, set, name);
                }
                if (set.First.Sym.IsAGGSYM)
                {
                    // A nested type is instantiated with the outer type's arguments from the
                    // lookup plus its own typeArgs.
                    return NewClass(InstantiateNested(set.First, typeArgs), dot);
                }
                return BindMemberSet(dot, set, type, null, typeArgs, false);
            }
            // The left side must be a value here; CheckValue may turn it into an error expression,
            // which is returned unchanged.
            left = CheckValue(left);
            if (!left.IsOK || left.TypeSym.IsERRORSYM)
            {
                return left;
            }
            // These types have no members to look up, so the dot reports a bad unary operator.
            if (left.TypeSym.IsVOIDSYM || left.TypeSym.IsNULLSYM || left.TypeSym.IsANONMETHSYM || left.TypeSym.IsLAMBDAEXPRSYM || left.TypeSym.IsMETHGRPSYM || left.TypeSym.IsPTRSYM)
            {
                compiler.Error(dot, CSCERRID.ERR_BadUnaryOp, new ErrArg("."), new ErrArg(left.TypeSym));
                return NewError(dot);
            }
            // For base.x the qualifier is null, so protected members of the base pass; otherwise
            // the left's type is the protected qualifier.
            MemberSet members = LookupMembers(left.TypeSym, name, arity, MemberMask, IsBase(left) ? null : left.TypeSym);
            // When the member is being called and is a single non-delegate member, it is discarded
            // so that extension methods can be tried. The new set also drops Inaccessible, so this
            // leads to the empty method group below.
            if (invoked && members.Syms.Count > 0 && !members.IsGroup && !members.First.Sym.IsAGGSYM && !MemberType(members.First).IsDelegateType())
            {
                members = new MemberSet();
            }
            if (members.Syms.Count == 0)
            {
                if (members.Inaccessible != null)
                {
                    return ReportNotFound(nameNode, left.TypeSym, members, name);
                }
                // An empty method group keeps the object, name and type arguments with no
                // MethPropSym, leaving the call to be resolved later among extension methods.
                EXPRMEMGRP grp = New<EXPRMEMGRP>(EXPRKIND.MEMGRP, dot, SymMgr.GetMethGrpType());
                grp.Name = name;
                grp.NameNode = nameNode;
                grp.TypeArguments = typeArgs;
                grp.SymKind = SYMKIND.METHSYM;
                grp.ParentTypeSym = left.TypeSym;
                grp.ObjectExpr = left;
                return grp;
            }
            // A nested type cannot be reached through a value.
            if (members.First.Sym.IsAGGSYM)
            {
                compiler.Error(dot, CSCERRID.ERR_BadTypeReference, new ErrArg(name), new ErrArg(members.First.Sym));
                return NewError(dot);
            }
            return BindMemberSet(dot, members, left.TypeSym, left, typeArgs, false);
        }

        private TYPESYM MemberType(SymWithType member)
        {
            SYM sym = member.Sym;
            TYPESYM type = sym.IsMEMBVARSYM ? (sym as MEMBVARSYM).TypeSym : sym.IsPROPSYM ? (sym as PROPSYM).ReturnTypeSym : sym.IsEVENTSYM ? (sym as EVENTSYM).TypeSym : null;
            // Fields, properties and events get their declared type with the enclosing type's
            // arguments substituted from member.AggTypeSym; methods and types give void.
            return type == null ? SymMgr.GetVoid() : SymMgr.SubstType(type, member.AggTypeSym);
        }

        /// <summary>
        /// CS0305 or CS0308: meth was named with a number of type arguments it does not take.
        /// </summary>
        private EXPR ReportArity(BASENODE node, METHSYM meth)
        {
            // ERR_BadArity is used when the method is generic, and ERR_HasNoTypeVars when it takes
            // no type arguments at all.
            int n = TypeArray.Size(meth.TypeVariables);
            compiler.Error(node, n > 0 ? CSCERRID.ERR_BadArity : CSCERRID.ERR_HasNoTypeVars, new ErrArg(meth), new ErrArg(ResNo.CSCSTR_SK_METHOD), new ErrArg(n));
            return NewError(node);
        }

        private EXPR ReportNotFound(BASENODE node, TYPESYM type, MemberSet set, string name)
        {
            // The most specific error wins: a protected-qualifier failure, then plain
            // inaccessibility, then a missing member.
            if (set.ProtectedQualifier != null)
            {
                compiler.Error(node, CSCERRID.ERR_BadProtectedAccess, new ErrArg(set.Inaccessible.Sym), new ErrArg(set.ProtectedQualifier), new ErrArg(parentAgg.GetThisType()));
            }
            else if (set.Inaccessible != null)
            {
                compiler.Error(node, CSCERRID.ERR_BadAccess, new ErrArg(set.Inaccessible.Sym));
            }
            else if (!HasUnresolvedBase(type as AGGTYPESYM))
            {
                compiler.Error(node, CSCERRID.ERR_NoSuchMember, new ErrArg(type), new ErrArg(name));
            }
            return NewError(node);
        }

        /// <summary>
        /// A base from an assembly that is not referenced was reported (CS0012); its members are unknown.
        /// </summary>
        internal static bool HasUnresolvedBase(AGGTYPESYM type)
        {
            // Walks the type and all its base classes; any unresolved one suppresses the
            // missing-member error.
            for (; type != null; type = type.GetBaseClass())
            {
                if (type.GetAggregate().IsUnresolved)
                {
                    return true;
                }
            }
            return false;
        }

        //------------------------------------------------------------
        // Members
        //------------------------------------------------------------

        /// <summary>
        /// The types a member lookup in type searches, most derived first.
        /// </summary>
        private List<AGGTYPESYM> LookupTypes(TYPESYM type)
        {
            // The order here is what makes hiding work: LookupMembers returns at the first
            // non-group member, so entries earlier in the list hide later ones. Kinds not listed
            // give an empty list, and the lookup then finds nothing.
            List<AGGTYPESYM> types = new List<AGGTYPESYM>();
            switch (type.Kind)
            {
                case SYMKIND.NUBSYM:
                    // A nullable is searched as its underlying aggregate type.
                    type = (type as NUBSYM).GetAggTypeSym();
                    goto case SYMKIND.AGGTYPESYM;
                case SYMKIND.AGGTYPESYM:
                    {
                        AGGTYPESYM ats = type as AGGTYPESYM;
                        compiler.EnsureState(ats, AggStateEnum.Prepared);
                        // Classes and structs list themselves and every base class, each brought
                        // to the Prepared state first.
                        for (AGGTYPESYM t = ats; t != null; t = t.GetBaseClass())
                        {
                            compiler.EnsureState(t, AggStateEnum.Prepared);
                            types.Add(t);
                        }
                        // An interface also searches all its base interfaces and then object.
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
                    // An array is searched as System.Array.
                    types.AddRange(LookupTypes(PT(PREDEFTYPE.ARRAY)));
                    break;
                case SYMKIND.TYVARSYM:
                    {
                        TYVARSYM tv = type as TYVARSYM;
                        // A type variable searches its base class constraint chain, then its
                        // interfaces. Object is added only when neither exists, so a type variable
                        // with only interface constraints does not list object.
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
            // Returns an empty set (possibly with Inaccessible set) when nothing accessible
            // matches; callers check Syms.Count.
            MemberSet set = new MemberSet();
            foreach (AGGTYPESYM t in LookupTypes(type))
            {
                // Entries can be null where an interface in a list is not an AGGTYPESYM.
                if (t == null)
                {
                    continue;
                }
                AGGSYM agg = t.GetAggregate();
                bool addedHere = false;
                // Visits every symbol in the aggregate named name whose kind is in mask.
                for (SYM sym = FindMember(name, agg, mask); sym != null; sym = SymMgr.LookupNextSym(sym, mask))
                {
                    // Arity filter: types must match exactly; methods pass at arity 0 (type
                    // arguments may be inferred) and otherwise need that many type parameters;
                    // other kinds pass only at arity 0. For example, F<int> matches void F<T>()
                    // but not a field F.
                    if (sym.IsAGGSYM ? TypeArray.Size((sym as AGGSYM).TypeVariables) != arity
                        : sym.IsMETHSYM ? arity != 0 && TypeArray.Size((sym as METHSYM).TypeVariables) != arity
                        : arity != 0)
                    {
                        continue;
                    }
                    METHPROPSYM mp = sym as METHPROPSYM;
                    // Overrides, accessors, constructors and methods with a PartialMethodImplSym
                    // are skipped, so each virtual member appears once, at its declaration.
                    if (mp != null && (mp.IsOverride || sym.IsMETHSYM && ((sym as METHSYM).IsAnyAccessor || (sym as METHSYM).IsCtor || (sym as METHSYM).PartialMethodImplSym != null)))
                    {
                        continue;
                    }
                    // Bogus non-method members are dropped, while bogus methods stay in the group.
                    if (compiler.CheckBogus(sym) && !sym.IsMETHSYM)
                    {
                        continue;
                    }
                    if (!CheckAccess(sym, t, qualifier))
                    {
                        // Only the first inaccessible member is recorded. ProtectedQualifier is
                        // set when the member passes without the qualifier, which marks a
                        // protected-through-wrong-type failure.
                        if (set.Inaccessible == null)
                        {
                            set.Inaccessible = new SymWithType(sym, t);
                            set.ProtectedQualifier = qualifier != null && CheckAccess(sym, t, null) ? qualifier : null;
                        }
                        continue;
                    }
                    bool isGroup = sym.IsMETHSYM || sym.IsPROPSYM && (sym as PROPSYM).IsIndexer;
                    // A non-group member found earlier, or a non-group here after a group, ends
                    // the search. If nothing was added from this type, the earlier, more derived
                    // members hide this one and the set is returned. If something was added from
                    // this same type, the later one is skipped.
                    if (set.Syms.Count > 0 && (!set.IsGroup || !isGroup))
                    {
                        if (!addedHere)
                        {
                            return set;
                        }
                        continue;
                    }
                    // A method or indexer with the same signature as one already collected from a
                    // more derived type is hidden.
                    if (set.Syms.Count > 0 && HiddenBySignature(set, mp, t))
                    {
                        continue;
                    }
                    // Methods and properties are stored as MethPropWithInst, which BindProperty
                    // relies on when it casts First.
                    set.Syms.Add(sym.IsMETHSYM || sym.IsPROPSYM ? new MethPropWithInst(mp, t, null) : new SymWithType(sym, t));
                    addedHere = true;
                    // A field, property, event or type returns at once, so it is always alone in
                    // the set.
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
            // Parameter types are compared after substituting each type's arguments, so members of
            // generic bases compare in terms of the derived instantiation.
            TypeArray ps = SymMgr.SubstTypeArray(mp.ParameterTypes, t);
            foreach (SymWithType s in set.Syms)
            {
                METHPROPSYM other = s.Sym as METHPROPSYM;
                // A match needs a different declaring type, the same kind, the same number of
                // method type parameters and equal substituted parameter types. For interfaces,
                // the earlier type must inherit t, so members from unrelated interfaces both stay.
                if (s.AggTypeSym != t && other.Kind == mp.Kind && (!t.IsInterfaceType() || s.AggTypeSym.GetIfacesAll().List.Contains(t))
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
            // A group is returned unresolved, carrying its first member, the object and the type
            // arguments; choosing the overload happens elsewhere.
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
            // Constants count as static, so they may be reached through the type or an implicit
            // this.
            bool isStatic = sym.IsMEMBVARSYM ? (sym as MEMBVARSYM).IsStatic || (sym as MEMBVARSYM).IsConst
                : sym.IsPROPSYM ? (sym as PROPSYM).IsStatic : sym.IsEVENTSYM && (sym as EVENTSYM).IsStatic;
            obj = CheckStaticAccess(tree, sym, obj, isStatic, fromOuter);
            if (obj != null && !obj.IsOK)
            {
                return obj;
            }
            // Nested types are handled by the callers before this point, so any other kind falls
            // through to an error expression.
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
                // A static member reached through an explicit object is an error. An implicit this
                // is simply dropped, and null is returned as the object.
                if (obj != null && !implicitThis)
                {
                    compiler.Error(tree, CSCERRID.ERR_ObjectProhibited, new ErrArg(sym));
                    return NewError(tree);
                }
                return null;
            }
            if (obj == null)
            {
                // An instance member with no object reports ERR_WrongNestedThis when found in an
                // outer type. Inside a field initializer of an instance context it reports
                // ERR_FieldInitRefNonstatic, and otherwise ERR_ObjectRequired.
                if (fromOuter)
                {
                    compiler.Error(tree, CSCERRID.ERR_WrongNestedThis, new ErrArg(sym.ParentSym), new ErrArg(parentAgg));
                }
                else
                {
                    compiler.Error(tree, inFieldInit && methSym != null && !methSym.IsStatic ? CSCERRID.ERR_FieldInitRefNonstatic : CSCERRID.ERR_ObjectRequired, new ErrArg(sym));
                }
                return NewError(tree);
            }
            // In a constructor preamble an implicit this is reported, yet the object is still
            // returned so binding continues.
            if (inCtorPreamble && implicitThis)
            {
                compiler.Error(tree, CSCERRID.ERR_ObjectRequired, new ErrArg(sym));
            }
            else if (implicitThis)
            {
                // Using an implicit this inside an anonymous function captures the this pointer.
                CheckCapture(thisPointer, tree);
            }
            return obj;
        }

        //------------------------------------------------------------
        // Accessibility
        //------------------------------------------------------------

        /// <summary>
        /// Whether sym, found in type, is accessible from the code being bound; qualifier is the
        /// type of the object an instance member is reached through.
        /// </summary>
        private bool CheckAccess(SYM sym, AGGTYPESYM type, TYPESYM qualifier)
        {
            // Access is judged against the aggregate the member was found in.
            AGGSYM owner = type.GetAggregate();
            switch (sym.Access)
            {
                case ACCESS.PUBLIC:
                // UNKNOWN access is treated like public.
                case ACCESS.UNKNOWN:
                    return true;
                case ACCESS.PRIVATE:
                    return IsInside(owner);
                case ACCESS.INTERNAL:
                    // Internal members are visible when declared in source, when their assembly
                    // grants InternalsVisibleTo to the primary assembly, or from inside the owner.
                    return owner.IsSource || owner.InternalsVisibleTo(UAIDConstants.Primary) || IsInside(owner);
                case ACCESS.INTERNALPROTECTED:
                    if (owner.IsSource || owner.InternalsVisibleTo(UAIDConstants.Primary))
                    {
                        return true;
                    }
                    // When the internal part fails, internal protected falls through to the
                    // protected rules.
                    goto case ACCESS.PROTECTED;
                case ACCESS.PROTECTED:
                    // Protected access needs some aggregate enclosing the current code, checked
                    // outward, to derive from owner.
                    for (AGGSYM agg = parentAgg; agg != null; agg = agg.GetOuterAgg())
                    {
                        if (compiler.IsBaseAggregate(agg, owner))
                        {
                            bool isStatic = sym.IsAGGSYM || sym is METHPROPSYM && (sym as METHPROPSYM).IsStatic
                                || sym.IsMEMBVARSYM && ((sym as MEMBVARSYM).IsStatic || (sym as MEMBVARSYM).IsConst)
                                || sym.IsEVENTSYM && (sym as EVENTSYM).IsStatic || sym.IsMETHSYM && (sym as METHSYM).IsCtor;
                            // Static members, nested types and constructors need no qualifier
                            // check. Neither does an access with no qualifier (base or type
                            // access), nor one through a type variable.
                            if (isStatic || qualifier == null || qualifier.IsTYVARSYM)
                            {
                                return true;
                            }
                            AGGSYM qagg = qualifier.GetNakedAgg(false);
                            // An instance member must be reached through the enclosing aggregate
                            // or a type derived from it. For example, inside D : B, the protected
                            // B.x is accessible through a D but not through a B.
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
            // True when the current aggregate or any aggregate enclosing it is owner, so nested
            // types see their outer types' private members.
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
