/*
 * Answers classification questions about compiler type symbols. It switches on Kind, and for
 * aggregate types it reads flags on the AGGSYM reached through GetAggregate. Predefined types are
 * looked up in PredefType.InfoTable by their PredefinedTypeID. Wrapper symbols such as nullables,
 * arrays and pointers reach their element type through ParentSym, which the stripping helpers
 * walk. GetAggregate and GetPredefType cast without checking, so most predicates test IsAGGTYPESYM
 * or IsPredefined before calling them.
 */
using System;

namespace Pelnorex
{
    /// <summary>
    /// Base of all type symbols, with helpers that classify a type by its kind and aggregate.
    /// </summary>
    internal class TYPESYM : PARENTSYM
    {
        /// <summary>
        /// Null until SetSystemType stores a runtime type or CopyFrom copies one in.
        /// </summary>
        protected Type type;
        internal string AssemblyQualifiedName;
        internal AggStateEnum AggState;
        internal bool HasErrors;
        internal bool Unresolved;

        internal virtual Type Type => this.type;

        /// <summary>
        /// Depends on the order of AggStateEnum, so every state declared at or after Prepared
        /// counts as prepared.
        /// </summary>
        internal bool IsPrepared => this.AggState >= AggStateEnum.Prepared;

        internal virtual void SetSystemType(Type ty, bool replace)
        {
            // The existing type is only replaced when none is set or when replace is true.
            if (!(this.type == null | replace))
                return;
            this.type = ty;
        }

        internal void InitFromParent()
        {
            // A parent that is not a TYPESYM, or a null parent, leaves both flags as they were.
            if (!(this.ParentSym is TYPESYM parentSym))
                return;
            this.HasErrors = parentSym.HasErrors;
            this.Unresolved = parentSym.Unresolved;
        }

        /// <summary>
        /// Maps a symbol to a FUNDTYPE category. For example, a class gives REF, a user struct
        /// gives STRUCT, and int gives the ft entry for int in the table.
        /// </summary>
        internal FUNDTYPE FundamentalType()
        {
            switch (this.Kind)
            {
                case SYMKIND.AGGTYPESYM:
                    AGGSYM aggregate = ((AGGTYPESYM)this).GetAggregate();
                    // An enum is classified by its underlying type, so an int-based enum yields
                    // the int fundamental type.
                    if (aggregate.IsEnum)
                        aggregate = aggregate.UnderlyingTypeSym.GetAggregate();
                    // Any aggregate whose IsStruct is false, such as a class, gives REF.
                    if (!aggregate.IsStruct)
                        return FUNDTYPE.REF;
                    // Only predefined structs consult the table. Other structs fall through to
                    // STRUCT.
                    if (aggregate.IsPredefinedType)
                        return PredefType.InfoTable[(int)aggregate.PredefinedTypeID].ft;
                    return FUNDTYPE.STRUCT;
                case SYMKIND.TYVARSYM:
                    return FUNDTYPE.VAR;
                case SYMKIND.ARRAYSYM:
                case SYMKIND.NULLSYM:
                    return FUNDTYPE.REF;
                case SYMKIND.NUBSYM:
                    // A nullable is a struct wrapper whatever its element type is, so it gives
                    // STRUCT.
                    return FUNDTYPE.STRUCT;
                case SYMKIND.PTRSYM:
                    return FUNDTYPE.PTR;
                default:
                    // Every kind not listed above gives NONE.
                    return FUNDTYPE.NONE;
            }
        }

        internal TYPESYM UnderlyingType()
        {
            // Only enums are changed. Every other symbol, nullables included, comes back
            // unchanged, so callers can use the result in both cases.
            if (this.IsAGGTYPESYM && this.GetAggregate().IsEnum)
                return this.GetAggregate().UnderlyingTypeSym;
            return this;
        }

        internal TYPESYM GetNakedType(bool stripNub)
        {
            TYPESYM parentSym = this;
            // Walks outward through wrapper kinds to the innermost element type. Nullable wrappers
            // are stripped only when stripNub is set. For example, int*[] reaches int.
            while (parentSym.Kind == SYMKIND.NUBSYM && stripNub || parentSym.Kind == SYMKIND.ARRAYSYM || parentSym.Kind == SYMKIND.PTRSYM || parentSym.Kind == SYMKIND.PINNEDSYM || parentSym.Kind == SYMKIND.PARAMMODSYM || parentSym.Kind == SYMKIND.MODOPTTYPESYM)
                parentSym = parentSym.ParentSym as TYPESYM;
            return parentSym;
        }

