/*
 * Binds a property's attributes in one late pass: unknown attributes first, then this binder, then
 * the fabricated attributes. Nothing is done when the property has no attribute syntax. The name
 * attribute is only checked here, and custom attributes are emitted onto the property builder.
 */
namespace Pelnorex
{
    using System;
    using System.Reflection.Emit;

    internal class PropAttrBind : AttrBind
    {
        protected PROPSYM propertySym;
        
        public static void Compile(COMPILER compiler, PROPSYM prop)
        {
            BASENODE attrs = prop.GetAttributesNode();
            if (attrs == null)
                return;

            // Bind and process any attributes in meta data
            UnknownAttrBind.Compile(compiler, prop.ContainingDeclaration(), attrs);
            
            PropAttrBind binder = new PropAttrBind(compiler, prop);
            binder.ProcessAll(attrs, null);
            binder.CompileFabricatedAttr();
        }

        protected PropAttrBind(COMPILER compiler, PROPSYM prop)
            : base(compiler, false)
        {
            propertySym = prop;
            Init(prop);
        }

        protected override void VerifyAndEmitPredef(ATTRNODE attr)
        {
            switch (predefinedAttribute)
            {
                case PREDEFATTR.NAME:
                    // The name attribute is valid only on an indexer that is not an explicit
                    // implementation. Either way it is not passed to the base handler, so this
                    // binder never emits it.
                    if ((!propertySym.IsIndexer) || propertySym.IsExplicitImplementation)
                    {
                        compiler.Error(attr.NameNode, CSCERRID.ERR_BadIndexerNameAttr, new ErrArgNameNode(attr.NameNode));
                    }
                    break;
                default:
                    base.VerifyAndEmitPredef(attr);
                    break;
            }
        }

        internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            if (caBuilder == null)
                return;

            // Before the property builder exists, the attribute is dropped without error.
            if (propertySym == null || propertySym.PropertyBuilder == null)
                return;

            try
            {
                propertySym.PropertyBuilder.SetCustomAttribute(caBuilder);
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
