namespace uncs.Properties {
    internal partial class Resources {
        
        internal static string CSCSTR_LbraceExpected {
            get {
                return ResourceManager.GetString("CSCSTR_LbraceExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LIB_ENV {
            get {
                return ResourceManager.GetString("CSCSTR_LIB_ENV", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LIB_OPTION {
            get {
                return ResourceManager.GetString("CSCSTR_LIB_OPTION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LineTooLong {
            get {
                return ResourceManager.GetString("CSCSTR_LineTooLong", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LinkDemandOnOverride {
            get {
                return ResourceManager.GetString("CSCSTR_LinkDemandOnOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LiteralDoubleCast {
            get {
                return ResourceManager.GetString("CSCSTR_LiteralDoubleCast", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LocalCantBeFixedAndHoisted {
            get {
                return ResourceManager.GetString("CSCSTR_LocalCantBeFixedAndHoisted", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LocalDuplicate {
            get {
                return ResourceManager.GetString("CSCSTR_LocalDuplicate", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LocalIllegallyOverrides {
            get {
                return ResourceManager.GetString("CSCSTR_LocalIllegallyOverrides", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LocalSameNameAsTypeParam {
            get {
                return ResourceManager.GetString("CSCSTR_LocalSameNameAsTypeParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LockNeedsReference {
            get {
                return ResourceManager.GetString("CSCSTR_LockNeedsReference", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LookupInTypeVariable {
            get {
                return ResourceManager.GetString("CSCSTR_LookupInTypeVariable", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LowercaseEllSuffix {
            get {
                return ResourceManager.GetString("CSCSTR_LowercaseEllSuffix", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MainCantBeGeneric {
            get {
                return ResourceManager.GetString("CSCSTR_MainCantBeGeneric", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MainClassIsImport {
            get {
                return ResourceManager.GetString("CSCSTR_MainClassIsImport", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MainClassNotClass {
            get {
                return ResourceManager.GetString("CSCSTR_MainClassNotClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MainClassNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_MainClassNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MainClassWrongFile {
            get {
                return ResourceManager.GetString("CSCSTR_MainClassWrongFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MalformedMetadata {
            get {
                return ResourceManager.GetString("CSCSTR_MalformedMetadata", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ManagedAddr {
            get {
                return ResourceManager.GetString("CSCSTR_ManagedAddr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MemberAbstractSealed {
            get {
                return ResourceManager.GetString("CSCSTR_MemberAbstractSealed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MemberAlreadyExists {
            get {
                return ResourceManager.GetString("CSCSTR_MemberAlreadyExists", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MemberNameSameAsType {
            get {
                return ResourceManager.GetString("CSCSTR_MemberNameSameAsType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MemberNeedsType {
            get {
                return ResourceManager.GetString("CSCSTR_MemberNeedsType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MetadataCantOpenFile {
            get {
                return ResourceManager.GetString("CSCSTR_MetadataCantOpenFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MetadataEmitFailure {
            get {
                return ResourceManager.GetString("CSCSTR_MetadataEmitFailure", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MetadataImportFailure {
            get {
                return ResourceManager.GetString("CSCSTR_MetadataImportFailure", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethDelegateMismatch {
            get {
                return ResourceManager.GetString("CSCSTR_MethDelegateMismatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethGrpToNonDel {
            get {
                return ResourceManager.GetString("CSCSTR_MethGrpToNonDel", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethodArgCantBeRefAny {
            get {
                return ResourceManager.GetString("CSCSTR_MethodArgCantBeRefAny", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethodGroup {
            get {
                return ResourceManager.GetString("CSCSTR_MethodGroup", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethodImplementingAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_MethodImplementingAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethodNameExpected {
            get {
                return ResourceManager.GetString("CSCSTR_MethodNameExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MethodReturnCantBeRefAny {
            get {
                return ResourceManager.GetString("CSCSTR_MethodReturnCantBeRefAny", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingArraySize {
            get {
                return ResourceManager.GetString("CSCSTR_MissingArraySize", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingCoClass {
            get {
                return ResourceManager.GetString("CSCSTR_MissingCoClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingComTypeOrMarshaller {
            get {
                return ResourceManager.GetString("CSCSTR_MissingComTypeOrMarshaller", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingOptionArg {
            get {
                return ResourceManager.GetString("CSCSTR_MissingOptionArg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingParamTag {
            get {
                return ResourceManager.GetString("CSCSTR_MissingParamTag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingPartial {
            get {
                return ResourceManager.GetString("CSCSTR_MissingPartial", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingPPFile {
            get {
                return ResourceManager.GetString("CSCSTR_MissingPPFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingPredefinedMember {
            get {
                return ResourceManager.GetString("CSCSTR_MissingPredefinedMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingStructOffset {
            get {
                return ResourceManager.GetString("CSCSTR_MissingStructOffset", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingTypeInAssembly {
            get {
                return ResourceManager.GetString("CSCSTR_MissingTypeInAssembly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingTypeInSource {
            get {
                return ResourceManager.GetString("CSCSTR_MissingTypeInSource", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingTypeNested {
            get {
                return ResourceManager.GetString("CSCSTR_MissingTypeNested", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingTypeParamTag {
            get {
                return ResourceManager.GetString("CSCSTR_MissingTypeParamTag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MissingXMLComment {
            get {
                return ResourceManager.GetString("CSCSTR_MissingXMLComment", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ModuleNotAdded {
            get {
                return ResourceManager.GetString("CSCSTR_ModuleNotAdded", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ModuleNotScoped {
            get {
                return ResourceManager.GetString("CSCSTR_ModuleNotScoped", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MultipleEntryPoints {
            get {
                return ResourceManager.GetString("CSCSTR_MultipleEntryPoints", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MultipleIEnumOfT {
            get {
                return ResourceManager.GetString("CSCSTR_MultipleIEnumOfT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MultiplePartialMethodImplementation {
            get {
                return ResourceManager.GetString("CSCSTR_MultiplePartialMethodImplementation", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MultiplePredefTypes {
            get {
                return ResourceManager.GetString("CSCSTR_MultiplePredefTypes", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MultiTypeInDeclaration {
            get {
                return ResourceManager.GetString("CSCSTR_MultiTypeInDeclaration", resourceCulture);
            }
        }
        
        internal static string CSCSTR_MustHaveOpTF {
            get {
                return ResourceManager.GetString("CSCSTR_MustHaveOpTF", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NameAttributeOnOverride {
            get {
                return ResourceManager.GetString("CSCSTR_NameAttributeOnOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NamedArgumentExpected {
            get {
                return ResourceManager.GetString("CSCSTR_NamedArgumentExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NameIllegallyOverrides {
            get {
                return ResourceManager.GetString("CSCSTR_NameIllegallyOverrides", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NameNotInContext {
            get {
                return ResourceManager.GetString("CSCSTR_NameNotInContext", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NamespaceUnexpected {
            get {
                return ResourceManager.GetString("CSCSTR_NamespaceUnexpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NegativeArrayIndex {
            get {
                return ResourceManager.GetString("CSCSTR_NegativeArrayIndex", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NegativeArraySize {
            get {
                return ResourceManager.GetString("CSCSTR_NegativeArraySize", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NegativeStackAllocSize {
            get {
                return ResourceManager.GetString("CSCSTR_NegativeStackAllocSize", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewBoundMustBeLast {
            get {
                return ResourceManager.GetString("CSCSTR_NewBoundMustBeLast", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewBoundWithVal {
            get {
                return ResourceManager.GetString("CSCSTR_NewBoundWithVal", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewConstraintNotSatisfied {
            get {
                return ResourceManager.GetString("CSCSTR_NewConstraintNotSatisfied", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewlineInConst {
            get {
                return ResourceManager.GetString("CSCSTR_NewlineInConst", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewNotRequired {
            get {
                return ResourceManager.GetString("CSCSTR_NewNotRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewOrOverrideExpected {
            get {
                return ResourceManager.GetString("CSCSTR_NewOrOverrideExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewRequired {
            get {
                return ResourceManager.GetString("CSCSTR_NewRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewTyvarWithArgs {
            get {
                return ResourceManager.GetString("CSCSTR_NewTyvarWithArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NewVirtualInSealed {
            get {
                return ResourceManager.GetString("CSCSTR_NewVirtualInSealed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoAccessibleMember {
            get {
                return ResourceManager.GetString("CSCSTR_NoAccessibleMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoBaseClass {
            get {
                return ResourceManager.GetString("CSCSTR_NoBaseClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoBestTypeForArray {
            get {
                return ResourceManager.GetString("CSCSTR_NoBestTypeForArray", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoBreakOrCont {
            get {
                return ResourceManager.GetString("CSCSTR_NoBreakOrCont", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoConfigNotOnCommandLine {
            get {
                return ResourceManager.GetString("CSCSTR_NoConfigNotOnCommandLine", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoConstructors {
            get {
                return ResourceManager.GetString("CSCSTR_NoConstructors", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoConvToIDisp {
            get {
                return ResourceManager.GetString("CSCSTR_NoConvToIDisp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoDebugSwitchSourceMap {
            get {
                return ResourceManager.GetString("CSCSTR_NoDebugSwitchSourceMap", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoDefaultArgs {
            get {
                return ResourceManager.GetString("CSCSTR_NoDefaultArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoEntryPoint {
            get {
                return ResourceManager.GetString("CSCSTR_NoEntryPoint", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoExplicitBuiltinConv {
            get {
                return ResourceManager.GetString("CSCSTR_NoExplicitBuiltinConv", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoExplicitConv {
            get {
                return ResourceManager.GetString("CSCSTR_NoExplicitConv", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NOFILESPEC {
            get {
                return ResourceManager.GetString("CSCSTR_NOFILESPEC", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoGetToOverride {
            get {
                return ResourceManager.GetString("CSCSTR_NoGetToOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoImplicitConv {
            get {
                return ResourceManager.GetString("CSCSTR_NoImplicitConv", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoImplicitConvCast {
            get {
                return ResourceManager.GetString("CSCSTR_NoImplicitConvCast", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoInvoke {
            get {
                return ResourceManager.GetString("CSCSTR_NoInvoke", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoMainInClass {
            get {
                return ResourceManager.GetString("CSCSTR_NoMainInClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NOMAINONDLL {
            get {
                return ResourceManager.GetString("CSCSTR_NOMAINONDLL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoMemory {
            get {
                return ResourceManager.GetString("CSCSTR_NoMemory", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoMetadataFile {
            get {
                return ResourceManager.GetString("CSCSTR_NoMetadataFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoModifiersOnAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_NoModifiersOnAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoMultipleInheritance {
            get {
                return ResourceManager.GetString("CSCSTR_NoMultipleInheritance", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoNamespacePrivate {
            get {
                return ResourceManager.GetString("CSCSTR_NoNamespacePrivate", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NonECMAFeature {
            get {
                return ResourceManager.GetString("CSCSTR_NonECMAFeature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NonECMAFeatureOK {
            get {
                return ResourceManager.GetString("CSCSTR_NonECMAFeatureOK", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoNewAbstract {
            get {
                return ResourceManager.GetString("CSCSTR_NoNewAbstract", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoNewOnNamespaceElement {
            get {
                return ResourceManager.GetString("CSCSTR_NoNewOnNamespaceElement", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoNewTyvar {
            get {
                return ResourceManager.GetString("CSCSTR_NoNewTyvar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NonInterfaceInInterfaceList {
            get {
                return ResourceManager.GetString("CSCSTR_NonInterfaceInInterfaceList", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NonObsoleteOverridingObsolete {
            get {
                return ResourceManager.GetString("CSCSTR_NonObsoleteOverridingObsolete", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NonStaticExtensionMethod {
            get {
                return ResourceManager.GetString("CSCSTR_NonStaticExtensionMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NonVirtualCallFromClosure {
            get {
                return ResourceManager.GetString("CSCSTR_NonVirtualCallFromClosure", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NORESPONSEFILE {
            get {
                return ResourceManager.GetString("CSCSTR_NORESPONSEFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoSetToOverride {
            get {
                return ResourceManager.GetString("CSCSTR_NoSetToOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoSourceFile {
            get {
                return ResourceManager.GetString("CSCSTR_NoSourceFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoSourceMapFile {
            get {
                return ResourceManager.GetString("CSCSTR_NoSourceMapFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NOSOURCES {
            get {
                return ResourceManager.GetString("CSCSTR_NOSOURCES", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoSourcesInLastInputSet {
            get {
                return ResourceManager.GetString("CSCSTR_NoSourcesInLastInputSet", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoStdLib {
            get {
                return ResourceManager.GetString("CSCSTR_NoStdLib", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoSuchMember {
            get {
                return ResourceManager.GetString("CSCSTR_NoSuchMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NotAnAttributeClass {
            get {
                return ResourceManager.GetString("CSCSTR_NotAnAttributeClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NotConstantExpression {
            get {
                return ResourceManager.GetString("CSCSTR_NotConstantExpression", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NotNullConstRefField {
            get {
                return ResourceManager.GetString("CSCSTR_NotNullConstRefField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoTypeDef {
            get {
                return ResourceManager.GetString("CSCSTR_NoTypeDef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoVoidHere {
            get {
                return ResourceManager.GetString("CSCSTR_NoVoidHere", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NoVoidParameter {
            get {
                return ResourceManager.GetString("CSCSTR_NoVoidParameter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NubExprIsConstBool {
            get {
                return ResourceManager.GetString("CSCSTR_NubExprIsConstBool", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NULL {
            get {
                return ResourceManager.GetString("CSCSTR_NULL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_NullNotValid {
            get {
                return ResourceManager.GetString("CSCSTR_NullNotValid", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ObjectCallingBaseConstructor {
            get {
                return ResourceManager.GetString("CSCSTR_ObjectCallingBaseConstructor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ObjectCantHaveBases {
            get {
                return ResourceManager.GetString("CSCSTR_ObjectCantHaveBases", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ObjectProhibited {
            get {
                return ResourceManager.GetString("CSCSTR_ObjectProhibited", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ObjectRequired {
            get {
                return ResourceManager.GetString("CSCSTR_ObjectRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ALIAS {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ALIAS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_ADDR {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_ADDR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_ALIAS {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_ALIAS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_DEBUGTYPE {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_DEBUGTYPE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_FILE {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_FILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_FILELIST {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_FILELIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_NUMBER {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_NUMBER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_RESINFO {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_RESINFO", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_STRING {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_STRING", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_SYMLIST {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_SYMLIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_TYPE {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_TYPE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_WARNLIST {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_WARNLIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_ARG_WILDCARD {
            get {
                return ResourceManager.GetString("CSCSTR_OD_ARG_WILDCARD", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_BUG {
            get {
                return ResourceManager.GetString("CSCSTR_OD_BUG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_EMITDEBUGINFO {
            get {
                return ResourceManager.GetString("CSCSTR_OD_EMITDEBUGINFO", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_INCBUILD {
            get {
                return ResourceManager.GetString("CSCSTR_OD_INCBUILD", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_MODULEASSEMBLY {
            get {
                return ResourceManager.GetString("CSCSTR_OD_MODULEASSEMBLY", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_NOCODEGEN {
            get {
                return ResourceManager.GetString("CSCSTR_OD_NOCODEGEN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_TIMING {
            get {
                return ResourceManager.GetString("CSCSTR_OD_TIMING", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OD_WATSONMODE {
            get {
                return ResourceManager.GetString("CSCSTR_OD_WATSONMODE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OneAliasPerRefernce {
            get {
                return ResourceManager.GetString("CSCSTR_OneAliasPerRefernce", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OnlyClassesCanContainDestructors {
            get {
                return ResourceManager.GetString("CSCSTR_OnlyClassesCanContainDestructors", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OnlyValidOnCustomMarshaller {
            get {
                return ResourceManager.GetString("CSCSTR_OnlyValidOnCustomMarshaller", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OpenEndedComment {
            get {
                return ResourceManager.GetString("CSCSTR_OpenEndedComment", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OperatorCantReturnVoid {
            get {
                return ResourceManager.GetString("CSCSTR_OperatorCantReturnVoid", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OperatorInStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_OperatorInStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OperatorNeedsMatch {
            get {
                return ResourceManager.GetString("CSCSTR_OperatorNeedsMatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OperatorsMustBeStatic {
            get {
                return ResourceManager.GetString("CSCSTR_OperatorsMustBeStatic", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPT_NOTIMPLEMENTED {
            get {
                return ResourceManager.GetString("CSCSTR_OPT_NOTIMPLEMENTED", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_ADDMODULE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_ADDMODULE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_ALIGN {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_ALIGN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_ANALYZER {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_ANALYZER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_APPCONFIGR {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_APPCONFIGR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_BASEADDRESS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_BASEADDRESS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_BUGREPORT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_BUGREPORT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_CHECKED {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_CHECKED", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_CHECKSUMALGORITHM {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_CHECKSUMALGORITHM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_CODEPAGE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_CODEPAGE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_COMPATIBILITY {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_COMPATIBILITY", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_DEBUG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_DEBUG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_DEBUGTYPE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_DEBUGTYPE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_DEFINECCSYMBOLS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_DEFINECCSYMBOLS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_DELAYSIGN {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_DELAYSIGN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_EMBEDRESOURCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_EMBEDRESOURCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_ERRORREPORT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_ERRORREPORT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_FULLPATH {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_FULLPATH", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_HELP {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_HELP", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_HIGHENTROPYVA {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_HIGHENTROPYVA", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_KEYCONTAINER {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_KEYCONTAINER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_KEYFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_KEYFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_LIBPATH {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_LIBPATH", resourceCulture);
            }
        }
    }
}