        internal AGGSYM GetNakedAgg(bool stripNub)
        {
            TYPESYM nakedType = this.GetNakedType(stripNub);
            // Gives null when the innermost type is not an aggregate type, for example a type
            // variable reached through T[].
            return nakedType.IsAGGTYPESYM ? ((AGGTYPESYM)nakedType).GetAggregate() : null;
        }

        /// <summary>
        /// Throws InvalidCastException unless this is an AGGTYPESYM. Callers check IsAGGTYPESYM
        /// first.
        /// </summary>
        internal AGGSYM GetAggregate() => ((AGGTYPESYM)this).ParentAggSym;

        internal TYPESYM StripNubs()
        {
            TYPESYM parentSym = this;
            // Removes every nullable layer, so int?? gives int. A ParentSym that is not a TYPESYM
            // ends the walk with null.
            while (parentSym != null && parentSym.IsNUBSYM)
                parentSym = parentSym.ParentSym as TYPESYM;
            return parentSym;
        }

        internal TYPESYM StripNubs(out int stripCount)
        {
            stripCount = 0;
            TYPESYM parentSym = this;
            while (parentSym != null && parentSym.IsNUBSYM)
            {
                // Counts each layer removed. For example, int?? gives int with stripCount 2.
                ++stripCount;
                parentSym = parentSym.ParentSym as TYPESYM;
            }
            return parentSym;
        }

        internal TYPESYM StripAllButOneNub()
        {
            // Of nested nullables like int??, keeps only the innermost nullable wrapper.
            if (!this.IsNUBSYM)
                return this;
            TYPESYM parentSym = this;
            // The loop stops on the last NUBSYM whose parent is not nullable, so the returned
            // symbol is still a NUBSYM.
            while (parentSym.ParentSym.IsNUBSYM)
                parentSym = parentSym.ParentSym as TYPESYM;
            return parentSym;
        }

        /// <summary>
        /// Non-nullable symbols are cast directly and throw InvalidCastException unless they are
        /// aggregate types, so callers check IsATSorNUBSYM first.
        /// </summary>
        internal AGGTYPESYM AsATSorNUBSYM() => !this.IsNUBSYM ? (AGGTYPESYM)this : ((NUBSYM)this).GetAggTypeSym();

        internal bool IsATSorNUBSYM() => this.IsNUBSYM || this.IsAGGTYPESYM;

        internal bool IsDelegateType() => this.IsAGGTYPESYM && this.GetAggregate().IsDelegate;

        /// <summary>
        /// IsPredefined is tested first because GetPredefType casts to AGGTYPESYM.
        /// </summary>
        internal bool IsSimpleType() => this.IsPredefined() && PredefType.InfoTable[(int)this.GetPredefType()].isSimple;

        internal bool IsSimpleOrEnum() => this.IsSimpleType() || this.IsEnumType();

        internal bool IsSimpleOrEnumOrString() => this.IsSimpleType() || this.IsPredefType(PREDEFTYPE.STRING) || this.IsEnumType();

        internal bool IsSimpleOrEnumOrStringOrPtr() => this.IsSimpleType() || this.IsPredefType(PREDEFTYPE.STRING) || this.IsEnumType() || this.IsPTRSYM;

        /// <summary>
        /// Widens the set above with IntPtr and UIntPtr as well as real pointers.
        /// </summary>
        internal bool IsSimpleOrEnumOrStringOrAnyPtr() => this.IsSimpleType() || this.IsPredefType(PREDEFTYPE.STRING) || this.IsPTRSYM || this.IsPredefType(PREDEFTYPE.INTPTR) || this.IsPredefType(PREDEFTYPE.UINTPTR) || this.IsEnumType();

        internal bool IsPointerLike() => this.IsPTRSYM || this.IsPredefType(PREDEFTYPE.INTPTR) || this.IsPredefType(PREDEFTYPE.UINTPTR);

        internal bool IsQSimpleType() => this.IsPredefined() && PredefType.InfoTable[(int)this.GetPredefType()].isQSimple;

        internal bool IsNumericType() => this.IsPredefined() && PredefType.InfoTable[(int)this.GetPredefType()].isNumeric;

