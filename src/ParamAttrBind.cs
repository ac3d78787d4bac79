/*
 * Binds and emits attributes for a method's return value and parameters. CompileParamList reuses a
 * single binder for every target. For each target, Init resets the per-target state and emits the
 * target's parameter properties, ProcessAll binds the attribute sections, and EmitPredefAttrs adds
 * the synthesized ParamArray and Out attributes and emits the properties again when a default
 * value was found. Index 0 stands for the return value and index i + 1 for parameter i, matching
 * the position given to DefineParameter. After all parameters are done, default-value flags are
 * cleared from parameters that come before one with field marshalling.
 */
namespace Pelnorex
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    internal class ParamAttrBind : AttrBind
    {
        protected METHSYM methodSym;
        protected PARAMINFO paramInfo;
        protected TYPESYM paramTypeSym;
        protected int index;

        protected bool hasDefaultValue;
        protected int etDefaultValue;

        public static void CompileParamList(COMPILER compiler, METHINFO methodInfo)
        {
            ParamAttrBind binder = new ParamAttrBind(compiler, methodInfo.MethodSym);

            // The check comes after the binder is built. A class that had an attribute error gets
            // no parameter processing at all, the return value included.
            if (methodInfo.MethodSym.ClassSym.HadAttributeError)
                return;    // member is bogus!!
            // [return:] on a delegate is for its Invoke method.
            BASENODE returnAttrs = methodInfo.AttributesNode ?? (methodInfo.MethodSym.IsInvoke ? methodInfo.MethodSym.ClassSym.GetAttributesNode() : null);
            // Constructors and destructors never bind return attributes, even when such syntax is
            // present.
            if (returnAttrs != null && !methodInfo.MethodSym.IsCtor && !methodInfo.MethodSym.IsDtor)
            {
                binder.Init(methodInfo.MethodSym.ReturnTypeSym, methodInfo.ReturnValueInfo, 0);
                binder.ProcessAll(returnAttrs, null);
            }
            List<PARAMINFO> infos = methodInfo.ParameterInfos;
            for (int i = 0; i < infos.Count; i++)
            {
                // For an accessor of a property with an attribute error, the loop stops before the
                // current parameter is touched.
                if (methodInfo.MethodSym.IsPropertyAccessor && methodInfo.MethodSym.PropertySym.HadAttributeError)
                    break;    // member is bogus!!
                PARAMINFO pInfo = infos[i];
                // Init runs for every parameter, with or without attributes, so each parameter
                // gets its properties emitted and its synthesized attributes below.
                binder.Init(methodInfo.MethodSym.ParameterTypes[i], pInfo, i + 1);
                if (pInfo.AttrBaseNode != null)
                {
                    UnknownAttrBind.Compile(compiler, methodInfo.MethodSym.ContainingDeclaration() as PARENTSYM, pInfo.AttrBaseNode);
                    binder.ProcessAll(pInfo.AttrBaseNode, null);
                }

                // [param:] on a set, add or remove accessor is for its value parameter.
                METHSYM meth = methodInfo.MethodSym;
                // The accessor's own attribute list is bound a second time for its last parameter,
                // the implicit value. valueOnly is set so that only sections targeted at param
                // apply, and it is cleared right after so later targets are unaffected.
                if (i == infos.Count - 1 && methodInfo.AttributesNode != null && !(meth.ParseTreeNode is VARDECLNODE)
                    && (meth.IsEventAccessor || (meth.IsPropertyAccessor && meth.PropertySym.SetMethodSym == meth)))
                {
                    binder.valueOnly = true;
                    binder.ProcessAll(methodInfo.AttributesNode, null);
                    binder.valueOnly = false;
                }
                binder.EmitPredefAttrs();
            }
            // The runtime writes the marshalling of a parameter that follows one with a default
            // value into the constant table, which breaks the output; that default value is left out.
            bool marshalled = false;
            // Scanning from the last parameter back, marshalled becomes true once any later
            // parameter has field marshalling. Take three parameters where the third is marshalled
            // and the first has a default: the third sets the flag after its own check, so the
            // first loses HasDefault, while a default on the third would stay.
            for (int i = infos.Count - 1; i >= 0; i--)
            {
                ParameterBuilder pb = infos[i].ParameterBuilder;
                // ParameterBuilder.Attributes has no setter, so the flag is cleared by writing the
                // non-public attrs field through reflection. This relies on that field existing
                // under that name.
                if (pb != null && marshalled && (pb.Attributes & (int)ParameterAttributes.HasDefault) != 0)
                    typeof(ParameterBuilder).GetField("attrs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pb, (ParameterAttributes)pb.Attributes & ~ParameterAttributes.HasDefault);
                marshalled |= pb != null && (pb.Attributes & (int)ParameterAttributes.HasFieldMarshal) != 0;
            }
        }

        // Locals
        protected byte[] rgb = new byte[256];

        /// <summary>
        /// Holds the default value collected for the current parameter and passed to EmitParamProp;
        /// Init clears it for each target.
        /// </summary>
        protected List<object> blob = new List<object>();

        // Constructors
        protected ParamAttrBind(COMPILER compiler, METHSYM method)
            : base(compiler, false)
        {
            methodSym = method;
        }

        protected void Init(TYPESYM type, PARAMINFO info, int index)
        {
            paramTypeSym = type;
            paramInfo = info;
            this.index = index;
            customAttributeList = null;
            sym = methodSym;
            hasDefaultValue = false;
            etDefaultValue = 0;
            blob.Clear();

            // Index 0 binds with the ReturnValue target and any other index with Parameter.
            // EmitParamProps runs at once, before any default value has been recorded.
            Init((index == 0) ? AttributeTargets.ReturnValue : AttributeTargets.Parameter, methodSym.ContainingAggDeclSym);
            EmitParamProps();
        }

        private bool valueOnly;

        protected override bool TargetMatches(ATTRDECLNODE section)
        {
            // In value-only mode a section applies only when it names the parameter target;
            // otherwise the base rule decides.
            return valueOnly ? section.Target == ATTRTARGET.PARAMETER : base.TargetMatches(section);
        }

        protected override void VerifyAndEmitPredef(ATTRNODE attrNode)
        {
            switch (predefinedAttribute)
            {
                case PREDEFATTR.IN:
                    // In on an out parameter is reported and not passed to the base, so IsIn stays
                    // false.
                    if (paramTypeSym.IsPARAMMODSYM && (paramTypeSym as PARAMMODSYM).IsOut)
                    {
                        compiler.Error(attrNode, CSCERRID.ERR_InAttrOnOutParam);
                    }
                    else
                    {
                        paramInfo.IsIn = true;
                        base.VerifyAndEmitPredef(attrNode);
                    }
                    break;
                case PREDEFATTR.OUT:
                    paramInfo.IsOut = true;
                    base.VerifyAndEmitPredef(attrNode);
                    break;
                // Writing ParamArray explicitly is always an error, yet the attribute is still
                // passed to the base handler.
                case PREDEFATTR.PARAMARRAY:
                    {
                        compiler.Error(attrNode, CSCERRID.ERR_ExplicitParamArray);
                    }
                    base.VerifyAndEmitPredef(attrNode);
                    break;

                case PREDEFATTR.CLSCOMPLIANT:
                    // The CLS warnings are skipped for delegate methods other than Invoke and when
                    // CLS errors are not allowed; in every case the attribute then goes to the
                    // base.
                    if (!(methodSym.ClassSym.IsDelegate && !methodSym.IsInvoke) && compiler.AllowCLSErrors())
                    {
                        if (attrTarget == ATTRTARGET.PARAMETER)
                            compiler.Error(attrNode, CSCERRID.WRN_CLS_MeaninglessOnParam);
                        else if (attrTarget == ATTRTARGET.RETURN)
                            compiler.Error(attrNode, CSCERRID.WRN_CLS_MeaninglessOnReturn);
                    }
                    base.VerifyAndEmitPredef(attrNode);
                    break;

                case PREDEFATTR.DEFAULTVALUE:
                    // Each argument is taken from the LIST chain as Operand1, with Operand2 as the
                    // rest. When the argument is a cast, the type of its operand is compared with
                    // the parameter type. For a long parameter, DefaultValue(5) gives castType
                    // int, which differs, so ERR_DefaultValueTypeMustMatch is reported.
                    EXPR list = (ctorExpr as EXPRCALL).ArgumentsExpr;
                    while (list != null)
                    {
                        EXPR arg;
                        if (list.Kind == EXPRKIND.LIST)
                        {
                            arg = list.AsBIN.Operand1;
                            list = list.AsBIN.Operand2;
                        }
                        else
                        {
                            arg = list;
                            list = null;
                        }
                        {
                            // Ref and out parameters are compared by their underlying type, so a
                            // ref int parameter accepts the same values as an int one.
                            TYPESYM paramType = paramTypeSym.IsPARAMMODSYM ? (paramTypeSym as PARAMMODSYM).ParamTypeSym : paramTypeSym;
                            if (arg.Kind == EXPRKIND.CAST)
                            {
                                EXPR cast = (arg as EXPRCAST).Operand;
                                TYPESYM castType = cast.TypeSym;
                                if (castType != paramType && !paramType.IsPredefType(PREDEFTYPE.OBJECT))
                                {
                                    compiler.Error(attrNode, CSCERRID.ERR_DefaultValueTypeMustMatch);
                                }
                                else if (castType.Kind == SYMKIND.ARRAYSYM || castType.IsPredefType(PREDEFTYPE.TYPE))
                                {
                                    // Array and Type values are never recorded. The message names
                                    // the value's type for an object parameter and the parameter's
                                    // type otherwise.
                                    if (paramType.IsPredefType(PREDEFTYPE.OBJECT))
                                        compiler.Error(attrNode, CSCERRID.ERR_DefaultValueBadValueType, new ErrArg(castType));
                                    else
                                        compiler.Error(attrNode, CSCERRID.ERR_DefaultValueBadParamType, new ErrArg(paramType));
                                }
                                else
                                {
                                    hasDefaultValue = true;
                                    // Strings go into blob as their string value, and other
                                    // constants go through AddAttrArg. The element type is taken
                                    // from castType's underlying type, so an enum value is
                                    // recorded by that underlying type.
                                    if (castType.IsPredefType(PREDEFTYPE.STRING))
                                        blob.Add((cast as EXPRCONSTANT).GetStringValue());
                                    else
                                        AddAttrArg(cast, blob);
                                    etDefaultValue = compiler.MainSymbolManager.GetElementType(castType.UnderlyingType() as AGGTYPESYM);
                                }
                            }
                            else if (paramType.Kind == SYMKIND.ARRAYSYM || paramType.IsPredefType(PREDEFTYPE.TYPE))
                            {
                                compiler.Error(attrNode, CSCERRID.ERR_DefaultValueBadParamType, new ErrArg(paramType));
                            }
                            else if ((paramType.Kind != SYMKIND.AGGTYPESYM) || !(paramType as AGGTYPESYM).GetAggregate().IsReferenceType)
                            {
                                compiler.Error(attrNode, CSCERRID.ERR_DefaultValueTypeMustMatch);
                            }
                            else
                            {
                                // A non-cast argument is accepted only for a parameter of a
                                // reference aggregate type. It is recorded as a CLASS element type
                                // without adding anything to blob.
                                hasDefaultValue = true;
                                etDefaultValue = (int)ELEMENT_TYPE.CLASS;
                            }
                        }
                    }
                    break;

                default:
                    base.VerifyAndEmitPredef(attrNode);
                    break;
            }
        }

        protected override void ValidateAttrs()
        {
            // Out without In is an error only on a ref parameter, and it is reported against the
            // method with no source node.
            if (paramInfo.IsOut && !paramInfo.IsIn)
            {
                if (paramTypeSym.IsPARAMMODSYM && (paramTypeSym as PARAMMODSYM).IsRef)
                    compiler.ErrorRef(null, CSCERRID.ERR_OutAttrOnRefParam, new ErrArgRef(methodSym));
            }
        }
        protected void EmitParamProps()
        {
            // When only a constructor builder exists, the parameter builder is defined here for
            // real parameters but never for the return value at index 0. EmitParamProp then
            // receives the method builder, which is null in that case.
            if (paramInfo.ParameterBuilder == null && methodSym.MethodBuilder == null && methodSym.ConstructorBuilder != null && index > 0)
                paramInfo.ParameterBuilder = methodSym.ConstructorBuilder.DefineParameter(index, paramInfo.GetParameterAttributes(), paramInfo.Name);
            compiler.Emitter.EmitParamProp(methodSym.MethodBuilder, index, paramTypeSym, paramInfo, hasDefaultValue, etDefaultValue, blob);
        }
        protected void EmitPredefAttrs()
        {
            if (paramInfo.IsParametersArray)
            {
                // Need to synthesize a ParamArray attribute
                AGGTYPESYM typePA = compiler.GetReqPredefType(PREDEFTYPE.PARAMS, true);
                ProcessSynthAttr(typePA, compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.PARAMS), null);
            }

            if (paramTypeSym.IsPARAMMODSYM && (paramTypeSym as PARAMMODSYM).IsOut)
            {
                // Need to synthesize a Out attribute - so that it shows up in the metadata signature
                AGGTYPESYM typeOut = compiler.GetReqPredefType(PREDEFTYPE.OUT, true);
                ProcessSynthAttr(typeOut, compiler.FuncBRec.BindSimplePredefinedAttribute(PREDEFTYPE.OUT), null);
            }

            // emit. with or without a custom attribute
            if (hasDefaultValue)
                EmitParamProps();
        }

        internal override void EmitCustomAttribute(CustomAttributeBuilder caBuilder)
        {
            // The parameter builder is defined on first use, preferring the method builder over
            // the constructor builder. If neither exists the attribute is dropped, and exceptions
            // from SetCustomAttribute are not caught here.
            if (paramInfo.ParameterBuilder == null && methodSym != null)
            {
                if (methodSym.MethodBuilder != null)
                    paramInfo.ParameterBuilder = methodSym.MethodBuilder.DefineParameter(index, paramInfo.GetParameterAttributes(), paramInfo.Name);
                else if (methodSym.ConstructorBuilder != null)
                    paramInfo.ParameterBuilder = methodSym.ConstructorBuilder.DefineParameter(index, paramInfo.GetParameterAttributes(), paramInfo.Name);
            }
            if (paramInfo.ParameterBuilder == null)
                return;

            paramInfo.ParameterBuilder.SetCustomAttribute(caBuilder);
        }
    }
}
