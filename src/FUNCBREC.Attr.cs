/*
 * Binds attribute usage. BindAttributeType resolves the class an attribute names. BindAttribute
 * binds the positional arguments into a constructor call and the named arguments into assignments,
 * checking that every value is a constant, a typeof, a one-dimensional array of them, or one of
 * these boxed. Both switch the binder into the declaration's context with SetDeclContext and
 * restore the saved field context in a finally block, so the caller's state survives errors and
 * early returns. The rest builds the compiler-synthesized predefined attributes: a constructor
 * call chosen by overload resolution among the attribute's instance constructors, plus constant or
 * named-property arguments for security, runtime compatibility, compilation relaxations and
 * debugging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Pelnorex
{
    // Attributes: the constructor call and named arguments of user attributes, the synthesized
    // predefined attributes, and type binding in a declaration context.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Points the binder at the symbol whose attributes are being bound. A declaration becomes
        /// parentDecl, an aggregate declaration also sets parentAgg, and a method sets methSym
        /// (null for anything else). inFieldInit is always set.
        /// </summary>
        private void SetDeclContext(SYM context)
        {
            SetFieldContext(context);
            if (context is DECLSYM)
            {
                parentDecl = context as DECLSYM;
                parentAgg = context is AGGDECLSYM ? (context as AGGDECLSYM).AggSym : null;
            }
            methSym = context as METHSYM;
            inFieldInit = true;
        }

        /// <summary>
        /// The attribute class an attribute names: name or name + "Attribute", which must derive
        /// from System.Attribute. Returns null after reporting an error.
        /// </summary>
        internal AGGTYPESYM BindAttributeType(ATTRNODE attr, SYM context)
        {
            // Saved before the context switch and restored in finally, so every return path leaves
            // the binder as it was.
            FieldContext saved = SaveContext();
            try
            {
                SetDeclContext(context);
                BASENODE name = attr.NameNode;
                EXPR found = null;
                NAMENODE last = name.Kind == NODEKIND.DOT ? (name as BINOPNODE).Operand2 as NAMENODE : name as NAMENODE;
                // Unless the attribute is verbatim or its last name already ends in Attribute, the
                // suffixed name is tried first. The node's name is changed in place to name +
                // "Attribute", bound, and then set back. For [Obsolete] this looks up
                // ObsoleteAttribute first.
                if (last != null && !attr.Verbatim && !last.Name.EndsWith("Attribute", StringComparison.Ordinal))
                {
                    string plain = last.Name;
                    last.Name = plain + "Attribute";
                    bool suppressed = compiler.Controller.SuppressErrors;
                    // Errors are suppressed around the trial lookup, so a missing suffixed class
                    // reports nothing. The previous setting is put back right after.
                    compiler.Controller.SuppressErrors = true;
                    found = SymToExpr(compiler.ClsDeclRec.BindName(name, TypeContext, null), name);
                    compiler.Controller.SuppressErrors = suppressed;
                    // The node must get its plain name back before anything else, because the same
                    // node is bound again below under its plain name.
                    last.Name = plain;
                    // A suffixed result that is not a class is discarded, leaving the plain name
                    // to decide alone.
                    if (found.Kind != EXPRKIND.CLASS)
                    {
                        found = null;
                    }
                    compiler.Controller.SuppressErrors = true;
                    // The plain name is also bound silently, but only when the suffixed name found
                    // a class. When both results are classes deriving from System.Attribute, the
                    // attribute is ambiguous: an error is reported and null is returned.
                    EXPR other = found == null ? null : SymToExpr(compiler.ClsDeclRec.BindName(name, TypeContext, null), name);
                    compiler.Controller.SuppressErrors = suppressed;
                    if (other != null && other.Kind == EXPRKIND.CLASS && compiler.IsBaseType(other.TypeSym, PT(PREDEFTYPE.ATTRIBUTE)) && compiler.IsBaseType(found.TypeSym, PT(PREDEFTYPE.ATTRIBUTE)))
                    {
                        compiler.Error(name, CSCERRID.ERR_AmbigousAttribute, new ErrArg(plain), new ErrArg(other.TypeSym), new ErrArg(found.TypeSym));
                        return null;
                    }
                }
                // True when the suffixed class was chosen. Only that case gets the obsolete check
                // at the end.
                bool suffixed = found != null; // the lookup of the plain name checks obsolete itself
                // Without a suffixed class, the plain name is bound with errors reported normally.
                found = found ?? SymToExpr(compiler.ClsDeclRec.BindName(name, TypeContext, null), name);
                // When the name is not a class, null is returned with no further error from this
                // method.
                if (found.Kind != EXPRKIND.CLASS)
                {
                    return null;
                }
                AGGTYPESYM type = found.TypeSym as AGGTYPESYM;
                // The class must be an aggregate type deriving from System.Attribute and must not
                // be abstract. Each failure reports its own error and returns null.
                if (type == null || !compiler.IsBaseType(type, PT(PREDEFTYPE.ATTRIBUTE)))
                {
                    compiler.Error(name, CSCERRID.ERR_NotAnAttributeClass, new ErrArg(found.TypeSym));
                    return null;
                }
                if (type.GetAggregate().IsAbstract)
                {
                    compiler.Error(name, CSCERRID.ERR_AbstractAttributeClass, new ErrArg(type));
                    return null;
                }
                if (suffixed)
                {
                    CheckObsolete(name, type.GetAggregate());
                }
                return type;
            }
            finally
            {
                RestoreContext(saved);
            }
        }

        /// <summary>
        /// An attribute argument; an anonymous function is not allowed there.
        /// </summary>
        private EXPR BindAttributeValue(BASENODE node)
        {
            EXPR value = BindRValue(node);
            // Anonymous methods and lambdas are rejected right after binding. Every other value
            // passes here and is checked for constant form later.
            if (value.Kind == EXPRKIND.ANONMETH || value.Kind == EXPRKIND.LAMBDAEXPR)
            {
                compiler.Error(node, CSCERRID.ERR_AnonMethNotAllowed);
                return NewError(node);
            }
            return value;
        }

        /// <summary>
        /// Binds the arguments of attribute attr of class type in the context of context: returns
        /// the constructor call (an EXPRCALL whose arguments are constants, typeofs, arrays of them,
        /// or such a value boxed for an object parameter), and as namedArgs a LIST of ASSG nodes
        /// whose targets are EXPRFIELD or EXPRPROP without object. Null after an error.
        /// </summary>
        internal EXPR BindAttribute(ATTRNODE attr, AGGTYPESYM type, SYM context, out EXPR namedArgs)
        {
            // namedArgs stays null on every failure path before the constructor call is checked.
            namedArgs = null;
            FieldContext saved = SaveContext();
            try
            {
                SetDeclContext(context);
                List<EXPR> args = new List<EXPR>();
                List<EXPR> named = new List<EXPR>();
                bool ok = true;
                // Each argument node is either a plain expression, taken as positional, or an
                // ATTRNODE whose ArgumentsNode is its value. When that ATTRNODE has a NameNode, it
                // is a named argument.
                foreach (BASENODE argNode in Items(attr.ArgumentsNode))
                {
                    ATTRNODE arg = argNode as ATTRNODE;
                    BASENODE valueNode = arg == null ? argNode : arg.ArgumentsNode;
                    if (arg != null && arg.NameNode != null)
                    {
                        EXPR assg = BindNamedAttributeArg(arg.NameNode as NAMENODE, valueNode, type, named);
                        ok &= assg != null;
                        if (assg != null)
                        {
                            named.Add(assg);
                        }
                        continue;
                    }
                    // A positional argument after a named one is reported but still bound, so
                    // errors inside it are reported too. ok stays false.
                    if (named.Count > 0)
                    {
                        compiler.Error(argNode, CSCERRID.ERR_NamedArgumentExpected);
                        ok = false;
                    }
                    EXPR value = BindAttributeValue(valueNode);
                    ok &= value.IsOK;
                    args.Add(value);
                }
                // Any failure so far stops before the constructor is resolved, so no constructor
                // error is added on top.
                if (!ok)
                {
                    return null;
                }
                // The arguments are checked as they appear in the bound call, not as written. That
                // is where a value boxed for an object parameter shows up as a cast.
                EXPR call = BindNewObject(attr, type, args);
                if (!call.IsOK)
                {
                    return null;
                }
                foreach (EXPR a in ListToArray((call as EXPRCALL).ArgumentsExpr))
                {
                    ok &= CheckAttributeArg(a);
                }
                // Named arguments are handed back even when a positional argument fails its check,
                // but the returned call is then null.
                namedArgs = MakeList(named);
                return ok ? call : null;
            }
            finally
            {
                RestoreContext(saved);
            }
        }

        /// <summary>
        /// Binds name = value for a named argument against attribute class type, returning the
        /// assignment or null after one error. previous holds the assignments already bound and is
        /// used to reject a repeated name.
        /// </summary>
        private EXPR BindNamedAttributeArg(NAMENODE name, BASENODE valueNode, AGGTYPESYM type, List<EXPR> previous)
        {
            foreach (EXPR p in previous)
            {
                // The target of each earlier assignment gives the member symbol whose name is
                // compared.
                SymWithType swt = (p as EXPRBINOP).Operand1.GetSymWithType();
                if (swt != null && swt.Sym.Name == name.Name)
                {
                    compiler.Error(name, CSCERRID.ERR_DuplicateNamedAttributeArgument, new ErrArg(name.Name));
                    return null;
                }
            }
            // Looks up both fields and properties of that name in type. Only the first result is
            // considered.
            MemberSet set = LookupMembers(type, name.Name, 0, SYMBMASK.MEMBVARSYM | SYMBMASK.PROPSYM, null);
            SYM sym = set.First == null ? null : set.First.Sym;
            EXPR target = null;
            if (sym != null && sym.Access == ACCESS.PUBLIC)
            {
                MEMBVARSYM field = sym as MEMBVARSYM;
                PROPSYM prop = sym as PROPSYM;
                // A field qualifies when it is public, instance, not read-only and not const. Its
                // type is substituted with the type arguments of the class it was found in, and
                // the field is marked as assigned.
                if (field != null && !field.IsStatic && !field.IsReadOnly && !field.IsConst)
                {
                    target = New<EXPRFIELD>(EXPRKIND.FIELD, name, SymMgr.SubstType(field.TypeSym, set.First.AggTypeSym));
                    (target as EXPRFIELD).FieldWithType = new FieldWithType(field, set.First.AggTypeSym);
                    field.IsAssigned = true;
                }
                else if (prop != null && !prop.IsStatic && !prop.IsIndexer && prop.SetMethodSym != null && prop.GetMethodSym != null
                    && prop.SetMethodSym.Access == ACCESS.PUBLIC && prop.GetMethodSym.Access == ACCESS.PUBLIC)
                {
                    // A property qualifies when it is public, instance, not an indexer, and has
                    // both a getter and a setter, both public.
                    target = BindProperty(name, set.First as MethPropWithInst, null, null);
                }
            }
            // When nothing was found but an inaccessible member exists, that member's access error
            // is reported.
            if (target == null && sym == null && set.Inaccessible != null)
            {
                compiler.Error(name, CSCERRID.ERR_BadAccess, new ErrArg(set.Inaccessible.Sym));
                return null;
            }
            // When no member exists at all, NoSuchMember names the class and the name. A member
            // that fails the rules above gives BadNamedAttributeArgument.
            if (target == null)
            {
                compiler.Error(name, sym == null ? CSCERRID.ERR_NoSuchMember : CSCERRID.ERR_BadNamedAttributeArgument,
                    sym == null ? new ErrArg[] { new ErrArg(type), new ErrArg(name.Name) } : new ErrArg[] { new ErrArg(name.Name) });
                return null;
            }
            // The member's type must itself be a valid attribute parameter type. This is checked
            // before the value is bound.
            if (!IsAttributeParamType(target.TypeSym))
            {
                compiler.Error(name, CSCERRID.ERR_BadNamedAttributeArgumentType, new ErrArg(name.Name));
                return null;
            }
            EXPR value = BindAttributeValue(valueNode);
            // The value is converted to the member's type first, so the constant-form check sees
            // the converted value.
            value = value.IsOK ? MustConvert(value, target.TypeSym, valueNode) : value;
            if (!value.IsOK || !CheckAttributeArg(value))
            {
                return null;
            }
            EXPR assg = Assign(target, value);
            assg.TreeNode = name;
            return assg;
        }

        /// <summary>
        /// The simple types but decimal, string, object, Type, enums and one-dimensional arrays of them.
        /// </summary>
        private static bool IsAttributeParamType(TYPESYM type)
        {
            // Arrays qualify only at rank 1 with a non-array element type that qualifies itself,
            // so int[] does but int[][] and int[,] do not.
            ARRAYSYM array = type as ARRAYSYM;
            if (array != null)
            {
                return array.Rank == 1 && !array.ElementTypeSym.IsARRAYSYM && IsAttributeParamType(array.ElementTypeSym);
            }
            // A type that is not a predefined aggregate is mapped to DECIMAL, which the value
            // tests below reject, so only the enum test can accept it. Predefined types with a
            // value at most ULONG qualify, except DECIMAL, as do object, string and Type.
            PREDEFTYPE pt = type.IsAGGTYPESYM && (type as AGGTYPESYM).IsPredefined() ? type.GetPredefType() : PREDEFTYPE.DECIMAL;
            return type.IsEnumType() || (pt <= PREDEFTYPE.ULONG && pt != PREDEFTYPE.DECIMAL) || pt == PREDEFTYPE.OBJECT || pt == PREDEFTYPE.STRING || pt == PREDEFTYPE.TYPE;
        }

        /// <summary>
        /// True when a type mentions a type variable that has a parent symbol: directly, as an
        /// array element, under a nullable, or in any type argument of an aggregate, searched
        /// recursively.
        /// </summary>
        private static bool UsesTypeVars(TYPESYM type)
        {
            AGGTYPESYM ats = type as AGGTYPESYM;
            return type.IsTYVARSYM ? type.ParentSym != null : type is ARRAYSYM ? UsesTypeVars((type as ARRAYSYM).ElementTypeSym)
                : type.IsNUBSYM ? UsesTypeVars(type.StripNubs()) : ats != null && ats.AllTypeArguments.List.Exists(UsesTypeVars);
        }

        /// <summary>
        /// An attribute argument must be a constant, a typeof, a one-dimensional array of them, or
        /// one of these boxed to object.
        /// </summary>
        private bool CheckAttributeArg(EXPR arg)
        {
            // Kinds not listed here, and listed kinds that fail their test, fall through to the
            // error at the end.
            switch (arg.Kind)
            {
                case EXPRKIND.CONSTANT:
                    // A constant must be of an attribute parameter type other than decimal.
                    if (!arg.TypeSym.IsPredefType(PREDEFTYPE.DECIMAL) && IsAttributeParamType(arg.TypeSym))
                    {
                        return true;
                    }
                    break;
                case EXPRKIND.TYPEOF:
                    // A typeof of a type built from type variables, such as List<T>, is rejected
                    // with its own error.
                    if (UsesTypeVars((arg as EXPRTYPEOF).SourceTypeSym))
                    {
                        compiler.Error(arg.TreeNode, CSCERRID.ERR_AttrArgWithTypeVars, new ErrArg((arg as EXPRTYPEOF).SourceTypeSym));
                        return false;
                    }
                    return true;
                case EXPRKIND.CAST:
                    // A cast counts only when it boxes or yields a reference type, and then its
                    // operand must qualify, so (object)1 passes.
                    if ((arg.Flags & EXPRFLAG.BOX) != 0 || arg.TypeSym.IsReferenceType())
                    {
                        return CheckAttributeArg((arg as EXPRCAST).Operand);
                    }
                    break;
                case EXPRKIND.ARRINIT:
                    // A rank-1 array initializer passes when every element does. All elements are
                    // checked, so each bad one is reported.
                    if ((arg.TypeSym as ARRAYSYM).Rank == 1)
                    {
                        bool ok = true;
                        foreach (EXPR e in ListToArray((arg as EXPRARRINIT).ArgumentsExpr))
                        {
                            ok &= CheckAttributeArg(e);
                        }
                        return ok;
                    }
                    break;
                case EXPRKIND.NEWARRAY:
                    // Without an initializer only an empty array has constant contents.
                    if (arg.AsBIN.Operand1.IsZero(false))
                    {
                        return true;
                    }
                    break;
            }
            // The error is reported only for expressions that bound correctly, so an error
            // expression does not get a second error.
            if (arg.IsOK)
            {
                compiler.Error(arg.TreeNode, CSCERRID.ERR_BadAttributeParam);
            }
            return false;
        }

        //------------------------------------------------------------
        // Synthesized predefined attributes
        //------------------------------------------------------------

        /// <summary>
        /// The constructor call of predefined attribute pt with the constant arguments args (a
        /// LIST, a single expression or null); null when the type or constructor is missing.
        /// </summary>
        internal EXPR BindSimplePredefinedAttribute(PREDEFTYPE pt, EXPR args = null)
        {
            AGGTYPESYM type = compiler.GetOptPredefType(pt, true);
            if (type == null)
            {
                return null;
            }
            // args is flattened to a list. Per the summary, a single expression or null is also
            // accepted.
            List<EXPR> list = ListToArray(args);
            compiler.EnsureState(type, AggStateEnum.Prepared);
            List<SymWithType> ctors = new List<SymWithType>();
            // Candidates are the instance constructors of the type, each with its parameter types
            // prepared first, instantiated with the attribute type. Overload resolution then picks
            // among them for the argument list, and a null result means none fits.
            for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), type.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                if (!(sym as METHSYM).IsStatic)
                {
                    for (int i = 0; i < TypeArray.Size((sym as METHSYM).ParameterTypes); ++i)
                    {
                        compiler.EnsureState((sym as METHSYM).ParameterTypes[i], AggStateEnum.Prepared);
                    }
                    ctors.Add(new MethPropWithInst(sym as METHSYM, type, null));
                }
            }
            METHLIST best = ResolveOverload(null, ctors, list, BSYMMGR.EmptyTypeArray, type.Name, false);
            if (best == null)
            {
                return null;
            }
            EXPR call = BuildCall(null, best, null, list, false);
            // Marked as an object creation and typed as the attribute class, the same way as the
            // anonymous object's constructor call.
            call.Flags |= EXPRFLAG.NEWOBJCALL;
            call.TypeSym = type;
            return call;
        }

        /// <summary>
        /// SecurityAction.RequestMinimum, the argument of the SkipVerification permission.
        /// </summary>
        internal EXPR BindSkipVerifyArgs()
        {
            // Null when the SecurityAction type is missing. Otherwise RequestMinimum is converted
            // to the enum's underlying type and returned as a constant of the enum type.
            AGGTYPESYM action = compiler.GetOptPredefType(PREDEFTYPE.SECURITYACTION, true);
            if (action != null) compiler.EnsureState(action, AggStateEnum.Prepared);
            return action == null ? null : NewConst(action, ConvertConstValue((int)System.Security.Permissions.SecurityAction.RequestMinimum, action.UnderlyingType(), false), null);
        }

        internal EXPR BindSkipVerifyNamedArgs()
        {
            // The assignment SkipVerification = true on the security permission attribute, or null
            // when its type or property is missing.
            return NamedPredefArg(PREDEFTYPE.SECURITYPERMATTRIBUTE, "SkipVerification", NewBool(true, null));
        }

        internal EXPR BindRuntimeCompatibilityAttributeNamedArgs()
        {
            // The assignment WrapNonExceptionThrows = true on the runtime compatibility attribute,
            // or null when its type or property is missing.
            return NamedPredefArg(PREDEFTYPE.RUNTIMECOMPATIBILITY, compiler.NameManager.GetPredefinedName(PREDEFNAME.WRAPNONEXCEPTIONTHROWS), NewBool(true, null));
        }

        /// <summary>
        /// CompilationRelaxations.NoStringInterning.
        /// </summary>
        internal EXPR BindCompilationRelaxationsAttributeArgs()
        {
            // A plain int constant holding NoStringInterning's value, not a constant of the enum
            // type.
            return NewInt((int)System.Runtime.CompilerServices.CompilationRelaxations.NoStringInterning, null);
        }

        /// <summary>
        /// The DebuggingModes argument of the Debuggable attribute, from /debug and /optimize.
        /// </summary>
        internal EXPR BindDebuggableArgs()
        {
            AGGTYPESYM type = compiler.GetOptPredefType(PREDEFTYPE.DEBUGGABLEATTRIBUTE, true);
            if (type == null)
            {
                return null;
            }
            compiler.EnsureState(type, AggStateEnum.Prepared);
            // Uses the first constructor whose only parameter is an enum, and builds the modes as
            // a constant of that enum.
            for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), type.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM ctor = sym as METHSYM;
                if (TypeArray.Size(ctor.ParameterTypes) == 1 && ctor.ParameterTypes[0].IsEnumType())
                {
                    compiler.EnsureState(ctor.ParameterTypes[0], AggStateEnum.Prepared);
                    // IgnoreSymbolStoreSequencePoints is always set. Default is added when debug
                    // info is generated, and DisableOptimizations when not optimizing. For
                    // example, debug info without optimization sets all three flags.
                    int modes = (int)DebuggableAttribute.DebuggingModes.IgnoreSymbolStoreSequencePoints
                        | (compiler.OptionManager.GenerateDebugInfo ? (int)DebuggableAttribute.DebuggingModes.Default : 0)
                        | (compiler.OptionManager.Optimize ? 0 : (int)DebuggableAttribute.DebuggingModes.DisableOptimizations);
                    return NewConst(ctor.ParameterTypes[0], ConvertConstValue(modes, ctor.ParameterTypes[0].UnderlyingType(), false), null);
                }
            }
            // Null when no constructor takes a single enum parameter.
            return null;
        }

        /// <summary>
        /// Builds the assignment name = value to a property of predefined attribute pt, bound
        /// without an object, for the synthesized named arguments. Returns null when the type is
        /// missing or has no property of that name.
        /// </summary>
        private EXPR NamedPredefArg(PREDEFTYPE pt, string name, EXPR value)
        {
            AGGTYPESYM type = compiler.GetOptPredefType(pt, true);
            if (type == null)
            {
                return null;
            }
            MemberSet set = LookupMembers(type, name, 0, SYMBMASK.PROPSYM, null);
            if (set.Syms.Count == 0)
            {
                return null;
            }
            return Assign(BindProperty(null, set.First as MethPropWithInst, null, null), value);
        }
    }
}
