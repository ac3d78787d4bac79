using System;
using System.Reflection.Emit;

namespace Pelnorex
{
    /// <summary>
    /// Binds, for their errors only, the attributes of sections whose target C# does not know
    /// (and the global sections that are neither assembly nor module ones); nothing is emitted.
    /// </summary>
    internal class UnknownAttrBind : AttrBind
    {
        private bool isGlobal;

        internal static void Compile(COMPILER compiler, PARENTSYM context, BASENODE attributes)
        {
            new UnknownAttrBind(compiler, context, false).ProcessAll(attributes, null);
        }

        internal static void Compile(COMPILER compiler, GLOBALATTRSYM attributes)
        {
            for (; attributes != null; attributes = attributes.NextAttributeSym)
            {
                new UnknownAttrBind(compiler, attributes.ParentSym, true).ProcessSection(attributes.ParseTreeNode as ATTRDECLNODE);
            }
        }

        protected UnknownAttrBind(COMPILER compiler, PARENTSYM context, bool isGlobal) : base(compiler, false)
        {
            this.isGlobal = isGlobal;
            Init(0, context);
        }

        protected override bool TargetMatches(ATTRDECLNODE section)
        {
            if (section.Target == ATTRTARGET.UNKNOWN)
            {
                compiler.Error(section.NameNode ?? (BASENODE)section, CSCERRID.WRN_InvalidAttributeLocation,
                    new ErrArg(section.NameNode == null ? "" : section.NameNode.Name));
                return true;
            }
            if (isGlobal)
            {
                compiler.Error(section.NameNode ?? (BASENODE)section, CSCERRID.WRN_AttributeLocationOnBadDeclaration,
                    new ErrArg(section.NameNode == null ? section.Target.ToString().ToLowerInvariant() : section.NameNode.Name), new ErrArg("assembly, module"));
                return true;
            }
            return false;
        }

        internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
        }
    }
}
