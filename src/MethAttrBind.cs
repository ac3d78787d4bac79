/*
 * Binds method attributes in two passes. CompileEarly runs a binder that accepts only security,
 * Conditional, Obsolete and CLSCompliant attributes. That binder checks where Conditional may
 * appear, collects conditional symbol names into a list shared with the method symbol, and records
 * whether a link demand was found. CompileAndEmit runs a late binder over all attributes,
 * synthesizes DebuggerHidden and fabricated attributes for compiler-made methods, checks
 * DllImport, and then binds the attributes of the method's type parameters. In both passes a
 * partial method without a body is redirected to its implementing declaration, and nothing is
 * bound when there is none.
 */
namespace Pelnorex
{
    using System;
    using System.Reflection.Emit;
    using System.Security.Permissions;
    using System.Collections.Generic;

    using System.Diagnostics;

    internal class MethAttrBind : AttrBind
    {
        protected METHSYM methodSym;
        protected List<string> conditionNameList;

        public static void CompileEarly(COMPILER cmp, METHSYM meth)
        {
            BASENODE attrs = meth.GetAttributesNode();
            if (attrs == null)
                return;

            // The attribute syntax is read from the declaration passed in, but for a bodiless
            // partial method it is applied to the implementing symbol. With no implementation,
            // binding is skipped.
            if (meth.IsPartialMethod && meth.HasNoBody)
                meth = meth.PartialMethodImplSym;

            if (meth == null)
                return;

            MethAttrBind binder = new MethAttrBind(cmp, meth, true);
            binder.ProcessAll(attrs, null);
        }

        public static void CompileAndEmit(COMPILER cmp, METHSYM meth, bool debuggerHidden, Dictionary<SecurityAction, System.Security.PermissionSet> permissionSets)
        {
            BASENODE attrs = meth.GetAttributesNode();

            if (meth.IsPartialMethod && meth.HasNoBody)
                meth = meth.PartialMethodImplSym;

            if (meth == null)
                return;

            // Bind and process any attributes in meta data
            if ((attrs != null) || debuggerHidden || meth.IsFabricated || meth.IsAnonymous)
            {
                // A binder is made even without attribute syntax when the method is fabricated,
                // anonymous or debugger-hidden, so the synthesized attributes below still have a
                // target.
                MethAttrBind binder = new MethAttrBind(cmp, meth, false);

                // If we have attributes, emit them
                if (attrs != null)
                {
                    // Unknown-attribute binding runs against the containing declaration before
                    // this binder does, except for methods whose parse tree node is a VARDECLNODE.
                    if (!(meth.ParseTreeNode is VARDECLNODE))
                        UnknownAttrBind.Compile(cmp, meth.ContainingDeclaration() as PARENTSYM, attrs);
                    binder.ProcessAll(attrs, permissionSets);
                }

                // Synthesize a DebuggerHidden attribute for this method if needed 
                if (debuggerHidden)
                {
                    // When GetOptPredefType returns null, no DebuggerHidden attribute is
                    // synthesized.
                    AGGTYPESYM atsDebuggerHidden = cmp.GetOptPredefType(PREDEFTYPE.DEBUGGERHIDDEN, true);
                    if (atsDebuggerHidden != null)
                    {
                        binder.ProcessSynthAttr(atsDebuggerHidden, cmp.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.DEBUGGERHIDDEN), null);
                    }
                }

                // Compile the fabricated attributes for non-user code methods.
                if (meth.IsFabricated || meth.IsAnonymous || debuggerHidden)
                    binder.CompileFabricatedAttr();
            }

            // Type parameter attributes are bound whether or not the method itself has attributes,
            // even when the block above was skipped.
            if (meth.TypeVariables.Count > 0)
                TypeVarAttrBind.CompileParamList(cmp, meth, meth.TypeVariables);
        }

        protected MethAttrBind(COMPILER cmp, METHSYM meth, bool early)
            : base(cmp, early)
        {
            methodSym = meth;

            // Only the early binder links conditionNameList to the method's list, creating that
            // list on first use. The late binder leaves conditionNameList null, so
            // AddConditionalName adds nothing in the late pass.
            if (early)
            {
                // make sure the list of conditional names is initialized.
                if (methodSym.ConditionalSymbolNameList == null)
                {
                    methodSym.ConditionalSymbolNameList = new List<string>();
                }
                conditionNameList = methodSym.ConditionalSymbolNameList;
            }

            Init(meth);
        }

