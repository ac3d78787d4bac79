using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace Pelnorex
{
    internal class AGGSYM : BAGSYM
    {
        internal string deprecatedMessage;

        protected Type type;

        protected TypeBuilder typeBuilder;

        protected bool typeCreated;

        internal INFILESYM InFileSym;
        internal AGGTYPESYM InstanceAggTypeSym;

        internal AggStateEnum AggState; // chs_dependentSymbols levels chs_bodies etc.
        internal AggKindEnum AggKind; // Class, Struct, Interface, Enum, Delegate

        internal bool IsPredefinedType;
        internal PREDEFTYPE PredefinedTypeID;

        internal bool IsTypeDefEmitted;
        internal bool IsBasesEmitted;
        internal bool IsMemberDefsEmitted;
        internal bool LayoutChecked;
        internal bool LayoutErrorOccurred;

        internal bool IsSource;
        internal bool HasParseTree;
        internal bool IsAbstract;
        internal bool IsSealed;                 // Can't subclass
        internal bool IsMarshalByRef;
        internal bool IsArityInName;
        internal bool IsAttribute;
        internal bool IsSecurityAttribute;      // False unless we are System.Security.Permission.SecurityAttribute or member.
        internal bool IsMultipleAttribute;      // False unless we are System.AttributeUsage and Allows Multiple is true
        internal bool HasConversion;            // We have defined an implicit or explicit conversion operator
        internal bool IsUnmanagedStruct;
        internal bool IsManagedStruct;
        internal bool IsPrivateMetadata;
        internal bool IsFixedBufferStruct;      // True if we are a private struct generated to contain a fixed buffer field.

        // Early init state bits 
        internal bool HasNoArgCtor;             // Contains private no arg ctors
        internal bool HasPubNoArgCtor;          // Contains public no arg ctor
        internal bool HasUserDefinedStaticCtor;     // ! Contains a static constructor
        internal bool HasExplicitImpl;          // Has an explicit interface implementation
        internal bool HasExternReference;       // Is there a method in the assembly I've gotten an externRef'd to

        internal bool IsSelfCmpValid;           // whether the check for HasSelfEquality and HasSelfNonEquality has been performed
        internal bool HasSelfEquality;               // whether the struct defines user-defined operator equality with itself
        internal bool HasSelfNonEquality;            // whether the struct defines user-defined operator non-equality with itself
        internal bool SkipUserDefinedOperators;

        // whether the type is a com import or not.
        internal bool IsComImport;

        internal bool HasMethodImpl;                // Does this Agg define a method with MethodImplOptions.

        internal bool HasLinkDemand;                // Data used internally by by Metamatadata::GetOrUpdLinkDemands

        internal bool CheckedConditionalSymbols;

        // Data:
        internal TypeArray TypeVariables;
        internal TypeArray AllTypeVariables;
        internal int TypeVariablesEmittedTokens;

        internal Type[] GenericParameterTypes;

        internal AGGTYPESYM BaseClassSym; // Bound base AGGTYPESYM (only for structs, classes, enums)
        internal AGGTYPESYM UnderlyingTypeSym; // Bound base AGGTYPESYM (only for enums)
        internal TypeArray Interfaces; // The directly implemented interfaces (only for class/struct)
        internal TypeArray AllInterfaces; // Bound base AGGTYPESYM(s)

        internal List<string> ConditionalSymbolNameList;

        internal BSYMMGR SymbolManager;

        // The token used to emit the class in MetaData. This is used by the
        // debug info.
        internal int ComTypeToken;

        internal int EmittedTypeToken;      // Token used by the most recent emit pass.
        internal int TypeRefEmittedToken;   // Token used in TypeRefs to anest types.

        internal List<SYM> AbstractMethodSymList;

        // The first user-defined conversion operator; the others are linked through
        // METHSYM.NextConvertMethSym.
        internal METHSYM FirstConversionMethSym;
        // Tells what kind of element this attribute class is targeted to attach to. This is set
        // and used for definition time checking of entities. This is only valid for attribute classes
        // at the syntactic point of checking the eligibility of a named element to take a custom attribute.
        internal AttributeTargets AttributeClass;
        // pointer to the class name of the coclass this interface came from if it was originally
        // defined as a IDL file.
        internal string ComImportCoClass;

        // Whether class streaming consumed RuntimeTypeHandle and need production in the end
        internal bool IsParameterProduct;
      
        
        /// <summary>
        /// Reading is asserted not to happen while base classes are being resolved.
        /// </summary>
        internal Type Type
        {
            get
            {
                System.Diagnostics.Debug.Assert(!IsResolvingBaseClasses);
                return type;
            }
            // Sets typeBuilder when the value is a TypeBuilder and clears it otherwise, so
            // TypeCreated stays consistent.
            set
            {
                if (value is TypeBuilder)
                {
                    type = value;
                    typeBuilder = value as TypeBuilder;
                }
                else
                {
                    type = value;
                    typeBuilder = null;
                }
            }
        }

        internal TypeBuilder TypeBuilder
        {
            get { return typeBuilder; }
            set { type = typeBuilder = value; }
        }

        /// <summary>
        /// A plain Type counts as created; a builder counts only after CreateType has succeeded.
        /// </summary>
        internal bool TypeCreated
        {
            get { return (type != null && typeBuilder == null) || (typeBuilder != null && typeCreated); }
        }

        internal bool IsResolvingBaseClasses
        {
            get { return AggState == AggStateEnum.ResolvingInheritance; }
        }

        internal bool HasResolvedBaseClasses
        {
            // Relies on the AggStateEnum values growing with progress; reordering the enum breaks
            // these comparisons.
            get { return (int)AggState >= (int)AggStateEnum.Inheritance; }
        }


        internal bool IsDefined
        {
            get { return (int)AggState >= (int)AggStateEnum.Defined; }
        }

        internal bool IsPreparing
        {
            get { return AggState == AggStateEnum.Preparing; }
        }

        internal bool IsPrepared
        {
            get { return (int)AggState >= (int)AggStateEnum.Prepared; }
        }

        internal bool IsCompiled
        {
            get { return (int)AggState >= (int)AggStateEnum.Compiled; }
        }

        internal bool IsClass
        {
            get { return AggKind == AggKindEnum.Class; }
        }

        internal bool IsDelegate
        {
            get { return AggKind == AggKindEnum.Delegate; }
        }

        internal bool IsInterface
        {
            get { return AggKind == AggKindEnum.Interface; }
        }

        internal bool IsStruct
        {
            get { return AggKind == AggKindEnum.Struct; }
        }

        internal bool IsEnum
        {
            get { return AggKind == AggKindEnum.Enum; }
        }

        internal bool IsValueType
        {
            get { return AggKind == AggKindEnum.Struct || AggKind == AggKindEnum.Enum; }
        }

        internal bool IsReferenceType
        {
            get { return AggKind == AggKindEnum.Class || AggKind == AggKindEnum.Interface || AggKind == AggKindEnum.Delegate; }
        }

        internal int InterfaceCount
        {
            get
            {
                if (Interfaces == null)
                {
                    return 0;
                }
                return Interfaces.Count;
            }
        }

        internal int InterfaceCountAll
        {
            get
            {
                if (AllInterfaces == null)
                {
                    return 0;
                }
                return AllInterfaces.Count;
            }
        }

        /// <summary>
        /// Zero when no runtime type is set.
        /// </summary>
        internal int ImportedClassToken
        {
            get
            {
                return Type == null ? 0 : Type.MetadataToken;
            }
        }

        internal BAGSYM BagSym
        {
            get { return ParentSym as BAGSYM; }
        }

        internal BAGSYM ParentBagSym
        {
            get { return ParentSym as BAGSYM; }
        }

        internal bool IsUnresolved
        {
            get { return InFileSym != null && InFileSym.GetAssemblyID() == UAIDConstants.Unresolved; }
        }

        /// <summary>
        /// Abstract together with sealed marks a static class.
        /// </summary>
        internal bool IsStatic
        {
            get { return IsAbstract && IsSealed; }
        }

        internal bool IsNested
        {
            get { return ParentSym != null && ParentSym.IsAGGSYM; }
        }

        internal AGGDECLSYM FirstDeclSym
        {
            get { return base.FirstDeclSym as AGGDECLSYM; }
        }

        internal AGGDECLSYM DeclOnly()
        {
            return FirstDeclSym;
        }

        /// <summary>
        /// The outer declaration must lead to an input file, or this throws.
        /// </summary>
        internal void InitFromOuterDecl(DECLSYM declOuter)
        {
            InFileSym = declOuter.GetInputFile();
            IsSource = InFileSym.IsSource;
        }

        /// <summary>
        /// Ids below ExternStart go to the file's alias set; extern ids match only the type's own
        /// assembly id.
        /// </summary>
        internal bool InAlias(int aid)
        {
            if (aid < UAIDConstants.ExternStart)
            {
                return InFileSym.InAlias(aid);
            }
            else
            {
                return aid == GetAssemblyID();
            }
        }

        internal int GetAssemblyID()
        {
            return InFileSym.GetAssemblyID();
        }

        internal bool InternalsVisibleTo(int aid)
        {
            return InFileSym.InternalsVisibleTo(aid);
        }

        internal UNRESAGGSYM AsUnresolved()
        {
            return this as UNRESAGGSYM;
        }

        
        /// <summary>
        /// Non-predefined types count only when they are enums; predefined types count only for the
        /// primitive and handle kinds listed.
        /// </summary>
        internal bool IsCLRAmbigStruct()
        {
            if (!IsPredefinedType)
            {
                return IsEnum;
            }

            switch (GetThisType().GetPredefType())
            {
                case PREDEFTYPE.BYTE:
                case PREDEFTYPE.SHORT:
                case PREDEFTYPE.INT:
                case PREDEFTYPE.LONG:
                case PREDEFTYPE.FLOAT:
                case PREDEFTYPE.DOUBLE:
                case PREDEFTYPE.CHAR:
                case PREDEFTYPE.BOOL:
                case PREDEFTYPE.SBYTE:
                case PREDEFTYPE.USHORT:
                case PREDEFTYPE.UINT:
                case PREDEFTYPE.ULONG:
                case PREDEFTYPE.INTPTR:
                case PREDEFTYPE.UINTPTR:
                case PREDEFTYPE.TYPEHANDLE:
                case PREDEFTYPE.FIELDHANDLE:
                case PREDEFTYPE.METHODHANDLE:
                case PREDEFTYPE.ARGUMENTHANDLE:
                    return true;

                default:
                    break;
            }
            return false;
        }

        internal AGGSYM GetBaseAgg()
        {
            if (BaseClassSym != null)
            {
                return BaseClassSym.GetAggregate();
            }
            return null;
        }

        /// <summary>
        /// Includes this type itself, so a type always finds itself.
        /// </summary>
        internal bool FindBaseAgg(AGGSYM agg)
        {
            for (AGGSYM sym = this; (sym != null); sym = sym.GetBaseAgg())
            {
                if (sym == agg)
                {
                    return true;
                }
            }
            return false;
        }

        internal AGGSYM GetOuterAgg()
        {
            if (ParentSym == null || !ParentSym.IsAGGSYM)
            {
                return null;
            }
            return ParentSym as AGGSYM;
        }

        internal NODEFLAGS AllowableMemberAccess()
        {
            switch (AggKind)
            {
                case AggKindEnum.Class:
                    return NODEFLAGS.MOD_ACCESSMODIFIERS;
                case AggKindEnum.Struct:
                    return NODEFLAGS.MOD_ACCESSMODIFIERS;
                case AggKindEnum.Interface:
                    return 0; // since all are public and no attributes can be defined
                case AggKindEnum.Enum:
                    return 0; // since all are public and no attributes can be defined

                default:
                    break;
            }

            return 0;
        }


        internal AttributeTargets GetElementKind()
        {
            switch (AggKind)
            {
                case AggKindEnum.Interface:
                    return AttributeTargets.Interface;
                case AggKindEnum.Enum:
                    return AttributeTargets.Enum;
                case AggKindEnum.Class:
                    return AttributeTargets.Class;
                case AggKindEnum.Struct:
                    return AttributeTargets.Struct;
                case AggKindEnum.Delegate:
                    return AttributeTargets.Delegate;

                default:
                    break;
            }
            return 0;
        }

        
        /// <summary>
        /// Built once and cached; a nested type first builds its outer type's instance. The Type
        /// held at that moment is attached, and later Type changes do not update it.
        /// </summary>
        internal AGGTYPESYM GetThisType()
        {
            if (InstanceAggTypeSym == null)
            {
                InstanceAggTypeSym = SymbolManager.GetInstAgg(this, IsNested ? GetOuterAgg().GetThisType() : null, TypeVariables, AllTypeVariables);
                InstanceAggTypeSym.SetSystemType(type, false);
            }
            return InstanceAggTypeSym;
        }

        internal bool IsPredefAgg(PREDEFTYPE pt)
        {
            return IsPredefinedType && PredefinedTypeID == pt;
        }

        internal void GetParseTree()
        {
        }

        internal void GetInputFile()
        {
        }

        internal void ContainingDeclaration()
        {
        }

        // Get the output file that this agg is defined in.

        internal OUTFILESYM GetOutputFile()
        {
            // Needs a first declaration that has an input file, or this throws.
            return this.FirstDeclSym.GetInputFile().GetOutFileSym();
        }

        /// <summary>
        /// Returns false without an exception when there is no builder or no attribute; argument
        /// and invalid-operation errors come back through excp.
        /// </summary>
        internal bool SetCustomAttribute(CustomAttributeBuilder caBuilder, out Exception excp)
        {
            excp = null;
            if (TypeBuilder != null && caBuilder != null)
            {
                try
                {
                    TypeBuilder.SetCustomAttribute(caBuilder);
                    return true;
                }
                catch (ArgumentException aex)
                {
                    excp = aex;
                }
                catch (InvalidOperationException ioe)
                {
                    excp = ioe;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Order matters: a created type returns true first, a missing type false, and a
        /// non-builder type true without building.
        /// </summary>
        internal bool CreateType(out Exception excp)
        {
            excp = null;
            if (TypeCreated)
            {
                return true;
            }
            if (Type == null)
            {
                return false;
            }
            if (typeBuilder == null)
            {
                return true;
            }

            Type createdType = null;
            try
            {
                // On success the built type replaces the builder's type, while the builder
                // reference stays.
                createdType = typeBuilder.CreateType();
                if (createdType != null)
                {
                    type = createdType;
                    this.typeCreated = true;
                    return true;
                }
            }
            catch (InvalidOperationException ioe)
            {
                excp = ioe;
            }
            catch (NotSupportedException nse)
            {
                excp = nse;
            }
            // A null result with no exception still fails, with a generic exception naming the
            // type.
            typeCreated = false;
            if (excp == null)
            {
                excp = new Exception("Cannot create the System.Type of " + Name);

            }
            return false;
        }
    }
}