        /// <summary>
        /// Nullables count as structs here even though they are not AGGTYPESYMs.
        /// </summary>
        internal bool IsStructOrEnum() => this.IsAGGTYPESYM && (this.GetAggregate().IsStruct || this.GetAggregate().IsEnum) || this.IsNUBSYM;

        internal bool IsStructType() => this.IsAGGTYPESYM && this.GetAggregate().IsStruct || this.IsNUBSYM;

        internal bool IsEnumType() => this.IsAGGTYPESYM && this.GetAggregate().IsEnum;

        internal bool IsInterfaceType() => this.IsAGGTYPESYM && this.GetAggregate().IsInterface;

        internal bool IsClassType() => this.IsAGGTYPESYM && this.GetAggregate().IsClass;

        /// <summary>
        /// Gives null for anything that is not an enum.
        /// </summary>
        internal AGGTYPESYM UnderlyingEnumType() => !this.IsEnumType() ? null : this.GetAggregate().UnderlyingTypeSym;

        internal bool IsUnsigned()
        {
            if (this.IsAGGTYPESYM)
            {
                AGGTYPESYM ats = (AGGTYPESYM)this;
                // An enum is judged by its underlying type, so an enum declared over byte is
                // unsigned.
                if (ats.IsEnumType())
                    ats = ats.UnderlyingEnumType();
                if (!ats.IsPredefined())
                    return false;
                PREDEFTYPE predefType = ats.GetPredefType();
                // This relies on USHORT through ULONG being contiguous in PREDEFTYPE. Pointers
                // also count as unsigned.
                return predefType == PREDEFTYPE.UINTPTR || predefType == PREDEFTYPE.BYTE || (predefType >= PREDEFTYPE.USHORT && predefType <= PREDEFTYPE.ULONG);
            }
            // Outside aggregate types, only pointers are unsigned. Arrays, type variables and the
            // rest give false.
            return this.IsPTRSYM;
        }

        /// <summary>
        /// Recurses through array element types. For example, int*[][] is unsafe because its
        /// innermost element is a pointer.
        /// </summary>
        internal bool IsUnsafe() => this != null && (this.IsPTRSYM || this.IsARRAYSYM && ((ARRAYSYM)this).ElementTypeSym.IsUnsafe());

        internal bool IsPredefType(PREDEFTYPE pt)
        {
            if (this.IsAGGTYPESYM)
                return ((AGGTYPESYM)this).GetAggregate().IsPredefinedType && ((AGGTYPESYM)this).GetAggregate().PredefinedTypeID == pt;
            // Void is its own symbol kind rather than an aggregate, so IsPredefType(VOID) matches
            // a VOIDSYM.
            return this.IsVOIDSYM && pt == PREDEFTYPE.VOID;
        }

        internal bool IsPredefined() => this.IsAGGTYPESYM && this.GetAggregate().IsPredefinedType;

        internal PREDEFTYPE GetPredefType() => this.GetAggregate().PredefinedTypeID;

        internal bool IsSpecialByRefType()
        {
            if (this == null)
                return false;
            if (!this.IsPredefined())
                return false;
            // Only these three predefined types count as special by-ref types.
            PREDEFTYPE predefinedTypeId = this.GetPredefType();
            return predefinedTypeId == PREDEFTYPE.REFANY || predefinedTypeId == PREDEFTYPE.ARGITERATOR || predefinedTypeId == PREDEFTYPE.ARGUMENTHANDLE;
        }

        /// <summary>
        /// Judged by the aggregate declaring at least one type variable, not by any type arguments
        /// on this symbol.
        /// </summary>
        internal bool IsGenericInstance() => this.IsAGGTYPESYM && this.GetAggregate().TypeVariables.Count != 0;

        internal bool IsSecurityAttribute() => this.IsAGGTYPESYM && this.GetAggregate().IsSecurityAttribute;

        internal bool IsFabricated() => this != null && this.IsAGGTYPESYM && this.GetAggregate().IsFabricated;

        internal bool IsStaticClass()
        {
            if (this == null)
                return false;
            // Goes through GetNakedAgg, so an array or pointer whose element is a static class
            // also gives true.
            AGGSYM nakedAgg = this.GetNakedAgg(false);
            if (nakedAgg == null || !nakedAgg.IsStatic)
                return false;
            return true;
        }

