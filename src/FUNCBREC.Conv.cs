/*
 * Decides whether an expression converts to a target type and builds the converted expression.
 * Convert is the central dispatcher: it routes to the simple/enum, pointer, nullable, reference,
 * user-defined, method-group and anonymous-method paths, and each path returns null when no
 * conversion applies. ConvFlags travels through every call and controls three things: whether
 * casts are allowed, whether user-defined operators are considered, and whether diagnostics are
 * emitted. MustConvert and MustCast turn a null result into a diagnostic chosen by ReportNoConv.
 * Type-only queries run the same machinery on an EXPRWRAP placeholder with NoError set, so a probe
 * reports nothing.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Conversions: identity, numeric (with constant folding), enum, reference, boxing, nullable,
    // user-defined and method group to delegate.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Bit flags combined with | and passed unchanged (or widened) into nested Convert calls,
        /// so a setting chosen by the outermost caller holds for every step of a multi-step
        /// conversion.
        /// </summary>
        [Flags]
        private enum ConvFlags
        {
            /// <summary>
            /// Implicit conversion with user-defined operators considered and diagnostics reported.
            /// </summary>
            None = 0,
            /// <summary>
            /// Allows conversions that only a cast permits; without it, table entries marked 'E'
            /// are accepted only for in-range constants.
            /// </summary>
            Explicit = 1,
            /// <summary>
            /// Excludes user-defined operators, giving the standard conversions that UserConvert
            /// and MostSpecific need around an operator call, and that stop those operators from
            /// recursing into themselves.
            /// </summary>
            NoUD = 2,
            /// <summary>
            /// Suppresses diagnostics so the call can be used as a yes/no probe; failing paths then
            /// return null instead of an error node.
            /// </summary>
            NoError = 4,
        }

        // Rows and columns in PREDEFTYPE order BYTE..ULONG: '=' identity, 'I' implicit,
        // 'E' explicit, '-' none.
        private static readonly string[] simpleConv =
        {
            // B S I L F D M C b s u U Ul
            "=IIIIIIE-EIII",
            "E=IIIIIE-EEEE",
            "EE=IIIIE-EEEE",
            "EEE=IIIE-EEEE",
            "EEEE=IEE-EEEE",
            "EEEEE=EE-EEEE",
            "EEEEEE=E-EEEE",
            "EEIIIII=-EIII",
            "--------=----",
            "EIIIIIIE-=EEE",
            "EEIIIIIE-E=II",
            "EEEIIIIE-EE=I",
            "EEEEIIIE-EEE=",
        };

        /// <summary>
        /// Implicit conversion that must succeed; on failure the caller still gets a non-null error
        /// expression, so binding can continue.
        /// </summary>
        private EXPR MustConvert(EXPR expr, TYPESYM type, BASENODE tree)
        {
            // ConvFlags.None means implicit only, with user-defined operators and error reporting
            // enabled.
            EXPR result = Convert(expr, type, ConvFlags.None, tree);
            if (result != null)
            {
                return result;
            }
            // Convert returns null only for a plain missing conversion; failures it already
            // reported come back as error nodes and skip this diagnostic.
            ReportNoConv(expr, type, tree, false);
            return NewError(tree);
        }

        /// <summary>
        /// Explicit-cast counterpart of MustConvert; it differs only in passing Explicit and in
        /// telling ReportNoConv the context was a cast.
        /// </summary>
        private EXPR MustCast(EXPR expr, TYPESYM type, BASENODE tree)
        {
            EXPR result = Convert(expr, type, ConvFlags.Explicit, tree);
            if (result != null)
            {
                return result;
            }
            ReportNoConv(expr, type, tree, true);
            return NewError(tree);
        }

        /// <summary>
        /// Chooses the most specific diagnostic for a failed conversion. The branches are tested in
        /// order, so earlier, more precise explanations win over the generic "no conversion" errors
        /// at the end.
        /// </summary>
        private void ReportNoConv(EXPR expr, TYPESYM type, BASENODE tree, bool isExplicit)
        {
            // Nothing is reported when either side already carries errors, which avoids a second,
            // cascading message for the same mistake.
            if (!expr.IsOK || type.HasErrors || expr.TypeSym.HasErrors)
            {
                return;
            }
            // A method group gets a delegate-mismatch error when the target is a delegate, and a
            // "method group to non-delegate" error otherwise.
            if (expr.Kind == EXPRKIND.MEMGRP)
            {
                compiler.Error(tree, type.IsDelegateType() ? CSCERRID.ERR_MethDelegateMismatch : CSCERRID.ERR_MethGrpToNonDel, new ErrArg((expr as EXPRMEMGRP).Name), new ErrArg(type));
            }
            else if (expr.TypeSym.IsANONMETHSYM || expr.TypeSym.IsLAMBDAEXPRSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_AnonMethToNonDel, new ErrArg(expr.TypeSym), new ErrArg(type));
            }
            else if (expr.Kind == EXPRKIND.CONSTANT && !isExplicit && expr.TypeSym.IsSimpleType() && type.IsSimpleType() && expr.TypeSym.FundamentalType() <= FUNDTYPE.LASTINTEGRAL
                && (type.IsPredefType(PREDEFTYPE.BOOL) || simpleConv[(int)expr.TypeSym.GetPredefType()][(int)type.GetPredefType()] == 'E' && (expr.TypeSym.FundamentalType() <= FUNDTYPE.LASTNONLONG || type.FundamentalType() == FUNDTYPE.U8)))
            {
                compiler.Error(tree, CSCERRID.ERR_ConstOutOfRange, new ErrArg(KeyText(expr as EXPRCONSTANT)), new ErrArg(type));
            }
            else if (expr.TypeSym.IsPredefType(PREDEFTYPE.DOUBLE) && expr.Kind == EXPRKIND.CONSTANT && (type.IsPredefType(PREDEFTYPE.FLOAT) || type.IsPredefType(PREDEFTYPE.DECIMAL)) && !isExplicit)
            {
                compiler.Error(tree, CSCERRID.ERR_LiteralDoubleCast, new ErrArg(type.IsPredefType(PREDEFTYPE.FLOAT) ? "F" : "M"), new ErrArg(type));
            }
            else if (expr.TypeSym.IsNULLSYM && type.IsTYVARSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_TypeVarCantBeNull, new ErrArg(type));
            }
            else if (!isExplicit && Convert(expr.Kind == EXPRKIND.CONSTANT ? New<EXPRWRAP>(EXPRKIND.WRAP, null, expr.TypeSym) : expr, type, ConvFlags.Explicit | ConvFlags.NoError, tree) != null)
            {
                compiler.Error(tree, CSCERRID.ERR_NoImplicitConvCast, new ErrArg(expr.TypeSym), new ErrArg(type));
            }
            else if (expr.TypeSym.IsNULLSYM)
            {
                compiler.Error(tree, CSCERRID.ERR_ValueCantBeNull, new ErrArg(type));
            }
            else
            {
                // Fallback: the plain implicit or explicit "no conversion" error, depending on the
                // context.
                compiler.Error(tree, isExplicit ? CSCERRID.ERR_NoExplicitConv : CSCERRID.ERR_NoImplicitConv, new ErrArg(expr.TypeSym), new ErrArg(type));
            }
        }

        /// <summary>
        /// Whether a value of type from converts implicitly to type to (standard: without
        /// user-defined conversions).
        /// </summary>
        private bool IsImplicitTypeConv(TYPESYM from, TYPESYM to, bool standard = false)
        {
            // The EXPRWRAP has no tree node and carries only the source type, so the answer
            // depends on types alone. NoError keeps the probe silent; standard also adds NoUD, so
            // only built-in conversions count.
            return Convert(New<EXPRWRAP>(EXPRKIND.WRAP, null, from), to, standard ? ConvFlags.NoError | ConvFlags.NoUD : ConvFlags.NoError, null) != null;
        }

        /// <summary>
        /// Converts expr to type; null when there is no such conversion. Errors other than the
        /// missing conversion (constant overflow, ambiguous user-defined conversions) are reported
        /// unless NoError is set.
        /// </summary>
        private EXPR Convert(EXPR expr, TYPESYM to, ConvFlags flags, BASENODE tree)
        {
            // The order of the tests below matters: error and identity short-circuits come first,
            // then the kinds of expression that have no ordinary type, then null, simple, pointer,
            // nullable/reference, and finally user-defined conversions.
            TYPESYM from = expr.TypeSym;
            bool isExplicit = (flags & ConvFlags.Explicit) != 0;
            // Operands or targets that already have errors pass through unchanged; the non-null
            // result keeps callers from reporting a second, spurious error.
            if (!expr.IsOK || to == null || to.IsERRORSYM || from == null || from.IsERRORSYM)
            {
                return expr;
            }
            if (from == to)
            {
                return expr;
            }
            if (expr.Kind == EXPRKIND.MEMGRP)
            {
                // A method group converts only to a delegate type; any other target is no
                // conversion.
                return to.IsDelegateType() ? MethodGroupToDelegate(expr as EXPRMEMGRP, to as AGGTYPESYM, flags, tree) : null;
            }
            // Tested before the general anonymous-method case, so a lambda aimed at a type for
            // which ExpressionTreeDelegate finds a delegate is bound by LambdaToExpressionTree and
            // not AnonToDelegate.
            if (from.IsLAMBDAEXPRSYM && ExpressionTreeDelegate(to) != null)
            {
                return LambdaToExpressionTree(expr as EXPRANONMETH, to as AGGTYPESYM, flags, tree);
            }
            if (from.IsANONMETHSYM || from.IsLAMBDAEXPRSYM)
            {
                return to.IsDelegateType() ? AnonToDelegate(expr as EXPRANONMETH, to as AGGTYPESYM, flags, tree) : null;
            }
            // Void on either side, or a leftover method-group type, never converts.
            if (to.IsVOIDSYM || from.IsVOIDSYM || from.IsMETHGRPSYM)
            {
                return null;
            }
            // The null literal becomes a typed null constant for reference and pointer targets and
            // a zero-initialised value for nullable targets; any other value type gets no
            // conversion.
            if (from.IsNULLSYM)
            {
                if (to.IsReferenceType() || to.IsPTRSYM)
                {
                    return NewConst(to, null, expr.TreeNode);
                }
                if (to.IsNUBSYM)
                {
                    return New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, expr.TreeNode, to);
                }
                return null;
            }
            if (from.IsSimpleOrEnum() && to.IsSimpleOrEnum())
            {
                return SimpleConvert(expr, from, to, flags, tree);
            }
            if (from.IsPTRSYM || to.IsPTRSYM)
            {
                return PointerConvert(expr, from, to, isExplicit);
            }
            // A failed nullable conversion still falls through to UserConvert, because lifted
            // user-defined operators can apply where the built-in nullable rules do not.
            if (to.IsNUBSYM || from.IsNUBSYM)
            {
                EXPR nub = NullableConvert(expr, from, to, flags, tree);
                if (nub != null)
                {
                    return nub;
                }
            }
            else
            {
                EXPR reference = ReferenceConvert(expr, from, to, isExplicit);
                if (reference != null)
                {
                    return reference;
                }
            }
            // User-defined operators live on classes and structs, so they are searched only when
            // one side is an aggregate or a nullable. NoUD (a standard conversion) skips them.
            if ((flags & ConvFlags.NoUD) == 0 && (from.IsAGGTYPESYM || to.IsAGGTYPESYM || from.IsNUBSYM || to.IsNUBSYM))
            {
                return UserConvert(expr, to, flags, tree);
            }
            return null;
        }

        /// <summary>
        /// Numeric and enum conversions, folded for constants.
        /// </summary>
        private EXPR SimpleConvert(EXPR expr, TYPESYM from, TYPESYM to, ConvFlags flags, BASENODE tree)
        {
            // Works on the underlying types of enums, so an enum is treated as its integral type
            // for the table lookup and for folding.
            bool isExplicit = (flags & ConvFlags.Explicit) != 0;
            if (from.IsEnumType() || to.IsEnumType())
            {
                // Enums are prepared before UnderlyingType is read; an unprepared enum might not
                // yet have its underlying type.
                compiler.EnsureState(from, AggStateEnum.Prepared);
                compiler.EnsureState(to, AggStateEnum.Prepared);
            }
            TYPESYM f = from.UnderlyingType(), t = to.UnderlyingType();
            // Rows are indexed by the source and columns by the target. Example: for an int source
            // and a byte target, the INT row "EE=IIIIE-EEEE" has 'E' in the BYTE column, so the
            // conversion is explicit-only.
            char kind = simpleConv[(int)f.GetPredefType()][(int)t.GetPredefType()];
            bool isConst = expr.Kind == EXPRKIND.CONSTANT;
            if (kind == '-')
            {
                // '-' means no conversion at all, even with a cast (every pair involving bool
                // except bool to itself).
                return null;
            }
            if (from.IsEnumType() || to.IsEnumType())
            {
                // Without a cast, the only conversion into or out of an enum is an integral,
                // non-char constant equal to zero converted into an enum. Example: literal 0 to an
                // enum is accepted; 1, or '\0', is rejected.
                bool zeroToEnum = isConst && to.IsEnumType() && !from.IsEnumType() && f.FundamentalType() <= FUNDTYPE.LASTINTEGRAL
                    && !f.IsPredefType(PREDEFTYPE.CHAR) && (expr as EXPRCONSTANT).ConstVal.GetLong() == 0;
                if (!isExplicit && !zeroToEnum)
                {
                    return null;
                }
            }
            else if (kind == 'E' && !isExplicit)
            {
                // An explicit-only pair is still allowed implicitly for a constant whose value
                // fits the target, as decided by IsImplicitConstant.
                if (!isConst || !IsImplicitConstant(expr as EXPRCONSTANT, f, t))
                {
                    return null;
                }
            }
            if (isConst)
            {
                // Constants are folded instead of cast. Overflow is rejected only for a cast in a
                // checked constant context; implicit conversions that reach here cannot lose
                // range, apart from the decimal cases ConvertConstValue always refuses.
                object value = ConvertConstValue((expr as EXPRCONSTANT).ConstVal.GetObject(), t, isExplicit && CheckedContext.IsConstant);
                if (value == null)
                {
                    if ((flags & ConvFlags.NoError) != 0)
                    {
                        return null;
                    }
                    // A decimal source gets the plain out-of-range error; other sources get the
                    // message suggesting an unchecked context.
                    compiler.Error(tree, f.IsPredefType(PREDEFTYPE.DECIMAL) ? CSCERRID.ERR_ConstOutOfRange : CSCERRID.ERR_ConstOutOfRangeChecked, new ErrArg(KeyText(expr as EXPRCONSTANT)), new ErrArg(to));
                    return NewError(tree);
                }
                return NewConst(to, value, expr.TreeNode);
            }
            // Same underlying type (an enum and its own base type, or two enums with one base):
            // only the static type changes.
            if (f == t)
            {
                return NewCast(expr, to, CheckedContext.IsNormal ? EXPRFLAG.CHECKOVERFLOW : 0);
            }
            if (f.IsPredefType(PREDEFTYPE.DECIMAL) || t.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                // Decimal operators work on the underlying type, so an enum operand is first cast
                // to that type and the operator's result is cast back to the enum target.
                EXPR value = f == from ? expr : NewCast(expr, f, 0);
                EXPR call = DecimalConvert(value, t, tree);
                if (call == null)
                {
                    return null;
                }
                return t == to ? call : NewCast(call, to, 0);
            }
            return NewCast(expr, to, CheckedContext.IsNormal ? EXPRFLAG.CHECKOVERFLOW : 0);
        }

        /// <summary>
        /// Decides whether a constant may use an explicit-only conversion implicitly. Only int and
        /// long sources qualify. Example: int 200 to byte is true; -1 to uint is false; long 5 to
        /// ulong is true.
        /// </summary>
        private static bool IsImplicitConstant(EXPRCONSTANT expr, TYPESYM f, TYPESYM t)
        {
            PREDEFTYPE pf = f.GetPredefType(), pt = t.GetPredefType();
            // Read as a long so one range test covers every int and long value.
            long value = expr.ConstVal.GetLong();
            if (pf == PREDEFTYPE.INT)
            {
                switch (pt)
                {
                    case PREDEFTYPE.SBYTE: return value >= sbyte.MinValue && value <= sbyte.MaxValue;
                    case PREDEFTYPE.BYTE: return value >= byte.MinValue && value <= byte.MaxValue;
                    case PREDEFTYPE.SHORT: return value >= short.MinValue && value <= short.MaxValue;
                    case PREDEFTYPE.USHORT: return value >= ushort.MinValue && value <= ushort.MaxValue;
                    case PREDEFTYPE.UINT:
                    // Any non-negative int fits uint and ulong, so only the sign is checked.
                    case PREDEFTYPE.ULONG: return value >= 0;
                }
            }
            // The only other case allowed is a non-negative long constant to ulong; every other
            // pair stays explicit-only.
            return pf == PREDEFTYPE.LONG && pt == PREDEFTYPE.ULONG && value >= 0;
        }

        /// <summary>
        /// A decimal conversion through System.Decimal's op_Implicit/op_Explicit.
        /// </summary>
        private EXPR DecimalConvert(EXPR expr, TYPESYM to, BASENODE tree)
        {
            // Decimal is prepared so its operator members can be looked up.
            AGGTYPESYM dec = PT(PREDEFTYPE.DECIMAL);
            compiler.EnsureState(dec, AggStateEnum.Prepared);
            // Tries op_Implicit, then op_Explicit, and uses the first operator whose single
            // parameter type equals the operand type and whose return type equals the target
            // exactly.
            foreach (PREDEFNAME pn in new[] { PREDEFNAME.OPIMPLICITMN, PREDEFNAME.OPEXPLICITMN })
            {
                for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(pn), dec.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
                {
                    METHSYM m = sym as METHSYM;
                    if (TypeArray.Size(m.ParameterTypes) == 1 && m.ParameterTypes[0] == expr.TypeSym && m.ReturnTypeSym == to)
                    {
                        return BuildCall(tree, new MethWithInst(m, dec, null), null, new List<EXPR> { expr }, false);
                    }
                }
            }
            // With no exact operator, a decimal goes through long (or ulong for unsigned targets),
            // and the result is narrowed by an ordinary cast.
            EXPR viaInt = null;
            if (expr.TypeSym.IsPredefType(PREDEFTYPE.DECIMAL) && to.IsSimpleType())
            {
                viaInt = DecimalConvert(expr, PT(to.IsUnsigned() ? PREDEFTYPE.ULONG : PREDEFTYPE.LONG), tree);
            }
            else if (to.IsPredefType(PREDEFTYPE.DECIMAL) && expr.TypeSym.IsSimpleType())
            {
                // For the decimal target direction, the operand is widened to long or ulong,
                // matching its signedness, and the lookup is retried with that type.
                return DecimalConvert(NewCast(expr, PT(expr.TypeSym.IsUnsigned() ? PREDEFTYPE.ULONG : PREDEFTYPE.LONG), 0), to, tree);
            }
            // The narrowing cast checks overflow only in a normal (checked) context; null here
            // means no route was found.
            return viaInt == null ? null : NewCast(viaInt, to, CheckedContext.IsNormal ? EXPRFLAG.CHECKOVERFLOW : 0);
        }

        /// <summary>
        /// A constant value converted to the simple type type (its CLR representation); null on
        /// overflow when check is set. Unchecked conversions wrap.
        /// </summary>
        private static object ConvertConstValue(object value, TYPESYM type, bool check)
        {
            // Wrapper that maps the type symbol to its PREDEFTYPE for the overload below.
            return ConvertConstValue(value, type.GetPredefType(), check);
        }

        /// <summary>
        /// Folds a boxed constant into the CLR value of target pt. It returns null when the
        /// conversion must fail; otherwise an unchecked overflow wraps like a runtime cast.
        /// </summary>
        private static object ConvertConstValue(object value, PREDEFTYPE pt, bool check)
        {
            // bool converts only to bool, in both directions; mixing bool with any other type is
            // null.
            if (value is bool || pt == PREDEFTYPE.BOOL)
            {
                return value is bool && pt == PREDEFTYPE.BOOL ? value : null;
            }
            if (pt == PREDEFTYPE.FLOAT || pt == PREDEFTYPE.DOUBLE)
            {
                // Each source is unboxed to its own type before widening, because a boxed value
                // cannot be cast straight to double; char and ulong are listed because they need
                // their exact unboxing casts.
                double d = value is decimal ? (double)(decimal)value : value is float ? (float)value : value is double ? (double)value
                    : value is ulong ? (ulong)value : value is char ? (char)value : System.Convert.ToDouble(value);
                // a long or ulong is rounded to float once, not through double
                return pt == PREDEFTYPE.FLOAT ? (object)(value is long ? (float)(long)value : value is ulong ? (float)(ulong)value : (float)d) : d;
            }
            // n holds the value as a decimal so that one range test below serves every integral
            // target.
            decimal n;
            if (value is float || value is double)
            {
                double d = System.Convert.ToDouble(value);
                // NaN, infinity and values too large in magnitude give null when checked or when
                // the target is decimal. Otherwise the unchecked result is zero of the target
                // type.
                if (double.IsNaN(d) || double.IsInfinity(d) || Math.Abs(d) >= 7.9228162514264338E+28)
                {
                    if (check || pt == PREDEFTYPE.DECIMAL)
                    {
                        return null;
                    }
                    return System.Convert.ChangeType(0, TypeOf(pt));
                }
                // a whole number within long or ulong is taken exactly (decimal keeps only 15 digits of a double)
                double t = Math.Truncate(d);
                // Truncation toward zero matches a runtime float-to-integer cast. Values within
                // long, or positive within ulong, pass through an integer so every digit survives;
                // a decimal target keeps the fraction via (decimal)d.
                n = pt == PREDEFTYPE.DECIMAL ? (decimal)d : t >= -9.2233720368547758E+18 && t < 9.2233720368547758E+18 ? (long)t
                    : t > 0 && t < 1.8446744073709552E+19 ? (ulong)t : (decimal)t;
            }
            else
            {
                // Enum constants are unboxed through their underlying type, because
                // Convert.ToDecimal does not accept an enum value directly.
                n = value is char ? (char)value : value is Enum ? System.Convert.ToDecimal(System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())))
                    : System.Convert.ToDecimal(value);
            }
            if (pt == PREDEFTYPE.DECIMAL)
            {
                return n;
            }
            decimal min, max;
            switch (pt)
            {
                case PREDEFTYPE.SBYTE: min = sbyte.MinValue; max = sbyte.MaxValue; break;
                case PREDEFTYPE.BYTE: min = byte.MinValue; max = byte.MaxValue; break;
                case PREDEFTYPE.SHORT: min = short.MinValue; max = short.MaxValue; break;
                case PREDEFTYPE.USHORT: min = ushort.MinValue; max = ushort.MaxValue; break;
                case PREDEFTYPE.CHAR: min = char.MinValue; max = char.MaxValue; break;
                case PREDEFTYPE.INT: min = int.MinValue; max = int.MaxValue; break;
                case PREDEFTYPE.UINT: min = uint.MinValue; max = uint.MaxValue; break;
                case PREDEFTYPE.LONG: min = long.MinValue; max = long.MaxValue; break;
                default: min = ulong.MinValue; max = ulong.MaxValue; break;
            }
            // Fractions are dropped before the range test, so a decimal source of 3.7 to int
            // yields 3.
            n = Math.Truncate(n);
            if (n < min || n > max)
            {
                // Overflow fails when checked, and always for a decimal source, because decimal
                // narrowing throws at runtime in any context.
                if (check || value is decimal)
                {
                    return null;
                }
                // Out-of-range values are reduced to 64 bits and then truncated. Example:
                // unchecked int 300 to byte gives bits 300 and (byte)300 = 44; -1 to byte gives
                // all-ones bits and 255.
                ulong bits = n < 0 ? unchecked((ulong)(long)Math.Max(n, long.MinValue)) : (ulong)Math.Min(n, ulong.MaxValue);
                switch (pt)
                {
                    case PREDEFTYPE.SBYTE: return unchecked((sbyte)bits);
                    case PREDEFTYPE.BYTE: return unchecked((byte)bits);
                    case PREDEFTYPE.SHORT: return unchecked((short)bits);
                    case PREDEFTYPE.USHORT: return unchecked((ushort)bits);
                    case PREDEFTYPE.CHAR: return unchecked((char)bits);
                    case PREDEFTYPE.INT: return unchecked((int)bits);
                    case PREDEFTYPE.UINT: return unchecked((uint)bits);
                    case PREDEFTYPE.LONG: return unchecked((long)bits);
                    default: return bits;
                }
            }
            // Convert.ChangeType cannot turn a decimal into a char, so char is cast directly;
            // every other type goes through ChangeType, with the range already checked.
            return pt == PREDEFTYPE.CHAR ? (object)(char)n : System.Convert.ChangeType(n, TypeOf(pt));
        }

        /// <summary>
        /// Maps a PREDEFTYPE to its CLR type, for ChangeType; types not listed map to
        /// typeof(string).
        /// </summary>
        private static Type TypeOf(PREDEFTYPE pt)
        {
            switch (pt)
            {
                case PREDEFTYPE.SBYTE: return typeof(sbyte);
                case PREDEFTYPE.BYTE: return typeof(byte);
                case PREDEFTYPE.SHORT: return typeof(short);
                case PREDEFTYPE.USHORT: return typeof(ushort);
                case PREDEFTYPE.CHAR: return typeof(char);
                case PREDEFTYPE.INT: return typeof(int);
                case PREDEFTYPE.UINT: return typeof(uint);
                case PREDEFTYPE.LONG: return typeof(long);
                case PREDEFTYPE.ULONG: return typeof(ulong);
                case PREDEFTYPE.FLOAT: return typeof(float);
                case PREDEFTYPE.DOUBLE: return typeof(double);
                case PREDEFTYPE.DECIMAL: return typeof(decimal);
                case PREDEFTYPE.BOOL: return typeof(bool);
            }
            return typeof(string);
        }

        /// <summary>
        /// Reference conversions, boxing and unboxing (type parameters included).
        /// </summary>
        private EXPR ReferenceConvert(EXPR expr, TYPESYM from, TYPESYM to, bool isExplicit)
        {
            // Implicit reference and boxing conversions are tried first; the explicit rules follow
            // only for casts.
            bool fromRef = from.IsReferenceType(), toRef = to.IsReferenceType();
            bool fromVar = from.IsTYVARSYM, toVar = to.IsTYVARSYM;
            // Both sides must be a class/struct/interface aggregate, an array or a type parameter;
            // any other symbol kind is left to other paths.
            if (!from.IsAGGTYPESYM && !from.IsARRAYSYM && !fromVar || !to.IsAGGTYPESYM && !to.IsARRAYSYM && !toVar)
            {
                return null;
            }
            // Implicit case: to is a base of from. A type parameter source may go only to a
            // reference type or another type parameter, never to a value-type bound.
            if (compiler.IsBaseType(from, to) && (toRef || toVar || !fromVar)) // not from U to a struct bound such as int (U : T, T = int)
            {
                if (fromRef && (toRef || toVar))
                {
                    // Reference to reference, or into a type parameter, is a plain cast. A type
                    // parameter source still gets BOX when the target is not a type parameter,
                    // because its runtime form may be a value.
                    return NewCast(expr, to, fromVar && !toVar ? EXPRFLAG.BOX : 0);
                }
                if (!fromRef && (toRef || !toVar))
                {
                    // A value type to a reference type (for example a struct to an interface it
                    // implements) boxes.
                    return NewCast(expr, to, EXPRFLAG.BOX);
                }
                // The remaining case is a value type into a type parameter, which is built as an
                // unbox.
                return NewCast(expr, to, EXPRFLAG.UNBOX);
            }
            if (!isExplicit)
            {
                return null;
            }
            if (toVar)
            {
                // Cast to a type parameter from object, from an interface, or from a reference
                // type that the type parameter has as a base: an unbox that also covers reference
                // instantiations.
                if (fromRef && (from.IsPredefType(PREDEFTYPE.OBJECT) || from.IsInterfaceType() || compiler.IsBaseType(to, from)))
                {
                    return NewCast(expr, to, EXPRFLAG.UNBOX);
                }
                // Between two type parameters, where one has the other as a base, the value is
                // boxed to object and then unboxed to the target.
                return fromVar && compiler.IsBaseType(to, from) ? NewCast(NewCast(expr, PT(PREDEFTYPE.OBJECT), EXPRFLAG.BOX), to, EXPRFLAG.UNBOX) : null;
            }
            if (fromVar)
            {
                if (to.IsInterfaceType())
                {
                    // A type parameter casts to any interface, by boxing to object and then doing
                    // a checked reference conversion.
                    return NewCast(NewCast(expr, PT(PREDEFTYPE.OBJECT), EXPRFLAG.BOX), to, EXPRFLAG.REFCHECK);
                }
                return null;
            }
            if (compiler.IsBaseType(to, from))
            {
                // Downcast: to derives from from. A reference target gets a runtime type check; a
                // value-type target (for example object to int) unboxes.
                return NewCast(expr, to, toRef ? EXPRFLAG.REFCHECK : EXPRFLAG.UNBOX);
            }
            if (!fromRef || !toRef)
            {
                return null;
            }
            bool fromIface = from.IsInterfaceType(), toIface = to.IsInterfaceType();
            // Sealed classes and arrays cannot have unseen subclasses, which limits the interface
            // casts below.
            bool fromSealed = from.IsAGGTYPESYM && from.GetAggregate().IsSealed || from.IsARRAYSYM;
            bool toSealed = to.IsAGGTYPESYM && to.GetAggregate().IsSealed || to.IsARRAYSYM;
            // An interface casts to another interface, to an unsealed class, or to a type that
            // implements it; a class casts to an interface unless the class is sealed.
            if (fromIface && (toIface || !toSealed || compiler.IsBaseType(to, from)) || toIface && !fromSealed)
            {
                return NewCast(expr, to, EXPRFLAG.REFCHECK);
            }
            if (from.IsARRAYSYM && to.IsARRAYSYM && (from as ARRAYSYM).Rank == (to as ARRAYSYM).Rank)
            {
                TYPESYM fe = (from as ARRAYSYM).ElementTypeSym, te = (to as ARRAYSYM).ElementTypeSym;
                // Arrays of equal rank cast when the reference element types have an explicit
                // reference conversion, checked recursively through a typed placeholder.
                if (fe.IsReferenceType() && te.IsReferenceType() && ReferenceConvert(New<EXPRWRAP>(EXPRKIND.WRAP, null, fe), fe, te, true) != null)
                {
                    return NewCast(expr, to, EXPRFLAG.REFCHECK);
                }
            }
            // S[] to IList<T> (or a base interface of it) and back, when S and T convert by reference
            ARRAYSYM arr = (from.IsARRAYSYM ? from : to) as ARRAYSYM;
            // list is the non-array side; it qualifies only as a one-argument generic interface
            // that IList<T> derives from (or IList<T> itself), if G_ILIST is available.
            AGGTYPESYM list = (from.IsARRAYSYM ? to : from) as AGGTYPESYM;
            AGGSYM ilist = compiler.GetOptPredefAgg(PREDEFTYPE.G_ILIST, false);
            if (arr != null && arr.Rank == 1 && list != null && list.IsInterfaceType() && list.AllTypeArguments.Count == 1 && ilist != null && compiler.IsBaseAggregate(ilist, list.GetAggregate()))
            {
                TYPESYM fe = from.IsARRAYSYM ? arr.ElementTypeSym : list.AllTypeArguments[0], te = from.IsARRAYSYM ? list.AllTypeArguments[0] : arr.ElementTypeSym;
                if (fe.IsReferenceType() && te.IsReferenceType() && ReferenceConvert(New<EXPRWRAP>(EXPRKIND.WRAP, null, fe), fe, te, true) != null)
                {
                    return NewCast(expr, to, EXPRFLAG.REFCHECK);
                }
            }
            return null;
        }

        /// <summary>
        /// T to T? (wrapping), T? to T (explicit, Value), S? to T? (lifted), boxing T? and unboxing
        /// to T?.
        /// </summary>
        private EXPR NullableConvert(EXPR expr, TYPESYM from, TYPESYM to, ConvFlags flags, BASENODE tree)
        {
            // Conversions into a nullable are handled first; the code after the to.IsNUBSYM block
            // handles a nullable source with a non-nullable target.
            bool isExplicit = (flags & ConvFlags.Explicit) != 0;
            if (to.IsNUBSYM)
            {
                TYPESYM toBase = (to as NUBSYM).BaseTypeSym;
                if (!from.IsNUBSYM)
                {
                    if (from.IsReferenceType())
                    {
                        // From a reference type (for example object) to T? is only a cast, built
                        // as an unbox.
                        return isExplicit && compiler.IsBaseType(toBase, from) ? NewCast(expr, to, EXPRFLAG.UNBOX) : null;
                    }
                    // T to U? converts T to U with a standard conversion, then wraps the result in
                    // the nullable constructor.
                    EXPR inner = Convert(expr, toBase, flags | ConvFlags.NoUD, tree);
                    return inner == null ? null : WrapNullable(inner, to as NUBSYM, tree);
                }
                TYPESYM fromBase = (from as NUBSYM).BaseTypeSym;
                // Probe for S to T without user-defined operators before any temp or call is
                // built, so a failing lifted conversion leaves no partial tree behind.
                if (Convert(New<EXPRWRAP>(EXPRKIND.WRAP, null, fromBase), toBase, flags | ConvFlags.NoUD | ConvFlags.NoError, tree) == null)
                {
                    return null;
                }
                // The source is stored in a temp, because it is read twice: once for HasValue and
                // once for GetValueOrDefault.
                EXPRSTTMP st = NewTemp(expr);
                EXPR value = Convert(BindNubMember(tree, LoadTemp(st), PREDEFNAME.GETVALUEORDEFAULT, false), toBase, flags, tree);
                EXPR lifted = LiftedValue(st, value, to as NUBSYM, tree);
                // treeConverted maps the built expression back to the original nullable operand.
                treeConverted[lifted] = expr;
                return lifted;
            }
            TYPESYM baseType = (from as NUBSYM).BaseTypeSym;
            if (to.IsReferenceType())
            {
                // Boxing a nullable: the target must be a base of the underlying type or of the
                // Nullable aggregate itself.
                return compiler.IsBaseType(baseType, to) || compiler.IsBaseType((from as NUBSYM).GetAggTypeSym(), to) ? NewCast(expr, to, EXPRFLAG.BOX) : null;
            }
            // T? to T is explicit only, and only when the underlying type converts to the target
            // by a standard conversion.
            if (!isExplicit || Convert(New<EXPRWRAP>(EXPRKIND.WRAP, null, baseType), to, flags | ConvFlags.NoUD | ConvFlags.NoError, tree) == null)
            {
                return null;
            }
            // The cast reads Value, then converts that value to the target with the caller's
            // flags.
            EXPR val = BindPredefCall(tree, (from as NUBSYM).GetAggTypeSym(), compiler.NameManager.GetPredefinedName(PREDEFNAME.CAP_VALUE), expr, null, true);
            EXPR result = Convert(val, to, flags, tree);
            if (result != null)
            {
                treeConverted[result] = expr;
            }
            return result;
        }

        /// <summary>
        /// st.HasValue ? new type(value) : null, value being computed from the nullable stored in st.
        /// </summary>
        private EXPR LiftedValue(EXPRSTTMP st, EXPR value, NUBSYM type, BASENODE tree)
        {
            // Seq evaluates the store into st once; the conditional then yields a new nullable
            // built from value when there is a value, and a zero-initialised (null) nullable
            // otherwise.
            return Seq(st, NewBinop(EXPRKIND.QMARK, type, BindNubMember(tree, LoadTemp(st), PREDEFNAME.HASVALUE, true),
                NewBinop(EXPRKIND.COLON, type, WrapNullable(value, type, tree), New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, tree, type), null), tree));
        }

        private EXPR WrapNullable(EXPR value, NUBSYM type, BASENODE tree)
        {
            // Nullable is prepared so its constructor can be found.
            AGGTYPESYM nullable = type.GetAggTypeSym();
            compiler.EnsureState(nullable, AggStateEnum.Prepared);
            for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), nullable.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM ctor = sym as METHSYM;
                // The first instance constructor with one parameter is taken as the wrapping
                // constructor; if none is found the result is null.
                if (!ctor.IsStatic && TypeArray.Size(ctor.ParameterTypes) == 1)
                {
                    EXPR call = BuildCall(tree, new MethWithInst(ctor, nullable, null), null, new List<EXPR> { value }, false);
                    // Marked as an object creation, and retyped to the nullable symbol, so the
                    // expression has the T? type that callers compare against.
                    call.Flags |= EXPRFLAG.NEWOBJCALL;
                    call.TypeSym = type;
                    return call;
                }
            }
            return null;
        }

        /// <summary>
        /// User-defined conversions: the op_Implicit (and for a cast op_Explicit) operators of the
        /// source and target types and their bases; the most specific one is used between standard
        /// conversions.
        /// </summary>
        private EXPR UserConvert(EXPR expr, TYPESYM to, ConvFlags flags, BASENODE tree)
        {
            // Candidate operators come from the source and target types and their base classes. A
            // conversion is then built as: standard conversion, operator call, standard
            // conversion.
            bool isExplicit = (flags & ConvFlags.Explicit) != 0;
            TYPESYM from = expr.TypeSym;
            List<AGGTYPESYM> types = new List<AGGTYPESYM>();
            // Nullables are stripped so that the operators of the underlying structs are searched.
            // Interfaces stop the walk, and object is skipped; each type is added once even when
            // both sides share bases.
            foreach (TYPESYM t in new[] { from.StripNubs(), to.StripNubs() })
            {
                for (AGGTYPESYM ats = t as AGGTYPESYM; ats != null && !ats.IsInterfaceType(); ats = ats.GetBaseClass())
                {
                    compiler.EnsureState(ats, AggStateEnum.Prepared);
                    if (!types.Contains(ats) && !ats.IsPredefType(PREDEFTYPE.OBJECT))
                    {
                        types.Add(ats);
                    }
                }
            }
            List<MethWithInst> cands = new List<MethWithInst>();
            List<TYPESYM> sources = new List<TYPESYM>(), targets = new List<TYPESYM>();
            ConvFlags std = ConvFlags.NoUD | ConvFlags.NoError;
            foreach (AGGTYPESYM ats in types)
            {
                // A cast also considers op_Explicit; an implicit conversion uses op_Implicit only.
                foreach (PREDEFNAME pn in isExplicit ? new[] { PREDEFNAME.OPIMPLICITMN, PREDEFNAME.OPEXPLICITMN } : new[] { PREDEFNAME.OPIMPLICITMN })
                {
                    for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(pn), ats.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
                    {
                        METHSYM m = sym as METHSYM;
                        if (!m.IsConversionOperator || TypeArray.Size(m.ParameterTypes) != 1)
                        {
                            continue;
                        }
                        // Parameter and return types are substituted with the declaring type's
                        // type arguments before they are compared.
                        TYPESYM p = SymMgr.SubstType(m.ParameterTypes[0], ats), r = SymMgr.SubstType(m.ReturnTypeSym, ats);
                        // Lifting: when both ends are nullable and the operator maps non-nullable
                        // value types, it is treated as S? to T?.
                        if (from.IsNUBSYM && to.IsNUBSYM && p.IsValueType() && !p.IsNUBSYM && r.IsValueType() && !r.IsNUBSYM)
                        {
                            p = SymMgr.GetNubType(p);
                            r = SymMgr.GetNubType(r);
                        }
                        // An operator applies when the source converts to its parameter. A cast
                        // also accepts the reverse direction. The return type must likewise reach
                        // the target, or, for a cast, be reachable from it.
                        bool inOk = Convert(expr, p, std, tree) != null || isExplicit && IsImplicitTypeConv(p, from, true);
                        bool outOk = Convert(New<EXPRWRAP>(EXPRKIND.WRAP, null, r), to, std, tree) != null
                            || isExplicit && IsImplicitTypeConv(to, r, true);
                        if (inOk && outOk)
                        {
                            cands.Add(new MethWithInst(m, ats, null));
                            sources.Add(p);
                            targets.Add(r);
                        }
                    }
                }
            }
            if (cands.Count == 0)
            {
                return null;
            }
            // The most specific source and target are chosen independently; a candidate is chosen
            // only if it matches both.
            TYPESYM bestSource = MostSpecific(sources, from, true, isExplicit);
            TYPESYM bestTarget = MostSpecific(targets, to, false, isExplicit);
            int chosen = -1;
            for (int i = 0; i < cands.Count; i++)
            {
                if (sources[i] == bestSource && targets[i] == bestTarget)
                {
                    // The same method found twice does not conflict; two different methods tied on
                    // the best pair are ambiguous.
                    if (chosen >= 0 && cands[chosen].Sym != cands[i].Sym)
                    {
                        chosen = -2;
                        break;
                    }
                    chosen = i;
                }
            }
            // Here chosen is -1 when nothing matched both bests (including a null best from
            // MostSpecific) or -2 for a tie; both report the ambiguity, naming the first and last
            // candidates.
            if (chosen < 0)
            {
                if ((flags & ConvFlags.NoError) == 0)
                {
                    compiler.Error(tree, CSCERRID.ERR_AmbigUDConv, new ErrArg(cands[0].Sym), new ErrArg(cands[cands.Count - 1].Sym), new ErrArg(from), new ErrArg(to));
                    return NewError(tree);
                }
                return null;
            }
            // The conversions on each side of the operator keep Explicit and NoError but always
            // add NoUD, so at most one user-defined operator is used.
            ConvFlags sub = (flags & ConvFlags.Explicit) | ConvFlags.NoUD | (flags & ConvFlags.NoError);
            EXPR arg = Convert(expr, sources[chosen], sub, tree);
            // The chosen source differs from the operator's declared parameter only in the lifted
            // case. The call then runs on GetValueOrDefault, inside LiftedValue, with the argument
            // held in a temp.
            if (sources[chosen] != SymMgr.SubstType(cands[chosen].MethSym.ParameterTypes[0], cands[chosen].AggTypeSym))
            {
                EXPRSTTMP st = NewTemp(arg);
                EXPR value = BuildCall(tree, cands[chosen], null, new List<EXPR> { BindNubMember(tree, LoadTemp(st), PREDEFNAME.GETVALUEORDEFAULT, false) }, false);
                return Convert(LiftedValue(st, value, targets[chosen] as NUBSYM, tree), to, sub, tree);
            }
            EXPR call = BuildCall(tree, cands[chosen], null, new List<EXPR> { arg }, false);
            return Convert(call, to, sub, tree);
        }

        /// <summary>
        /// The most specific type of a set: the exact type if present, else the one all others
        /// convert to (for sources: that converts to all others). For a cast where no source
        /// encompasses the exact type (no target is encompassed by it), the other way round.
        /// </summary>
        private TYPESYM MostSpecific(List<TYPESYM> types, TYPESYM exact, bool isSource, bool isExplicit)
        {
            // The exact type, if any candidate has it, always wins.
            if (types.Contains(exact))
            {
                return exact;
            }
            // For a cast, near keeps the types that encompass the exact type: sources it converts
            // to, and targets that convert to it. Without a cast every type counts.
            List<TYPESYM> near = isExplicit ? types.FindAll(t => isSource ? IsImplicitTypeConv(exact, t, true) : IsImplicitTypeConv(t, exact, true)) : types;
            // inward means "t must convert to every other". For sources found near, inward picks
            // the most encompassed type; for targets, or when no type was near, the direction
            // flips to the most encompassing.
            bool inward = isSource == (near.Count > 0);
            foreach (TYPESYM t in near.Count > 0 ? near : types)
            {
                bool all = true;
                foreach (TYPESYM u in near.Count > 0 ? near : types)
                {
                    if (u != t && !(inward ? IsImplicitTypeConv(t, u, true) : IsImplicitTypeConv(u, t, true)))
                    {
                        all = false;
                        break;
                    }
                }
                if (all)
                {
                    return t;
                }
            }
            // Null when no single type relates to all others; UserConvert then reports ambiguity.
            return null;
        }

        //------------------------------------------------------------
        // Delegates
        //------------------------------------------------------------

        /// <summary>
        /// new D(obj.M) from the method of the group that best matches D's Invoke: the delegate
        /// constructor called with the target object and a FUNCPTR.
        /// </summary>
        private EXPR MethodGroupToDelegate(EXPRMEMGRP grp, AGGTYPESYM delType, ConvFlags flags, BASENODE tree)
        {
            // The delegate's Invoke signature drives overload resolution; a group of non-methods,
            // or a delegate type without Invoke, gives no conversion.
            METHSYM invoke = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE), delType.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
            if (invoke == null || grp.SymKind != SYMKIND.METHSYM)
            {
                return null;
            }
            TypeArray ps = SymMgr.SubstTypeArray(invoke.ParameterTypes, delType);
            List<EXPR> args = new List<EXPR>();
            // Each delegate parameter becomes a typed placeholder, so overload resolution picks
            // the method as if called with those argument types.
            for (int i = 0; i < ps.Count; i++)
            {
                args.Add(New<EXPRWRAP>(EXPRKIND.WRAP, null, ps[i]));
            }
            // Member lookup is qualified by the object's type, except when there is no object or
            // the object is base.
            MemberSet set = LookupMembers(grp.ParentTypeSym, grp.Name, TypeArray.Size(grp.TypeArguments), SYMBMASK.METHSYM, grp.ObjectExpr == null || IsBase(grp.ObjectExpr) ? null : grp.ObjectExpr.TypeSym);
            METHLIST best = ResolveOverload(tree, set.Syms, args, grp.TypeArguments, grp.Name, false);
            // Only when no method of that name exists at all are extension methods tried; a failed
            // resolution among found methods is not retried.
            if (best == null && set.Syms.Count == 0)
            {
                return ExtensionToDelegate(grp, delType, SymMgr.SubstType(invoke.ReturnTypeSym, delType), args, flags, tree);
            }
            // A method chosen only in its expanded params form cannot bind to a delegate.
            if (best == null || best.IsExpanded)
            {
                return null;
            }
            // Parameters must be identical, or the delegate's parameter must convert to the
            // method's by reference, so value types must match exactly.
            if ((flags & ConvFlags.NoError) == 0 && !DelegateParamsMatch(args, best.ParameterTypes, 0))
            {
                compiler.Error(tree, CSCERRID.ERR_MethDelegateMismatch, new ErrArg(grp.Name), new ErrArg(delType));
                return NewError(tree);
            }
            METHSYM meth = best.MethPropWithInst.Sym as METHSYM;
            TYPESYM ret = SymMgr.SubstType(meth.ReturnTypeSym, best.MethPropWithInst.AggTypeSym.AllTypeArguments, best.MethPropWithInst.TypeArguments);
            TYPESYM delRet = SymMgr.SubstType(invoke.ReturnTypeSym, delType);
            // Return types must be equal, or a reference type that converts implicitly to the
            // delegate's return type. Example: a method returning string fits a delegate returning
            // object.
            if (ret != delRet && !(ret.IsReferenceType() && IsImplicitTypeConv(ret, delRet)))
            {
                if ((flags & ConvFlags.NoError) == 0)
                {
                    compiler.Error(tree, CSCERRID.ERR_BadRetType, new ErrArg(meth), new ErrArg(ret));
                    return NewError(tree);
                }
                return null;
            }
            // A probe stops here with a placeholder of the delegate type. Constraint and object
            // checks (and their errors) happen only when the conversion is really built.
            if ((flags & ConvFlags.NoError) != 0)
            {
                return New<EXPRWRAP>(EXPRKIND.WRAP, tree, delType);
            }
            if (TypeArray.Size(meth.TypeVariables) > 0
                && !compiler.ClsDeclRec.CheckConstraints(meth, meth.TypeVariables, best.MethPropWithInst.TypeArguments, best.MethPropWithInst.AggTypeSym.AllTypeArguments, tree))
            {
                return NewError(tree);
            }
            EXPR obj = meth.IsStatic ? null : grp.ObjectExpr;
            // A delegate cannot be created from a G_OPTIONAL method on a nullable object.
            if (obj != null && obj.TypeSym.IsNUBSYM && meth.ClassSym.IsPredefAgg(PREDEFTYPE.G_OPTIONAL))
            {
                compiler.Error(tree, CSCERRID.ERR_DelegateOnNullable, new ErrArg(meth));
                return NewError(tree);
            }
            if (!meth.IsStatic && obj == null)
            {
                compiler.Error(tree, CSCERRID.ERR_ObjectRequired, new ErrArg(meth));
                return NewError(tree);
            }
            // A static method reached through an explicit object is an error; the implicit this of
            // a simple name is allowed.
            if (meth.IsStatic && grp.ObjectExpr != null && (grp.ObjectExpr.Flags & EXPRFLAG.IMPLICITTHIS) == 0)
            {
                compiler.Error(tree, CSCERRID.ERR_ObjectProhibited, new ErrArg(meth));
                return NewError(tree);
            }
            if (obj != null && (obj.Flags & EXPRFLAG.IMPLICITTHIS) != 0)
            {
                // Binding to an instance method through the implicit this captures this, which
                // CheckCapture must see.
                CheckCapture(thisPointer, tree);
            }
            return NewDelegate(tree, delType, new MethWithInst(meth, best.MethPropWithInst.AggTypeSym, best.MethPropWithInst.TypeArguments), obj);
        }

        /// <summary>
        /// Whether each delegate parameter type (the types of args) is the method's parameter type
        /// from index skip on, or converts to it by reference.
        /// </summary>
        private bool DelegateParamsMatch(List<EXPR> args, TypeArray methPs, int skip)
        {
            // Index i of the delegate parameters is compared with i + skip of the method
            // parameters; MethodGroupToDelegate passes skip 0.
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i].TypeSym != methPs[i + skip] && !(args[i].TypeSym.IsReferenceType() && IsImplicitTypeConv(args[i].TypeSym, methPs[i + skip])))
                {
                    return false;
                }
            }
            return true;
        }

        private EXPR NewDelegate(BASENODE tree, AGGTYPESYM delType, MethWithInst mwi, EXPR obj)
        {
            CheckObsolete(tree, mwi.MethSym);
            // Partial methods without a body, and methods with conditional symbols, may not be
            // bound to delegates.
            if (mwi.MethSym.IsPartialMethod && mwi.MethSym.HasNoBody || mwi.MethSym.ConditionalSymbolNameList != null && mwi.MethSym.ConditionalSymbolNameList.Count > 0)
            {
                compiler.Error(tree, CSCERRID.ERR_DelegateOnConditional, new ErrArg(mwi.MethSym));
                return NewError(tree);
            }
            bool isBase = IsBase(obj);
            // BASECALL is cleared on the object. Because isBase also keeps fn.ObjectExpr unset
            // below, the method is not dispatched virtually through the object.
            if (obj != null && isBase)
            {
                obj.Flags &= ~EXPRFLAG.BASECALL;
            }
            EXPRFUNCPTR fn = New<EXPRFUNCPTR>(EXPRKIND.FUNCPTR, tree, SymMgr.GetMethGrpType());
            fn.MethWithInst = mwi;
            // A static method receives a null object as its target.
            if (obj == null)
            {
                obj = NewConst(PT(PREDEFTYPE.OBJECT), null, tree);
            }
            else
            {
                // The constructor takes an object target, so struct and type-parameter receivers
                // are boxed.
                if (obj.TypeSym.IsValueType() || obj.TypeSym.IsTYVARSYM)
                {
                    obj = NewCast(obj, PT(PREDEFTYPE.OBJECT), EXPRFLAG.BOX);
                }
                // Only virtual or abstract methods, called other than through base, record the
                // object on the function pointer for virtual lookup.
                if ((mwi.MethSym.IsVirtual || mwi.MethSym.IsAbstract) && !isBase)
                {
                    fn.ObjectExpr = obj;
                }
            }
            compiler.EnsureState(delType, AggStateEnum.Prepared);
            for (SYM sym = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.CTOR), delType.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
            {
                METHSYM ctor = sym as METHSYM;
                // The delegate's two-parameter instance constructor is taken, which takes the
                // target object and the function pointer.
                if (!ctor.IsStatic && TypeArray.Size(ctor.ParameterTypes) == 2)
                {
                    EXPR call = BuildCall(tree, new MethWithInst(ctor, delType, null), null, new List<EXPR> { obj, fn }, false);
                    call.Flags |= EXPRFLAG.NEWOBJCALL;
                    call.TypeSym = delType;
                    return call;
                }
            }
            compiler.Error(tree, CSCERRID.ERR_BadDelegateConstructor, new ErrArg(delType));
            return NewError(tree);
        }

        private EXPR BindNewDelegate(BASENODE tree, AGGTYPESYM delType, List<EXPR> args)
        {
            // new D(...) needs exactly one argument.
            if (args.Count != 1)
            {
                compiler.Error(tree, CSCERRID.ERR_MethodNameExpected);
                return NewError(tree);
            }
            EXPR arg = args[0];
            if (arg.Kind == EXPRKIND.MEMGRP)
            {
                // Unlike Convert, a failed method-group match here always gets the
                // delegate-mismatch error.
                EXPR result = MethodGroupToDelegate(arg as EXPRMEMGRP, delType, ConvFlags.None, tree);
                if (result == null)
                {
                    compiler.Error(tree, CSCERRID.ERR_MethDelegateMismatch, new ErrArg((arg as EXPRMEMGRP).Name), new ErrArg(delType));
                    return NewError(tree);
                }
                return result;
            }
            if (arg.Kind == EXPRKIND.ANONMETH || arg.Kind == EXPRKIND.LAMBDAEXPR)
            {
                return MustConvert(arg, delType, tree);
            }
            // Wrapping an existing delegate value binds the new delegate to that value's Invoke
            // method, with the value itself as the target object.
            if (arg.TypeSym.IsDelegateType())
            {
                METHSYM invoke = FindMember(compiler.NameManager.GetPredefinedName(PREDEFNAME.INVOKE), arg.TypeSym.GetAggregate(), SYMBMASK.METHSYM) as METHSYM;
                return NewDelegate(tree, delType, new MethWithInst(invoke, arg.TypeSym as AGGTYPESYM, null), arg);
            }
            compiler.Error(tree, CSCERRID.ERR_MethodNameExpected);
            return NewError(tree);
        }
    }
}
