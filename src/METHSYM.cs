/*
 * Describes a method symbol: its kind, modifiers, generic parameters, and the reflection objects
 * produced when it is imported or emitted. Paired setters keep each builder consistent with its
 * info object. One object field is shared by three typed views: next conversion, property and
 * event. CopyInto clones a method after the base class copies the shared fields. Custom attributes
 * go through whichever builder is present, and reflection errors are returned rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Pelnorex
{
    internal class METHSYM : METHPROPSYM
    {
        /// <summary>
        /// Maybe is the first member and so the default, which means CanInferState starts as Maybe.
        /// </summary>
        internal enum CanInferStateEnum
        {
            Maybe,
            Yes,
            No
        }

        private MethodInfo methodInfo;
        private MethodBuilder methodBuilder;
        private ConstructorInfo constructorInfo;
        private ConstructorBuilder constructorBuilder;

        internal bool IsExternal, IsSysNative, IsVirtual, IsMetadataVirtual;
        internal bool	IsAbstract, IsInterfaceImpl, CheckedConditionalSymbols;
        internal bool HasLinkDemand, IsVarargs, IsNewSlot;

        MethodKindEnum methodKind;

        internal CanInferStateEnum CanInferState;

        internal TypeArray TypeVariables;

        internal uint EmittedTypeVariablesToken;

        internal Type[] GenericParameterTypes;

        internal List<string> ConditionalSymbolNameList;
        /// <summary>
        /// Backs NextConvertMethSym, PropertySym and EventSym; only one meaning holds at a time,
        /// and reading through the wrong view yields null because of the as cast.
        /// </summary>
        object obj;

        internal AccessorKindEnum AccessorKind;
        internal METHSYM StaticExtensionMethodSym;

        internal bool IsPartialMethod;
        internal bool HasNoBody;
        internal METHSYM PartialMethodImplSym;


        #region   Properties

        internal MethodInfo MethodInfo
        {
            get { return methodInfo; }
            // Setting an info clears the builder, so HasMethodBuilder turns false and
            // SetCustomAttribute stops using the old builder.
            set
            {
                methodInfo = value;
                methodBuilder = null;
            }
        }
        internal MethodBuilder MethodBuilder
        {
            get { return methodBuilder; }
            // A MethodBuilder is also a MethodInfo, so setting one fills both fields and
            // HasMethodInfo becomes true.
            set
            {
                methodBuilder = value;
                methodInfo = value;
            }
        }

        internal ConstructorInfo ConstructorInfo
        {
            get { return constructorInfo; }
            set
            {
                constructorInfo = value;
                constructorBuilder = null;
            }
        }
        /// <summary>
        /// Same pairing for constructors: setting the builder also sets the info, and setting the
        /// info drops the builder.
        /// </summary>
        internal ConstructorBuilder ConstructorBuilder
        {
            get { return constructorBuilder; }
            set
            {
                constructorBuilder = value;
                constructorInfo = value;
            }
        }

        internal bool HasMethodInfo => methodInfo != null;
        internal bool HasMethodBuilder => methodBuilder != null;
        internal MethodKindEnum MethodKind
        {
            get { return methodKind; }
            set { methodKind = value; }
        }

        internal METHSYM NextConvertMethSym
        {
            get
            {
                if (obj == null)
                    return null;

                return obj as METHSYM;
            }
            // Each of the three setters overwrites the others; assigning PropertySym after
            // NextConvertMethSym, for example, makes NextConvertMethSym return null.
            set { obj = value; }
        }
        internal PROPSYM PropertySym
        {
            get
            {
                if (obj == null)
                    return null;

                return obj as PROPSYM;
            }
            set { obj = value; }
        }
        internal EVENTSYM EventSym
        {
            get
            {
                if (obj == null)
                    return null;

                return obj as EVENTSYM;
            }
            set { obj = value; }
        }

        /// <summary>
        /// True only when this method points at a property that has a backing field.
        /// </summary>
        internal bool IsAutoImplementedAccessor => PropertySym != null && PropertySym.BackFieldSym != null;
        internal bool IsCtor => methodKind == MethodKindEnum.Ctor;
        internal bool IsDtor => methodKind == MethodKindEnum.Dtor;

        internal bool IsPropertyAccessor => methodKind == MethodKindEnum.PropAccessor;
        internal bool IsEventAccessor => methodKind == MethodKindEnum.EventAccessor;

        internal bool IsExplicit => methodKind == MethodKindEnum.ExplicitConv;
        internal bool IsImplicit => methodKind == MethodKindEnum.ImplicitConv;
        internal bool IsAnonymous => methodKind == MethodKindEnum.Anonymous;
        internal bool IsInvoke => methodKind == MethodKindEnum.Invoke;

        internal bool IsCompilerGeneratedCtor
        {
            get
            {
                BASENODE parseTree = GetParseTree();
                // A constructor whose parse tree is the class or struct node itself rather than a
                // constructor node.
                return parseTree != null && (IsCtor && (parseTree.Kind == NODEKIND.CLASS || parseTree.Kind == NODEKIND.STRUCT));
            }
        }
        internal bool IsGetAccessor
        {
            get
            {
                PROPSYM property = PropertySym;
                // Tells a get accessor from a set accessor by comparing against the property's
                // GetMethodSym.
                return property != null && this == property.GetMethodSym;
            }
        }
        internal bool IsConversionOperator => IsExplicit || IsImplicit;
        internal bool IsAnyAccessor => IsPropertyAccessor || IsEventAccessor;
        internal bool IsInstanceExtensionMethod => StaticExtensionMethodSym != null;

        #endregion

        internal bool IsUserCallable()
        {
            // Operators and property or event accessors are excluded; every other method counts as
            // callable.
            return !IsOperator && !IsAnyAccessor;
        }
        internal IFACEIMPLMETHSYM AsIFACEIMPLMETHSYM()
        {
            if (!IsInterfaceImpl)
                return null;

            // The cast relies on the IsInterfaceImpl flag, so the flag must only be set on
            // IFACEIMPLMETHSYM instances, or the cast throws InvalidCastException.
            return (IFACEIMPLMETHSYM)(this);
        }

        internal void CopyInto(METHSYM methDst, AGGTYPESYM typeSrc, COMPILER compiler)
        {
            base.CopyInto(methDst, typeSrc, compiler);

            // Reflection objects are copied as references, so the source and the destination share
            // the same builder and info instances.
            methDst.methodInfo = methodInfo;
            methDst.methodBuilder = methodBuilder;
            methDst.constructorInfo = constructorInfo;
            methDst.constructorBuilder = constructorBuilder;
            methDst.IsVirtual = IsVirtual;
            methDst.IsMetadataVirtual = IsMetadataVirtual;
            methDst.IsAbstract = IsAbstract;
            methDst.IsVarargs = IsVarargs;
            // Only Ctor survives the copy; every other kind, including accessors, operators and
            // conversions, becomes Ordinary.
            methDst.methodKind = methodKind == MethodKindEnum.Ctor ? MethodKindEnum.Ctor : MethodKindEnum.Ordinary;
            methDst.TypeVariables = TypeVariables;
        }


        internal BASENODE GetAttributesNode()
        {
            BASENODE parseTree = GetParseTree();
            if (parseTree == null)
                return null;

            // The parse-tree kind decides where attributes live; properties, indexers and unlisted
            // kinds give null.
            switch (parseTree.Kind)
            {
                case NODEKIND.CTOR:
                case NODEKIND.DTOR:
                case NODEKIND.METHOD:
                case NODEKIND.OPERATOR:
                    return parseTree.AsANYMETHOD.AttributesNode;

                case NODEKIND.ACCESSOR:
                    return (parseTree as ACCESSORNODE).AttributesNode;

                case NODEKIND.PROPERTY:
                case NODEKIND.INDEXER:
                    return null;

                case NODEKIND.VARDECL:
                    BASENODE tmpnode = (ParseTreeNode as VARDECLNODE).ParentNode;
                    // Climbs past LIST nodes to reach the field node that owns the declaration.
                    while (tmpnode.Kind == NODEKIND.LIST)
                    {
                        tmpnode = tmpnode.ParentNode;
                    }

                    return tmpnode.AsANYFIELD().AttributesNode;

                default:
                    return null;
            }

        }


        internal bool SetCustomAttribute(CustomAttributeBuilder caBuilder, out Exception excp)
        {
            excp = null;
            // A null builder argument returns false with excp left null, which tells it apart from
            // a failed reflection call.
            if (caBuilder == null)
                return false;

            try
            {
                // The method builder is tried before the constructor builder; with neither set,
                // the result is false and no exception is returned.
                if (methodBuilder != null)
                {
                    methodBuilder.SetCustomAttribute(caBuilder);
                    return true;
                }
                if (constructorBuilder != null)
                {
                    constructorBuilder.SetCustomAttribute(caBuilder);
                    return true;
                }
            }
            catch (System.ArgumentException aex)
            {
                // ArgumentException and InvalidOperationException are caught and handed back
                // through excp with a false result; any other exception propagates.
                excp = aex;
            }
            catch (System.InvalidOperationException ivex)
            {
                excp = ivex;
            }

            return false;
        }

    }
}