        internal bool IsValueType()
        {
            switch (this.Kind)
            {
                case SYMKIND.AGGTYPESYM:
                    return ((AGGTYPESYM)this).GetAggregate().IsValueType;
                case SYMKIND.TYVARSYM:
                    // A type variable answers from its own rules, such as its constraints, rather
                    // than from an aggregate.
                    return ((TYVARSYM)this).IsValueType();
                case SYMKIND.NUBSYM:
                    return true;
                default:
                    // Arrays, pointers, null and every other kind give false.
                    return false;
            }
        }

        /// <summary>
        /// Unlike IsValueType, nullable types are excluded here.
        /// </summary>
        internal bool IsNonNullableValueType()
        {
            switch (this.Kind)
            {
                case SYMKIND.AGGTYPESYM:
                    return ((AGGTYPESYM)this).GetAggregate().IsValueType;
                case SYMKIND.TYVARSYM:
                    return ((TYVARSYM)this).IsNonNullableValueType();
                default:
                    return false;
            }
        }

        internal bool IsReferenceType()
        {
            switch (this.Kind)
            {
                case SYMKIND.AGGTYPESYM:
                    return ((AGGTYPESYM)this).GetAggregate().IsReferenceType;
                case SYMKIND.TYVARSYM:
                    // Type variables defer to TYVARSYM, while arrays and the null type are always
                    // reference types.
                    return ((TYVARSYM)this).IsReferenceType();
                case SYMKIND.ARRAYSYM:
                case SYMKIND.NULLSYM:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Type variables are not counted here, even when they are constrained to reference types.
        /// </summary>
        internal bool IsReferenceTypeInVerifier()
        {
            switch (this.Kind)
            {
                case SYMKIND.AGGTYPESYM:
                    return ((AGGTYPESYM)this).GetAggregate().IsReferenceType;
                case SYMKIND.ARRAYSYM:
                case SYMKIND.NULLSYM:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Method groups, lambdas, anonymous methods and parentless error types never compare as
        /// the same as any type.
        /// </summary>
        internal bool IsNeverSameType() => this.IsANONMETHSYM || this.IsMETHGRPSYM || this.IsLAMBDAEXPRSYM || this.IsERRORSYM && this.ParentSym == null;

        /// <summary>
        /// Any struct that is neither simple nor an enum, such as a user struct, gives false.
        /// </summary>
        internal bool CanBeConst() => this.IsReferenceType() || this.IsSimpleOrEnumOrString();

        internal bool CanBeVolatile()
        {
            bool allowed;
            // Eight-byte and struct categories fall to the default and give false. Only the listed
            // small numeric, pointer and reference categories are allowed.
            switch (this.FundamentalType())
            {
                case FUNDTYPE.U1:
                case FUNDTYPE.I1:
                case FUNDTYPE.U2:
                case FUNDTYPE.I2:
                case FUNDTYPE.U4:
                case FUNDTYPE.I4:
                case FUNDTYPE.R4:
                case FUNDTYPE.PTR:
                case FUNDTYPE.REF:
                    allowed = true;
                    break;
                case FUNDTYPE.VAR:
                    // FundamentalType gives VAR only for TYVARSYM, so this cast holds. A type
                    // variable is allowed only when it is a reference type.
                    allowed = ((TYVARSYM)this).IsReferenceType();
                    break;
                default:
                    allowed = false;
                    break;
            }
            // IntPtr and UIntPtr are admitted separately, because their fundamental type is not
            // one of the cases above.
            if (!allowed && this.IsPredefined())
            {
                PREDEFTYPE predefType = this.GetPredefType();
                return predefType == PREDEFTYPE.INTPTR || predefType == PREDEFTYPE.UINTPTR;
            }
            return allowed;
        }

        internal override void CopyFrom(SYM sym)
        {
            if (!(sym is TYPESYM typesym))
                return;
            // A non-TYPESYM source is ignored. Otherwise the base call makes both symbols share
            // one child list before the type fields are copied.
            base.CopyFrom(typesym);
            this.type = typesym.type;
            this.AssemblyQualifiedName = typesym.AssemblyQualifiedName;
            this.AggState = typesym.AggState;
            this.HasErrors = typesym.HasErrors;
            this.Unresolved = typesym.Unresolved;
        }
    }
}
