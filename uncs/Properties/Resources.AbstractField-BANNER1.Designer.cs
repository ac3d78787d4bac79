namespace uncs.Properties
{
    internal partial class Resources
    {

        internal static string CSCSTR_AbstractField
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AbstractField", resourceCulture);
            }
        }

        internal static string CSCSTR_AbstractHasBody
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AbstractHasBody", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AbstractInConcreteClass
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AbstractInConcreteClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AbstractNotVirtual
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AbstractNotVirtual", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AbstractSealedStatic
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AbstractSealedStatic", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AccessModMissingAccessor
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AccessModMissingAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AccessorImplementingMethod
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AccessorImplementingMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AddModuleAssembly
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AddModuleAssembly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AddOrRemoveExpected
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AddOrRemoveExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AddRemoveMustHaveBody
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AddRemoveMustHaveBody", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AddrOnReadOnlyLocal
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AddrOnReadOnlyLocal", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AK_CLASS
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AK_CLASS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AK_DELEGATE
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AK_DELEGATE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AK_ENUM
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AK_ENUM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AK_INTERFACE
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AK_INTERFACE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AK_STRUCT
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AK_STRUCT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AK_UNKNOWN
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AK_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AliasMissingFile
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AliasMissingFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AliasNotFound
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AliasNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AliasQualAsExpression
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AliasQualAsExpression", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ALinkCloseFailed
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ALinkCloseFailed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ALinkFailed
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ALinkFailed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ALinkWarn
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ALinkWarn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AlwaysNull
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AlwaysNull", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigBinaryOps
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigBinaryOps", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigCall
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigCall", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigContext
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigContext", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigLookupMeth
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigLookupMeth", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigMember
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigousAttribute
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigousAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigOverride
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigQM
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigQM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigUDConv
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigUDConv", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbigUnaryOp
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbigUnaryOp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AmbiguousXMLReference
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AmbiguousXMLReference", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AnonDelegateCantUse
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AnonDelegateCantUse", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AnonMethGrpInForEach
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AnonMethGrpInForEach", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AnonMethNotAllowed
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AnonMethNotAllowed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AnonMethod
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AnonMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AnonMethToNonDel
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AnonMethToNonDel", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AnonymousReturnExpected
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AnonymousReturnExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ArgsInvalid
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ArgsInvalid", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ArrayElementCantBeRefAny
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ArrayElementCantBeRefAny", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ArrayInitInBadPlace
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ArrayInitInBadPlace", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ArrayInitToNonArrayType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ArrayInitToNonArrayType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ArrayOfStaticClass
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ArrayOfStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ArraySizeInDeclaration
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_ArraySizeInDeclaration", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AsMustHaveReferenceType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AsMustHaveReferenceType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssemblyMatchBadVersion
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssemblyMatchBadVersion", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssemblyNameOnNonModule
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssemblyNameOnNonModule", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgLvalueExpected
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgLvalueExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonly
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonly2
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonly2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyLocal
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyLocal", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyLocal2
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyLocal2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyLocal2Cause
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyLocal2Cause", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyLocalCause
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyLocalCause", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyProp
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyProp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyStatic
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyStatic", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssgReadonlyStatic2
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssgReadonlyStatic2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssignmentToLockOrDispose
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssignmentToLockOrDispose", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssignmentToSelf
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssignmentToSelf", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AssumedMatchThis
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AssumedMatchThis", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AsWithTypeVar
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AsWithTypeVar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttrArgWithTypeVars
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttrArgWithTypeVars", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttributeCantBeGeneric
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttributeCantBeGeneric", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttributeLocationOnBadDeclaration
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttributeLocationOnBadDeclaration", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttributeNotOnAccessor
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttributeNotOnAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttributeOnBadSymbolType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttributeOnBadSymbolType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttributeUsageOnNonAttributeClass
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttributeUsageOnNonAttributeClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AttrOnTypeArg
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AttrOnTypeArg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_AutoResGen
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_AutoResGen", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadAccess
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadAccess", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArgCount
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArgCount", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArgExtraRef
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArgExtraRef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArgRef
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArgRef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArgType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArgType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArgTypes
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArgTypes", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArgumentToAttribute
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArgumentToAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArity
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArity", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadArraySyntax
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadArraySyntax", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadAttributeParam
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadAttributeParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BADBASENUMBER
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BADBASENUMBER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadBaseType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadBaseType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadBinaryOperatorSignature
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadBinaryOperatorSignature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadBinaryOps
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadBinaryOps", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadBinOpArgs
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadBinOpArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadBoolOp
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadBoolOp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadBoundType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadBoundType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadCastInFixed
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadCastInFixed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadCoClassSig
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadCoClassSig", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BADCODEPAGE
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BADCODEPAGE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadCompatMode
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadCompatMode", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadConstraintType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadConstraintType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadConstType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadConstType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDebugType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDebugType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDelArgCount
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDelArgCount", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDelArgTypes
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDelArgTypes", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDelegateConstructor
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDelegateConstructor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDelegateLeave
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDelegateLeave", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDestructorName
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDestructorName", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadDirectivePlacement
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadDirectivePlacement", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadEmbeddedStmt
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadEmbeddedStmt", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadEmptyThrow
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadEmptyThrow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadEmptyThrowInFinally
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadEmptyThrowInFinally", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadEventUsage
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadEventUsage", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadEventUsageNoField
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadEventUsageNoField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadExceptionType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadExceptionType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadExternAlias
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadExternAlias", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadExternIdentifier
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadExternIdentifier", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadFileAlignment
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadFileAlignment", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadFinallyLeave
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadFinallyLeave", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadFixedInitType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadFixedInitType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadForeachDecl
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadForeachDecl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadGetEnumerator
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadGetEnumerator", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIncDecRetType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIncDecRetType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIncDecsignature
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIncDecsignature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIndexCount
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIndexCount", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIndexerNameAttr
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIndexerNameAttr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIndexLHS
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIndexLHS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIteratorArgType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIteratorArgType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadIteratorReturn
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadIteratorReturn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadMemberFlag
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadMemberFlag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadMemberProtection
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadMemberProtection", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadModifierForPartialMethod
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadModifierForPartialMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadModifierLocation
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadModifierLocation", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadModifiersOnNamespace
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadModifiersOnNamespace", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadNamedAttributeArgument
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadNamedAttributeArgument", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadNamedAttributeArgumentType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadNamedAttributeArgumentType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadNewExpr
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadNewExpr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadOperatorSyntax
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadOperatorSyntax", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadOperatorSyntax2
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadOperatorSyntax2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadParamExtraRef
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadParamExtraRef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadParamRef
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadParamRef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadParamType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadParamType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadPDBFormat
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadPDBFormat", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadPlatformType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadPlatformType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadProtectedAccess
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadProtectedAccess", resourceCulture);
            }
        }

        internal static string CSCSTR_BadRefCompareLeft
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadRefCompareLeft", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadRefCompareRight
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadRefCompareRight", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadResourceVis
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadResourceVis", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadRestoreNumber
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadRestoreNumber", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadRetType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadRetType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BADSECONDTARGET
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BADSECONDTARGET", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadShiftOperatorSignature
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadShiftOperatorSignature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadSKknown
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadSKknown", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadSKunknown
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadSKunknown", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadStackAllocExpr
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadStackAllocExpr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BADSWITCH
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BADSWITCH", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadTokenInType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadTokenInType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadTypeArgument
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadTypeArgument", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadTypeReference
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadTypeReference", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadUnaryOp
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadUnaryOp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadUnaryOperatorSignature
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadUnaryOperatorSignature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadUnOpArgs
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadUnOpArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadUsingNamespace
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadUsingNamespace", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVarargs
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVarargs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVarDecl
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVarDecl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisBaseClass
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisBaseClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisBaseInterface
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisBaseInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisBound
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisBound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisDelegateParam
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisDelegateParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisDelegateReturn
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisDelegateReturn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisFieldType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisFieldType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisIndexerParam
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisIndexerParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisIndexerReturn
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisIndexerReturn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisOpParam
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisOpParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisOpReturn
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisOpReturn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisParamType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisParamType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisPropertyType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisPropertyType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadVisReturnType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadVisReturnType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadWarningLevel
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadWarningLevel", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadWarningNumber
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadWarningNumber", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadWatsonMode
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadWatsonMode", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadWin32Res
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadWin32Res", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadXMLRef
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadXMLRef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadXMLRefParamType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadXMLRefParamType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadXMLRefReturnType
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadXMLRefReturnType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadXMLRefSyntax
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadXMLRefSyntax", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadXMLRefTypeVar
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadXMLRefTypeVar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadYieldInCatch
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadYieldInCatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadYieldInFinally
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadYieldInFinally", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BadYieldInTryOfCatch
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BadYieldInTryOfCatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BANNER1
        {
            get
            {
                return ResourceManager.GetString("CSCSTR_BANNER1", resourceCulture);
            }
        }
    }
}
