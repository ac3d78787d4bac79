/*
 * Binds C# operator expressions and folds them when their operands are constant.
 * BindBinaryOperator tries each kind of operator in a fixed order: string constant equality, &&
 * and ||, pointers, user-defined operators, enum operators, concatenation, delegate combination, a
 * value type compared with null, lifted forms, the predefined candidate tables, and last reference
 * equality. Predefined operations end in BuildPredefBinop, which folds through FoldBinary and
 * FoldIntegral, turns decimal operations into operator calls and marks integral overflow checks
 * from CheckedContext. Lifted forms keep their operands in temporaries and record the unlifted
 * shape in treeLifted. Helpers return null for "not applicable" and an error expression for
 * failures that have been reported.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    // Predefined and user-defined operators, string concatenation, enum and delegate operators,
    // reference equality, constant folding and the checked context.
    internal partial class FUNCBREC
    {
        /// <summary>
        /// Operand types for +, -, *, /, % and the ordered comparisons, tried in this order by the
        /// candidate search in BindBinaryOperator. Narrower types such as byte or short are not
        /// listed; they reach these operators only through an implicit conversion to a listed type.
        /// Unary plus uses the same list.
        /// </summary>
        private static readonly PREDEFTYPE[] arithTypes = { PREDEFTYPE.INT, PREDEFTYPE.UINT, PREDEFTYPE.LONG, PREDEFTYPE.ULONG, PREDEFTYPE.FLOAT, PREDEFTYPE.DOUBLE, PREDEFTYPE.DECIMAL };
        /// <summary>
        /// The arithmetic list plus bool, used for == and !=.
        /// </summary>
        private static readonly PREDEFTYPE[] equalTypes = { PREDEFTYPE.INT, PREDEFTYPE.UINT, PREDEFTYPE.LONG, PREDEFTYPE.ULONG, PREDEFTYPE.FLOAT, PREDEFTYPE.DOUBLE, PREDEFTYPE.DECIMAL, PREDEFTYPE.BOOL };
        /// <summary>
        /// The integral types plus bool, used for &amp;, | and ^.
        /// </summary>
        private static readonly PREDEFTYPE[] bitTypes = { PREDEFTYPE.INT, PREDEFTYPE.UINT, PREDEFTYPE.LONG, PREDEFTYPE.ULONG, PREDEFTYPE.BOOL };
        /// <summary>
        /// Used for &lt;&lt; and &gt;&gt;, whose right operand is separately converted to int.
        /// BindUnaryOperator also uses it for ~, so bool has no ~.
        /// </summary>
        private static readonly PREDEFTYPE[] shiftTypes = { PREDEFTYPE.INT, PREDEFTYPE.UINT, PREDEFTYPE.LONG, PREDEFTYPE.ULONG };
        private static readonly PREDEFTYPE[] boolTypes = { PREDEFTYPE.BOOL };
        /// <summary>
        /// uint and ulong are not listed. A uint operand matches long through its implicit
        /// conversion. ulong is rejected before the search in BindUnaryOperator.
        /// </summary>
        private static readonly PREDEFTYPE[] negTypes = { PREDEFTYPE.INT, PREDEFTYPE.LONG, PREDEFTYPE.FLOAT, PREDEFTYPE.DOUBLE, PREDEFTYPE.DECIMAL };

        /// <summary>
        /// Maps an operator kind to the predefined name of its user-defined operator method. UPLUS
        /// and NEG get the unary names, so the same EXPRKIND serves both binary and unary lookup.
        /// </summary>
        private static PREDEFNAME OperatorName(EXPRKIND kind)
        {
            switch (kind)
            {
                case EXPRKIND.ADD: return PREDEFNAME.OPPLUS;
                case EXPRKIND.SUB: return PREDEFNAME.OPMINUS;
                case EXPRKIND.MUL: return PREDEFNAME.OPMULTIPLY;
                case EXPRKIND.DIV: return PREDEFNAME.OPDIVISION;
                case EXPRKIND.MOD: return PREDEFNAME.OPMODULUS;
                case EXPRKIND.BITAND: return PREDEFNAME.OPBITWISEAND;
                case EXPRKIND.BITOR: return PREDEFNAME.OPBITWISEOR;
                case EXPRKIND.BITXOR: return PREDEFNAME.OPXOR;
                case EXPRKIND.LSHIFT: return PREDEFNAME.OPLEFTSHIFT;
                case EXPRKIND.RSHIFT: return PREDEFNAME.OPRIGHTSHIFT;
                case EXPRKIND.EQ: return PREDEFNAME.OPEQUALITY;
                case EXPRKIND.NE: return PREDEFNAME.OPINEQUALITY;
                case EXPRKIND.LT: return PREDEFNAME.OPLESSTHAN;
                case EXPRKIND.LE: return PREDEFNAME.OPLESSTHANOREQUAL;
                case EXPRKIND.GT: return PREDEFNAME.OPGREATERTHAN;
                case EXPRKIND.GE: return PREDEFNAME.OPGREATERTHANOREQUAL;
                case EXPRKIND.UPLUS: return PREDEFNAME.OPUNARYPLUS;
                case EXPRKIND.NEG: return PREDEFNAME.OPUNARYMINUS;
                case EXPRKIND.BITNOT: return PREDEFNAME.OPCOMPLEMENT;
                case EXPRKIND.LOGNOT: return PREDEFNAME.OPNEGATION;
            }
            // COUNT means the kind has no overloadable method, for example && and ||.
            // BindUserBinaryOperator returns null on it, and BindLogical maps && and || to & and |
            // before calling it.
            return PREDEFNAME.COUNT;
        }

        /// <summary>
        /// Source text of the operator, used only as an argument of error messages. The unary and
        /// binary forms of + and - share their text.
        /// </summary>
        private static string OperatorText(EXPRKIND kind)
        {
            switch (kind)
            {
                case EXPRKIND.ADD: case EXPRKIND.UPLUS: return "+";
                case EXPRKIND.SUB: case EXPRKIND.NEG: return "-";
                case EXPRKIND.MUL: return "*";
                case EXPRKIND.DIV: return "/";
                case EXPRKIND.MOD: return "%";
                case EXPRKIND.BITAND: return "&";
                case EXPRKIND.BITOR: return "|";
                case EXPRKIND.BITXOR: return "^";
                case EXPRKIND.LSHIFT: return "<<";
                case EXPRKIND.RSHIFT: return ">>";
                case EXPRKIND.EQ: return "==";
                case EXPRKIND.NE: return "!=";
                case EXPRKIND.LT: return "<";
                case EXPRKIND.LE: return "<=";
                case EXPRKIND.GT: return ">";
                case EXPRKIND.GE: return ">=";
                case EXPRKIND.LOGAND: return "&&";
                case EXPRKIND.LOGOR: return "||";
                case EXPRKIND.BITNOT: return "~";
                case EXPRKIND.LOGNOT: return "!";
            }
            return "?";
        }

        private static bool IsCompare(EXPRKIND kind)
        {
            // Depends on EQ, NE, LT, LE, GT and GE being declared consecutively in EXPRKIND.
            // Inserting another kind inside that range would make it count as a comparison.
            return kind >= EXPRKIND.EQ && kind <= EXPRKIND.GE;
        }

        /// <summary>
        /// Whether operators on the type are looked for among its user-defined ones.
        /// </summary>
        private static bool HasUserOperators(TYPESYM type)
        {
            // Nullable wrappers are stripped, so S? is judged by S, and int? by int, which returns
            // false.
            type = type.StripNubs();
            // Simple types, enums and object get their operators from this file, so only other
            // aggregate types go to the user-operator search.
            return type.IsAGGTYPESYM && !type.IsSimpleType() && !type.IsEnumType() && !type.IsPredefType(PREDEFTYPE.OBJECT);
        }

        /// <summary>
        /// The order of the checks below decides which meaning wins. For example, user operators
        /// come before enum and string handling, and the predefined tables come after lifting. Each
        /// branch that returns null falls through to the next.
        /// </summary>
        private EXPR BindBinaryOperator(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            // An operand that already failed gives a single error expression, without a second
            // message about the operator.
            if (!a.IsOK || !b.IsOK)
            {
                return NewError(tree);
            }
            TYPESYM ta = a.TypeSym, tb = b.TypeSym;
            // A void operand can never take part, and a method group is allowed only when the
            // other side is a delegate type it may convert to.
            if (ta.IsVOIDSYM || tb.IsVOIDSYM || a.Kind == EXPRKIND.MEMGRP && !tb.IsDelegateType() || b.Kind == EXPRKIND.MEMGRP && !ta.IsDelegateType())
            {
                return BadBinop(tree, kind, a, b);
            }
            bool isString = ta.IsPredefType(PREDEFTYPE.STRING) || tb.IsPredefType(PREDEFTYPE.STRING);
            // Two string or null constants under == or != are folded with an ordinal comparison.
            // For "ab" != "ac", equal is false and kind == EQ is false, so the result is false ==
            // false, which is true.
            if (isString && (kind == EXPRKIND.EQ || kind == EXPRKIND.NE) && a.Kind == EXPRKIND.CONSTANT && b.Kind == EXPRKIND.CONSTANT
                && (ta.IsPredefType(PREDEFTYPE.STRING) || ta.IsNULLSYM) && (tb.IsPredefType(PREDEFTYPE.STRING) || tb.IsNULLSYM))
            {
                bool equal = string.Equals((a as EXPRCONSTANT).GetStringValue(), (b as EXPRCONSTANT).GetStringValue(), StringComparison.Ordinal);
                return NewBool(equal == (kind == EXPRKIND.EQ), tree);
            }
            // && and || must be handled here. The candidate switch below would otherwise send them
            // to arithTypes through its default case.
            if (kind == EXPRKIND.LOGAND || kind == EXPRKIND.LOGOR)
            {
                return BindLogical(tree, kind, a, b);
            }
            if (ta.IsPTRSYM || tb.IsPTRSYM)
            {
                // BindPointerOperator returns null when no pointer operator applies, and that
                // becomes the generic bad-operand error.
                return BindPointerOperator(tree, kind, a, b) ?? BadBinop(tree, kind, a, b);
            }
            if (HasUserOperators(ta) || HasUserOperators(tb))
            {
                // A null result means no user operator was applicable. Binding then goes on to the
                // built-in meanings below instead of reporting an error.
                EXPR ud = BindUserBinaryOperator(tree, kind, a, b);
                if (ud != null)
                {
                    return ud;
                }
            }
            if (ta.IsEnumType() || tb.IsEnumType())
            {
                // A null result means neither operand pattern fits an enum operator, for example U
                // - E, so binding continues.
                EXPR en = BindEnumOperator(tree, kind, a, b);
                if (en != null)
                {
                    return en;
                }
            }
            if (kind == EXPRKIND.ADD && isString)
            {
                // A lambda or anonymous method beside a string is reported as bad operands instead
                // of being passed to string.Concat.
                return ta.IsANONMETHSYM || ta.IsLAMBDAEXPRSYM || tb.IsANONMETHSYM || tb.IsLAMBDAEXPRSYM ? BadBinop(tree, kind, a, b) : BindConcat(tree, a, b);
            }
            // Left delegate operand: the right side must have the same type, be null, or be a
            // method group, lambda or anonymous method that converts to it. The NoError conversion
            // only tests convertibility and reports nothing.
            if ((kind == EXPRKIND.ADD || kind == EXPRKIND.SUB) && ta.IsDelegateType() && (tb == ta || tb.IsNULLSYM
                || (b.Kind == EXPRKIND.MEMGRP || tb.IsANONMETHSYM || tb.IsLAMBDAEXPRSYM) && Convert(b, ta, ConvFlags.NoError, tree) != null))
            {
                return BindDelegateOperator(tree, kind, a, b);
            }
            if ((kind == EXPRKIND.ADD || kind == EXPRKIND.SUB) && tb.IsDelegateType() && (ta.IsNULLSYM
                || (a.Kind == EXPRKIND.MEMGRP || ta.IsANONMETHSYM || ta.IsLAMBDAEXPRSYM) && Convert(a, tb, ConvFlags.NoError, tree) != null))
            {
                // The left side is converted to the right's delegate type first, because
                // BindDelegateOperator takes its result type from its first operand.
                return BindDelegateOperator(tree, kind, Convert(a, tb, ConvFlags.None, tree), b);
            }
            // The type of the operand compared with a null literal, or null when neither operand
            // is the null literal.
            TYPESYM vt = ta.IsNULLSYM ? tb : tb.IsNULLSYM ? ta : null;
            // A non-nullable value type compared with null has a fixed result. This applies when
            // the type is simple, an enum, or has a user-defined ==. For int i, i == null is false
            // and i != null is true.
            if ((kind == EXPRKIND.EQ || kind == EXPRKIND.NE) && vt != null && vt.IsValueType() && !vt.IsNUBSYM && !vt.IsTYVARSYM
                && (vt.IsSimpleOrEnum() || HasUserOperators(vt) && UserOperators(vt, null, PREDEFNAME.OPEQUALITY).Count > 0))
            {
                compiler.Error(tree, CSCERRID.WRN_NubExprIsConstBool, new ErrArg(kind == EXPRKIND.NE ? "true" : "false"), new ErrArg(vt), new ErrArg(SymMgr.GetNubType(vt)));
                // The SEQUENCE keeps the non-null operand in the tree ahead of the constant, so
                // the operand is still part of the bound expression.
                return NewBinop(EXPRKIND.SEQUENCE, PT(PREDEFTYPE.BOOL), ta.IsNULLSYM ? b : a, NewBool(kind == EXPRKIND.NE, tree), tree);
            }
            // Lifting applies to a nullable operand, or to a simple or enum value meeting null
            // under any operator other than == or !=, such as 5 + null. If lifting returns null,
            // binding falls through to the predefined search.
            if (ta.IsNUBSYM || tb.IsNUBSYM || vt != null && vt.IsSimpleOrEnum() && kind != EXPRKIND.EQ && kind != EXPRKIND.NE)
            {
                EXPR lifted = BindLiftedBinop(tree, kind, a, b);
                if (lifted != null)
                {
                    return lifted;
                }
            }
            PREDEFTYPE[] cands;
            switch (kind)
            {
                case EXPRKIND.LSHIFT:
                case EXPRKIND.RSHIFT:
                    cands = shiftTypes;
                    break;
                case EXPRKIND.BITAND:
                case EXPRKIND.BITOR:
                case EXPRKIND.BITXOR:
                    cands = bitTypes;
                    break;
                case EXPRKIND.EQ:
                case EXPRKIND.NE:
                    cands = equalTypes;
                    break;
                default:
                    cands = arithTypes;
                    break;
            }
            // For shifts, only the left operand picks the type. The count is always converted to
            // int, and r2 is fixed at 0 so the count never affects the ranking.
            bool isShift = kind == EXPRKIND.LSHIFT || kind == EXPRKIND.RSHIFT;
            TYPESYM best = null;
            foreach (PREDEFTYPE pt in cands)
            {
                AGGTYPESYM t = PT(pt);
                // A candidate counts only when both operands convert to it implicitly. With int
                // and long operands, int and uint are skipped because a long does not convert to
                // them, and long becomes the first best.
                if (Convert(a, t, ConvFlags.NoError, tree) == null || Convert(b, isShift ? PT(PREDEFTYPE.INT) : t, ConvFlags.NoError, tree) == null)
                {
                    continue;
                }
                if (best == null)
                {
                    best = t;
                    continue;
                }
                // BetterConversion is read here as 1 when t is the better target for that operand,
                // 2 when the current best is better, and anything else when neither is.
                int r1 = BetterConversion(a, t, best), r2 = isShift ? 0 : BetterConversion(b, t, best);
                // t replaces best when it is better for at least one operand and worse for none.
                // best stays when the reverse holds. Any mixed or undecided result is ambiguous,
                // and binding stops with an error.
                if ((r1 == 1 || r2 == 1) && r1 != 2 && r2 != 2)
                {
                    best = t;
                }
                else if (!((r1 == 2 || r2 == 2) && r1 != 1 && r2 != 1))
                {
                    compiler.Error(tree, CSCERRID.ERR_AmbigBinaryOps, new ErrArg(OperatorText(kind)), new ErrArg(ta), new ErrArg(tb));
                    return NewError(tree);
                }
            }
            if (best != null)
            {
                // k is the constant operand, preferring a when both are constants, and v is the
                // other operand.
                EXPR k = a.Kind == EXPRKIND.CONSTANT ? a : b, v = k == a ? b : a;
                // Warns on a comparison whose result is fixed by range. This applies when an
                // integral constant is compared with a narrower integral variable whose own type
                // cannot hold the constant. For byte x, x < 300 is such a case: 300 does not
                // convert to byte, so ConvertConstValue returns null.
                if (IsCompare(kind) && k.Kind == EXPRKIND.CONSTANT && v.Kind != EXPRKIND.CONSTANT && v.TypeSym != best && v.TypeSym.IsSimpleType()
                    && v.TypeSym.FundamentalType() <= FUNDTYPE.LASTINTEGRAL && k.TypeSym.FundamentalType() <= FUNDTYPE.LASTINTEGRAL
                    && ConvertConstValue((k as EXPRCONSTANT).ConstVal.GetObject(), v.TypeSym, true) == null)
                {
                    compiler.Error(tree, CSCERRID.WRN_VacuousIntegralComp, new ErrArg(v.TypeSym));
                }
                // Warns when a signed narrower operand, widened by sign extension, may set high
                // bits that the other operand does not already supply. For int i | long l, the
                // best type is long. The left side gives 0xFFFFFFFF00000000, and the right side,
                // being long, gives 0, so the test is non-zero and the warning is reported.
                if (kind == EXPRKIND.BITOR && ((OrHighBits(a, best, true) & ~OrHighBits(b, best, false)) | (OrHighBits(b, best, true) & ~OrHighBits(a, best, false))) != 0)
                {
                    compiler.Error(tree, CSCERRID.WRN_BitwiseOrSignExtend);
                }
                // Both operands are now converted for real, with errors reported. The shift count
                // becomes int, as in the search.
                return BuildPredefBinop(tree, kind, best, Convert(a, best, ConvFlags.None, tree), Convert(b, isShift ? PT(PREDEFTYPE.INT) : best, ConvFlags.None, tree));
            }
            // No predefined candidate fits, so reference types, null and type parameters fall back
            // to reference equality.
            if ((kind == EXPRKIND.EQ || kind == EXPRKIND.NE) && IsRefComparable(ta) && IsRefComparable(tb))
            {
                return BindRefEquality(tree, kind, a, b);
            }
            return BadBinop(tree, kind, a, b);
        }

        /// <summary>
        /// The bits of type above the width of x's own type that the implicit sign extension of a
        /// signed operand may set; for a constant none when extended, else the bits it sets.
        /// </summary>
        private static ulong OrHighBits(EXPR x, TYPESYM type, bool extended)
        {
            // A constant is never counted as sign-extending. When asked for the bits it supplies,
            // it returns all its bits read as a long.
            if (x.Kind == EXPRKIND.CONSTANT)
            {
                return extended ? 0 : unchecked((ulong)(x as EXPRCONSTANT).ConstVal.GetLong());
            }
            PREDEFTYPE pt = x.TypeSym.GetPredefType();
            // Any type that is not sbyte, short or int counts as 64 bits wide. For such a type the
            // mask below is 0, so unsigned and long operands never trigger the warning.
            int width = pt == PREDEFTYPE.SBYTE ? 8 : pt == PREDEFTYPE.SHORT ? 16 : pt == PREDEFTYPE.INT ? 32 : 64;
            // The width of the operator's type decides the mask: 64 bits for long, 32 bits
            // otherwise.
            ulong all = type.IsPredefType(PREDEFTYPE.LONG) ? ulong.MaxValue : uint.MaxValue;
            // For a short operand under an int operator, the mask is 0xFFFFFFFF & ~0xFFFF, which
            // is 0xFFFF0000: the bits that sign extension can set.
            return x.TypeSym.IsPredefined() && width < 64 ? all & ~((1UL << width) - 1) : 0;
        }

        /// <summary>
        /// All binary failures that are not otherwise specific end here with one message that names
        /// both operand types.
        /// </summary>
        private EXPR BadBinop(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            compiler.Error(tree, CSCERRID.ERR_BadBinaryOps, new ErrArg(OperatorText(kind)), new ErrArg(a.TypeSym), new ErrArg(b.TypeSym));
            return NewError(tree);
        }

        /// <summary>
        /// Operand types that reference equality may accept at all. BindRefEquality then checks
        /// them pairwise.
        /// </summary>
        private static bool IsRefComparable(TYPESYM type)
        {
            return type.IsReferenceType() || type.IsNULLSYM || type.IsTYVARSYM;
        }

        private EXPR BindRefEquality(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            TYPESYM ta = a.TypeSym, tb = b.TypeSym;
            // Rejects a type parameter not known to be a reference type, unless it is compared
            // with null and is not known to be a value type. Also rejects two ordinary types with
            // no implicit conversion in either direction. For example, t == null passes for an
            // unconstrained T, but string == Exception does not.
            if (ta.IsTYVARSYM && !ta.IsReferenceType() && (!tb.IsNULLSYM || ta.IsValueType()) || tb.IsTYVARSYM && !tb.IsReferenceType() && (!ta.IsNULLSYM || tb.IsValueType())
                || !ta.IsNULLSYM && !tb.IsNULLSYM && !ta.IsTYVARSYM && !tb.IsTYVARSYM && !IsImplicitTypeConv(ta, tb) && !IsImplicitTypeConv(tb, ta))
            {
                return BadBinop(tree, kind, a, b);
            }
            if (ta.IsNULLSYM && tb.IsNULLSYM)
            {
                // null == null folds to true, and null != null folds to false.
                return NewBool(kind == EXPRKIND.EQ, tree);
            }
            bool userA = HasUserOperators(ta) && UserOperators(ta, null, PREDEFNAME.OPEQUALITY).Count > 0, userB = HasUserOperators(tb) && UserOperators(tb, null, PREDEFNAME.OPEQUALITY).Count > 0;
            // Warns when exactly one side's type declares a user ==, because this comparison
            // ignores that operator. The warning kind depends on which side declares it, and the
            // warning names that side's type.
            if (userA != userB && ta != tb && !ta.IsNULLSYM && !tb.IsNULLSYM)
            {
                compiler.Error(tree, userB ? CSCERRID.WRN_BadRefCompareLeft : CSCERRID.WRN_BadRefCompareRight, new ErrArg(userB ? tb : ta));
            }
            AGGTYPESYM obj = PT(PREDEFTYPE.OBJECT);
            // Type parameters and null are converted to object, so the comparison node always sees
            // two references.
            return NewBinop(kind, PT(PREDEFTYPE.BOOL), ta.IsTYVARSYM || ta.IsNULLSYM ? Convert(a, obj, ConvFlags.None, tree) : a,
                tb.IsTYVARSYM || tb.IsNULLSYM ? Convert(b, obj, ConvFlags.None, tree) : b, tree);
        }

        /// <summary>
        /// A predefined operator on operands already converted to type (the shift count to int):
        /// folded when both are constants; decimal operators are calls.
        /// </summary>
        private EXPR BuildPredefBinop(BASENODE tree, EXPRKIND kind, TYPESYM type, EXPR a, EXPR b)
        {
            // Comparisons produce bool. Other operators produce the operand type, which for enums
            // may be int and is converted back by BindEnumOperator.
            TYPESYM result = IsCompare(kind) ? PT(PREDEFTYPE.BOOL) : type;
            // bool is excluded explicitly, so it gets neither the division-by-zero check nor
            // overflow checking.
            bool integral = type.FundamentalType() <= FUNDTYPE.LASTINTEGRAL && !type.IsPredefType(PREDEFTYPE.BOOL);
            // A constant zero divisor is an error for integral and decimal types. float and double
            // allow it, and folding then follows IEEE rules.
            if ((kind == EXPRKIND.DIV || kind == EXPRKIND.MOD) && (integral || type.IsPredefType(PREDEFTYPE.DECIMAL)) && b.Kind == EXPRKIND.CONSTANT && b.IsZero(false))
            {
                compiler.Error(tree, CSCERRID.ERR_IntDivByZero);
                return NewError(tree);
            }
            if (a.Kind == EXPRKIND.CONSTANT && b.Kind == EXPRKIND.CONSTANT)
            {
                // Both operands are constants, so the expression is replaced by its value. This is
                // why FoldBinary must handle every operator kind that can reach this point.
                return FoldBinary(tree, kind, type, result, a as EXPRCONSTANT, b as EXPRCONSTANT);
            }
            if (type.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                // A non-constant decimal operation becomes a call to decimal's operator method,
                // found by the same search as user operators.
                return BindUserBinaryOperator(tree, kind, a, b) ?? BadBinop(tree, kind, a, b);
            }
            if (kind == EXPRKIND.LSHIFT || kind == EXPRKIND.RSHIFT)
            {
                // The shift count is masked to the operator's width: 63 for 64-bit types and 31
                // otherwise. A constant count is masked in place, so x << 33 on an int becomes x
                // << 1. A variable count gets an explicit & node.
                int mask = type.FundamentalType() == FUNDTYPE.I8 || type.FundamentalType() == FUNDTYPE.U8 ? 63 : 31;
                b = b.Kind == EXPRKIND.CONSTANT ? NewInt((b as EXPRCONSTANT).ConstVal.GetInt() & mask, b.TreeNode)
                    : NewBinop(EXPRKIND.BITAND, b.TypeSym, b, NewInt(mask, null), b.TreeNode);
            }
            EXPR expr = NewBinop(kind, result, a, b, tree);
            // Only integral +, - and * in a normal checked context are flagged. Division and
            // shifts never get the overflow flag from here.
            if (integral && CheckedContext.IsNormal && (kind == EXPRKIND.ADD || kind == EXPRKIND.SUB || kind == EXPRKIND.MUL))
            {
                expr.Flags |= EXPRFLAG.CHECKOVERFLOW;
            }
            return expr;
        }

        private EXPR BindLogical(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            AGGTYPESYM boolType = PT(PREDEFTYPE.BOOL);
            // These conversions only test convertibility, without reporting. The real conversions
            // below are made only when both operands can become bool.
            EXPR ca = Convert(a, boolType, ConvFlags.NoError, tree), cb = Convert(b, boolType, ConvFlags.NoError, tree);
            if (ca != null && cb != null)
            {
                ca = Convert(a, boolType, ConvFlags.None, tree);
                cb = Convert(b, boolType, ConvFlags.None, tree);
                // Two constant operands fold, so true && false gives false.
                if (ca.Kind == EXPRKIND.CONSTANT && cb.Kind == EXPRKIND.CONSTANT)
                {
                    bool x = (ca as EXPRCONSTANT).ConstVal.GetBool(), y = (cb as EXPRCONSTANT).ConstVal.GetBool();
                    return NewBool(kind == EXPRKIND.LOGAND ? x && y : x || y, tree);
                }
                // A constant left operand that already decides the result makes the right operand
                // unreachable, as in true || f() or false && f(). A warning is reported on the
                // right operand.
                if (ca.Kind == EXPRKIND.CONSTANT && (ca as EXPRCONSTANT).ConstVal.GetBool() == (kind == EXPRKIND.LOGOR))
                {
                    compiler.Error(b.TreeNode ?? tree, CSCERRID.WRN_UnreachableExpr);
                }
                return NewBinop(kind, boolType, ca, cb, tree);
            }
            // User-defined && and || are built from the & or | operator of the operand type,
            // together with that type's false or true operator.
            if (HasUserOperators(a.TypeSym) || HasUserOperators(b.TypeSym))
            {
                // the operator's T need not be a's type: an operand converts to it (C && 3, 0 || C)
                EXPR op = BindUserBinaryOperator(tree, kind == EXPRKIND.LOGAND ? EXPRKIND.BITAND : EXPRKIND.BITOR, a, b);
                EXPRCALL call = op as EXPRCALL;
                METHSYM meth = call != null ? call.MethodWithInst.MethSym : null;
                // The chosen & or | must take and return the same type; otherwise the user
                // operator cannot stand in for a short-circuit operator.
                if (meth != null && !meth.ParameterTypes.List.TrueForAll(t => t == meth.ReturnTypeSym))
                {
                    compiler.Error(tree, CSCERRID.ERR_BadBoolOp, new ErrArg(meth));
                    return NewError(tree);
                }
                if (meth != null && op.IsOK)
                {
                    List<EXPR> args = ListToArray(call.ArgumentsExpr);
                    // The left argument, already converted to the operator's parameter type, goes
                    // into a temporary so that it is evaluated once. It is used both in the test
                    // and as the result of the short-circuit branch.
                    EXPRSTTMP st = NewTemp(args[0]);
                    // || tests T.true(x) and && tests T.false(x), giving test ? x : T.op(x, y), so
                    // y is evaluated only when the test fails.
                    EXPR test = BindUserTrueFalse(tree, LoadTemp(st), kind == EXPRKIND.LOGOR);
                    if (test != null)
                    {
                        // The call's first argument is replaced by a fresh load of the temporary
                        // instead of the original expression.
                        args[0] = LoadTemp(st);
                        call.ArgumentsExpr = MakeList(args);
                        return Seq(st, NewBinop(EXPRKIND.QMARK, op.TypeSym, test, NewBinop(EXPRKIND.COLON, op.TypeSym, LoadTemp(st), call, null), tree));
                    }
                    compiler.Error(tree, CSCERRID.ERR_MustHaveOpTF, new ErrArg(op.TypeSym));
                    return NewError(tree);
                }
            }
            return BadBinop(tree, kind, a, b);
        }

        /// <summary>
        /// T.op_True(expr) (sense true) or T.op_False(expr); null when T has no such operator.
        /// </summary>
        private EXPR BindUserTrueFalse(BASENODE tree, EXPR expr, bool sense)
        {
            // Types without user operators, including simple types and enums, return null at once.
            if (!HasUserOperators(expr.TypeSym))
            {
                return null;
            }
            List<SymWithType> cands = UserOperators(expr.TypeSym, null, sense ? PREDEFNAME.OPTRUE : PREDEFNAME.OPFALSE);
            List<EXPR> args = new List<EXPR> { expr };
            METHLIST best = ResolveOverload(tree, cands, args, BSYMMGR.EmptyTypeArray, null, false);
            return best == null ? null : BuildCall(tree, best, null, args, false);
        }

        /// <summary>
        /// Collects the static operator methods with the given name from t1, t2 and all their base
        /// classes, looking through nullable wrappers. Each method appears once, even when both
        /// types share a base class.
        /// </summary>
        private List<SymWithType> UserOperators(TYPESYM t1, TYPESYM t2, PREDEFNAME name)
        {
            List<SymWithType> cands = new List<SymWithType>();
            string opName = compiler.NameManager.GetPredefinedName(name);
            foreach (TYPESYM t in new[] { t1, t2 })
            {
                if (t == null)
                {
                    continue;
                }
                for (AGGTYPESYM ats = t.StripNubs() as AGGTYPESYM; ats != null; ats = ats.GetBaseClass())
                {
                    // Each class is brought to the Prepared state before its members are searched.
                    compiler.EnsureState(ats, AggStateEnum.Prepared);
                    for (SYM sym = FindMember(opName, ats.GetAggregate(), SYMBMASK.METHSYM); sym != null; sym = SymMgr.LookupNextSym(sym, SYMBMASK.METHSYM))
                    {
                        METHSYM m = sym as METHSYM;
                        if (m.IsOperator && m.IsStatic && !cands.Exists(c => c.Sym == m))
                        {
                            // The candidate records the constructed type on which it was found, so
                            // the operator of a generic class keeps that class's type arguments.
                            cands.Add(new MethPropWithInst(m, ats, null));
                        }
                    }
                }
            }
            return cands;
        }

        private EXPR BindUserBinaryOperator(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            PREDEFNAME name = OperatorName(kind);
            if (name == PREDEFNAME.COUNT)
            {
                // Kinds without an operator method, such as && and ||, have no user form.
                return null;
            }
            List<SymWithType> cands = UserOperators(a.TypeSym, b.TypeSym, name);
            List<EXPR> args = new List<EXPR> { a, b };
            // A null result means no candidate was applicable or the candidate list was empty.
            // Callers then fall back to built-in operators.
            METHLIST best = ResolveOverload(tree, cands, args, BSYMMGR.EmptyTypeArray, null, false);
            if (best == null)
            {
                return null;
            }
            return BuildCall(tree, best, null, args, false);
        }

        private EXPR BindUserUnaryOperator(BASENODE tree, OPERATOR op, EXPR a)
        {
            // Increment and decrement have their own names. The other operators go through
            // OperatorName, and any operator not listed there is treated as the logical negation.
            PREDEFNAME name = op == OPERATOR.PREINC ? PREDEFNAME.OPINCREMENT : op == OPERATOR.PREDEC ? PREDEFNAME.OPDECREMENT
                : OperatorName(op == OPERATOR.UPLUS ? EXPRKIND.UPLUS : op == OPERATOR.NEG ? EXPRKIND.NEG : op == OPERATOR.BITNOT ? EXPRKIND.BITNOT : EXPRKIND.LOGNOT);
            List<SymWithType> cands = UserOperators(a.TypeSym, null, name);
            List<EXPR> args = new List<EXPR> { a };
            METHLIST best = ResolveOverload(tree, cands, args, BSYMMGR.EmptyTypeArray, null, false);
            return best == null ? null : BuildCall(tree, best, null, args, false);
        }

        /// <summary>
        /// Enum operators, computed in the underlying type: comparisons and bitwise operators on
        /// two values of the enum, E + U, U + E, E - U and E - E.
        /// </summary>
        private EXPR BindEnumOperator(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            // e is the enum operand's type, taken from the left when both sides are enums, and u
            // is its underlying type.
            TYPESYM e = a.TypeSym.IsEnumType() ? a.TypeSym : b.TypeSym;
            TYPESYM u = e.UnderlyingType();
            TYPESYM resultType;
            EXPR ca, cb;
            // Operators on two values of the enum: comparisons give bool, bitwise operators give
            // the enum, and E - E gives the underlying type. For example, subtracting two values
            // of an int-based enum gives an int.
            if (IsCompare(kind) || kind == EXPRKIND.BITAND || kind == EXPRKIND.BITOR || kind == EXPRKIND.BITXOR
                || kind == EXPRKIND.SUB && a.TypeSym == b.TypeSym)
            {
                ca = Convert(a, e, ConvFlags.NoError, tree);
                cb = Convert(b, e, ConvFlags.NoError, tree);
                resultType = IsCompare(kind) ? PT(PREDEFTYPE.BOOL) : kind == EXPRKIND.SUB ? u : e;
            }
            else if (kind == EXPRKIND.ADD || kind == EXPRKIND.SUB)
            {
                // E + U, U + E and E - U give the enum type. U - E is not an enum operator, so
                // null is returned.
                bool enumLeft = a.TypeSym == e;
                if (kind == EXPRKIND.SUB && !enumLeft)
                {
                    return null;
                }
                ca = enumLeft ? a : Convert(a, u, ConvFlags.NoError, tree);
                cb = enumLeft ? Convert(b, u, ConvFlags.NoError, tree) : b;
                resultType = e;
            }
            else
            {
                return null;
            }
            // An operand that does not convert as required means no enum operator applies, and the
            // caller keeps searching.
            if (ca == null || cb == null)
            {
                return null;
            }
            // Operands are moved to the underlying type: constants are re-typed with the same
            // value, and other operands are cast.
            ca = ca.Kind == EXPRKIND.CONSTANT ? NewConst(u, (ca as EXPRCONSTANT).ConstVal.GetObject(), ca.TreeNode) : ca.TypeSym == u ? ca : NewCast(ca, u, 0);
            cb = cb.Kind == EXPRKIND.CONSTANT ? NewConst(u, (cb as EXPRCONSTANT).ConstVal.GetObject(), cb.TreeNode) : cb.TypeSym == u ? cb : NewCast(cb, u, 0);
            TYPESYM opType = u;
            // The small underlying types are computed in int, as predefined arithmetic does.
            if (u.FundamentalType() < FUNDTYPE.I4 || u.FundamentalType() == FUNDTYPE.U1 || u.FundamentalType() == FUNDTYPE.U2)
            {
                opType = PT(PREDEFTYPE.INT);
                ca = Convert(ca, opType, ConvFlags.None, tree);
                cb = Convert(cb, opType, ConvFlags.None, tree);
            }
            EXPR result = BuildPredefBinop(tree, kind, opType, ca, cb);
            // An error, or a result that already has the wanted type, is returned as is.
            // Comparisons always return here with bool.
            if (!result.IsOK || result.TypeSym == resultType)
            {
                return result;
            }
            if (result.Kind == EXPRKIND.CONSTANT)
            {
                // A constant result must fit the enum's underlying type. In a checked constant
                // context, 200 + 100 on a byte-based enum gives 300 in int, which is out of range
                // and reported.
                object v = ConvertConstValue((result as EXPRCONSTANT).ConstVal.GetObject(), resultType.UnderlyingType(), CheckedContext.IsConstant);
                if (v == null)
                {
                    compiler.Error(tree, CSCERRID.ERR_ConstOutOfRangeChecked, new ErrArg(KeyText(result as EXPRCONSTANT)), new ErrArg(resultType));
                    return NewError(tree);
                }
                return NewConst(resultType, v, tree);
            }
            // Non-constant results are cast back to the result type. The overflow flag is set only
            // in a normal checked context.
            return NewCast(result, resultType, CheckedContext.IsNormal ? EXPRFLAG.CHECKOVERFLOW : 0);
        }

        /// <summary>
        /// String concatenation through string.Concat; two constants are joined.
        /// </summary>
        private EXPR BindConcat(BASENODE tree, EXPR a, EXPR b)
        {
            AGGTYPESYM str = PT(PREDEFTYPE.STRING);
            // Two string or null constants are joined at compile time, so "a" + "b" becomes the
            // constant "ab".
            if (a.Kind == EXPRKIND.CONSTANT && b.Kind == EXPRKIND.CONSTANT && (a.TypeSym == str || a.TypeSym.IsNULLSYM) && (b.TypeSym == str || b.TypeSym.IsNULLSYM))
            {
                return NewConst(str, (a as EXPRCONSTANT).GetStringValue() + (b as EXPRCONSTANT).GetStringValue(), tree);
            }
            List<EXPR> args = new List<EXPR>();
            foreach (EXPR e in new[] { a, b })
            {
                // A null literal is typed as string, strings and other reference types pass
                // unchanged, and value types are converted to object. If that conversion yields
                // null, the operand is kept as it was.
                args.Add(e.TypeSym.IsNULLSYM ? Convert(e, str, ConvFlags.None, tree) : e.TypeSym == str || e.TypeSym.IsReferenceType() ? e : Convert(e, PT(PREDEFTYPE.OBJECT), ConvFlags.None, tree) ?? e);
            }
            return BindPredefCall(tree, str, compiler.NameManager.GetPredefinedName(PREDEFNAME.CONCAT), null, args, false);
        }

        private EXPR BindDelegateOperator(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            AGGTYPESYM del = PT(PREDEFTYPE.DELEGATE);
            // The right operand is first converted to the left's delegate type, then both are
            // converted to Delegate. For d + M, the method group M becomes an instance of d's type
            // before it is widened.
            List<EXPR> args = new List<EXPR> { Convert(a, del, ConvFlags.None, tree), Convert(Convert(b, a.TypeSym, ConvFlags.None, tree), del, ConvFlags.None, tree) };
            EXPR call = BindPredefCall(tree, del, compiler.NameManager.GetPredefinedName(kind == EXPRKIND.ADD ? PREDEFNAME.COMBINE : PREDEFNAME.REMOVE), null, args, false);
            // Combine and Remove return Delegate, so a successful call is cast back to the left
            // operand's type with a reference check.
            return call.IsOK ? NewCast(call, a.TypeSym, EXPRFLAG.REFCHECK) : call;
        }

        /// <summary>
        /// A lifted operator on nullable operands: both are kept in temporaries; comparisons give
        /// false (== and != compare HasValue) when a value is missing, other operators null.
        /// </summary>
        private EXPR BindLiftedBinop(BASENODE tree, EXPRKIND kind, EXPR a, EXPR b)
        {
            TYPESYM ua = a.TypeSym.StripNubs(), ub = b.TypeSym.StripNubs();
            // A null literal operand needs no probe. The other operand alone decides the result.
            if (a.TypeSym.IsNULLSYM || b.TypeSym.IsNULLSYM)
            {
                EXPR nub = a.TypeSym.IsNULLSYM ? b : a;
                if (kind != EXPRKIND.EQ && kind != EXPRKIND.NE)
                {
                    // For arithmetic, bitwise operations and ordered comparisons, the null side
                    // becomes a zero-initialised nullable of the other side's type, and the
                    // operation is lifted recursively. For int? x, x + null gives an int? that is
                    // always null. A non-nullable struct gives no lift, and null is returned.
                    TYPESYM nt = nub.TypeSym.IsSimpleOrEnum() ? SymMgr.GetNubType(nub.TypeSym) : nub.TypeSym;
                    EXPR none = New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, tree, nt);
                    EXPR always = nt.IsNUBSYM ? BindLiftedBinop(tree, kind, a == nub ? a : none, b == nub ? b : none) : null;
                    // bool? & and | with null are not always null (true | null is true).
                    if (always != null && always.IsOK && !((kind == EXPRKIND.BITAND || kind == EXPRKIND.BITOR) && ua.IsPredefType(PREDEFTYPE.BOOL) | ub.IsPredefType(PREDEFTYPE.BOOL)))
                    {
                        compiler.Error(tree, IsCompare(kind) ? CSCERRID.WRN_CmpAlwaysFalse : CSCERRID.WRN_AlwaysNull, new ErrArg(IsCompare(kind) ? nt : always.TypeSym));
                    }
                    return always;
                }
                // x != null becomes x.HasValue, and x == null becomes !x.HasValue. treeLifted
                // keeps the comparison in its original form.
                EXPR hasValue = BindNubMember(tree, nub, PREDEFNAME.HASVALUE, true);
                EXPR test = kind == EXPRKIND.NE ? hasValue : NewBinop(EXPRKIND.LOGNOT, PT(PREDEFTYPE.BOOL), hasValue, null, tree);
                treeLifted[test] = NewBinop(kind, nub.TypeSym, a, b, tree);
                return test;
            }
            // A constant stays in the probe of an enum operator: it may convert to the underlying type (Dir? + 1).
            // The probe is silent: when it fails, the unlifted operators report the operands once.
            bool isEnum = ua.IsEnumType() || ub.IsEnumType(), suppressed = compiler.Controller.SuppressErrors;
            compiler.Controller.SuppressErrors = true;
            // The probe binds the unlifted operator on placeholders of the underlying types. A
            // constant enum operand stays itself so that it can convert to the underlying type, as
            // in Dir? + 1.
            EXPR probe = BindBinaryOperator(tree, kind, isEnum && a.Kind == EXPRKIND.CONSTANT ? a : New<EXPRWRAP>(EXPRKIND.WRAP, tree, ua),
                isEnum && b.Kind == EXPRKIND.CONSTANT ? b : New<EXPRWRAP>(EXPRKIND.WRAP, tree, ub));
            // The previous suppression state is restored, not cleared, so an enclosing probe stays
            // silent.
            compiler.Controller.SuppressErrors = suppressed;
            // A failed probe means there is no lifted form. A call result is accepted only when it
            // comes from a user-defined operator or a decimal operator.
            if (!probe.IsOK || probe.Kind == EXPRKIND.CALL && !HasUserOperators(ua) && !HasUserOperators(ub) && !ua.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                return null;
            }
            List<EXPR> stores = new List<EXPR>();
            // SaveValue keeps each operand in a temporary when needed and adds the store to
            // stores. Each use below then reads the temporary instead of evaluating the operand
            // again.
            EXPR ta = SaveValue(a, stores), tb = SaveValue(b, stores);
            // fresh makes a new load of the temporary for every use, so each position in the tree
            // gets its own node.
            Func<EXPR, EXPR> fresh = t => t.Kind == EXPRKIND.LDTMP ? LoadTemp((t as EXPRLDTMP).TmpExpr) : t;
            Func<EXPR, EXPR> has = t => t.TypeSym.IsNUBSYM ? BindNubMember(tree, fresh(t), PREDEFNAME.HASVALUE, true) : null;
            Func<EXPR, EXPR> value = t => t.TypeSym.IsNUBSYM ? BindNubMember(tree, fresh(t), PREDEFNAME.GETVALUEORDEFAULT, false) : fresh(t);
            // != is bound as == and negated afterwards, so the user or predefined == is the
            // operator used for both.
            EXPR op = BindBinaryOperator(tree, kind == EXPRKIND.NE ? EXPRKIND.EQ : kind, value(ta), value(tb));
            if (!op.IsOK)
            {
                return op;
            }
            AGGTYPESYM boolType = PT(PREDEFTYPE.BOOL);
            EXPR hasA = has(ta), hasB = has(tb);
            // both is the conjunction of HasValue over the nullable operands; a non-nullable
            // operand contributes nothing.
            EXPR both = hasA == null ? hasB : hasB == null ? hasA : NewBinop(EXPRKIND.LOGAND, boolType, hasA, hasB, tree);
            EXPR result;
            // Three-valued bool? logic. For |, a true value on either side gives true. For &, a
            // side holding false gives false. Otherwise the result is the other constant when both
            // sides have values, and null when one is missing. Examples: true | null is true,
            // false & null is false, true & null is null.
            if (ua.IsPredefType(PREDEFTYPE.BOOL) && ub.IsPredefType(PREDEFTYPE.BOOL) && (kind == EXPRKIND.BITAND || kind == EXPRKIND.BITOR))
            {
                bool isOr = kind == EXPRKIND.BITOR;
                NUBSYM nb = SymMgr.GetNubType(boolType);
                // A non-nullable side counts as having a value, so only its value decides whether
                // it is false.
                Func<EXPR, EXPR> isFalse = t => NewBinop(EXPRKIND.LOGAND, boolType, has(t) ?? NewConst(boolType, true, tree), NewBinop(EXPRKIND.LOGNOT, boolType, value(t), null, tree), tree);
                Func<bool, EXPR> c = v => WrapNullable(NewConst(boolType, v, tree), nb, tree);
                EXPR decisive = NewBinop(EXPRKIND.LOGOR, boolType, isOr ? value(ta) : isFalse(ta), isOr ? value(tb) : isFalse(tb), tree);
                result = NewBinop(EXPRKIND.QMARK, nb, decisive, NewBinop(EXPRKIND.COLON, nb, c(isOr), NewBinop(EXPRKIND.QMARK, nb, both,
                    NewBinop(EXPRKIND.COLON, nb, c(!isOr), New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, tree, nb), null), tree), null), tree);
            }
            else if (kind == EXPRKIND.EQ || kind == EXPRKIND.NE)
            {
                // With one nullable side, a missing value makes == false. With two, the HasValue
                // flags must match and then either both are missing or the values are equal. For
                // example, null == null is true, 1 == null is false, and 1 == 1 is true.
                result = hasA == null || hasB == null ? NewBinop(EXPRKIND.LOGAND, boolType, both, op, tree)
                    : NewBinop(EXPRKIND.LOGAND, boolType, NewBinop(EXPRKIND.EQ, boolType, has(ta), has(tb), tree),
                        NewBinop(EXPRKIND.LOGOR, boolType, NewBinop(EXPRKIND.LOGNOT, boolType, has(ta), null, tree), op, tree), tree);
                if (kind == EXPRKIND.NE)
                {
                    result = NewBinop(EXPRKIND.LOGNOT, boolType, result, null, tree);
                }
            }
            else if (IsCompare(kind))
            {
                // An ordered comparison is false as soon as either value is missing.
                result = NewBinop(EXPRKIND.LOGAND, boolType, both, op, tree);
            }
            else
            {
                NUBSYM nubType = SymMgr.GetNubType(op.TypeSym.StripNubs());
                // Other operators give both ? (T?)op : null, where T is the unlifted result type.
                result = NewBinop(EXPRKIND.QMARK, nubType, both, NewBinop(EXPRKIND.COLON, nubType, WrapNullable(op, nubType, tree),
                    New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, tree, nubType), null), tree);
            }
            // The stores of the saved temporaries are placed ahead of the result, so the operands
            // are evaluated before any use of their temporaries.
            result = WithStores(stores, result);
            EXPRCALL userOp = op as EXPRCALL;
            if (op.Kind == (kind == EXPRKIND.NE ? EXPRKIND.EQ : kind) || userOp != null && userOp.MethodWithInst.MethSym.IsOperator)
            {
                // The recorded lifted shape uses the nullable form of the operator's operand type.
                // For a user operator this is its first parameter type with the class's type
                // arguments substituted; otherwise it is the predefined operator's first operand
                // type.
                TYPESYM operand = userOp != null ? SymMgr.SubstType(userOp.MethodWithInst.MethSym.ParameterTypes[0], userOp.MethodWithInst.AggTypeSym) : (op as EXPRBINOP).Operand1.TypeSym;
                treeLifted[result] = NewBinop(kind, SymMgr.GetNubType(operand), a, b, tree);
            }
            return result;
        }

        //------------------------------------------------------------
        // Unary operators
        //------------------------------------------------------------

        private EXPR BindUnaryOperator(BASENODE tree, EXPRKIND kind, EXPR a)
        {
            if (!a.IsOK)
            {
                // An operand that already failed is returned unchanged, so no second error is
                // reported.
                return a;
            }
            TYPESYM type = a.TypeSym;
            // Any kind other than +, - and ~ is treated as logical negation.
            OPERATOR op = kind == EXPRKIND.UPLUS ? OPERATOR.UPLUS : kind == EXPRKIND.NEG ? OPERATOR.NEG : kind == EXPRKIND.BITNOT ? OPERATOR.BITNOT : OPERATOR.LOGNOT;
            if (HasUserOperators(type))
            {
                EXPR ud = BindUserUnaryOperator(tree, op, a);
                if (ud != null)
                {
                    return ud;
                }
            }
            if (type.IsEnumType() && kind == EXPRKIND.BITNOT)
            {
                TYPESYM u = type.UnderlyingType();
                // ~ on an enum is computed on the underlying type: a constant is re-typed, and any
                // other operand is cast.
                EXPR r = BindUnaryOperator(tree, kind, a.Kind == EXPRKIND.CONSTANT ? NewConst(u, (a as EXPRCONSTANT).ConstVal.GetObject(), a.TreeNode) : NewCast(a, u, 0));
                if (!r.IsOK)
                {
                    return r;
                }
                // The result is converted back to the enum: a constant through ConvertConstValue
                // without checking, and any other result through a cast.
                return r.Kind == EXPRKIND.CONSTANT ? NewConst(type, ConvertConstValue((r as EXPRCONSTANT).ConstVal.GetObject(), u, false), tree) : NewCast(r, type, 0);
            }
            // ulong converts implicitly to float, double and decimal. Without this check, -x on a
            // ulong would bind to one of them instead of being an error.
            if (kind == EXPRKIND.NEG && type.IsPredefType(PREDEFTYPE.ULONG))
            {
                compiler.Error(tree, CSCERRID.ERR_BadUnaryOp, new ErrArg(OperatorText(kind)), new ErrArg(type));
                return NewError(tree);
            }
            // Candidate tables: only bool for !, the signed types for -, the integral types for ~,
            // and the arithmetic types for +.
            PREDEFTYPE[] cands = kind == EXPRKIND.LOGNOT ? boolTypes : kind == EXPRKIND.NEG ? negTypes : kind == EXPRKIND.BITNOT ? shiftTypes : arithTypes;
            TYPESYM best = null;
            foreach (PREDEFTYPE pt in cands)
            {
                AGGTYPESYM t = PT(pt);
                // The first convertible candidate is kept unless a later one is a strictly better
                // conversion. Unlike the binary search, an undecided ranking is not an error.
                if (Convert(a, t, ConvFlags.NoError, tree) != null && (best == null || BetterConversion(a, t, best) == 1))
                {
                    best = t;
                }
            }
            if (best == null)
            {
                // A nullable operand with no direct candidate is lifted. The operator is bound
                // again on the operand's value.
                EXPR lifted = type.IsNUBSYM ? LiftUnary(tree, a, v => BindUnaryOperator(tree, kind, v)) : null;
                if (lifted != null)
                {
                    treeLifted[lifted] = NewBinop(kind, lifted.TypeSym, a, null, tree);
                    return lifted;
                }
                compiler.Error(tree, CSCERRID.ERR_BadUnaryOp, new ErrArg(OperatorText(kind)), new ErrArg(type));
                return NewError(tree);
            }
            // Only a converted constant is folded, so folding always sees the exact candidate
            // type.
            a = Convert(a, best, ConvFlags.None, tree);
            if (a.Kind == EXPRKIND.CONSTANT)
            {
                return FoldUnary(tree, kind, best, a as EXPRCONSTANT);
            }
            if (best.IsPredefType(PREDEFTYPE.DECIMAL))
            {
                // Unary plus on decimal needs no call. Negation becomes a call to decimal's
                // operator method, or an error expression if none is found.
                return kind == EXPRKIND.UPLUS ? a : BindUserUnaryOperator(tree, op, a) ?? NewError(tree);
            }
            if (kind == EXPRKIND.UPLUS)
            {
                return a;
            }
            EXPR expr = NewBinop(kind, best, a, null, tree);
            // Only integral negation in a normal checked context gets the overflow flag.
            if (kind == EXPRKIND.NEG && CheckedContext.IsNormal && best.FundamentalType() <= FUNDTYPE.LASTINTEGRAL)
            {
                expr.Flags |= EXPRFLAG.CHECKOVERFLOW;
            }
            return expr;
        }

        /// <summary>
        /// The lifted unary operation bind gives on the value of the nullable a (null when a has
        /// none), or null when bind fails.
        /// </summary>
        private EXPR LiftUnary(BASENODE tree, EXPR a, Func<EXPR, EXPR> bind)
        {
            // The operand is read from a temporary twice: once for HasValue and once for
            // GetValueOrDefault. For int? x, -x becomes x.HasValue ?
            // (int?)(-x.GetValueOrDefault()) : null.
            EXPRSTTMP st = NewTemp(a);
            EXPR inner = bind(BindNubMember(tree, LoadTemp(st), PREDEFNAME.GETVALUEORDEFAULT, false));
            // A failed inner binding gives null, so the caller reports the bad operator for the
            // nullable type itself.
            if (!inner.IsOK)
            {
                return null;
            }
            // The result type is the nullable form of whatever type the inner operation produced.
            NUBSYM nubType = SymMgr.GetNubType(inner.TypeSym);
            return Seq(st, NewBinop(EXPRKIND.QMARK, nubType, BindNubMember(tree, LoadTemp(st), PREDEFNAME.HASVALUE, true),
                NewBinop(EXPRKIND.COLON, nubType, WrapNullable(inner, nubType, tree), New<EXPRZEROINIT>(EXPRKIND.ZEROINIT, tree, nubType), null), tree));
        }

        //------------------------------------------------------------
        // Constant folding
        //------------------------------------------------------------

        private EXPR Overflow(BASENODE tree)
        {
            compiler.Error(tree, CSCERRID.ERR_CheckedOverflow);
            return NewError(tree);
        }

        private EXPR FoldUnary(BASENODE tree, EXPRKIND kind, TYPESYM type, EXPRCONSTANT a)
        {
            object v = a.ConstVal.GetObject();
            object r;
            // type is the candidate chosen in BindUnaryOperator. bool occurs only for !, and uint
            // and ulong only for + and ~.
            switch (type.GetPredefType())
            {
                case PREDEFTYPE.BOOL:
                    r = !(bool)v;
                    break;
                case PREDEFTYPE.INT:
                    {
                        int x = (int)v;
                        // Negating the minimum value is an error only in a checked constant
                        // context. Otherwise the unchecked result is used, and -int.MinValue stays
                        // int.MinValue.
                        if (kind == EXPRKIND.NEG && x == int.MinValue && CheckedContext.IsConstant)
                        {
                            return Overflow(tree);
                        }
                        r = kind == EXPRKIND.NEG ? unchecked(-x) : kind == EXPRKIND.BITNOT ? ~x : x;
                        break;
                    }
                case PREDEFTYPE.LONG:
                    {
                        long x = (long)v;
                        if (kind == EXPRKIND.NEG && x == long.MinValue && CheckedContext.IsConstant)
                        {
                            return Overflow(tree);
                        }
                        r = kind == EXPRKIND.NEG ? unchecked(-x) : kind == EXPRKIND.BITNOT ? ~x : x;
                        break;
                    }
                case PREDEFTYPE.UINT:
                    r = kind == EXPRKIND.BITNOT ? ~(uint)v : (uint)v;
                    break;
                case PREDEFTYPE.ULONG:
                    r = kind == EXPRKIND.BITNOT ? ~(ulong)v : (ulong)v;
                    break;
                case PREDEFTYPE.FLOAT:
                    r = kind == EXPRKIND.NEG ? -(float)v : (float)v;
                    break;
                case PREDEFTYPE.DOUBLE:
                    r = kind == EXPRKIND.NEG ? -(double)v : (double)v;
                    break;
                // Only decimal remains for the default case.
                default:
                    r = kind == EXPRKIND.NEG ? -(decimal)v : (decimal)v;
                    break;
            }
            return NewConst(type, r, tree);
        }

        private EXPR FoldBinary(BASENODE tree, EXPRKIND kind, TYPESYM type, TYPESYM result, EXPRCONSTANT a, EXPRCONSTANT b)
        {
            object x = a.ConstVal.GetObject(), y = b.ConstVal.GetObject();
            PREDEFTYPE pt = type.GetPredefType();
            object r;
            switch (pt)
            {
                // bool constants reach this point only from ==, !=, &, | and ^, and ^ is the final
                // alternative.
                case PREDEFTYPE.BOOL:
                    {
                        bool p = (bool)x, q = (bool)y;
                        r = kind == EXPRKIND.EQ ? p == q : kind == EXPRKIND.NE ? p != q : kind == EXPRKIND.BITAND ? p & q : kind == EXPRKIND.BITOR ? p | q : p ^ q;
                        break;
                    }
                case PREDEFTYPE.FLOAT:
                case PREDEFTYPE.DOUBLE:
                    {
                        double p = System.Convert.ToDouble(x), q = System.Convert.ToDouble(y);
                        // float operands are computed in double and narrowed to float first, so
                        // the arithmetic runs at float precision.
                        if (pt == PREDEFTYPE.FLOAT)
                        {
                            float fp = (float)p, fq = (float)q;
                            // fp != fp is true only for NaN, which makes the comparison unordered.
                            r = IsCompare(kind) ? (object)Compare(kind, fp.CompareTo(fq), fp != fp || fq != fq)
                                : kind == EXPRKIND.ADD ? fp + fq : kind == EXPRKIND.SUB ? fp - fq : kind == EXPRKIND.MUL ? fp * fq : kind == EXPRKIND.DIV ? fp / fq : fp % fq;
                        }
                        else
                        {
                            r = IsCompare(kind) ? (object)Compare(kind, p.CompareTo(q), double.IsNaN(p) || double.IsNaN(q))
                                : kind == EXPRKIND.ADD ? p + q : kind == EXPRKIND.SUB ? p - q : kind == EXPRKIND.MUL ? p * q : kind == EXPRKIND.DIV ? p / q : p % q;
                        }
                        break;
                    }
                case PREDEFTYPE.DECIMAL:
                    {
                        decimal p = (decimal)x, q = (decimal)y;
                        // Decimal arithmetic that leaves decimal's range throws OverflowException.
                        // The exception is reported as a constant error. A zero divisor never
                        // reaches this point, because BuildPredefBinop rejects it.
                        try
                        {
                            r = IsCompare(kind) ? (object)Compare(kind, p.CompareTo(q), false)
                                : kind == EXPRKIND.ADD ? p + q : kind == EXPRKIND.SUB ? p - q : kind == EXPRKIND.MUL ? p * q : kind == EXPRKIND.DIV ? p / q : p % q;
                        }
                        catch (OverflowException)
                        {
                            compiler.Error(tree, CSCERRID.ERR_DecConstError);
                            return NewError(tree);
                        }
                        break;
                    }
                default:
                    {
                        bool overflow;
                        // The wrapped value is always computed. It is rejected only when it
                        // overflowed inside a checked constant context.
                        r = FoldIntegral(kind, pt, x, y, out overflow);
                        if (overflow && CheckedContext.IsConstant)
                        {
                            return Overflow(tree);
                        }
                        break;
                    }
            }
            // NewConst uses result, not type, so comparisons become bool constants.
            return NewConst(result, r, tree);
        }

        private static bool Compare(EXPRKIND kind, int cmp, bool unordered)
        {
            // With a NaN operand, every comparison is false except !=. So NaN == NaN is false and
            // NaN != NaN is true.
            if (unordered)
            {
                return kind == EXPRKIND.NE;
            }
            switch (kind)
            {
                case EXPRKIND.EQ: return cmp == 0;
                case EXPRKIND.NE: return cmp != 0;
                case EXPRKIND.LT: return cmp < 0;
                case EXPRKIND.LE: return cmp <= 0;
                case EXPRKIND.GT: return cmp > 0;
                default: return cmp >= 0;
            }
        }

        /// <summary>
        /// int, uint, long and ulong operators computed with wrap-around; overflow tells whether
        /// the exact result does not fit.
        /// </summary>
        private static object FoldIntegral(EXPRKIND kind, PREDEFTYPE pt, object x, object y, out bool overflow)
        {
            overflow = false;
            // Operands are widened to decimal, which holds any int, uint, long or ulong exactly,
            // so the true result can be compared against the range of pt.
            decimal dp = System.Convert.ToDecimal(x), dq = System.Convert.ToDecimal(y);
            if (IsCompare(kind))
            {
                return Compare(kind, dp.CompareTo(dq), false);
            }
            if (kind == EXPRKIND.ADD || kind == EXPRKIND.SUB || kind == EXPRKIND.MUL || kind == EXPRKIND.DIV)
            {
                try
                {
                    // A product too large even for decimal, such as ulong.MaxValue squared, throws
                    // and counts as overflow. Division is truncated toward zero, like integer
                    // division.
                    decimal exact = kind == EXPRKIND.ADD ? dp + dq : kind == EXPRKIND.SUB ? dp - dq : kind == EXPRKIND.MUL ? dp * dq : Math.Truncate(dp / dq);
                    // For example, int.MaxValue + 1 gives exactly 2147483648, which does not fit
                    // int, so the operation counts as overflow.
                    overflow = ConvertConstValue(exact, pt, true) == null;
                }
                catch (OverflowException)
                {
                    overflow = true;
                }
            }
            // ulong is computed on its own because its values do not all fit in long.
            if (pt == PREDEFTYPE.ULONG)
            {
                // A shift count arrives as int, since BindBinaryOperator converts it. Other right
                // operands are ulong.
                ulong p = (ulong)x, q = y is int ? unchecked((ulong)(int)y) : (ulong)y;
                // The shift count is masked to six bits, as the operator does on ulong.
                int s = (int)(q & 63);
                return kind == EXPRKIND.ADD ? unchecked(p + q) : kind == EXPRKIND.SUB ? unchecked(p - q) : kind == EXPRKIND.MUL ? unchecked(p * q)
                    : kind == EXPRKIND.DIV ? p / q : kind == EXPRKIND.MOD ? p % q : kind == EXPRKIND.BITAND ? p & q : kind == EXPRKIND.BITOR ? p | q
                    : kind == EXPRKIND.BITXOR ? p ^ q : kind == EXPRKIND.LSHIFT ? p << s : p >> s;
            }
            long lp = System.Convert.ToInt64(x), lq = System.Convert.ToInt64(y);
            long w;
            switch (kind)
            {
                case EXPRKIND.ADD: w = unchecked(lp + lq); break;
                case EXPRKIND.SUB: w = unchecked(lp - lq); break;
                case EXPRKIND.MUL: w = unchecked(lp * lq); break;
                // A divisor of -1 becomes negation, which avoids the exception that long.MinValue
                // / -1 would throw. int.MinValue / -1 gives 2147483648, which wraps back to
                // int.MinValue, and the overflow flag is already set from the exact check. A uint
                // divisor is never -1.
                case EXPRKIND.DIV: w = lq == -1 ? unchecked(-lp) : pt == PREDEFTYPE.UINT ? (long)((uint)lp / (uint)lq) : lp / lq; break;
                // Any value modulo -1 is 0, so the remainder is set directly.
                case EXPRKIND.MOD: w = lq == -1 ? 0 : pt == PREDEFTYPE.UINT ? (long)((uint)lp % (uint)lq) : lp % lq; break;
                case EXPRKIND.BITAND: w = lp & lq; break;
                case EXPRKIND.BITOR: w = lp | lq; break;
                case EXPRKIND.BITXOR: w = lp ^ lq; break;
                case EXPRKIND.LSHIFT:
                    // Shifts run in the operand's own width. An int shift masks the count to five
                    // bits and discards bits above 32, and uint >> fills with zeros.
                    w = pt == PREDEFTYPE.INT ? (int)lp << (int)lq : pt == PREDEFTYPE.UINT ? (uint)lp << (int)lq : lp << (int)lq;
                    break;
                default:
                    w = pt == PREDEFTYPE.INT ? (int)lp >> (int)lq : pt == PREDEFTYPE.UINT ? (uint)lp >> (int)lq : lp >> (int)lq;
                    break;
            }
            // The long result is narrowed back unchecked. int.MaxValue + 1 thus becomes
            // int.MinValue when the context does not report overflow.
            return pt == PREDEFTYPE.INT ? unchecked((int)w) : pt == PREDEFTYPE.UINT ? (object)unchecked((uint)w) : w;
        }
    }
}
