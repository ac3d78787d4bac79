/*
 * Describes a type variable of a class or method: its special constraints, bounds, resolved base
 * types, indexes and attributes. SetBounds stores the bounds and clears every derived result;
 * SetBaseTypes and AllInterfaces fill those results in later. FResolved reports whether
 * AllInterfaces has been assigned. The reflection type is read from the owner's
 * GenericParameterTypes array at TotalIndex, and CopyFrom clones all of this state from another
 * type variable.
 */
using System;
using System.Collections.Generic;


namespace Pelnorex
{
    internal class TYVARSYM : TYPESYM
    {
        internal SpecialConstraintEnum Constraints;

        /// <summary>
        /// -1 means unassigned, and GetGenericParameterType returns null while TotalIndex is
        /// negative.
        /// </summary>
        internal int Index = -1, TotalIndex = -1;
        internal bool IsMethodTypeVariable;
        /// <summary>
        /// Each instance starts with its own list, but CopyFrom replaces it with the source's list,
        /// so both then share one object.
        /// </summary>
        internal List<ATTRINFO> AttributeList = new List<ATTRINFO>();
        internal bool SeenWhere;
        internal bool IsResolving;
        internal bool HasReferenceBound;
        internal bool HasValueBound;

        private TypeArray boundArray;
        private AGGTYPESYM baseClassSym;
        private TYPESYM absoluteBaseTypeSym;

        internal TypeArray AllInterfaces;
        internal TYPEBASENODE ParseTreeNode;

        internal int EmittedToken;

        internal override Type Type
        {
            get
            {
                // Every read throws; the reflection type comes from GetGenericParameterType
                // instead.
                throw new NotImplementedException("Do not call TYVARSYM.Type");
            }
        }

        internal TypeArray BoundArray => boundArray;
        internal AGGTYPESYM BaseClassSym => baseClassSym;
        internal TYPESYM AbsoluteBaseTypeSym => absoluteBaseTypeSym;
        internal ATTRINFO AttributeListTail => AttributeList.Count == 0 ? null : AttributeList[AttributeList.Count - 1];

        internal AGGSYM ParentAggSym => ParentSym as AGGSYM;
        internal AGGSYM ClassSym => ParentSym as AGGSYM;

        internal Type GetGenericParameterType(AGGSYM aggSym)
        {
            // A method type variable never resolves against an aggregate, and the index must fall
            // inside the aggregate's array: TotalIndex 2 needs at least three entries.
            if (IsMethodTypeVariable || TotalIndex < 0)
                return null;

            if (aggSym == null)
                return null;

            if (aggSym.GenericParameterTypes == null || TotalIndex >= aggSym.GenericParameterTypes.Length)
                return null;

            return aggSym.GenericParameterTypes[TotalIndex];
        }
        internal Type GetGenericParameterType(METHSYM methodSym)
        {
            // Mirror of the aggregate overload that accepts only method type variables.
            if (!IsMethodTypeVariable || TotalIndex < 0)
                return null;

            if (methodSym == null)
                return null;
            if (methodSym.GenericParameterTypes == null || TotalIndex >= methodSym.GenericParameterTypes.Length)
                return null;

            return methodSym.GenericParameterTypes[TotalIndex];
        }
        internal Type GetGenericParameterType()
        {
            // IsMethodTypeVariable picks the overload; if the parent is not of the matching kind,
            // the cast yields null and so does the result.
            if (IsMethodTypeVariable)
                return GetGenericParameterType(ParentSym as METHSYM);
            return GetGenericParameterType(ParentSym as AGGSYM);
        }

        internal void SetBounds(TypeArray bnds)
        {
            // New bounds invalidate everything derived from the old ones, including AllInterfaces,
            // so FResolved turns false until those results are set again.
            boundArray = bnds;
            baseClassSym = null;
            absoluteBaseTypeSym = null;
            AllInterfaces = null;
            HasReferenceBound = false;
            HasValueBound = false;
        }
        internal void SetBaseTypes(TYPESYM typeBaseAbs, AGGTYPESYM atsBaseCls)
        {
            absoluteBaseTypeSym = typeBaseAbs;
            baseClassSym = atsBaseCls;
        }

        internal bool FResolved()
        {
            // Resolution is tracked only by AllInterfaces being non-null; an assigned but empty
            // TypeArray still counts.
            return AllInterfaces != null;
        }

        internal bool IsReferenceType()
        {
            // Either the Reference constraint flag or HasReferenceBound is enough.
            return (Constraints & SpecialConstraintEnum.Reference) != 0 || HasReferenceBound;
        }
        internal bool IsValueType()
        {
            return (Constraints & SpecialConstraintEnum.Value) != 0 || HasValueBound;
        }
        internal bool IsNonNullableValueType()
        {
            // && binds tighter than ||, so the Value constraint alone gives true, and a value
            // bound counts only when AbsoluteBaseTypeSym is not an NUBSYM.
            return (Constraints & SpecialConstraintEnum.Value) != 0 || HasValueBound && !AbsoluteBaseTypeSym.IsNUBSYM;
        }
        internal bool HasNewConstraint()
        {
            return (Constraints & SpecialConstraintEnum.New) != 0;
        }
        internal bool HasReferenceConstraint()
        {
            return (Constraints & SpecialConstraintEnum.Reference) != 0;
        }
        internal bool HasValueConstraint()
        {
            return (Constraints & SpecialConstraintEnum.Value) != 0;
        }
        /// <summary>
        /// True for a new() constraint, a struct constraint, or a value-type bound.
        /// </summary>
        internal bool CanNew()
        {
            return (Constraints & (SpecialConstraintEnum.New | SpecialConstraintEnum.Value)) != 0 || HasValueBound;
        }

        internal override void CopyFrom(SYM sym)
        {
            // Any sym that is not a TYVARSYM is ignored without notice.
            TYVARSYM tyVar = sym as TYVARSYM;
            if (tyVar == null)
                return;

            base.CopyFrom(tyVar);

            Constraints = tyVar.Constraints;
            IsMethodTypeVariable = tyVar.IsMethodTypeVariable;
            SeenWhere = tyVar.SeenWhere;
            IsResolving = tyVar.IsResolving;
            HasReferenceBound = tyVar.HasReferenceBound;
            HasValueBound = tyVar.HasValueBound;


            // The private caches are copied directly, because going through SetBounds would clear
            // them.
            boundArray = tyVar.boundArray;
            baseClassSym = tyVar.baseClassSym;
            absoluteBaseTypeSym = tyVar.absoluteBaseTypeSym;
            AllInterfaces = tyVar.AllInterfaces;
            ParseTreeNode = tyVar.ParseTreeNode;

            Index = tyVar.Index;
            TotalIndex = tyVar.TotalIndex;

            EmittedToken = tyVar.EmittedToken;
            AttributeList = tyVar.AttributeList;
        }
    }
}
