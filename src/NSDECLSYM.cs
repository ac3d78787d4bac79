using System.Collections.Generic;

namespace Pelnorex
{
    internal class NSDECLSYM : DECLSYM
    {
        #region Implementation

        List<SYM> usingClauseSymList = new List<SYM>();
        internal List<SYM> UsingClauseSymList { get { return usingClauseSymList; } }

        internal NSDECLSYM ParentNsDeclSym
        {
            get { return ParentSym as NSDECLSYM; }
        }

        internal NSSYM NamespaceSym
        {
            get { return BagSym as NSSYM; }
        }


        internal NSSYM BagNsSym
        { 
            get { return NamespaceSym; }
        }

        #endregion

        
        //
        // root of a parse tree within a source file.
        // Multiple NSDECLSYMs may share this parse tree.
        // The exception being a dotted declaration
        // where the first NSDECLSYM in the dotted chain
        // points to this namespace declaration parse tree
        // node. 
        //
        internal INFILESYM InFileSym;
        internal NAMESPACENODE ParseTreeNode;
        internal METHSYM WithEmittedUsingMethodSym;

        internal bool IsDefined;
        internal bool UsingClausesResolved;

        internal bool IsRootDeclaration
        {
            get { return ParentSym == null; }
        }
        internal NSDECLSYM NextDeclSym
        {
            get { return base.NextDeclSym as NSDECLSYM; }
        }

        internal void GetNsDecl()
        {
            
        }

        /// <summary>
        /// A declaration without an input file reports Broken.
        /// </summary>
        internal int GetAssemblyID()
        {
            if (InFileSym == null)
            {
                return UAIDConstants.Broken;
            }
            else
            {
                return InFileSym.GetAssemblyID();
            }
        }

        /// <summary>
        /// Unlike GetAssemblyID, this throws when InFileSym is null.
        /// </summary>
        internal bool InternalsVisibleTo(int aid)
        {
            return InFileSym.InternalsVisibleTo(aid);
        }

        /// <summary>
        /// True only for the outer declaration of a dotted name, whose first child declaration
        /// shares the same parse node.
        /// </summary>
        internal bool IsDottedDeclaration()
        {
            if (ParseTreeNode.NameNode != null
                && ParseTreeNode.NameNode.Kind == NODEKIND.DOT

                // Check to see if this namespace declaration is the first
                // dotted declaration for a dotted chain.

                && FirstChildSym != null
                && FirstChildSym.IsNSDECLSYM
                && (FirstChildSym as NSDECLSYM).ParseTreeNode == ParseTreeNode)
            {
                return true;
            }
            return false;
        }

    }
}
