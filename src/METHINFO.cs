/*
 * Holds per-method compile data: a return-value PARAMINFO, a list of parameter PARAMINFOs,
 * iterator data, parse-tree links and flags. PARAMINFO turns its IsIn and IsOut flags into
 * reflection ParameterAttributes. A METHINFO can be reset with Clear, or seeded from another
 * method's iterator fields with InitFromIterInfo. IsIterator depends only on YieldTypeSym being
 * set.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    internal class PARAMINFO
    {
        internal string Name;
        internal TYPESYM TypeSym;
        internal PARAMETERNODE ParameterNode;
        internal BASENODE AttrBaseNode;
        internal bool IsIn, IsOut;
        internal bool IsParametersArray;
        internal System.Reflection.Emit.ParameterBuilder ParameterBuilder;

        /// <summary>
        /// False for any type that is not an AGGTYPESYM, such as a pointer type; otherwise the
        /// aggregate's own answer is used.
        /// </summary>
        internal bool IsParameterProduct
        {
            get
            {
                AGGTYPESYM typeSym = TypeSym as AGGTYPESYM;
                if (typeSym == null)
                    return false;

                return typeSym.IsParameterProduct;
            }
        }

        internal System.Reflection.ParameterAttributes GetParameterAttributes()
        {
            // The flags combine independently: IsIn and IsOut both set give In | Out, and neither
            // gives None.
            System.Reflection.ParameterAttributes attributes = System.Reflection.ParameterAttributes.None;
            if (IsIn)
                attributes |= System.Reflection.ParameterAttributes.In;

            if (IsOut)
                attributes |= System.Reflection.ParameterAttributes.Out;

            return attributes;
        }
    }
    internal class IterInfo
    {
        internal AGGSYM IteratorAggSym;
        internal EXPRSTMT DisposeMethodBodyExpr;
        internal bool IsGeneric;
        internal bool IsEnumerable;
    }

    internal class METHINFO
    {
        internal PARAMINFO ReturnValueInfo = new PARAMINFO();
        internal METHSYM MethodSym;
        internal List<PARAMINFO> ParameterInfos = new List<PARAMINFO>();
        internal SCOPESYM OuterScopeSym;
        internal IterInfo IteratorInfo;
        internal TYPESYM YieldTypeSym;
        internal AnonMethInfo FirstAnonymousMethodInfo;
        internal EXPRSTMTNODE FirstReturnNode;

        internal bool IsMagicImpl;
        internal bool HasReturnAsLeave;
        internal bool HasYieldAsLeave;
        internal bool NoDebugInfo;
        internal bool EmitDebuggerHiddenAttribute;
        internal bool IsSynchronized;
        internal BASENODE UnsafeTreeNode;
        internal BASENODE ParametersNode;
        internal BASENODE AttributesNode;

        internal int ParameterInfoCount => ParameterInfos.Count;
        /// <summary>
        /// Driven only by YieldTypeSym; whether IteratorInfo is set has no effect on this test.
        /// </summary>
        internal bool IsIterator => YieldTypeSym != null;

        internal static int Size(int cpin)
        {
            throw new NotImplementedException("METHINFO.Size");
        }
        internal void InitFromIterInfo(METHINFO srcInfo, METHSYM srcMeth, int cpinMax)
        {
            // Copies only the iterator-related fields and the target method; parameters, other
            // flags and parse-tree links keep whatever values they already hold.
            OuterScopeSym = srcInfo.OuterScopeSym;
            IteratorInfo = srcInfo.IteratorInfo;
            HasYieldAsLeave = srcInfo.HasYieldAsLeave;
            YieldTypeSym = srcInfo.YieldTypeSym;
            MethodSym = srcMeth;
        }
        internal void Clear()
        {
            // ReturnValueInfo is not replaced, and the parameter list is emptied in place rather
            // than reallocated, so outside references to either object stay tied to this instance.
            MethodSym = null;
            OuterScopeSym = null;
            IteratorInfo = null;
            YieldTypeSym = null;
            FirstAnonymousMethodInfo = null;
            FirstReturnNode = null;

            IsMagicImpl = false;
            HasReturnAsLeave = false;
            HasYieldAsLeave = false;
            NoDebugInfo = false;
            EmitDebuggerHiddenAttribute = false;
            IsSynchronized = false;
            UnsafeTreeNode = null;
            ParametersNode = null;
            AttributesNode = null;

            ParameterInfos.Clear();
        }
    }
}
