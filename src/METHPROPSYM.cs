/*
 * Holds state shared by method and property symbols: modifiers, imported and emitted reflection
 * members, return and parameter types, and parse-tree links. CopyInto clones this state into
 * another symbol, substituting a source type into the signature when one is given.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    internal class METHPROPSYM : PARENTSYM
    {
        internal string deprecatedMessage;

        internal int CModifierCount;
        internal bool HasParamsDefined, IsStatic, IsOverride;
        internal bool IsUnsafe, UseMethodInstead, IsOperator, IsParameterArray;
        internal bool HideByName;
        internal bool NeedsMethodImp;

        internal ERRORSYM ExpImplErrorSym;

        internal int ImportedMethPropToken;
        internal MemberInfo ImportedMemberInfo;
        internal int EmittedMemberToken;
        internal MemberInfo EmittedMemberInfo;

        internal TYPESYM ReturnTypeSym;
        internal TypeArray ParameterTypes;
        internal List<ParameterBuilder> ParameterBuilderList;

        internal BASENODE ParseTreeNode;
        internal AGGDECLSYM ContainingAggDeclSym;

        internal SymWithType SlotSymWithType = new SymWithType();


        internal AGGSYM ParentAggSym => ParentSym as AGGSYM;
        internal AGGSYM ClassSym => ParentAggSym;
        /// <summary>
        /// A null Name is what marks an explicit implementation here.
        /// </summary>
        internal bool IsExplicitImplementation => Name == null;

        internal AGGDECLSYM ContainingDeclaration()
        {
            return ContainingAggDeclSym;
        }
        internal void CopyInto(METHPROPSYM mpsDst, AGGTYPESYM typeSrc, COMPILER compiler)
        {
            copyInto(mpsDst);
            mpsDst.ContainingAggDeclSym = ContainingAggDeclSym;
            // Emptied after copyInto, so the destination ends up with no children whatever it held
            // before.
            mpsDst.ClearChildList();

            mpsDst.IsStatic = IsStatic;

            // With typeSrc null the types are shared as they are; otherwise they pass through the
            // main symbol manager's substitution with typeSrc.
            mpsDst.ReturnTypeSym = typeSrc == null ? ReturnTypeSym : compiler.MainSymbolManager.SubstType(ReturnTypeSym, typeSrc);
            mpsDst.ParameterTypes = typeSrc == null ? ParameterTypes : compiler.MainSymbolManager.SubstTypeArray(ParameterTypes, typeSrc);
            mpsDst.IsParameterArray = IsParameterArray;
            mpsDst.CModifierCount = CModifierCount;
        }
    }
}
