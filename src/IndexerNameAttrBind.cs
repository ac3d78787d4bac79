 /*
  * Binds the attributes on one indexer, where only the predefined name attribute is accepted, and
  * stores that attribute's string argument as the indexer's real name once it passes the
  * identifier check. Compile runs that binding first. It then compares the resulting name with the
  * indexers declared earlier in the same class, so each indexer is checked against the ones before
  * it. Custom attributes are emitted onto the indexer's property builder, and nothing is emitted
  * while that builder does not exist.
  */
 namespace Pelnorex
{
    using System;
    using System.Reflection.Emit;
    using System.Security.Permissions;

    internal class IndexerNameAttrBind : AttrBind
    {
        protected INDEXERSYM indexerSym;
        
        internal static void Compile(COMPILER compiler, INDEXERSYM indexerSym)
        {
            BASENODE attrs = indexerSym.GetAttributesNode();
            if (attrs != null)
                new IndexerNameAttrBind(compiler, indexerSym).ProcessAll(attrs, null);

            // Every indexer of the type (those before it are named already) must have its name.
            for (SYM other = indexerSym.ClassSym.FirstChildSym; other != null && other != indexerSym; other = other.NextSym)
            {
                // The walk over the class's children stops on reaching this indexer, so only
                // earlier members are compared. Explicit interface implementations are exempt, and
                // the first mismatch reports the error once and ends the loop.
                if (other.IsPROPSYM && (other as PROPSYM).IsIndexer && !(other as PROPSYM).IsExplicitImplementation && (other as INDEXERSYM).RealName != indexerSym.RealName)
                {
                    compiler.ErrorRef(null, CSCERRID.ERR_InconsistantIndexerNames, new ErrArgRef(indexerSym));
                    break;
                }
            }
        }
        
        /// <summary>
        /// Passes true as the early flag to the base binder, the same flag MethAttrBind reads as
        /// isEarly to choose its early pass.
        /// </summary>
        protected IndexerNameAttrBind
        (
            COMPILER compiler,
            INDEXERSYM indexer
        )
            : base(compiler, true)
        {
            indexerSym = indexer;

            Init(indexer);
        }

        protected override bool BindAttr(ATTRNODE attr)
        {
            // Any attribute other than the name attribute is refused here, so this binder does not
            // bind it.
            if (predefinedAttribute != PREDEFATTR.NAME)
                return false;

            return base.BindAttr(attr);
        }

        protected override void VerifyAndEmitPredef(ATTRNODE attrNode)
        {
            switch (predefinedAttribute)
            {
                case PREDEFATTR.NAME:
                    // For an override the error is reported but processing goes on, so the name is
                    // still read from the argument and may still be stored.
                    if (indexerSym.IsOverride)
                    {
                        compiler.Error(attrNode.NameNode, CSCERRID.ERR_NameAttributeOnOverride, new ErrArgNameNode (attrNode.NameNode));
                    }
                    string newName = null;
                    EXPR arg = (ctorExpr as EXPRCALL).ArgumentsExpr;
                    // Walks the arguments as a chain of LIST nodes, taking Operand1 as the current
                    // argument and Operand2 as the rest; a lone non-LIST expression is the last
                    // argument.
                    while (arg != null)
                    {
                        EXPR arg1;
                        if (arg.Kind == EXPRKIND.LIST)
                        {
                            arg1 = arg.AsBIN.Operand1;
                            arg = arg.AsBIN.Operand2;
                        }
                        else
                        {
                            arg1 = arg;
                            arg = null;
                        }
                        GetValue((ctorExpr as EXPRCALL).ArgumentsExpr, out newName);
                        // The name is stored and added to the name manager only when it is a valid
                        // identifier. Otherwise the error is reported at the argument's tree node
                        // and RealName keeps its earlier value.
                        if (compiler.CheckForValidIdentifier(
                            newName, 
                            false, 
                            arg1.TreeNode, 
                            CSCERRID.ERR_BadArgumentToAttribute,
                            new ErrArg (attributeTypeSym)))
                        {
                            indexerSym.RealName = newName;
                            compiler.NameManager.AddString(newName);
                        }
                    }
                    break;
            }
        }

        internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            if (caBuilder == null)
                return;

            if ((indexerSym == null) || (indexerSym.PropertyBuilder == null))
                return;

            try
            {
                indexerSym.PropertyBuilder.SetCustomAttribute(caBuilder);
            }
            catch (ArgumentException)
            {
                // this exception can be thrown when the custom attribute constructor throws
            }
            catch (InvalidOperationException)
            {
                // ok to swallow.
            }
        }
        
    }
}
