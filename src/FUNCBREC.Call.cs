/*
 * Picks the method or property of a candidate set that an argument list binds to, and turns the
 * arguments into what the chosen member takes. ResolveOverload drives the search. For each
 * candidate it fixes the method type arguments (written ones, or ones from InferTypeArgs) and
 * substitutes them into the parameter types. It then tries the normal form and the params-expanded
 * form, and compares the survivors with Better, which rests on BetterConversion and MoreSpecific.
 * When nothing applies, ReportAnonArgErrors and then ReportBadArgs give the errors; ConvertArgs
 * takes the chosen METHLIST. Inference collects candidate types per type variable in bound lists
 * through InferFrom and settles them with FixBounds; the shared field inferMeth, set by
 * InferTypeArgs, tells InferFrom whose type variables to bind.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Overload resolution: applicability (ref/out, params in expanded form), type argument
    // inference, the better function member, argument conversion.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Chooses the best applicable candidate for args; reports (when report is set) and returns
        /// null when there is none or it is ambiguous.
        /// </summary>
        private METHLIST ResolveOverload(BASENODE tree, List<SymWithType> cands, List<EXPR> args, TypeArray typeArgs, string name, bool report)
        {
            // Candidates that survive, each with its substituted parameter types and whether it
            // matched only in expanded form.
            List<METHLIST> applicable = new List<METHLIST>();
            // Set when inference failed for a candidate whose argument count fits, so
            // ReportBadArgs gives the inference error instead of an argument error.
            bool inferenceFailed = false;
            foreach (SymWithType swt in cands)
            {
                // Only methods and properties take part; any other symbol in cands is skipped
                // without an error.
                METHPROPSYM mp = swt.Sym as METHPROPSYM;
                if (mp == null)
                {
                    continue;
                }
                METHSYM meth = mp as METHSYM;
                // Only a METHSYM can be generic here; properties and indexers count as arity 0.
                int arity = meth == null ? 0 : TypeArray.Size(meth.TypeVariables);
                TypeArray methArgs = BSYMMGR.EmptyTypeArray;
                if (arity > 0)
                {
                    if (TypeArray.Size(typeArgs) == arity)
                    {
                        methArgs = typeArgs;
                    }
                    else if (TypeArray.Size(typeArgs) == 0)
                    {
                        // No type arguments were written, so they come from the argument types; a
                        // null result drops the candidate.
                        methArgs = InferTypeArgs(meth, swt.AggTypeSym, args);
                        if (methArgs == null)
                        {
                            // A failure counts only when the candidate's argument count fits
                            // directly or in expanded form, since a candidate with the wrong count
                            // would fail anyway.
                            inferenceFailed |= meth.ParameterTypes.Count == args.Count || ExpandParams(meth, meth.ParameterTypes, args.Count) != null;
                            continue;
                        }
                    }
                    else
                    {
                        // Written type arguments whose count differs from the method's arity rule
                        // the candidate out.
                        continue;
                    }
                }
                else if (TypeArray.Size(typeArgs) > 0)
                {
                    // A non-generic member given type arguments is no candidate.
                    continue;
                }
                // Both the class's type arguments and methArgs are substituted, so for M<T>(T x)
                // in C<U> with U = int and T = string, ps becomes (string).
                TypeArray ps = SymMgr.SubstTypeArray(mp.ParameterTypes, swt.AggTypeSym.AllTypeArguments, methArgs);
                // Only generic candidates are checked: a type argument that breaks a constraint
                // inside any parameter type drops the candidate silently instead of giving an
                // error.
                if (arity > 0 && !ps.List.TrueForAll(ConstraintsHold))
                {
                    continue;
                }
                METHLIST entry = new METHLIST();
                entry.MethPropWithInst.Set(mp, swt.AggTypeSym, methArgs);
                // The normal form is tried first; a candidate that applies in it is never added
                // again in expanded form.
                if (IsApplicable(args, ps))
                {
                    entry.ParameterTypes = ps;
                    applicable.Add(entry);
                    continue;
                }
                // Expanded form: M(int a, params string[] b) with three arguments is tried as
                // (int, string, string).
                TypeArray expanded = ExpandParams(mp, ps, args.Count);
                if (expanded != null && IsApplicable(args, expanded))
                {
                    entry.ParameterTypes = expanded;
                    entry.IsExpanded = true;
                    applicable.Add(entry);
                }
            }
            if (applicable.Count == 0)
            {
                if (report)
                {
                    // Errors from anonymous function bodies come first; only when none were
                    // reported does the general argument error follow.
                    if (!ReportAnonArgErrors(cands, args, typeArgs))
                    {
                        ReportBadArgs(tree, cands, args, name, inferenceFailed);
                    }
                }
                // Null is returned whether or not errors were reported, so the result alone does
                // not tell an empty set from an ambiguous one.
                return null;
            }
            // The declaring aggregate of a candidate, used to compare where two candidates come
            // from.
            Func<METHLIST, AGGSYM> owner = m => m.MethPropWithInst.AggTypeSym.GetAggregate();
            // Drops each candidate m for which another applicable candidate o, itself not an
            // override, sits in a different aggregate related to m's by
            // compiler.IsBaseAggregate(owner(o), owner(m)); candidates of one and the same
            // aggregate never remove each other.
            applicable.RemoveAll(m => applicable.Exists(o => owner(o) != owner(m) && !(o.MethPropWithInst.Sym as METHPROPSYM).IsOverride && compiler.IsBaseAggregate(owner(o), owner(m))));
            // One pass keeps the running winner; the loop after it then checks that this winner
            // beats every other candidate.
            METHLIST best = applicable[0];
            for (int i = 1; i < applicable.Count; i++)
            {
                if (Better(applicable[i], best, args))
                {
                    best = applicable[i];
                }
            }
            foreach (METHLIST other in applicable)
            {
                // If best is not strictly better than some other candidate, there is no winner:
                // M(int, long) and M(long, int) called with (1, 1) are each better at one argument
                // and worse at the other.
                if (other != best && !Better(best, other, args))
                {
                    if (report)
                    {
                        // The error names best and the first candidate it fails to beat.
                        compiler.Error(tree, CSCERRID.ERR_AmbigCall, new ErrArg(best.MethPropWithInst.Sym), new ErrArg(other.MethPropWithInst.Sym));
                    }
                    return null;
                }
            }
            return best;
        }

        /// <summary>
        /// Whether the constructed types of type satisfy their constraints: a generic method whose
        /// parameter list, with its type arguments, holds one that does not is no candidate.
        /// </summary>
        private bool ConstraintsHold(TYPESYM type)
        {
            // Arrays, ref/out types and pointers are peeled to their element types through
            // ParentSym, so only the innermost type is checked.
            while (type.IsARRAYSYM || type.IsPARAMMODSYM || type.IsPTRSYM)
            {
                type = type.ParentSym as TYPESYM;
            }
            // A nullable type needs a non-nullable value type underneath, so a substituted T? with
            // T = int? fails.
            if (type.IsNUBSYM)
            {
                return (type as NUBSYM).BaseTypeSym.IsNonNullableValueType();
            }
            AGGTYPESYM ats = type as AGGTYPESYM;
            // Non-generic aggregates and non-aggregate types such as type variables have nothing
            // to check.
            if (ats == null || TypeArray.Size(ats.AllTypeArguments) == 0)
            {
                return true;
            }
            AGGSYM agg = ats.GetAggregate();
            // The aggregate must reach the Bounds state before CheckConstraints reads its type
            // variables' constraints.
            compiler.EnsureState(agg, AggStateEnum.Bounds);
            bool suppressed = compiler.Controller.SuppressErrors;
            // Errors are switched off so a failed constraint only rules the candidate out; the
            // previous setting is saved and restored, so nested calls keep the caller's setting.
            compiler.Controller.SuppressErrors = true;
            // The type arguments are checked recursively as well, so the int? inside a List<int?>
            // is checked too.
            bool ok = compiler.ClsDeclRec.CheckConstraints(agg, agg.TypeVariables, ats.TypeArguments, ats.AllTypeArguments, null) && ats.AllTypeArguments.List.TrueForAll(ConstraintsHold);
            compiler.Controller.SuppressErrors = suppressed;
            return ok;
        }

        /// <summary>
        /// The parameter types of the expanded form of a params method for count arguments.
        /// </summary>
        private static TypeArray ExpandParams(METHPROPSYM mp, TypeArray ps, int count)
        {
            // No expanded form unless the member is params, has parameters and gets at least all
            // the fixed ones; count may be ps.Count - 1, which passes an empty params array.
            if (!mp.IsParameterArray || ps.Count == 0 || count < ps.Count - 1)
            {
                return null;
            }
            // The params parameter must be a one-dimensional array; its element type fills every
            // position from the last declared one onward.
            ARRAYSYM array = ps[ps.Count - 1] as ARRAYSYM;
            if (array == null || array.Rank != 1)
            {
                return null;
            }
            TypeArray expanded = new TypeArray();
            // For ps (int, string[]) and count 1 the result is (int); for count 3 it is (int,
            // string, string).
            for (int i = 0; i < count; i++)
            {
                expanded.Add(i < ps.Count - 1 ? ps[i] : array.ElementTypeSym);
            }
            return expanded;
        }

        /// <summary>
        /// Counts must match exactly, since the expanded form already has one type per argument,
        /// and every argument must convert.
        /// </summary>
        private bool IsApplicable(List<EXPR> args, TypeArray ps)
        {
            if (args.Count != ps.Count)
            {
                return false;
            }
            for (int i = 0; i < args.Count; i++)
            {
                if (!IsArgConvertible(args[i], ps[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ref and out match only by identity of the PARAMMODSYM types, so both the underlying type
        /// and the ref/out kind must equal the parameter's; other arguments need an implicit
        /// conversion, tried without reporting errors.
        /// </summary>
        private bool IsArgConvertible(EXPR arg, TYPESYM param)
        {
            if (arg.TypeSym.IsPARAMMODSYM || param.IsPARAMMODSYM)
            {
                return arg.TypeSym == param;
            }
            return Convert(arg, param, ConvFlags.NoError, null) != null;
        }

        /// <summary>
        /// Whether a is a better function member than b for args.
        /// </summary>
        private bool Better(METHLIST a, METHLIST b, List<EXPR> args)
        {
            // The substituted types are compared, which in expanded form are the element types, so
            // both candidates have one type per argument.
            bool aBetter = false, bBetter = false;
            for (int i = 0; i < args.Count; i++)
            {
                int r = BetterConversion(args[i], a.ParameterTypes[i], b.ParameterTypes[i]);
                aBetter |= r == 1;
                bBetter |= r == 2;
            }
            // Better at some argument and worse at none wins outright.
            if (aBetter != bBetter)
            {
                return aBetter;
            }
            // Better and worse at once is no win; neither at all is a tie only when both
            // substituted parameter lists hold the same types, and only then do the tie-breakers
            // below apply.
            if (aBetter || a.ParameterTypes != b.ParameterTypes && !SameTypes(a.ParameterTypes, b.ParameterTypes))
            {
                return false;
            }
            METHSYM ma = a.MethPropWithInst.Sym as METHSYM, mb = b.MethPropWithInst.Sym as METHSYM;
            int ga = ma == null ? 0 : TypeArray.Size(ma.TypeVariables), gb = mb == null ? 0 : TypeArray.Size(mb.TypeVariables);
            // A non-generic candidate beats a generic one; two generic ones, even of different
            // arity, go on to the next rules.
            if (ga != gb && (ga == 0 || gb == 0))
            {
                return ga == 0;
            }
            // A candidate applicable in its normal form beats one that needed expanding.
            if (a.IsExpanded != b.IsExpanded)
            {
                return !a.IsExpanded;
            }
            int na = TypeArray.Size(a.MethPropWithInst.MethPropSym.ParameterTypes), nb = TypeArray.Size(b.MethPropWithInst.MethPropSym.ParameterTypes);
            // When both are expanded, the one declaring more parameters wins: M(int, params int[])
            // beats M(params int[]) for three ints.
            if (a.IsExpanded && na != nb)
            {
                return na > nb;
            }
            // Last, the declared, unsubstituted types decide: M<T>(T, int) beats M<T>(T, T) when
            // both become (int, int), because int is more specific than T.
            return MoreSpecific(a.MethPropWithInst.MethPropSym.ParameterTypes, b.MethPropWithInst.MethPropSym.ParameterTypes) == 1;
        }

        /// <summary>
        /// Elementwise reference equality of the type symbols; Better calls it only after the two
        /// arrays compared unequal by reference.
        /// </summary>
        private static bool SameTypes(TypeArray a, TypeArray b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 1 when the declared types a are more specific than b (none less specific, one more), 2 for the reverse, 0 for
        /// neither: a type parameter is less specific than any other type; constructed, array, nullable and ref types compare by parts.
        /// </summary>
        private static int MoreSpecific(TypeArray a, TypeArray b)
        {
            // Bit 1 marks a position where a is more specific and bit 2 one where b is; both bits
            // together (3) cancel to 0, so (T, int) against (int, T) gives 2 | 1 = 3 and thus 0.
            int r = 0;
            // b is read only as far as a reaches; Better reaches this only with lists of equal
            // length.
            for (int i = 0; i < TypeArray.Size(a); i++)
            {
                r |= MoreSpecific(a[i], b[i]);
            }
            return r == 3 ? 0 : r;
        }

        private static int MoreSpecific(TYPESYM a, TYPESYM b)
        {
            // Two type variables tie; a type variable loses to any other type.
            if (a.IsTYVARSYM || b.IsTYVARSYM)
            {
                return a.IsTYVARSYM == b.IsTYVARSYM ? 0 : a.IsTYVARSYM ? 2 : 1;
            }
            // Constructed types compare by all their type arguments, and types with a TYPESYM
            // parent compare that parent; anything else ties, and b is read in the same shape as
            // a.
            return a.IsAGGTYPESYM ? MoreSpecific((a as AGGTYPESYM).AllTypeArguments, (b as AGGTYPESYM).AllTypeArguments) : a.ParentSym is TYPESYM ? MoreSpecific(a.ParentSym as TYPESYM, b.ParentSym as TYPESYM) : 0;
        }

        /// <summary>
        /// 1 when converting arg to p1 is better than to p2, 2 for the reverse, 0 for neither.
        /// </summary>
        private int BetterConversion(EXPR arg, TYPESYM p1, TYPESYM p2)
        {
            // Identical parameter types give no preference.
            if (p1 == p2)
            {
                return 0;
            }
            TYPESYM s = arg.TypeSym;
            // An argument whose type is exactly one of the parameter types converts better to that
            // one.
            if (s == p1)
            {
                return 1;
            }
            if (s == p2)
            {
                return 2;
            }
            // An anonymous function has no type of its own to compare, so the two delegate types,
            // or the delegates of expression tree types, are compared by what its body returns.
            if (arg is EXPRANONMETH)
            {
                AGGTYPESYM d1 = ExpressionTreeDelegate(p1) ?? p1 as AGGTYPESYM, d2 = ExpressionTreeDelegate(p2) ?? p2 as AGGTYPESYM;
                string invoke = compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE);
                METHSYM i1 = d1 != null && d1.IsDelegateType() ? FindMember(invoke, d1.GetAggregate(), SYMBMASK.METHSYM) as METHSYM : null;
                METHSYM i2 = d2 != null && d2.IsDelegateType() ? FindMember(invoke, d2.GetAggregate(), SYMBMASK.METHSYM) as METHSYM : null;
                TypeArray ps = i1 == null || i2 == null ? null : SymMgr.SubstTypeArray(i1.ParameterTypes, d1);
                // This applies only when both Invoke methods take the same parameter types after
                // substitution; the body's return type is then inferred for those parameters, and
                // no result gives no preference.
                TYPESYM x = ps == null || ps != SymMgr.SubstTypeArray(i2.ParameterTypes, d2) ? null : InferAnonReturnType(arg as EXPRANONMETH, ps);
                if (x == null)
                {
                    return 0;
                }
                TYPESYM r1 = SymMgr.SubstType(i1.ReturnTypeSym, d1), r2 = SymMgr.SubstType(i2.ReturnTypeSym, d2);
                // A delegate that returns a value beats a void one and two void ones tie;
                // otherwise the inferred type x, wrapped as an expression, is compared against
                // both return types, so a lambda returning int prefers Func<int> to Func<long>
                // because x equals r1.
                return r1.IsVOIDSYM != r2.IsVOIDSYM ? (r1.IsVOIDSYM ? 2 : 1) : r1.IsVOIDSYM ? 0 : BetterConversion(New<EXPRWRAP>(EXPRKIND.WRAP, null, x), r1, r2);
            }
            // Otherwise the parameter type that converts implicitly to the other, and not back,
            // wins: int beats long because int converts to long.
            bool c12 = IsImplicitTypeConv(p1, p2), c21 = IsImplicitTypeConv(p2, p1);
            if (c12 != c21)
            {
                return c12 ? 1 : 2;
            }
            // When the conversions do not decide, a signed integer type beats an unsigned one.
            if (IsSignedBetter(p1, p2))
            {
                return 1;
            }
            return IsSignedBetter(p2, p1) ? 2 : 0;
        }

        /// <summary>
        /// A signed predefined integer type beats only the unsigned types listed for it, so int
        /// beats uint and ulong but not ushort or byte; every other pair gives false.
        /// </summary>
        private static bool IsSignedBetter(TYPESYM a, TYPESYM b)
        {
            if (!a.IsPredefined() || !b.IsPredefined())
            {
                return false;
            }
            PREDEFTYPE pa = a.GetPredefType(), pb = b.GetPredefType();
            switch (pa)
            {
                case PREDEFTYPE.SBYTE:
                    return pb == PREDEFTYPE.BYTE || pb == PREDEFTYPE.USHORT || pb == PREDEFTYPE.UINT || pb == PREDEFTYPE.ULONG;
                case PREDEFTYPE.SHORT:
                    return pb == PREDEFTYPE.USHORT || pb == PREDEFTYPE.UINT || pb == PREDEFTYPE.ULONG;
                case PREDEFTYPE.INT:
                    return pb == PREDEFTYPE.UINT || pb == PREDEFTYPE.ULONG;
                case PREDEFTYPE.LONG:
                    return pb == PREDEFTYPE.ULONG;
            }
            return false;
        }

        /// <summary>
        /// When only anonymous function arguments keep a candidate from applying (its type arguments
        /// inferred as far as they go), the errors of their bodies converted to its parameter types;
        /// whether any were reported.
        /// </summary>
        private bool ReportAnonArgErrors(List<SymWithType> cands, List<EXPR> args, TypeArray typeArgs)
        {
            // Each method candidate with exactly as many parameters as arguments and at least one
            // anonymous function argument is tried in turn; the first whose conversions report
            // errors ends the search.
            foreach (SymWithType swt in cands)
            {
                METHSYM meth = swt.Sym as METHSYM;
                if (meth == null || TypeArray.Size(meth.ParameterTypes) != args.Count || !args.Exists(a => a is EXPRANONMETH))
                {
                    continue;
                }
                int arity = TypeArray.Size(meth.TypeVariables);
                // Written type arguments are used when their count fits; otherwise they are
                // inferred with partial set, so unresolved type variables stay in place instead of
                // failing the whole inference.
                TypeArray methArgs = arity == 0 ? BSYMMGR.EmptyTypeArray : TypeArray.Size(typeArgs) == arity ? typeArgs : InferTypeArgs(meth, swt.AggTypeSym, args, false, true);
                // A failed inference or a type argument list of the wrong length skips the
                // candidate.
                if (methArgs == null || TypeArray.Size(methArgs) != arity)
                {
                    continue;
                }
                TypeArray ps = SymMgr.SubstTypeArray(meth.ParameterTypes, swt.AggTypeSym.AllTypeArguments, methArgs);
                // Positions of the arguments that do not convert to this candidate's parameters.
                List<int> bad = new List<int>();
                for (int i = 0; i < args.Count; i++)
                {
                    if (!IsArgConvertible(args[i], ps[i]))
                    {
                        bad.Add(i);
                    }
                }
                // known(i) holds when the delegate's parameter types contain none of meth's type
                // variables, and it is not the case that the delegate returns a method type
                // variable while the function's parameter count differs or its body's inferred
                // return type is void or null.
                Func<int, bool> known = i =>
                {
                    AGGTYPESYM del;
                    METHSYM invoke = DelegateInvoke(ps[i], out del);
                    TYPESYM ret = invoke == null ? null : SymMgr.SubstType(invoke.ReturnTypeSym, del);
                    ANONBLOCKNODE node = (args[i] as EXPRANONMETH).AnonymousMethodInfo.ParseTreeNode as ANONBLOCKNODE;
                    // A parameter count that differs from Invoke's counts, except for an ANONBLOCK
                    // node whose CloseParenIndex is negative.
                    bool otherCount = new List<BASENODE>(Items(node.ArgumentsNode)).Count != TypeArray.Size(invoke?.ParameterTypes) && !(node.Kind == NODEKIND.ANONBLOCK && node.CloseParenIndex < 0);
                    // A void or null body or parameters the delegate does not have leave an unfixed return type unfixed: that is CS0411, not a conversion error.
                    return invoke != null && !HasMethodTypeVars(SymMgr.SubstTypeArray(invoke.ParameterTypes, del), meth.TypeVariables)
                        && !(ret.IsTYVARSYM && (ret as TYVARSYM).IsMethodTypeVariable && (otherCount || InferAnonReturnType(args[i] as EXPRANONMETH, SymMgr.SubstTypeArray(invoke.ParameterTypes, del)) is TYPESYM r && (r.IsVOIDSYM || r.IsNULLSYM)));
                };
                // This candidate reports only when every argument that fails to convert is an
                // anonymous function passing known; any other bad argument leaves the errors to
                // ReportBadArgs.
                if (bad.Count == 0 || !bad.TrueForAll(i => args[i] is EXPRANONMETH && known(i)))
                {
                    continue;
                }
                // The conversions are redone with errors on, and comparing the error count before
                // and after shows whether any were reported.
                int errors = compiler.ErrorCount();
                bad.ForEach(i => Convert(args[i], ps[i], ConvFlags.None, args[i].TreeNode));
                if (compiler.ErrorCount() != errors)
                {
                    return true;
                }
            }
            return false;
        }

        // name is null for the invocation of a delegate value
        private void ReportBadArgs(BASENODE tree, List<SymWithType> cands, List<EXPR> args, string name, bool inferenceFailed)
        {
            // A failed inference on a candidate whose count fits gives one error naming the first
            // candidate, and nothing more.
            if (inferenceFailed)
            {
                compiler.Error(tree, CSCERRID.ERR_CantInferMethTypeArgs, new ErrArg(cands[0].Sym));
                return;
            }
            // Only the first method or property whose parameter count fits, directly or in
            // expanded form, gets errors: one for the call, then one for its first bad argument.
            foreach (SymWithType swt in cands)
            {
                METHPROPSYM mp = swt.Sym as METHPROPSYM;
                if (mp == null)
                {
                    continue;
                }
                // Only the class's type arguments are substituted; method type variables stay as
                // they are.
                TypeArray ps = SymMgr.SubstTypeArray(mp.ParameterTypes, swt.AggTypeSym);
                if (TypeArray.Size(ps) != args.Count)
                {
                    ps = ExpandParams(mp, ps, args.Count);
                    if (ps == null)
                    {
                        continue;
                    }
                }
                compiler.Error(tree, name == null ? CSCERRID.ERR_BadDelArgTypes : CSCERRID.ERR_BadArgTypes, name == null ? new ErrArg(swt.AggTypeSym) : new ErrArg(swt));
                for (int i = 0; i < args.Count; i++)
                {
                    if (IsArgConvertible(args[i], ps[i]))
                    {
                        continue;
                    }
                    // Falls back to the call's node when the argument has none.
                    BASENODE argNode = args[i].TreeNode ?? tree;
                    // ref or out missing, or the wrong one of the two, is reported with the
                    // parameter's kind.
                    if (ps[i].IsPARAMMODSYM && (!args[i].TypeSym.IsPARAMMODSYM || (args[i].TypeSym as PARAMMODSYM).IsOut != (ps[i] as PARAMMODSYM).IsOut))
                    {
                        compiler.Error(argNode, CSCERRID.ERR_BadArgRef, new ErrArg(i + 1), new ErrArg((ps[i] as PARAMMODSYM).IsOut ? "out" : "ref"));
                    }
                    else if (args[i].TypeSym.IsPARAMMODSYM && !ps[i].IsPARAMMODSYM)
                    {
                        // ref or out given where the parameter has neither is reported with the
                        // argument's kind.
                        compiler.Error(argNode, CSCERRID.ERR_BadArgExtraRef, new ErrArg(i + 1), new ErrArg((args[i].TypeSym as PARAMMODSYM).IsOut ? "out" : "ref"));
                    }
                    else
                    {
                        // Argument numbers in the messages are 1-based.
                        compiler.Error(argNode, CSCERRID.ERR_BadArgType, new ErrArg(i + 1), new ErrArg(args[i].TypeSym), new ErrArg(ps[i]));
                    }
                    // Only the first bad argument is reported, even when later ones also fail to
                    // convert.
                    break;
                }
                return;
            }
            // When no candidate fits the argument count, the count error names the method, or the
            // first candidate's delegate type when name is null.
            compiler.Error(tree, name == null ? CSCERRID.ERR_BadDelArgCount : CSCERRID.ERR_BadArgCount, name == null ? new ErrArg(cands[0].AggTypeSym) : new ErrArg(name), new ErrArg(args.Count));
        }

        /// <summary>
        /// The arguments converted to the parameters of the chosen candidate; in expanded form
        /// the trailing ones become the params array.
        /// </summary>
        private List<EXPR> ConvertArgs(BASENODE tree, METHLIST best, List<EXPR> args)
        {
            List<EXPR> result = new List<EXPR>();
            TypeArray declared = best.MethPropWithInst.MethPropSym.ParameterTypes;
            // In expanded form the first declared.Count - 1 arguments are fixed and the rest form
            // the params array: with declared (int, params string[]) and 3 arguments, fixedCount
            // is 1 and the array gets 2 elements.
            int fixedCount = best.IsExpanded ? declared.Count - 1 : args.Count;
            for (int i = 0; i < args.Count; i++)
            {
                EXPR arg = args[i];
                // ref and out arguments are passed as built, with no conversion; their target is
                // Operand1 of the EXPRBINOP, and a local there is noted as assigned at this
                // argument.
                if (arg.TypeSym.IsPARAMMODSYM)
                {
                    EXPR target = (arg as EXPRBINOP).Operand1;
                    if (target.Kind == EXPRKIND.LOCAL)
                    {
                        NoteAssigned((target as EXPRLOCAL).LocVarSym, arg);
                    }
                }
                else
                {
                    // At expanded positions best.ParameterTypes holds the element type, so each
                    // trailing argument is converted to the element type.
                    arg = MustConvert(arg, best.ParameterTypes[i], arg.TreeNode ?? tree);
                }
                result.Add(arg);
            }
            if (best.IsExpanded)
            {
                // The array type is the declared last parameter with the class and method type
                // arguments substituted.
                TYPESYM arrayType = SymMgr.SubstType(declared[declared.Count - 1], best.MethPropWithInst.AggTypeSym.AllTypeArguments, best.MethPropWithInst.TypeArguments);
                EXPRARRINIT array = New<EXPRARRINIT>(EXPRKIND.ARRINIT, tree, arrayType);
                // The array is sized by the trailing argument count, which may be 0, and holds the
                // already converted trailing arguments, which it then replaces in the result.
                array.DimSizes.Add(args.Count - fixedCount);
                array.ArgumentsExpr = MakeList(result.GetRange(fixedCount, result.Count - fixedCount));
                result.RemoveRange(fixedCount, result.Count - fixedCount);
                result.Add(array);
            }
            return result;
        }

        //------------------------------------------------------------
        // Type argument inference
        //------------------------------------------------------------

        /// <summary>
        /// Infers the type arguments of a generic method from the argument types; null when a
        /// type parameter gets no bound or no single best one.
        /// </summary>
        private TypeArray InferTypeArgs(METHSYM meth, AGGTYPESYM type, List<EXPR> args, bool expand = false, bool partial = false)
        {
            int count = meth.TypeVariables.Count;
            // inferMeth limits InferFrom to this method's own type variables; it is a shared
            // field, so it is set again before each later InferFrom below.
            inferMeth = meth;
            // One list of candidate types per type variable, indexed by the type variable's Index.
            List<TYPESYM>[] bounds = new List<TYPESYM>[count];
            for (int i = 0; i < count; i++)
            {
                bounds[i] = new List<TYPESYM>();
            }
            // Only the class's type arguments are substituted, so the method's type variables
            // remain for InferFrom to match.
            TypeArray ps = SymMgr.SubstTypeArray(meth.ParameterTypes, type);
            // The normal form is used when the counts fit and expand is false; otherwise the
            // expanded form, which must exist.
            TypeArray expanded = args.Count == ps.Count && !expand ? null : ExpandParams(meth, ps, args.Count);
            if (expanded == null && args.Count != ps.Count)
            {
                return null;
            }
            // raw is the unsubstituted counterpart of pts, kept so the class's and the fixed
            // method type arguments can later be substituted in one step.
            TypeArray pts = expanded ?? ps, raw = expanded == null ? meth.ParameterTypes : ExpandParams(meth, meth.ParameterTypes, args.Count);
            List<int> anons = new List<int>();
            for (int i = 0; i < args.Count; i++)
            {
                TYPESYM argType = args[i].TypeSym;
                // Anonymous functions, lambdas and method groups give no type yet: they are
                // queued, and for now only their written parameter types add bounds.
                if (argType.IsANONMETHSYM || argType.IsLAMBDAEXPRSYM || args[i].Kind == EXPRKIND.MEMGRP)
                {
                    anons.Add(i);
                    InferFromParamTypes(pts[i], args[i] as EXPRANONMETH, bounds);
                }
                else if (argType != null && !argType.IsNULLSYM && !argType.IsMETHGRPSYM && !argType.IsERRORSYM)
                {
                    // null, method group and error types give no information; a ref/out argument
                    // gives its underlying type.
                    InferFrom(pts[i], argType.IsPARAMMODSYM ? (argType as PARAMMODSYM).ParamTypeSym : argType, bounds);
                }
            }
            // Anonymous functions give their return types once their parameter types are known.
            for (bool progress = true; progress && anons.Count > 0;)
            {
                // Each round fixes what the current bounds allow (partially) and lets queued
                // arguments whose delegate parameter types are now free of meth's type variables
                // add their return types; the rounds stop when one adds nothing or the queue is
                // empty.
                progress = false;
                TypeArray fixedArgs = FixBounds(meth, bounds, true);
                foreach (int i in anons.ToArray())
                {
                    AGGTYPESYM del;
                    METHSYM invoke = DelegateInvoke(pts[i], out del);
                    // A queued argument whose parameter is neither a delegate nor an expression
                    // tree type can give nothing and leaves the queue.
                    if (invoke == null)
                    {
                        anons.Remove(i);
                        continue;
                    }
                    // the type arguments of the class and the fixed ones of meth at once: a type variable of the
                    // calling method in the class's type arguments stays itself
                    AGGTYPESYM fixedDel;
                    DelegateInvoke(SymMgr.SubstType(raw[i], new SubstContext(type, fixedArgs, SubstTypeFlagsEnum.NormNone)), out fixedDel);
                    TypeArray ips = SymMgr.SubstTypeArray(invoke.ParameterTypes, fixedDel);
                    // Still depends on an unfixed type variable: the argument waits for a later
                    // round.
                    if (HasMethodTypeVars(ips, meth.TypeVariables))
                    {
                        continue;
                    }
                    // A method group's return type is found against these parameter types; an
                    // anonymous function's comes from its body.
                    TYPESYM ret = args[i].Kind == EXPRKIND.MEMGRP ? MethodGroupReturnType(args[i] as EXPRMEMGRP, ips) : InferAnonReturnType(args[i] as EXPRANONMETH, ips);
                    anons.Remove(i);
                    // The shared field is set back to meth right before InferFrom reads it, so its
                    // value does not depend on the binding just done.
                    inferMeth = meth;
                    // void and null returns bound nothing; any other type bounds the delegate's
                    // declared return type, so a parameter Func<int, U> whose lambda returns
                    // string gives U the bound string.
                    if (ret != null && !ret.IsVOIDSYM && !ret.IsNULLSYM)
                    {
                        InferFrom(SymMgr.SubstType(invoke.ReturnTypeSym, del), ret, bounds);
                        progress = true;
                    }
                }
            }
            // Unfixed type variables fail the result unless partial is set. If the normal form
            // fails while an expanded form also fits, inference runs again in expanded form: for
            // M<T>(params T[] a) called with one int, T[] against int gives no bound, but T
            // against int gives T = int.
            return FixBounds(meth, bounds, partial) ?? (!expand && args.Count == ps.Count && ExpandParams(meth, ps, args.Count) != null ? InferTypeArgs(meth, type, args, true) : null);
        }

        /// <summary>
        /// The Invoke method of param's delegate type (of the delegate of an expression tree type), or null.
        /// </summary>
        private METHSYM DelegateInvoke(TYPESYM param, out AGGTYPESYM del)
        {
            // An expression tree type yields its delegate type; any other type is itself tried as
            // the delegate.
            del = ExpressionTreeDelegate(param) ?? param as AGGTYPESYM;
            return del == null || !del.IsDelegateType() ? null
                : FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE), del.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
        }

        /// <summary>
        /// The explicitly given parameter types of an anonymous function bound the delegate's
        /// parameter types exactly.
        /// </summary>
        private void InferFromParamTypes(TYPESYM param, EXPRANONMETH anon, List<TYPESYM>[] bounds)
        {
            AGGTYPESYM del;
            METHSYM invoke = DelegateInvoke(param, out del);
            // Method groups, where anon is null, and non-delegate parameters give no bounds.
            List<BASENODE> pnodes = invoke == null || anon == null ? null : new List<BASENODE>(Items((anon.AnonymousMethodInfo.ParseTreeNode as ANONBLOCKNODE).ArgumentsNode));
            bool suppressed = compiler.Controller.SuppressErrors;
            // Binding the written parameter types reports nothing while errors are suppressed; the
            // previous setting is restored at the end.
            compiler.Controller.SuppressErrors = true;
            // Only when the function lists exactly as many parameters as Invoke takes; an
            // implicitly typed parameter (no TypeNode) or a type that fails to bind adds nothing.
            for (int i = 0; pnodes != null && pnodes.Count == invoke.ParameterTypes.Count && i < pnodes.Count; i++)
            {
                TYPESYM declared = (pnodes[i] as PARAMETERNODE).TypeNode == null ? null : BindType((pnodes[i] as PARAMETERNODE).TypeNode);
                TYPESYM p = SymMgr.SubstType(invoke.ParameterTypes[i], del);
                if (declared != null && !declared.IsERRORSYM)
                {
                    // The written type bounds the delegate's parameter type with ref/out removed,
                    // so (string s) => ... against Func<T, bool> gives T the bound string.
                    InferFrom(p.IsPARAMMODSYM ? (p as PARAMMODSYM).ParamTypeSym : p, declared, bounds);
                }
            }
            compiler.Controller.SuppressErrors = suppressed;
        }

        /// <summary>
        /// The type argument each bound list gives: the one all others convert to; unfixed ones
        /// are left as the type variable (partial) or fail the inference.
        /// </summary>
        private TypeArray FixBounds(METHSYM meth, List<TYPESYM>[] bounds, bool partial)
        {
            List<TYPESYM> result = new List<TYPESYM>();
            for (int j = 0; j < bounds.Length; j++)
            {
                TYPESYM best = null;
                bool ambiguous = false;
                foreach (TYPESYM candidate in bounds[j])
                {
                    // A candidate wins when every other bound converts implicitly to it: bounds
                    // {int, long} give long, since int converts to long, while {string, int} give
                    // none.
                    if (bounds[j].TrueForAll(other => other == candidate || IsImplicitTypeConv(other, candidate)))
                    {
                        // Two distinct winners make the type variable ambiguous.
                        ambiguous |= best != null && best != candidate;
                        best = candidate;
                    }
                }
                // No bound, an ambiguous one, a pointer or a special by-ref type leaves the
                // variable unfixed: the whole result is null, or with partial the type variable
                // stands for itself.
                if (best == null || ambiguous || best.IsPTRSYM || best.IsSpecialByRefType())
                {
                    if (!partial)
                    {
                        return null;
                    }
                    best = meth.TypeVariables[j];
                }
                result.Add(best);
            }
            return SymMgr.AllocParams(result);
        }

        /// <summary>
        /// Looks through arrays, nullables, ref/out and the type arguments of aggregates, but not
        /// pointers; of, when given, restricts the search to those type variables.
        /// </summary>
        private static bool HasMethodTypeVars(TypeArray types, TypeArray of = null)
        {
            for (int i = 0; i < TypeArray.Size(types); i++)
            {
                TYPESYM t = types[i];
                while (t is ARRAYSYM || t is NUBSYM || t is PARAMMODSYM)
                {
                    t = t.ParentSym as TYPESYM;
                }
                if (t.IsTYVARSYM && (t as TYVARSYM).IsMethodTypeVariable && (of == null || of.List.Contains(t)) || t.IsAGGTYPESYM && HasMethodTypeVars((t as AGGTYPESYM).AllTypeArguments, of))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The method whose type variables InferFrom binds; type variables of any other method are
        /// ignored.
        /// </summary>
        private METHSYM inferMeth;

        /// <summary>
        /// Matches param's structure against arg and adds arg, or its matching part, as a bound of
        /// each type variable of inferMeth it meets; shapes that do not match add nothing.
        /// </summary>
        private void InferFrom(TYPESYM param, TYPESYM arg, List<TYPESYM>[] bounds)
        {
            switch (param.Kind)
            {
                case SYMKIND.TYVARSYM:
                    {
                        TYVARSYM tv = param as TYVARSYM;
                        // Only a type variable of inferMeth whose Index lies inside bounds counts,
                        // and each bound is stored once.
                        if (tv.IsMethodTypeVariable && tv.ParentSym == inferMeth && tv.Index >= 0 && tv.Index < bounds.Length && !bounds[tv.Index].Contains(arg))
                        {
                            bounds[tv.Index].Add(arg);
                        }
                        return;
                    }
                case SYMKIND.PARAMMODSYM:
                    InferFrom((param as PARAMMODSYM).ParamTypeSym, arg, bounds);
                    return;
                case SYMKIND.ARRAYSYM:
                    // Arrays match only at equal rank, then by element type: T[] against string[]
                    // bounds T with string.
                    if (arg.IsARRAYSYM && (arg as ARRAYSYM).Rank == (param as ARRAYSYM).Rank)
                    {
                        InferFrom((param as ARRAYSYM).ElementTypeSym, (arg as ARRAYSYM).ElementTypeSym, bounds);
                    }
                    return;
                case SYMKIND.NUBSYM:
                    // Nullable matches only nullable: T? against int? bounds T with int, but
                    // against int it adds nothing.
                    if (arg.IsNUBSYM)
                    {
                        InferFrom((param as NUBSYM).BaseTypeSym, (arg as NUBSYM).BaseTypeSym, bounds);
                    }
                    return;
                case SYMKIND.AGGTYPESYM:
                    {
                        AGGTYPESYM p = param as AGGTYPESYM;
                        // A non-generic aggregate has no type variables to bind.
                        if (TypeArray.Size(p.AllTypeArguments) == 0)
                        {
                            return;
                        }
                        // The argument's own instance of param's generic type, found through base
                        // classes or interfaces: IEnumerable<T> against List<int> bounds T with
                        // int.
                        AGGTYPESYM match = FindInstance(arg, p.GetAggregate());
                        if (match != null)
                        {
                            for (int i = 0; i < p.AllTypeArguments.Count; i++)
                            {
                                InferFrom(p.AllTypeArguments[i], match.AllTypeArguments[i], bounds);
                            }
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// The instance of agg that type is, derives from or implements (arrays implement the
        /// generic list interfaces of their element type).
        /// </summary>
        private AGGTYPESYM FindInstance(TYPESYM type, AGGSYM agg)
        {
            // A nullable type is searched as its aggregate type.
            if (type.IsNUBSYM)
            {
                type = (type as NUBSYM).GetAggTypeSym();
            }
            if (type.IsARRAYSYM)
            {
                ARRAYSYM array = type as ARRAYSYM;
                // A one-dimensional array matches a one-parameter generic when the array has that
                // type, instantiated with its element type, as a base type; otherwise the search
                // goes on from the predefined array class.
                if (array.Rank == 1 && TypeArray.Size(agg.TypeVariables) == 1 && compiler.IsBaseType(array, SymMgr.GetInstAgg(agg, SymMgr.AllocParams(array.ElementTypeSym))))
                {
                    return SymMgr.GetInstAgg(agg, SymMgr.AllocParams(array.ElementTypeSym));
                }
                type = PT(PREDEFTYPE.ARRAY);
            }
            // A type variable is searched through its bounds, and the first match wins.
            if (type.IsTYVARSYM)
            {
                TypeArray bounds = (type as TYVARSYM).BoundArray;
                for (int i = 0; i < TypeArray.Size(bounds); i++)
                {
                    AGGTYPESYM found = FindInstance(bounds[i], agg);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            AGGTYPESYM ats = type as AGGTYPESYM;
            if (ats == null)
            {
                return null;
            }
            // The base class chain is searched first, so a class match is taken before any
            // interface.
            for (AGGTYPESYM t = ats; t != null; t = t.GetBaseClass())
            {
                if (t.GetAggregate() == agg)
                {
                    return t;
                }
            }
            AGGTYPESYM result = null;
            // Then the interfaces of every class in the chain are searched; two different
            // instances of agg, such as IComparable<int> and IComparable<string> on one class,
            // give null.
            for (AGGTYPESYM t = ats; t != null; t = t.GetBaseClass())
            {
                // The Prepared state is ensured before GetIfacesAll is read for each class.
                compiler.EnsureState(t, AggStateEnum.Prepared);
                TypeArray ifaces = t.GetIfacesAll();
                for (int i = 0; i < TypeArray.Size(ifaces); i++)
                {
                    AGGTYPESYM iface = ifaces[i] as AGGTYPESYM;
                    if (iface != null && iface.GetAggregate() == agg)
                    {
                        if (result != null && result != iface)
                        {
                            return null;
                        }
                        result = iface;
                    }
                }
            }
            return result;
        }
    }
}
