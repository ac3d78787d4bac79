using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// A field, a constant, an enum member or the field behind a field-like event.
    /// </summary>
    internal class MEMBVARSYM : VARSYM
    {
        private FieldInfo fieldInfo;
        private FieldBuilder fieldBuilder;

        internal string deprecatedMessage;
        internal bool IsStatic, IsConst, IsReadOnly, IsVolatile, IsUnsafe;
        internal bool IsEvent;
        internal bool IsReferenced, IsAssigned;
        internal bool IsUnevaled, IsEvaluating;
        internal bool IsFixed;
        internal AGGSYM FixedAggSym;
        internal CONSTVAL ConstVal;
        internal BASENODE ParseTreeNode;
        internal AGGDECLSYM ContainingAggDeclSym;

        internal AGGSYM ClassSym => ParentSym as AGGSYM;

        /// <summary>
        /// Setting the info clears the builder; setting the builder sets the info too.
        /// </summary>
        internal FieldInfo FieldInfo
        {
            get { return fieldInfo; }
            set { fieldInfo = value; fieldBuilder = null; }
        }

        internal FieldBuilder FieldBuilder
        {
            get { return fieldBuilder; }
            set { fieldInfo = fieldBuilder = value; }
        }
    }
}
