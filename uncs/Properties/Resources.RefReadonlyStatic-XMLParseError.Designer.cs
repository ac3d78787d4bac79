#pragma warning disable 1591

namespace uncs.Properties {
    internal partial class Resources {
        
        internal static string CSCSTR_RefReadonlyStatic {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonlyStatic", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonlyStatic2 {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonlyStatic2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefValBoundMustBeFirst {
            get {
                return ResourceManager.GetString("CSCSTR_RefValBoundMustBeFirst", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefValBoundWithClass {
            get {
                return ResourceManager.GetString("CSCSTR_RefValBoundWithClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RELATEDERROR {
            get {
                return ResourceManager.GetString("CSCSTR_RELATEDERROR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RELATEDWARNING {
            get {
                return ResourceManager.GetString("CSCSTR_RELATEDWARNING", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROBINFILE {
            get {
                return ResourceManager.GetString("CSCSTR_REPROBINFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROCOMMANDLINE {
            get {
                return ResourceManager.GetString("CSCSTR_REPROCOMMANDLINE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROCORRECTBEHAVIOR {
            get {
                return ResourceManager.GetString("CSCSTR_REPROCORRECTBEHAVIOR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPRODESCRIPTION {
            get {
                return ResourceManager.GetString("CSCSTR_REPRODESCRIPTION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPRODIAGS {
            get {
                return ResourceManager.GetString("CSCSTR_REPRODIAGS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROLCID {
            get {
                return ResourceManager.GetString("CSCSTR_REPROLCID", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROOS {
            get {
                return ResourceManager.GetString("CSCSTR_REPROOS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROSOURCEFILE {
            get {
                return ResourceManager.GetString("CSCSTR_REPROSOURCEFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROTITLE {
            get {
                return ResourceManager.GetString("CSCSTR_REPROTITLE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROURTVER {
            get {
                return ResourceManager.GetString("CSCSTR_REPROURTVER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_REPROVER {
            get {
                return ResourceManager.GetString("CSCSTR_REPROVER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RequiredFileNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_RequiredFileNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ReservedEnumerator {
            get {
                return ResourceManager.GetString("CSCSTR_ReservedEnumerator", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ReservedIdentifier2 {
            get {
                return ResourceManager.GetString("CSCSTR_ReservedIdentifier2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RESINFO_DESCRIPTION {
            get {
                return ResourceManager.GetString("CSCSTR_RESINFO_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ResourceNotUnique {
            get {
                return ResourceManager.GetString("CSCSTR_ResourceNotUnique", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RetNoObjectRequired {
            get {
                return ResourceManager.GetString("CSCSTR_RetNoObjectRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RetObjectRequired {
            get {
                return ResourceManager.GetString("CSCSTR_RetObjectRequired", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ReturnExpected {
            get {
                return ResourceManager.GetString("CSCSTR_ReturnExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ReturnInIterator {
            get {
                return ResourceManager.GetString("CSCSTR_ReturnInIterator", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ReturnNotLValue {
            get {
                return ResourceManager.GetString("CSCSTR_ReturnNotLValue", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ReturnTypeIsStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_ReturnTypeIsStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameAggAgg {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameAggAgg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameNsAgg {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameNsAgg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameThisAggAgg {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameThisAggAgg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameThisAggNs {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameThisAggNs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameThisAggThisAgg {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameThisAggThisAgg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameThisAggThisNs {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameThisAggThisNs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SameFullNameThisNsAgg {
            get {
                return ResourceManager.GetString("CSCSTR_SameFullNameThisNsAgg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SealedNonOverride {
            get {
                return ResourceManager.GetString("CSCSTR_SealedNonOverride", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SealedStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_SealedStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SemicolonExpected {
            get {
                return ResourceManager.GetString("CSCSTR_SemicolonExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SemiOrLBraceExpected {
            get {
                return ResourceManager.GetString("CSCSTR_SemiOrLBraceExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SequentialOnPartialClass {
            get {
                return ResourceManager.GetString("CSCSTR_SequentialOnPartialClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SHORTFORM {
            get {
                return ResourceManager.GetString("CSCSTR_SHORTFORM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SingleTypeNameNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_SingleTypeNameNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SizeofUnsafe {
            get {
                return ResourceManager.GetString("CSCSTR_SizeofUnsafe", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_ALIAS {
            get {
                return ResourceManager.GetString("CSCSTR_SK_ALIAS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_CLASS {
            get {
                return ResourceManager.GetString("CSCSTR_SK_CLASS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_EVENT {
            get {
                return ResourceManager.GetString("CSCSTR_SK_EVENT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_EXTERNALIAS {
            get {
                return ResourceManager.GetString("CSCSTR_SK_EXTERNALIAS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_FIELD {
            get {
                return ResourceManager.GetString("CSCSTR_SK_FIELD", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_METHOD {
            get {
                return ResourceManager.GetString("CSCSTR_SK_METHOD", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_NAMESPACE {
            get {
                return ResourceManager.GetString("CSCSTR_SK_NAMESPACE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_PROPERTY {
            get {
                return ResourceManager.GetString("CSCSTR_SK_PROPERTY", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_TYVAR {
            get {
                return ResourceManager.GetString("CSCSTR_SK_TYVAR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_UNKNOWN {
            get {
                return ResourceManager.GetString("CSCSTR_SK_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SK_VARIABLE {
            get {
                return ResourceManager.GetString("CSCSTR_SK_VARIABLE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SourceMapFileBinary {
            get {
                return ResourceManager.GetString("CSCSTR_SourceMapFileBinary", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SpecialTypeAsBound {
            get {
                return ResourceManager.GetString("CSCSTR_SpecialTypeAsBound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StackallocInCatchFinally {
            get {
                return ResourceManager.GetString("CSCSTR_StackallocInCatchFinally", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StackOverflow {
            get {
                return ResourceManager.GetString("CSCSTR_StackOverflow", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticBaseClass {
            get {
                return ResourceManager.GetString("CSCSTR_StaticBaseClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticClassInterfaceImpl {
            get {
                return ResourceManager.GetString("CSCSTR_StaticClassInterfaceImpl", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticConstant {
            get {
                return ResourceManager.GetString("CSCSTR_StaticConstant", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticConstParam {
            get {
                return ResourceManager.GetString("CSCSTR_StaticConstParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticConstructorWithAccessModifiers {
            get {
                return ResourceManager.GetString("CSCSTR_StaticConstructorWithAccessModifiers", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticConstructorWithExplicitConstructorCall {
            get {
                return ResourceManager.GetString("CSCSTR_StaticConstructorWithExplicitConstructorCall", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticDerivedFromNonObject {
            get {
                return ResourceManager.GetString("CSCSTR_StaticDerivedFromNonObject", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StaticNotVirtual {
            get {
                return ResourceManager.GetString("CSCSTR_StaticNotVirtual", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4001 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4001", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4002 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4002", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4003 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4003", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4004 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4004", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4005 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4005", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4006 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4006", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4007 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4007", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4011 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4011", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4012 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4012", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4013 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4013", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4014 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4014", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4015 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4015", resourceCulture);
            }
        }
        
        internal static string CSCSTR_STRING4016 {
            get {
                return ResourceManager.GetString("CSCSTR_STRING4016", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StructLayoutCycle {
            get {
                return ResourceManager.GetString("CSCSTR_StructLayoutCycle", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StructOffsetOnBadField {
            get {
                return ResourceManager.GetString("CSCSTR_StructOffsetOnBadField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StructOffsetOnBadStruct {
            get {
                return ResourceManager.GetString("CSCSTR_StructOffsetOnBadStruct", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StructsCantContainDefaultContructor {
            get {
                return ResourceManager.GetString("CSCSTR_StructsCantContainDefaultContructor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_StructWithBaseConstructorCall {
            get {
                return ResourceManager.GetString("CSCSTR_StructWithBaseConstructorCall", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SwitchFallInto {
            get {
                return ResourceManager.GetString("CSCSTR_SwitchFallInto", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SwitchFallThrough {
            get {
                return ResourceManager.GetString("CSCSTR_SwitchFallThrough", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SwitchNeedsNumber {
            get {
                return ResourceManager.GetString("CSCSTR_SwitchNeedsNumber", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SWITCHNEEDSSTRING {
            get {
                return ResourceManager.GetString("CSCSTR_SWITCHNEEDSSTRING", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SyntaxError {
            get {
                return ResourceManager.GetString("CSCSTR_SyntaxError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_SystemVoid {
            get {
                return ResourceManager.GetString("CSCSTR_SystemVoid", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ThisAssembly {
            get {
                return ResourceManager.GetString("CSCSTR_ThisAssembly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ThisInBadContext {
            get {
                return ResourceManager.GetString("CSCSTR_ThisInBadContext", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ThisInStaticMeth {
            get {
                return ResourceManager.GetString("CSCSTR_ThisInStaticMeth", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ThisModifierNotOnFirstParam {
            get {
                return ResourceManager.GetString("CSCSTR_ThisModifierNotOnFirstParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ThisOrBaseExpected {
            get {
                return ResourceManager.GetString("CSCSTR_ThisOrBaseExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ThisStructNotInAnonMeth {
            get {
                return ResourceManager.GetString("CSCSTR_ThisStructNotInAnonMeth", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TooManyCatches {
            get {
                return ResourceManager.GetString("CSCSTR_TooManyCatches", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TooManyCharsInConst {
            get {
                return ResourceManager.GetString("CSCSTR_TooManyCharsInConst", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TooManyLines {
            get {
                return ResourceManager.GetString("CSCSTR_TooManyLines", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TooManyLinesForDebugger {
            get {
                return ResourceManager.GetString("CSCSTR_TooManyLinesForDebugger", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TooManyLocals {
            get {
                return ResourceManager.GetString("CSCSTR_TooManyLocals", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeArgsNotAllowed {
            get {
                return ResourceManager.GetString("CSCSTR_TypeArgsNotAllowed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeArgsNotAllowedAmbig {
            get {
                return ResourceManager.GetString("CSCSTR_TypeArgsNotAllowedAmbig", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeExpected {
            get {
                return ResourceManager.GetString("CSCSTR_TypeExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeNameBuilderError {
            get {
                return ResourceManager.GetString("CSCSTR_TypeNameBuilderError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeParameterSameAsOuterTypeParameter {
            get {
                return ResourceManager.GetString("CSCSTR_TypeParameterSameAsOuterTypeParameter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeParamMustBeIdentifier {
            get {
                return ResourceManager.GetString("CSCSTR_TypeParamMustBeIdentifier", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeVarCantBeNull {
            get {
                return ResourceManager.GetString("CSCSTR_TypeVarCantBeNull", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TypeVariableSameAsParent {
            get {
                return ResourceManager.GetString("CSCSTR_TypeVariableSameAsParent", resourceCulture);
            }
        }
        
        internal static string CSCSTR_TyVarNotFoundInConstraint {
            get {
                return ResourceManager.GetString("CSCSTR_TyVarNotFoundInConstraint", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnassignedInternalField {
            get {
                return ResourceManager.GetString("CSCSTR_UnassignedInternalField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnassignedThis {
            get {
                return ResourceManager.GetString("CSCSTR_UnassignedThis", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnboxNotLValue {
            get {
                return ResourceManager.GetString("CSCSTR_UnboxNotLValue", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnexpectedCharacter {
            get {
                return ResourceManager.GetString("CSCSTR_UnexpectedCharacter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnexpectedDirective {
            get {
                return ResourceManager.GetString("CSCSTR_UnexpectedDirective", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnexpectedPredefTypeLoc {
            get {
                return ResourceManager.GetString("CSCSTR_UnexpectedPredefTypeLoc", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnexpectedSemicolon {
            get {
                return ResourceManager.GetString("CSCSTR_UnexpectedSemicolon", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnifyingInterfaceInstantiations {
            get {
                return ResourceManager.GetString("CSCSTR_UnifyingInterfaceInstantiations", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnifyReferenceBldRev {
            get {
                return ResourceManager.GetString("CSCSTR_UnifyReferenceBldRev", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnifyReferenceMajMin {
            get {
                return ResourceManager.GetString("CSCSTR_UnifyReferenceMajMin", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnimplementedAbstractMethod {
            get {
                return ResourceManager.GetString("CSCSTR_UnimplementedAbstractMethod", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnimplementedInterfaceAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_UnimplementedInterfaceAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnimplementedInterfaceMember {
            get {
                return ResourceManager.GetString("CSCSTR_UnimplementedInterfaceMember", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnimplementedOp {
            get {
                return ResourceManager.GetString("CSCSTR_UnimplementedOp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnknownOption {
            get {
                return ResourceManager.GetString("CSCSTR_UnknownOption", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnknownTestSwitch {
            get {
                return ResourceManager.GetString("CSCSTR_UnknownTestSwitch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnmatchedParamTag {
            get {
                return ResourceManager.GetString("CSCSTR_UnmatchedParamTag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnmatchedTypeParamTag {
            get {
                return ResourceManager.GetString("CSCSTR_UnmatchedTypeParamTag", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnprocessedXMLComment {
            get {
                return ResourceManager.GetString("CSCSTR_UnprocessedXMLComment", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreachableCatch {
            get {
                return ResourceManager.GetString("CSCSTR_UnreachableCatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreachableCode {
            get {
                return ResourceManager.GetString("CSCSTR_UnreachableCode", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreachableExpr {
            get {
                return ResourceManager.GetString("CSCSTR_UnreachableExpr", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreachableGeneralCatch {
            get {
                return ResourceManager.GetString("CSCSTR_UnreachableGeneralCatch", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreferencedEvent {
            get {
                return ResourceManager.GetString("CSCSTR_UnreferencedEvent", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreferencedField {
            get {
                return ResourceManager.GetString("CSCSTR_UnreferencedField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreferencedFieldAssg {
            get {
                return ResourceManager.GetString("CSCSTR_UnreferencedFieldAssg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreferencedLabel {
            get {
                return ResourceManager.GetString("CSCSTR_UnreferencedLabel", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreferencedVar {
            get {
                return ResourceManager.GetString("CSCSTR_UnreferencedVar", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnreferencedVarAssg {
            get {
                return ResourceManager.GetString("CSCSTR_UnreferencedVarAssg", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnsafeIteratorArgType {
            get {
                return ResourceManager.GetString("CSCSTR_UnsafeIteratorArgType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnsafeNeeded {
            get {
                return ResourceManager.GetString("CSCSTR_UnsafeNeeded", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UnterminatedStringLit {
            get {
                return ResourceManager.GetString("CSCSTR_UnterminatedStringLit", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UseDefViolation {
            get {
                return ResourceManager.GetString("CSCSTR_UseDefViolation", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UseDefViolationField {
            get {
                return ResourceManager.GetString("CSCSTR_UseDefViolationField", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UseDefViolationOut {
            get {
                return ResourceManager.GetString("CSCSTR_UseDefViolationOut", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UseDefViolationThis {
            get {
                return ResourceManager.GetString("CSCSTR_UseDefViolationThis", resourceCulture);
            }
        }
        
        internal static string CSCSTR_USENEWSWITCH {
            get {
                return ResourceManager.GetString("CSCSTR_USENEWSWITCH", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UseSwitchInsteadOfAttribute {
            get {
                return ResourceManager.GetString("CSCSTR_UseSwitchInsteadOfAttribute", resourceCulture);
            }
        }
        
        internal static string CSCSTR_UsingAfterElements {
            get {
                return ResourceManager.GetString("CSCSTR_UsingAfterElements", resourceCulture);
            }
        }
        
        internal static string CSCSTR_USINGLOCAL {
            get {
                return ResourceManager.GetString("CSCSTR_USINGLOCAL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VacuousIntegralComp {
            get {
                return ResourceManager.GetString("CSCSTR_VacuousIntegralComp", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ValConstraintNotSatisfied {
            get {
                return ResourceManager.GetString("CSCSTR_ValConstraintNotSatisfied", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ValueCantBeNull {
            get {
                return ResourceManager.GetString("CSCSTR_ValueCantBeNull", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ValueExpected {
            get {
                return ResourceManager.GetString("CSCSTR_ValueExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VarargsIterator {
            get {
                return ResourceManager.GetString("CSCSTR_VarargsIterator", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VarargsLast {
            get {
                return ResourceManager.GetString("CSCSTR_VarargsLast", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VarDeclIsStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_VarDeclIsStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VariableNotDeclared {
            get {
                return ResourceManager.GetString("CSCSTR_VariableNotDeclared", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VERSION_CONFLICT {
            get {
                return ResourceManager.GetString("CSCSTR_VERSION_CONFLICT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VirtualPrivate {
            get {
                return ResourceManager.GetString("CSCSTR_VirtualPrivate", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VoidError {
            get {
                return ResourceManager.GetString("CSCSTR_VoidError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VolatileAndReadonly {
            get {
                return ResourceManager.GetString("CSCSTR_VolatileAndReadonly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VolatileByRef {
            get {
                return ResourceManager.GetString("CSCSTR_VolatileByRef", resourceCulture);
            }
        }
        
        internal static string CSCSTR_VolatileStruct {
            get {
                return ResourceManager.GetString("CSCSTR_VolatileStruct", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WarnAsError {
            get {
                return ResourceManager.GetString("CSCSTR_WarnAsError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WarningAsError {
            get {
                return ResourceManager.GetString("CSCSTR_WarningAsError", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WarningDirective {
            get {
                return ResourceManager.GetString("CSCSTR_WarningDirective", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WATSON_APPNAME {
            get {
                return ResourceManager.GetString("CSCSTR_WATSON_APPNAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WATSON_ERROR_HEADER {
            get {
                return ResourceManager.GetString("CSCSTR_WATSON_ERROR_HEADER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WATSON_ERROR_MESSAGE {
            get {
                return ResourceManager.GetString("CSCSTR_WATSON_ERROR_MESSAGE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WatsonSendNotOptedIn {
            get {
                return ResourceManager.GetString("CSCSTR_WatsonSendNotOptedIn", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WrongNestedThis {
            get {
                return ResourceManager.GetString("CSCSTR_WrongNestedThis", resourceCulture);
            }
        }
        
        internal static string CSCSTR_WrongSignature {
            get {
                return ResourceManager.GetString("CSCSTR_WrongSignature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLBADINCLUDE {
            get {
                return ResourceManager.GetString("CSCSTR_XMLBADINCLUDE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLFAILEDINCLUDE {
            get {
                return ResourceManager.GetString("CSCSTR_XMLFAILEDINCLUDE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLIGNORED {
            get {
                return ResourceManager.GetString("CSCSTR_XMLIGNORED", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLIGNORED2 {
            get {
                return ResourceManager.GetString("CSCSTR_XMLIGNORED2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLMISSINGINCLUDEFILE {
            get {
                return ResourceManager.GetString("CSCSTR_XMLMISSINGINCLUDEFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLMISSINGINCLUDEPATH {
            get {
                return ResourceManager.GetString("CSCSTR_XMLMISSINGINCLUDEPATH", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLNOINCLUDE {
            get {
                return ResourceManager.GetString("CSCSTR_XMLNOINCLUDE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_XMLParseError {
            get {
                return ResourceManager.GetString("CSCSTR_XMLParseError", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