        protected override void VerifyAndEmitPredef(ATTRNODE attrNode)
        {
            switch (predefinedAttribute)
            {
                case PREDEFATTR.OBSOLETE:
                case PREDEFATTR.CLSCOMPLIANT:
                case PREDEFATTR.CONDITIONAL:
                    // Accessor targets are rejected once only: the early pass skips them silently,
                    // and the late pass reports ERR_AttributeNotOnAccessor, naming the valid
                    // targets built from the attribute class.
                    if (methodSym.IsAnyAccessor)
                    {
                        // Obsoletes, CLSCompliant and Conditional don't bind on explicit accessors
                        if (isEarly)
                            break;

                        string szOn = AttrUtil.BuildAttrTargetString(attributeTypeSym.GetAggregate().AttributeClass);
                        compiler.Error(attrNode.NameNode, CSCERRID.ERR_AttributeNotOnAccessor,
                            new ErrArgNameNode(attrNode.NameNode), new ErrArg(szOn));
                        break;
                    }

                    // Is it ok to specify conditional on this method?
                    if (predefinedAttribute == PREDEFATTR.CONDITIONAL && isEarly)
                    {   
                        if (methodSym.ClassSym.IsInterface)
                        {
                            compiler.Error(attrNode, CSCERRID.ERR_ConditionalOnInterfaceMethod);
                            break;
                        }
                        if (!methodSym.IsUserCallable() || methodSym.Name == null || methodSym.IsCtor || methodSym.IsDtor)
                        {
                            // No conditional attributes on accessors, iterators or special methods; a
                            // constructor is no valid target at all (CS0592 in the late pass).
                            if (!methodSym.IsCtor)
                            {
                                compiler.Error(attrNode, CSCERRID.ERR_ConditionalOnSpecialMethod, new ErrArg(methodSym));
                            }
                            break;
                        }
                        if (methodSym.IsOverride)
                        {
                            compiler.Error(attrNode, CSCERRID.ERR_ConditionalOnOverride, new ErrArg(methodSym));
                            break;
                        }
                        if (!methodSym.ReturnTypeSym.IsVoidType)
                        {
                            compiler.Error(attrNode, CSCERRID.ERR_ConditionalMustReturnVoid, new ErrArg(methodSym));
                            break;
                        }
                        // Each parameter type is scanned. The first one that is a PARAMMODSYM
                        // marked out ends the method at once, so one error is reported however
                        // many out parameters there are.
                        for (int i = 0; i < methodSym.ParameterTypes.Count; i++)
                        {
                            if (methodSym.ParameterTypes[i].IsPARAMMODSYM && (methodSym.ParameterTypes[i] as PARAMMODSYM).IsOut)
                            {
                                compiler.Error(attrNode, CSCERRID.ERR_ConditionalWithOutParam, new ErrArg(methodSym));
                                return;
                            }
                        }
                    }

                    base.VerifyAndEmitPredef(attrNode);
                    break;

                case PREDEFATTR.DLLIMPORT:
                    if (!isEarly)
                        ProcessDllImport(attrNode);
                    break;
    
                default:
                    base.VerifyAndEmitPredef(attrNode);
                    break;
            }
        }

        /// <summary>
        /// The late binder accepts whatever base.BindAttr accepts. The early binder first filters
        /// to security attributes (when the attribute type is known) and to Conditional, Obsolete
        /// and CLSCompliant, and calls base.BindAttr only when that filter passes.
        /// </summary>
        protected override bool BindAttr(ATTRNODE attrNode)
        {
            // an early binder only binds security, conditional, obsolete and CLSCompliant attributes
            return (!isEarly || ((attributeTypeSym != null && attributeTypeSym.IsSecurityAttribute()) ||
                predefinedAttribute == PREDEFATTR.CONDITIONAL || predefinedAttribute == PREDEFATTR.OBSOLETE
                || predefinedAttribute == PREDEFATTR.CLSCOMPLIANT)) && base.BindAttr(attrNode);
        }

        /// <summary>
        /// Only the early pass stores hasLinkDemand on the method symbol, so the late pass never
        /// overwrites that value.
        /// </summary>
        protected override void ValidateAttrs()
        {
            if (isEarly)                                    // we validate on early pass to report errors earlier
                methodSym.HasLinkDemand = hasLinkDemand;    // Adding linkdemand info to methodSym
        }

        protected override void AddConditionalName(string name)
        {
            if (conditionNameList != null)
            {
                compiler.MainSymbolManager.AddToGlobalNameList(name, conditionNameList);
            }
        }
        
        /// <summary>
        /// DllImport is allowed only on a static extern method that has no type parameters of its
        /// own and none from its class. When it is allowed, AddDefaultCharSet and then
        /// VerifyAndEmitCore run in that order.
        /// </summary>
        protected void ProcessDllImport(ATTRNODE attrNode)
        {
            // binding has verifed the arguments to the extern attribute.
            // we need to verify that it is even legal to call extern here.
            if (!methodSym.IsStatic || !methodSym.IsExternal || TypeArray.Size(methodSym.TypeVariables) > 0 || methodSym.ClassSym.AllTypeVariables.Count > 0)
            {
                compiler.Error(attrNode.NameNode, CSCERRID.ERR_DllImportOnInvalidMethod);
                return;
            }
            string dll;
            // The empty-name error is reported only when GetValue succeeds in reading the first
            // argument; a null or empty library name then stops emission.
            if (GetValue(FirstArg(), out dll) && string.IsNullOrEmpty(dll))
            {
                compiler.Error(FirstArg().TreeNode, CSCERRID.ERR_InvalidAttributeArgument, new ErrArgNameNode(attrNode.NameNode, ErrArgFlagsEnum.None));
                return;
            }

            AddDefaultCharSet();
            VerifyAndEmitCore(attrNode);
        }

        internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            if (caBuilder == null || methodSym == null)
                return;

            try
            {
                // A constructor builder takes precedence over a method builder. With neither, the
                // attribute is dropped without error.
                if (methodSym.ConstructorBuilder != null)
                    methodSym.ConstructorBuilder.SetCustomAttribute(caBuilder);
                else if (methodSym.MethodBuilder != null)
                    methodSym.MethodBuilder.SetCustomAttribute(caBuilder);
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
