/*
 * A declaration linked into its bag's chain through NextDeclSym and nested inside a parent
 * declaration.
 */
namespace Pelnorex
{
    internal class DECLSYM : PARENTSYM
    {
        internal BAGSYM BagSym;
        internal DECLSYM NextDeclSym;
        
        internal DECLSYM ParentDeclSym
        {
            get { return ParentSym as DECLSYM; }
        }

        internal bool IsFirst
        {
            get { return this == BagSym.FirstDeclSym; }
        }

        internal void ContainingDeclaration()
        {
        }

        internal NSDECLSYM GetNsDecl()
        {
            // The walk starts with this declaration, so a namespace declaration returns itself;
            // otherwise it moves outward through the parent declarations.
            for (DECLSYM pdeclParent = this; ; pdeclParent = pdeclParent.ParentDeclSym)
            {
                if (pdeclParent.IsNSDECLSYM)
                {
                    return pdeclParent as NSDECLSYM;
                }
            }
        }
    }
}
