namespace uncs.Properties {
    internal partial class Resources {
        internal static string CSCSTR_BANNER1PART2 {
            get {
                return ResourceManager.GetString("CSCSTR_BANNER1PART2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BANNER2 {
            get {
                return ResourceManager.GetString("CSCSTR_BANNER2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BaseClassMustBeFirst {
            get {
                return ResourceManager.GetString("CSCSTR_BaseClassMustBeFirst", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BaseConstraintConflict {
            get {
                return ResourceManager.GetString("CSCSTR_BaseConstraintConflict", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BaseIllegal {
            get {
                return ResourceManager.GetString("CSCSTR_BaseIllegal", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BaseInBadContext {
            get {
                return ResourceManager.GetString("CSCSTR_BaseInBadContext", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BaseInStaticMeth {
            get {
                return ResourceManager.GetString("CSCSTR_BaseInStaticMeth", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BINARYFILE {
            get {
                return ResourceManager.GetString("CSCSTR_BINARYFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BindToBogus {
            get {
                return ResourceManager.GetString("CSCSTR_BindToBogus", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BindToBogusProp1 {
            get {
                return ResourceManager.GetString("CSCSTR_BindToBogusProp1", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BindToBogusProp2 {
            get {
                return ResourceManager.GetString("CSCSTR_BindToBogusProp2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BitwiseOrSignExtend {
            get {
                return ResourceManager.GetString("CSCSTR_BitwiseOrSignExtend", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BogusExplicitImpl {
            get {
                return ResourceManager.GetString("CSCSTR_BogusExplicitImpl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BogusType {
            get {
                return ResourceManager.GetString("CSCSTR_BogusType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_BUGREPORTWARN {
            get {
                return ResourceManager.GetString("CSCSTR_BUGREPORTWARN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ByRefNonAgileField {
            get {
                return ResourceManager.GetString("CSCSTR_ByRefNonAgileField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CallingBaseFinalizeDeprecated {
            get {
                return ResourceManager.GetString("CSCSTR_CallingBaseFinalizeDeprecated", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CallingFinalizeDepracated {
            get {
                return ResourceManager.GetString("CSCSTR_CallingFinalizeDepracated", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CallOnNonAgileField {
            get {
                return ResourceManager.GetString("CSCSTR_CallOnNonAgileField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CannotAssignToImplicitType {
            get {
                return ResourceManager.GetString("CSCSTR_CannotAssignToImplicitType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CannotConvertToExprTree {
            get {
                return ResourceManager.GetString("CSCSTR_CannotConvertToExprTree", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantCallSpecialMethod {
            get {
                return ResourceManager.GetString("CSCSTR_CantCallSpecialMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantChangeAccessOnOverride {
            get {
                return ResourceManager.GetString("CSCSTR_CantChangeAccessOnOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantChangeReturnTypeOnOverride {
            get {
                return ResourceManager.GetString("CSCSTR_CantChangeReturnTypeOnOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantChangeTypeOnOverride {
            get {
                return ResourceManager.GetString("CSCSTR_CantChangeTypeOnOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantConvAnonMethNoParams {
            get {
                return ResourceManager.GetString("CSCSTR_CantConvAnonMethNoParams", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantConvAnonMethParams {
            get {
                return ResourceManager.GetString("CSCSTR_CantConvAnonMethParams", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantConvAnonMethReturns {
            get {
                return ResourceManager.GetString("CSCSTR_CantConvAnonMethReturns", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantDeriveFromSealedType {
            get {
                return ResourceManager.GetString("CSCSTR_CantDeriveFromSealedType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantGetCORSystemDir {
            get {
                return ResourceManager.GetString("CSCSTR_CantGetCORSystemDir", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantHaveWin32ResAndIcon {
            get {
                return ResourceManager.GetString("CSCSTR_CantHaveWin32ResAndIcon", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantImportBase {
            get {
                return ResourceManager.GetString("CSCSTR_CantImportBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantIncludeDirectory {
            get {
                return ResourceManager.GetString("CSCSTR_CantIncludeDirectory", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantInferMethTypeArgs {
            get {
                return ResourceManager.GetString("CSCSTR_CantInferMethTypeArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantMakeTempFile {
            get {
                return ResourceManager.GetString("CSCSTR_CantMakeTempFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CANTOPENFILEWRITE {
            get {
                return ResourceManager.GetString("CSCSTR_CANTOPENFILEWRITE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOpenWin32Res {
            get {
                return ResourceManager.GetString("CSCSTR_CantOpenWin32Res", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOverrideBogusMethod {
            get {
                return ResourceManager.GetString("CSCSTR_CantOverrideBogusMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOverrideNonEvent {
            get {
                return ResourceManager.GetString("CSCSTR_CantOverrideNonEvent", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOverrideNonFunction {
            get {
                return ResourceManager.GetString("CSCSTR_CantOverrideNonFunction", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOverrideNonProperty {
            get {
                return ResourceManager.GetString("CSCSTR_CantOverrideNonProperty", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOverrideNonVirtual {
            get {
                return ResourceManager.GetString("CSCSTR_CantOverrideNonVirtual", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantOverrideSealed {
            get {
                return ResourceManager.GetString("CSCSTR_CantOverrideSealed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantReadResource {
            get {
                return ResourceManager.GetString("CSCSTR_CantReadResource", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantRefResource {
            get {
                return ResourceManager.GetString("CSCSTR_CantRefResource", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CantUseRequiredAttribute {
            get {
                return ResourceManager.GetString("CSCSTR_CantUseRequiredAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CheckedOverflow {
            get {
                return ResourceManager.GetString("CSCSTR_CheckedOverflow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CHILD {
            get {
                return ResourceManager.GetString("CSCSTR_CHILD", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CircConstValue {
            get {
                return ResourceManager.GetString("CSCSTR_CircConstValue", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CircularBase {
            get {
                return ResourceManager.GetString("CSCSTR_CircularBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CircularConstraint {
            get {
                return ResourceManager.GetString("CSCSTR_CircularConstraint", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ClassBoundNotFirst {
            get {
                return ResourceManager.GetString("CSCSTR_ClassBoundNotFirst", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ClassDoesntImplementInterface {
            get {
                return ResourceManager.GetString("CSCSTR_ClassDoesntImplementInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ClassNameTooLong {
            get {
                return ResourceManager.GetString("CSCSTR_ClassNameTooLong", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ClassTypeExpected {
            get {
                return ResourceManager.GetString("CSCSTR_ClassTypeExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLB_ERROR_FIRST {
            get {
                return ResourceManager.GetString("CSCSTR_CLB_ERROR_FIRST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CloseParenExpected {
            get {
                return ResourceManager.GetString("CSCSTR_CloseParenExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CloseUnimplementedInterfaceMember {
            get {
                return ResourceManager.GetString("CSCSTR_CloseUnimplementedInterfaceMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_ArrayArgumentToAttribute {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_ArrayArgumentToAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_AssemblyNotCLS {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_AssemblyNotCLS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_AssemblyNotCLS2 {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_AssemblyNotCLS2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadArgType {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadArgType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadAttributeType {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadAttributeType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadBase {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadFieldPropType {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadFieldPropType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadIdentifier {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadIdentifier", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadIdentifierCase {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadIdentifierCase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadInterface {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadInterfacemember {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadInterfacemember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadReturnType {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadReturnType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadTypeVar {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadTypeVar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_BadUnicode {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_BadUnicode", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_IllegalTrueInFalse {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_IllegalTrueInFalse", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_MeaninglessOnParam {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_MeaninglessOnParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_MeaninglessOnPrivateType {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_MeaninglessOnPrivateType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_MeaninglessOnReturn {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_MeaninglessOnReturn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_ModuleMissingCLS {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_ModuleMissingCLS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_NoAbstractMembers {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_NoAbstractMembers", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_NotOnModules {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_NotOnModules", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_NotOnModules2 {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_NotOnModules2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_NoVarArgs {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_NoVarArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_OverloadRefOut {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_OverloadRefOut", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_OverloadUnnamed {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_OverloadUnnamed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CLS_VolatileField {
            get {
                return ResourceManager.GetString("CSCSTR_CLS_VolatileField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CmdOptionConflictsSource {
            get {
                return ResourceManager.GetString("CSCSTR_CmdOptionConflictsSource", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CmpAlwaysFalse {
            get {
                return ResourceManager.GetString("CSCSTR_CmpAlwaysFalse", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CoClassWithoutComImport {
            get {
                return ResourceManager.GetString("CSCSTR_CoClassWithoutComImport", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ColColWithTypeAlias {
            get {
                return ResourceManager.GetString("CSCSTR_ColColWithTypeAlias", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CollectInitRequiresIEnumerable {
            get {
                return ResourceManager.GetString("CSCSTR_CollectInitRequiresIEnumerable", resourceCulture);
            }
        }
        
        internal static string CSCSTR_Collection {
            get {
                return ResourceManager.GetString("CSCSTR_Collection", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ComImportWithBase {
            get {
                return ResourceManager.GetString("CSCSTR_ComImportWithBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ComImportWithImpl {
            get {
                return ResourceManager.GetString("CSCSTR_ComImportWithImpl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ComImportWithoutUuidAttribute {
            get {
                return ResourceManager.GetString("CSCSTR_ComImportWithoutUuidAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ComImportWithUserCtor {
            get {
                return ResourceManager.GetString("CSCSTR_ComImportWithUserCtor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ComparisonToSelf {
            get {
                return ResourceManager.GetString("CSCSTR_ComparisonToSelf", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CompileCancelled {
            get {
                return ResourceManager.GetString("CSCSTR_CompileCancelled", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ComPlusInit {
            get {
                return ResourceManager.GetString("CSCSTR_ComPlusInit", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConcreteMissingBody {
            get {
                return ResourceManager.GetString("CSCSTR_ConcreteMissingBody", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConditionalMustReturnVoid {
            get {
                return ResourceManager.GetString("CSCSTR_ConditionalMustReturnVoid", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConditionalOnInterfaceMethod {
            get {
                return ResourceManager.GetString("CSCSTR_ConditionalOnInterfaceMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConditionalOnNonAttributeClass {
            get {
                return ResourceManager.GetString("CSCSTR_ConditionalOnNonAttributeClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConditionalOnOverride {
            get {
                return ResourceManager.GetString("CSCSTR_ConditionalOnOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConditionalOnSpecialMethod {
            get {
                return ResourceManager.GetString("CSCSTR_ConditionalOnSpecialMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConditionalWithOutParam {
            get {
                return ResourceManager.GetString("CSCSTR_ConditionalWithOutParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConflictAliasAndMember {
            get {
                return ResourceManager.GetString("CSCSTR_ConflictAliasAndMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConflictingChecksum {
            get {
                return ResourceManager.GetString("CSCSTR_ConflictingChecksum", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstantExpected {
            get {
                return ResourceManager.GetString("CSCSTR_ConstantExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstOutOfRange {
            get {
                return ResourceManager.GetString("CSCSTR_ConstOutOfRange", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstOutOfRangeChecked {
            get {
                return ResourceManager.GetString("CSCSTR_ConstOutOfRangeChecked", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstraintIsStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_ConstraintIsStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstraintOnlyAllowedOnGenericDecl {
            get {
                return ResourceManager.GetString("CSCSTR_ConstraintOnlyAllowedOnGenericDecl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstructorInStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_ConstructorInStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConstValueRequired {
            get {
                return ResourceManager.GetString("CSCSTR_ConstValueRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConversionNotInvolvingContainedType {
            get {
                return ResourceManager.GetString("CSCSTR_ConversionNotInvolvingContainedType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConversionWithBase {
            get {
                return ResourceManager.GetString("CSCSTR_ConversionWithBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConversionWithDerived {
            get {
                return ResourceManager.GetString("CSCSTR_ConversionWithDerived", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConversionWithInterface {
            get {
                return ResourceManager.GetString("CSCSTR_ConversionWithInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConvertToStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_ConvertToStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ConWithValCon {
            get {
                return ResourceManager.GetString("CSCSTR_ConWithValCon", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CryptoFailed {
            get {
                return ResourceManager.GetString("CSCSTR_CryptoFailed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CryptoNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_CryptoNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CStyleArray {
            get {
                return ResourceManager.GetString("CSCSTR_CStyleArray", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CustomAttributeError {
            get {
                return ResourceManager.GetString("CSCSTR_CustomAttributeError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CycleInInterfaceInheritance {
            get {
                return ResourceManager.GetString("CSCSTR_CycleInInterfaceInheritance", resourceCulture);
            }
        }
        
        internal static string CSCSTR_CycleInTypeForwarder {
            get {
                return ResourceManager.GetString("CSCSTR_CycleInTypeForwarder", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DEBUG_CONFLICT {
            get {
                return ResourceManager.GetString("CSCSTR_DEBUG_CONFLICT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DebugEmitFailure {
            get {
                return ResourceManager.GetString("CSCSTR_DebugEmitFailure", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DebugInit {
            get {
                return ResourceManager.GetString("CSCSTR_DebugInit", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DebugInitFile {
            get {
                return ResourceManager.GetString("CSCSTR_DebugInitFile", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DecConstError {
            get {
                return ResourceManager.GetString("CSCSTR_DecConstError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DefaultMemberOnIndexedType {
            get {
                return ResourceManager.GetString("CSCSTR_DefaultMemberOnIndexedType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DefaultValueBadParamType {
            get {
                return ResourceManager.GetString("CSCSTR_DefaultValueBadParamType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DefaultValueBadValueType {
            get {
                return ResourceManager.GetString("CSCSTR_DefaultValueBadValueType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DefaultValueTypeMustMatch {
            get {
                return ResourceManager.GetString("CSCSTR_DefaultValueTypeMustMatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DefineIdentifierRequired {
            get {
                return ResourceManager.GetString("CSCSTR_DefineIdentifierRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DelegateNewMethBind {
            get {
                return ResourceManager.GetString("CSCSTR_DelegateNewMethBind", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DelegateOnConditional {
            get {
                return ResourceManager.GetString("CSCSTR_DelegateOnConditional", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DelegateOnNullable {
            get {
                return ResourceManager.GetString("CSCSTR_DelegateOnNullable", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DeleteAutoResFailed {
            get {
                return ResourceManager.GetString("CSCSTR_DeleteAutoResFailed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DeprecatedSymbol {
            get {
                return ResourceManager.GetString("CSCSTR_DeprecatedSymbol", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DeprecatedSymbolStr {
            get {
                return ResourceManager.GetString("CSCSTR_DeprecatedSymbolStr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DeriveFromEnumOrValueType {
            get {
                return ResourceManager.GetString("CSCSTR_DeriveFromEnumOrValueType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DerivingFromATyVar {
            get {
                return ResourceManager.GetString("CSCSTR_DerivingFromATyVar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DestructorInStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_DestructorInStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DllImportOnInvalidMethod {
            get {
                return ResourceManager.GetString("CSCSTR_DllImportOnInvalidMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DocFileGen {
            get {
                return ResourceManager.GetString("CSCSTR_DocFileGen", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DoNotUseFixedBufferAttr {
            get {
                return ResourceManager.GetString("CSCSTR_DoNotUseFixedBufferAttr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DontUseInvoke {
            get {
                return ResourceManager.GetString("CSCSTR_DontUseInvoke", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DotOnDefault {
            get {
                return ResourceManager.GetString("CSCSTR_DotOnDefault", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DottedTypeNameNotFoundInAgg {
            get {
                return ResourceManager.GetString("CSCSTR_DottedTypeNameNotFoundInAgg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DottedTypeNameNotFoundInNS {
            get {
                return ResourceManager.GetString("CSCSTR_DottedTypeNameNotFoundInNS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateAlias {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateAlias", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateAttribute {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateBound {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateBound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateCaseLabel {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateCaseLabel", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateConstraintClause {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateConstraintClause", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateConversionInClass {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateConversionInClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateImport {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateImport", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateImportSimple {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateImportSimple", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateInterfaceInBaseList {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateInterfaceInBaseList", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateLabel {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateLabel", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateModifier {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateModifier", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateNamedAttributeArgument {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateNamedAttributeArgument", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateNameInClass {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateNameInClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateNameInNS {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateNameInNS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateParamName {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateParamName", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateParamTag {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateParamTag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicatePropertyAccessMods {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicatePropertyAccessMods", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DUPLICATERESPONSEFILE {
            get {
                return ResourceManager.GetString("CSCSTR_DUPLICATERESPONSEFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateTypeParameter {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateTypeParameter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateTypeParamTag {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateTypeParamTag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DuplicateUsing {
            get {
                return ResourceManager.GetString("CSCSTR_DuplicateUsing", resourceCulture);
            }
        }
        
        internal static string CSCSTR_DynamicOnTypeof {
            get {
                return ResourceManager.GetString("CSCSTR_DynamicOnTypeof", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EmptyCharConst {
            get {
                return ResourceManager.GetString("CSCSTR_EmptyCharConst", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EmptyFileName {
            get {
                return ResourceManager.GetString("CSCSTR_EmptyFileName", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EmptySwitch {
            get {
                return ResourceManager.GetString("CSCSTR_EmptySwitch", resourceCulture);
            }
        }
    }
}
