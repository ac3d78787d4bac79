/*
 * Represents one declaration of a class, struct, interface or delegate. It answers input file,
 * assembly ID and friend-access questions by walking up to its enclosing namespace declaration
 * with GetNsDecl and asking that declaration. Its aggregate and next declaration come from the
 * base DECLSYM links, cast down, and are null when the link is missing or of another kind.
 */
namespace Pelnorex
{
    // A class, struct, interface or delegate declaration.
    internal class AGGDECLSYM : DECLSYM
    {
        internal BASENODE ParseTreeNode;
        internal bool IsUnsafe;
        internal bool IsPartial;

        internal AGGSYM AggSym
        {
            get
            {
                if (BagSym == null)
                {
                    return null;
                }
                return BagSym as AGGSYM;
            }
        }

        internal AGGSYM BagAggSym
        { 
            get { return AggSym; }
        }

        internal AGGDECLSYM NextDeclSym
        {
            get
            {
                DECLSYM pdecl = base.NextDeclSym;
                if (pdecl == null)
                {
                    return null;
                }
                return pdecl as AGGDECLSYM;
            }
        }

        internal INFILESYM GetInputFile()
        {
            NSDECLSYM ns = GetNsDecl();
            if (ns == null)
            {
                return null;
            }
            return ns.InFileSym;
        }

        /// <summary>
        /// A missing namespace declaration gives UAIDConstants.Broken instead of an ID, which
        /// matches what the namespace declaration itself returns when it has no input file.
        /// </summary>
        internal int GetAssemblyID()
        {
            NSDECLSYM ns = GetNsDecl();
            if (ns == null)
            {
                return UAIDConstants.Broken;
            }
            else
            {
                return ns.GetAssemblyID();
            }
        }

        internal bool InternalsVisibleTo(int aid)
        {
            NSDECLSYM ns = GetNsDecl();
            if (ns == null)
            {
                return false;
            }
            return ns.InternalsVisibleTo(aid);
        }

        
        internal BASENODE GetAttributesNode()
        {
            if (ParseTreeNode == null)
            {
                return null;
            }

            // Delegates have their own node type, so every other kind is read through the
            // aggregate node view.
            if (ParseTreeNode.Kind != NODEKIND.DELEGATE)
            {
                return ParseTreeNode.AsAGGREGATE.AttributesNode;
            }

            return (ParseTreeNode as DELEGATENODE).AttributesNode;
        }
    }
}
