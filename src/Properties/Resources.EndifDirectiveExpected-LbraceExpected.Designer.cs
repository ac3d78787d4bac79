namespace pelnorex.Properties {
    internal partial class Resources {
        
        internal static string CSCSTR_EndifDirectiveExpected {
            get {
                return ResourceManager.GetString("CSCSTR_EndifDirectiveExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EndOfPPLineExpected {
            get {
                return ResourceManager.GetString("CSCSTR_EndOfPPLineExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EndRegionDirectiveExpected {
            get {
                return ResourceManager.GetString("CSCSTR_EndRegionDirectiveExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ENTERCORRECT {
            get {
                return ResourceManager.GetString("CSCSTR_ENTERCORRECT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ENTERDESC {
            get {
                return ResourceManager.GetString("CSCSTR_ENTERDESC", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EnumeratorOverflow {
            get {
                return ResourceManager.GetString("CSCSTR_EnumeratorOverflow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EOFExpected {
            get {
                return ResourceManager.GetString("CSCSTR_EOFExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EqualityOpWithoutEquals {
            get {
                return ResourceManager.GetString("CSCSTR_EqualityOpWithoutEquals", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EqualityOpWithoutGetHashCode {
            get {
                return ResourceManager.GetString("CSCSTR_EqualityOpWithoutGetHashCode", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EqualsWithoutGetHashCode {
            get {
                return ResourceManager.GetString("CSCSTR_EqualsWithoutGetHashCode", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ErrorDirective {
            get {
                return ResourceManager.GetString("CSCSTR_ErrorDirective", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ErrorOverride {
            get {
                return ResourceManager.GetString("CSCSTR_ErrorOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ERRORSYM {
            get {
                return ResourceManager.GetString("CSCSTR_ERRORSYM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EventNeedsBothAccessors {
            get {
                return ResourceManager.GetString("CSCSTR_EventNeedsBothAccessors", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EventNotDelegate {
            get {
                return ResourceManager.GetString("CSCSTR_EventNotDelegate", resourceCulture);
            }
        }
        
        internal static string CSCSTR_EventPropertyInInterface {
            get {
                return ResourceManager.GetString("CSCSTR_EventPropertyInInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExpectContextualKeyword {
            get {
                return ResourceManager.GetString("CSCSTR_ExpectContextualKeyword", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExpectedDotOrParen {
            get {
                return ResourceManager.GetString("CSCSTR_ExpectedDotOrParen", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExpectedEndTry {
            get {
                return ResourceManager.GetString("CSCSTR_ExpectedEndTry", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExpectedVerbatimLiteral {
            get {
                return ResourceManager.GetString("CSCSTR_ExpectedVerbatimLiteral", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitEventFieldImpl {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitEventFieldImpl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitImplParams {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitImplParams", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitInterfaceImplementationInNonClassOrStruct {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitInterfaceImplementationInNonClassOrStruct", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitInterfaceImplementationNotInterface {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitInterfaceImplementationNotInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitMethodImplAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitMethodImplAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitParamArray {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitParamArray", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitPropertyAddingAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitPropertyAddingAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExplicitPropertyMissingAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_ExplicitPropertyMissingAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExprTreeContainsAssignment {
            get {
                return ResourceManager.GetString("CSCSTR_ExprTreeContainsAssignment", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExtensionMethodInImproperClass {
            get {
                return ResourceManager.GetString("CSCSTR_ExtensionMethodInImproperClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExtensionMethodInNestedClass {
            get {
                return ResourceManager.GetString("CSCSTR_ExtensionMethodInNestedClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExternAfterElements {
            get {
                return ResourceManager.GetString("CSCSTR_ExternAfterElements", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExternHasBody {
            get {
                return ResourceManager.GetString("CSCSTR_ExternHasBody", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ExternMethodNoImplementation {
            get {
                return ResourceManager.GetString("CSCSTR_ExternMethodNoImplementation", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FailedInclude {
            get {
                return ResourceManager.GetString("CSCSTR_FailedInclude", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureAnonDelegates {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureAnonDelegates", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureDefault {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureDefault", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureDeprecated {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureDeprecated", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureExternAlias {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureExternAlias", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureFixedBuffer {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureFixedBuffer", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureGenerics {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureGenerics", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureGlobalNamespace {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureGlobalNamespace", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureIterators {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureIterators", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureModuleAttrLoc {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureModuleAttrLoc", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureNullable {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureNullable", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureNYI {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureNYI", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureNYI2 {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureNYI2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeaturePartialTypes {
            get {
                return ResourceManager.GetString("CSCSTR_FeaturePartialTypes", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeaturePragma {
            get {
                return ResourceManager.GetString("CSCSTR_FeaturePragma", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeaturePropertyAccessorMods {
            get {
                return ResourceManager.GetString("CSCSTR_FeaturePropertyAccessorMods", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureStaticClasses {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureStaticClasses", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FeatureSwitchOnBool {
            get {
                return ResourceManager.GetString("CSCSTR_FeatureSwitchOnBool", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FieldCantBeRefAny {
            get {
                return ResourceManager.GetString("CSCSTR_FieldCantBeRefAny", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FieldCantHaveVoidType {
            get {
                return ResourceManager.GetString("CSCSTR_FieldCantHaveVoidType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FieldInitializerInStruct {
            get {
                return ResourceManager.GetString("CSCSTR_FieldInitializerInStruct", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FieldInitRefNonstatic {
            get {
                return ResourceManager.GetString("CSCSTR_FieldInitRefNonstatic", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FILEALREADYINCLUDED {
            get {
                return ResourceManager.GetString("CSCSTR_FILEALREADYINCLUDED", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FileNameTooLong {
            get {
                return ResourceManager.GetString("CSCSTR_FileNameTooLong", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FILENOTFOUND {
            get {
                return ResourceManager.GetString("CSCSTR_FILENOTFOUND", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FinalizeMethod {
            get {
                return ResourceManager.GetString("CSCSTR_FinalizeMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedBufferNotFixed {
            get {
                return ResourceManager.GetString("CSCSTR_FixedBufferNotFixed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedDimsRequired {
            get {
                return ResourceManager.GetString("CSCSTR_FixedDimsRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FIXEDLOCAL {
            get {
                return ResourceManager.GetString("CSCSTR_FIXEDLOCAL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedMustInit {
            get {
                return ResourceManager.GetString("CSCSTR_FixedMustInit", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedNeeded {
            get {
                return ResourceManager.GetString("CSCSTR_FixedNeeded", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedNeedsLvalue {
            get {
                return ResourceManager.GetString("CSCSTR_FixedNeedsLvalue", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedNotInStruct {
            get {
                return ResourceManager.GetString("CSCSTR_FixedNotInStruct", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedNotNeeded {
            get {
                return ResourceManager.GetString("CSCSTR_FixedNotNeeded", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FixedOverflow {
            get {
                return ResourceManager.GetString("CSCSTR_FixedOverflow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FloatOverflow {
            get {
                return ResourceManager.GetString("CSCSTR_FloatOverflow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FOREACHLOCAL {
            get {
                return ResourceManager.GetString("CSCSTR_FOREACHLOCAL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ForEachMissingMember {
            get {
                return ResourceManager.GetString("CSCSTR_ForEachMissingMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ForwardedTypeInThisAssembly {
            get {
                return ResourceManager.GetString("CSCSTR_ForwardedTypeInThisAssembly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ForwardedTypeIsNested {
            get {
                return ResourceManager.GetString("CSCSTR_ForwardedTypeIsNested", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FriendAssemblyBadArgs {
            get {
                return ResourceManager.GetString("CSCSTR_FriendAssemblyBadArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FriendAssemblySNReq {
            get {
                return ResourceManager.GetString("CSCSTR_FriendAssemblySNReq", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FriendRefNotEqualToThis {
            get {
                return ResourceManager.GetString("CSCSTR_FriendRefNotEqualToThis", resourceCulture);
            }
        }
        
        internal static string CSCSTR_FwdedGeneric {
            get {
                return ResourceManager.GetString("CSCSTR_FwdedGeneric", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GenericArgIsStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_GenericArgIsStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GenericConstraintNotSatisfied {
            get {
                return ResourceManager.GetString("CSCSTR_GenericConstraintNotSatisfied", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GenericDerivingFromAttribute {
            get {
                return ResourceManager.GetString("CSCSTR_GenericDerivingFromAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GetOrSetExpected {
            get {
                return ResourceManager.GetString("CSCSTR_GetOrSetExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GlobalAliasDefn {
            get {
                return ResourceManager.GetString("CSCSTR_GlobalAliasDefn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GlobalExternAlias {
            get {
                return ResourceManager.GetString("CSCSTR_GlobalExternAlias", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GlobalNamespace {
            get {
                return ResourceManager.GetString("CSCSTR_GlobalNamespace", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GlobalSingleTypeNameNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_GlobalSingleTypeNameNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_GotoCaseShouldConvert {
            get {
                return ResourceManager.GetString("CSCSTR_GotoCaseShouldConvert", resourceCulture);
            }
        }
        
        internal static string CSCSTR_HasNoTypeVars {
            get {
                return ResourceManager.GetString("CSCSTR_HasNoTypeVars", resourceCulture);
            }
        }
        
        internal static string CSCSTR_HELP10 {
            get {
                return ResourceManager.GetString("CSCSTR_HELP10", resourceCulture);
            }
        }
        
        internal static string CSCSTR_HidingAbstractMethod {
            get {
                return ResourceManager.GetString("CSCSTR_HidingAbstractMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_Culprit {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_Culprit", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_File {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_File", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_Lexer {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_Lexer", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_Node {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_Node", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_Parser {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_Parser", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_Stage {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_Stage", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ICE_Symbol {
            get {
                return ResourceManager.GetString("CSCSTR_ICE_Symbol", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IdentifierExpected {
            get {
                return ResourceManager.GetString("CSCSTR_IdentifierExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IdentifierExpectedKW {
            get {
                return ResourceManager.GetString("CSCSTR_IdentifierExpectedKW", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IdentifierTooLong {
            get {
                return ResourceManager.GetString("CSCSTR_IdentifierTooLong", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IdentityConversion {
            get {
                return ResourceManager.GetString("CSCSTR_IdentityConversion", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalArglist {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalArglist", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalEscape {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalEscape", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalFixedType {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalFixedType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalInnerUnsafe {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalInnerUnsafe", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalOptionChar {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalOptionChar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalParams {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalParams", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalPPChecksum {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalPPChecksum", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalPPWarning {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalPPWarning", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalPragma {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalPragma", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalRefParam {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalRefParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalStatement {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalStatement", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalUnsafe {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalUnsafe", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IllegalVarArgs {
            get {
                return ResourceManager.GetString("CSCSTR_IllegalVarArgs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ImplBadConstraints {
            get {
                return ResourceManager.GetString("CSCSTR_ImplBadConstraints", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ImplicitTypeMultipleDeclarators {
            get {
                return ResourceManager.GetString("CSCSTR_ImplicitTypeMultipleDeclarators", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ImplicitTypeNotInitialized {
            get {
                return ResourceManager.GetString("CSCSTR_ImplicitTypeNotInitialized", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ImportBadBase {
            get {
                return ResourceManager.GetString("CSCSTR_ImportBadBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ImportedCircularBase {
            get {
                return ResourceManager.GetString("CSCSTR_ImportedCircularBase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ImportNonAssembly {
            get {
                return ResourceManager.GetString("CSCSTR_ImportNonAssembly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InaccessibleGetter {
            get {
                return ResourceManager.GetString("CSCSTR_InaccessibleGetter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InaccessibleSetter {
            get {
                return ResourceManager.GetString("CSCSTR_InaccessibleSetter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InAttrOnOutParam {
            get {
                return ResourceManager.GetString("CSCSTR_InAttrOnOutParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InconsistantIndexerNames {
            get {
                return ResourceManager.GetString("CSCSTR_InconsistantIndexerNames", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InconsistentLambdaParameters {
            get {
                return ResourceManager.GetString("CSCSTR_InconsistentLambdaParameters", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IncorrectBooleanAssg {
            get {
                return ResourceManager.GetString("CSCSTR_IncorrectBooleanAssg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IncrSwitchObsolete {
            get {
                return ResourceManager.GetString("CSCSTR_IncrSwitchObsolete", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IndexerCantHaveVoidType {
            get {
                return ResourceManager.GetString("CSCSTR_IndexerCantHaveVoidType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IndexerInStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_IndexerInStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IndexerNeedsParam {
            get {
                return ResourceManager.GetString("CSCSTR_IndexerNeedsParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InExpected {
            get {
                return ResourceManager.GetString("CSCSTR_InExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_INITERROR {
            get {
                return ResourceManager.GetString("CSCSTR_INITERROR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InputFileNameTooLong {
            get {
                return ResourceManager.GetString("CSCSTR_InputFileNameTooLong", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InstanceMemberInStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_InstanceMemberInStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InstantiatingStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_InstantiatingStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IntDivByZero {
            get {
                return ResourceManager.GetString("CSCSTR_IntDivByZero", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IntegralTypeExpected {
            get {
                return ResourceManager.GetString("CSCSTR_IntegralTypeExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IntegralTypeValueExpected {
            get {
                return ResourceManager.GetString("CSCSTR_IntegralTypeValueExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfaceEventInitializer {
            get {
                return ResourceManager.GetString("CSCSTR_InterfaceEventInitializer", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfaceImplementedByConditional {
            get {
                return ResourceManager.GetString("CSCSTR_InterfaceImplementedByConditional", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfaceMemberHasBody {
            get {
                return ResourceManager.GetString("CSCSTR_InterfaceMemberHasBody", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfaceMemberNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_InterfaceMemberNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfacesCannotContainTypes {
            get {
                return ResourceManager.GetString("CSCSTR_InterfacesCannotContainTypes", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfacesCantContainConstructors {
            get {
                return ResourceManager.GetString("CSCSTR_InterfacesCantContainConstructors", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfacesCantContainFields {
            get {
                return ResourceManager.GetString("CSCSTR_InterfacesCantContainFields", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InterfacesCantContainOperators {
            get {
                return ResourceManager.GetString("CSCSTR_InterfacesCantContainOperators", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InternalError {
            get {
                return ResourceManager.GetString("CSCSTR_InternalError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InternalVirtual {
            get {
                return ResourceManager.GetString("CSCSTR_InternalVirtual", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IntOverflow {
            get {
                return ResourceManager.GetString("CSCSTR_IntOverflow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidAddrOp {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidAddrOp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidAnonTypeMemberDeclarator {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidAnonTypeMemberDeclarator", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidArray {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidArray", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidAssemblyName {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidAssemblyName", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidAttributeArgument {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidAttributeArgument", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidAttributeLocation {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidAttributeLocation", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidDefaultCharSetValue {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidDefaultCharSetValue", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidExprTerm {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidExprTerm", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidFixedArraySize {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidFixedArraySize", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidFwdType {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidFwdType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidGenericEnum {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidGenericEnum", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidGotoCase {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidGotoCase", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidInclude {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidInclude", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidInitializerDeclarator {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidInitializerDeclarator", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidLineNumber {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidLineNumber", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidMainSig {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidMainSig", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidMemberDecl {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidMemberDecl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidNamedArgument {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidNamedArgument", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidNumber {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidNumber", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidPreprocExpr {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidPreprocExpr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidPropertyAccessMod {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidPropertyAccessMod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidQM {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidQM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidSearchPathDir {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidSearchPathDir", resourceCulture);
            }
        }
        
        internal static string CSCSTR_InvalidSourceMap {
            get {
                return ResourceManager.GetString("CSCSTR_InvalidSourceMap", resourceCulture);
            }
        }
        
        internal static string CSCSTR_INVALIDTARGET {
            get {
                return ResourceManager.GetString("CSCSTR_INVALIDTARGET", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IsAlwaysFalse {
            get {
                return ResourceManager.GetString("CSCSTR_IsAlwaysFalse", resourceCulture);
            }
        }
        
        internal static string CSCSTR_IsAlwaysTrue {
            get {
                return ResourceManager.GetString("CSCSTR_IsAlwaysTrue", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LabelNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_LabelNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LabelShadow {
            get {
                return ResourceManager.GetString("CSCSTR_LabelShadow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LambdaExpression {
            get {
                return ResourceManager.GetString("CSCSTR_LambdaExpression", resourceCulture);
            }
        }
        
        internal static string CSCSTR_LbraceExpected {
            get {
                return ResourceManager.GetString("CSCSTR_LbraceExpected", resourceCulture);
            }
        }
    }
}
