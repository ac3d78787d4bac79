namespace uncs.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("uncs.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string ALSTR_AgnosticToMachineModule {
            get {
                return ResourceManager.GetString("ALSTR_AgnosticToMachineModule", resourceCulture);
            }
        }
        internal static string ALSTR_AppNeedsMain {
            get {
                return ResourceManager.GetString("ALSTR_AppNeedsMain", resourceCulture);
            }
        }
        internal static string ALSTR_AssemblyModuleImportError {
            get {
                return ResourceManager.GetString("ALSTR_AssemblyModuleImportError", resourceCulture);
            }
        }
        internal static string ALSTR_AutoResGen {
            get {
                return ResourceManager.GetString("ALSTR_AutoResGen", resourceCulture);
            }
        }
        internal static string ALSTR_BadMainFound {
            get {
                return ResourceManager.GetString("ALSTR_BadMainFound", resourceCulture);
            }
        }
        internal static string ALSTR_BadOptionValue {
            get {
                return ResourceManager.GetString("ALSTR_BadOptionValue", resourceCulture);
            }
        }
        internal static string ALSTR_BadOptionValueHR {
            get {
                return ResourceManager.GetString("ALSTR_BadOptionValueHR", resourceCulture);
            }
        }
        internal static string ALSTR_BadSwitch {
            get {
                return ResourceManager.GetString("ALSTR_BadSwitch", resourceCulture);
            }
        }
        internal static string ALSTR_BANNER1 {
            get {
                return ResourceManager.GetString("ALSTR_BANNER1", resourceCulture);
            }
        }
        internal static string ALSTR_BANNER1PART2 {
            get {
                return ResourceManager.GetString("ALSTR_BANNER1PART2", resourceCulture);
            }
        }
        internal static string ALSTR_BANNER2 {
            get {
                return ResourceManager.GetString("ALSTR_BANNER2", resourceCulture);
            }
        }
        internal static string ALSTR_BinaryFile {
            get {
                return ResourceManager.GetString("ALSTR_BinaryFile", resourceCulture);
            }
        }
        internal static string ALSTR_BUGREPORTWARN {
            get {
                return ResourceManager.GetString("ALSTR_BUGREPORTWARN", resourceCulture);
            }
        }
        internal static string ALSTR_CantAddAssembly {
            get {
                return ResourceManager.GetString("ALSTR_CantAddAssembly", resourceCulture);
            }
        }
        internal static string ALSTR_CantAddExes {
            get {
                return ResourceManager.GetString("ALSTR_CantAddExes", resourceCulture);
            }
        }
        internal static string ALSTR_CantEmbedResource {
            get {
                return ResourceManager.GetString("ALSTR_CantEmbedResource", resourceCulture);
            }
        }
        internal static string ALSTR_CantOpenBinaryAsText {
            get {
                return ResourceManager.GetString("ALSTR_CantOpenBinaryAsText", resourceCulture);
            }
        }
        internal static string ALSTR_CantOpenFileWrite {
            get {
                return ResourceManager.GetString("ALSTR_CantOpenFileWrite", resourceCulture);
            }
        }
        internal static string ALSTR_CantReadIcon {
            get {
                return ResourceManager.GetString("ALSTR_CantReadIcon", resourceCulture);
            }
        }
        internal static string ALSTR_CantReadResource {
            get {
                return ResourceManager.GetString("ALSTR_CantReadResource", resourceCulture);
            }
        }
        internal static string ALSTR_CantRenameAssembly {
            get {
                return ResourceManager.GetString("ALSTR_CantRenameAssembly", resourceCulture);
            }
        }
        internal static string ALSTR_ComPlusInit {
            get {
                return ResourceManager.GetString("ALSTR_ComPlusInit", resourceCulture);
            }
        }
        internal static string ALSTR_ConflictingMachineAssembly {
            get {
                return ResourceManager.GetString("ALSTR_ConflictingMachineAssembly", resourceCulture);
            }
        }
        internal static string ALSTR_ConflictingMachineModule {
            get {
                return ResourceManager.GetString("ALSTR_ConflictingMachineModule", resourceCulture);
            }
        }
        internal static string ALSTR_CryptoFailed {
            get {
                return ResourceManager.GetString("ALSTR_CryptoFailed", resourceCulture);
            }
        }
        internal static string ALSTR_CryptoFileFailed {
            get {
                return ResourceManager.GetString("ALSTR_CryptoFileFailed", resourceCulture);
            }
        }
        internal static string ALSTR_CryptoHashFailed {
            get {
                return ResourceManager.GetString("ALSTR_CryptoHashFailed", resourceCulture);
            }
        }
        internal static string ALSTR_CryptoNoKeyContainer {
            get {
                return ResourceManager.GetString("ALSTR_CryptoNoKeyContainer", resourceCulture);
            }
        }
        internal static string ALSTR_DelaySignWithNoKey {
            get {
                return ResourceManager.GetString("ALSTR_DelaySignWithNoKey", resourceCulture);
            }
        }
        internal static string ALSTR_DuplicateCA {
            get {
                return ResourceManager.GetString("ALSTR_DuplicateCA", resourceCulture);
            }
        }
        internal static string ALSTR_DuplicateExportedType {
            get {
                return ResourceManager.GetString("ALSTR_DuplicateExportedType", resourceCulture);
            }
        }
        internal static string ALSTR_DuplicateModule {
            get {
                return ResourceManager.GetString("ALSTR_DuplicateModule", resourceCulture);
            }
        }
        internal static string ALSTR_DuplicateResponseFile {
            get {
                return ResourceManager.GetString("ALSTR_DuplicateResponseFile", resourceCulture);
            }
        }
        internal static string ALSTR_DuplicateTypeForwarders {
            get {
                return ResourceManager.GetString("ALSTR_DuplicateTypeForwarders", resourceCulture);
            }
        }
        internal static string ALSTR_DupResourceIdent {
            get {
                return ResourceManager.GetString("ALSTR_DupResourceIdent", resourceCulture);
            }
        }
        internal static string ALSTR_EmitCAFailed {
            get {
                return ResourceManager.GetString("ALSTR_EmitCAFailed", resourceCulture);
            }
        }
        internal static string ALSTR_ENTERCORRECT {
            get {
                return ResourceManager.GetString("ALSTR_ENTERCORRECT", resourceCulture);
            }
        }
        internal static string ALSTR_ENTERDESC {
            get {
                return ResourceManager.GetString("ALSTR_ENTERDESC", resourceCulture);
            }
        }
        internal static string ALSTR_ExeHasCulture {
            get {
                return ResourceManager.GetString("ALSTR_ExeHasCulture", resourceCulture);
            }
        }
        internal static string ALSTR_FeatureDeprecated {
            get {
                return ResourceManager.GetString("ALSTR_FeatureDeprecated", resourceCulture);
            }
        }
        internal static string ALSTR_FileNameTooLong {
            get {
                return ResourceManager.GetString("ALSTR_FileNameTooLong", resourceCulture);
            }
        }
        internal static string ALSTR_FileTooBig {
            get {
                return ResourceManager.GetString("ALSTR_FileTooBig", resourceCulture);
            }
        }
        internal static string ALSTR_FusionInit {
            get {
                return ResourceManager.GetString("ALSTR_FusionInit", resourceCulture);
            }
        }
        internal static string ALSTR_FusionInstallFailed {
            get {
                return ResourceManager.GetString("ALSTR_FusionInstallFailed", resourceCulture);
            }
        }
        internal static string ALSTR_H_ALGID {
            get {
                return ResourceManager.GetString("ALSTR_H_ALGID", resourceCulture);
            }
        }
        internal static string ALSTR_H_BASEADDRESS {
            get {
                return ResourceManager.GetString("ALSTR_H_BASEADDRESS", resourceCulture);
            }
        }
        internal static string ALSTR_H_BUGREPORT {
            get {
                return ResourceManager.GetString("ALSTR_H_BUGREPORT", resourceCulture);
            }
        }
        internal static string ALSTR_H_COMPANY {
            get {
                return ResourceManager.GetString("ALSTR_H_COMPANY", resourceCulture);
            }
        }
        internal static string ALSTR_H_CONFIG {
            get {
                return ResourceManager.GetString("ALSTR_H_CONFIG", resourceCulture);
            }
        }
        internal static string ALSTR_H_COPYRIGHT {
            get {
                return ResourceManager.GetString("ALSTR_H_COPYRIGHT", resourceCulture);
            }
        }
        internal static string ALSTR_H_DELAYSIGN {
            get {
                return ResourceManager.GetString("ALSTR_H_DELAYSIGN", resourceCulture);
            }
        }
        internal static string ALSTR_H_DESCR {
            get {
                return ResourceManager.GetString("ALSTR_H_DESCR", resourceCulture);
            }
        }
        internal static string ALSTR_H_EMBED1 {
            get {
                return ResourceManager.GetString("ALSTR_H_EMBED1", resourceCulture);
            }
        }
        internal static string ALSTR_H_EMBED2 {
            get {
                return ResourceManager.GetString("ALSTR_H_EMBED2", resourceCulture);
            }
        }
        internal static string ALSTR_H_EVIDENCE {
            get {
                return ResourceManager.GetString("ALSTR_H_EVIDENCE", resourceCulture);
            }
        }
        internal static string ALSTR_H_FILEVER {
            get {
                return ResourceManager.GetString("ALSTR_H_FILEVER", resourceCulture);
            }
        }
        internal static string ALSTR_H_FLAGS {
            get {
                return ResourceManager.GetString("ALSTR_H_FLAGS", resourceCulture);
            }
        }
        internal static string ALSTR_H_FULLPATHS {
            get {
                return ResourceManager.GetString("ALSTR_H_FULLPATHS", resourceCulture);
            }
        }
        internal static string ALSTR_H_HELP {
            get {
                return ResourceManager.GetString("ALSTR_H_HELP", resourceCulture);
            }
        }
        internal static string ALSTR_H_KEYFILE {
            get {
                return ResourceManager.GetString("ALSTR_H_KEYFILE", resourceCulture);
            }
        }
        internal static string ALSTR_H_KEYNAME {
            get {
                return ResourceManager.GetString("ALSTR_H_KEYNAME", resourceCulture);
            }
        }
        internal static string ALSTR_H_LINK1 {
            get {
                return ResourceManager.GetString("ALSTR_H_LINK1", resourceCulture);
            }
        }
        internal static string ALSTR_H_LINK2 {
            get {
                return ResourceManager.GetString("ALSTR_H_LINK2", resourceCulture);
            }
        }
        internal static string ALSTR_H_LOCALE {
            get {
                return ResourceManager.GetString("ALSTR_H_LOCALE", resourceCulture);
            }
        }
        internal static string ALSTR_H_MAIN {
            get {
                return ResourceManager.GetString("ALSTR_H_MAIN", resourceCulture);
            }
        }
        internal static string ALSTR_H_NOLOGO {
            get {
                return ResourceManager.GetString("ALSTR_H_NOLOGO", resourceCulture);
            }
        }
        internal static string ALSTR_H_OUT {
            get {
                return ResourceManager.GetString("ALSTR_H_OUT", resourceCulture);
            }
        }
        internal static string ALSTR_H_PLATFORM {
            get {
                return ResourceManager.GetString("ALSTR_H_PLATFORM", resourceCulture);
            }
        }
        internal static string ALSTR_H_PLATFORM2 {
            get {
                return ResourceManager.GetString("ALSTR_H_PLATFORM2", resourceCulture);
            }
        }
        internal static string ALSTR_H_PRODUCT {
            get {
                return ResourceManager.GetString("ALSTR_H_PRODUCT", resourceCulture);
            }
        }
        internal static string ALSTR_H_PRODVER {
            get {
                return ResourceManager.GetString("ALSTR_H_PRODVER", resourceCulture);
            }
        }
        internal static string ALSTR_H_RESPONSE {
            get {
                return ResourceManager.GetString("ALSTR_H_RESPONSE", resourceCulture);
            }
        }
        internal static string ALSTR_H_SOURCEFILE {
            get {
                return ResourceManager.GetString("ALSTR_H_SOURCEFILE", resourceCulture);
            }
        }
        internal static string ALSTR_H_TARGET {
            get {
                return ResourceManager.GetString("ALSTR_H_TARGET", resourceCulture);
            }
        }
        internal static string ALSTR_H_TARGET2 {
            get {
                return ResourceManager.GetString("ALSTR_H_TARGET2", resourceCulture);
            }
        }
        internal static string ALSTR_H_TARGET3 {
            get {
                return ResourceManager.GetString("ALSTR_H_TARGET3", resourceCulture);
            }
        }
        internal static string ALSTR_H_TEMPLATE {
            get {
                return ResourceManager.GetString("ALSTR_H_TEMPLATE", resourceCulture);
            }
        }
        internal static string ALSTR_H_TITLE {
            get {
                return ResourceManager.GetString("ALSTR_H_TITLE", resourceCulture);
            }
        }
        internal static string ALSTR_H_TRADEMARK {
            get {
                return ResourceManager.GetString("ALSTR_H_TRADEMARK", resourceCulture);
            }
        }
        internal static string ALSTR_H_VERSION {
            get {
                return ResourceManager.GetString("ALSTR_H_VERSION", resourceCulture);
            }
        }
        internal static string ALSTR_H_WIN32ICON {
            get {
                return ResourceManager.GetString("ALSTR_H_WIN32ICON", resourceCulture);
            }
        }
        internal static string ALSTR_H_WIN32RES {
            get {
                return ResourceManager.GetString("ALSTR_H_WIN32RES", resourceCulture);
            }
        }
        internal static string ALSTR_HELP10 {
            get {
                return ResourceManager.GetString("ALSTR_HELP10", resourceCulture);
            }
        }
        internal static string ALSTR_HELP20 {
            get {
                return ResourceManager.GetString("ALSTR_HELP20", resourceCulture);
            }
        }
        internal static string ALSTR_HELP30 {
            get {
                return ResourceManager.GetString("ALSTR_HELP30", resourceCulture);
            }
        }
        internal static string ALSTR_IgnoringAssembly {
            get {
                return ResourceManager.GetString("ALSTR_IgnoringAssembly", resourceCulture);
            }
        }
        internal static string ALSTR_IgnoringDuplicateSource {
            get {
                return ResourceManager.GetString("ALSTR_IgnoringDuplicateSource", resourceCulture);
            }
        }
        internal static string ALSTR_IllegalOptionChar {
            get {
                return ResourceManager.GetString("ALSTR_IllegalOptionChar", resourceCulture);
            }
        }
        internal static string ALSTR_InitError {
            get {
                return ResourceManager.GetString("ALSTR_InitError", resourceCulture);
            }
        }
        internal static string ALSTR_InputFileNameTooLong {
            get {
                return ResourceManager.GetString("ALSTR_InputFileNameTooLong", resourceCulture);
            }
        }
        internal static string ALSTR_InternalError {
            get {
                return ResourceManager.GetString("ALSTR_InternalError", resourceCulture);
            }
        }
        internal static string ALSTR_InvalidFileDefInComType {
            get {
                return ResourceManager.GetString("ALSTR_InvalidFileDefInComType", resourceCulture);
            }
        }
        internal static string ALSTR_InvalidOSString {
            get {
                return ResourceManager.GetString("ALSTR_InvalidOSString", resourceCulture);
            }
        }
        internal static string ALSTR_InvalidTime {
            get {
                return ResourceManager.GetString("ALSTR_InvalidTime", resourceCulture);
            }
        }
        internal static string ALSTR_InvalidVersionFormat {
            get {
                return ResourceManager.GetString("ALSTR_InvalidVersionFormat", resourceCulture);
            }
        }
        internal static string ALSTR_InvalidVersionString {
            get {
                return ResourceManager.GetString("ALSTR_InvalidVersionString", resourceCulture);
            }
        }
        internal static string ALSTR_MetaDataError {
            get {
                return ResourceManager.GetString("ALSTR_MetaDataError", resourceCulture);
            }
        }
        internal static string ALSTR_MissingOptionArg {
            get {
                return ResourceManager.GetString("ALSTR_MissingOptionArg", resourceCulture);
            }
        }
        internal static string ALSTR_ModuleImportError {
            get {
                return ResourceManager.GetString("ALSTR_ModuleImportError", resourceCulture);
            }
        }
        internal static string ALSTR_ModuleNameDifferent {
            get {
                return ResourceManager.GetString("ALSTR_ModuleNameDifferent", resourceCulture);
            }
        }
        internal static string ALSTR_N_ALGID {
            get {
                return ResourceManager.GetString("ALSTR_N_ALGID", resourceCulture);
            }
        }
        internal static string ALSTR_N_COMPANY {
            get {
                return ResourceManager.GetString("ALSTR_N_COMPANY", resourceCulture);
            }
        }
        internal static string ALSTR_N_CONFIG {
            get {
                return ResourceManager.GetString("ALSTR_N_CONFIG", resourceCulture);
            }
        }
        internal static string ALSTR_N_COPYRIGHT {
            get {
                return ResourceManager.GetString("ALSTR_N_COPYRIGHT", resourceCulture);
            }
        }
        internal static string ALSTR_N_DELAYSIGN {
            get {
                return ResourceManager.GetString("ALSTR_N_DELAYSIGN", resourceCulture);
            }
        }
        internal static string ALSTR_N_DESCR {
            get {
                return ResourceManager.GetString("ALSTR_N_DESCR", resourceCulture);
            }
        }
        internal static string ALSTR_N_FILEVER {
            get {
                return ResourceManager.GetString("ALSTR_N_FILEVER", resourceCulture);
            }
        }
        internal static string ALSTR_N_FLAGS {
            get {
                return ResourceManager.GetString("ALSTR_N_FLAGS", resourceCulture);
            }
        }
        internal static string ALSTR_N_FRIENDASSEM {
            get {
                return ResourceManager.GetString("ALSTR_N_FRIENDASSEM", resourceCulture);
            }
        }
        internal static string ALSTR_N_KEYFILE {
            get {
                return ResourceManager.GetString("ALSTR_N_KEYFILE", resourceCulture);
            }
        }
        internal static string ALSTR_N_KEYNAME {
            get {
                return ResourceManager.GetString("ALSTR_N_KEYNAME", resourceCulture);
            }
        }
        internal static string ALSTR_N_LOCALE {
            get {
                return ResourceManager.GetString("ALSTR_N_LOCALE", resourceCulture);
            }
        }
        internal static string ALSTR_N_OS {
            get {
                return ResourceManager.GetString("ALSTR_N_OS", resourceCulture);
            }
        }
        internal static string ALSTR_N_PROC {
            get {
                return ResourceManager.GetString("ALSTR_N_PROC", resourceCulture);
            }
        }
        internal static string ALSTR_N_PRODUCT {
            get {
                return ResourceManager.GetString("ALSTR_N_PRODUCT", resourceCulture);
            }
        }
        internal static string ALSTR_N_PRODVER {
            get {
                return ResourceManager.GetString("ALSTR_N_PRODVER", resourceCulture);
            }
        }
        internal static string ALSTR_N_SATELLITEVER {
            get {
                return ResourceManager.GetString("ALSTR_N_SATELLITEVER", resourceCulture);
            }
        }
        internal static string ALSTR_N_TITLE {
            get {
                return ResourceManager.GetString("ALSTR_N_TITLE", resourceCulture);
            }
        }
        internal static string ALSTR_N_TRADEMARK {
            get {
                return ResourceManager.GetString("ALSTR_N_TRADEMARK", resourceCulture);
            }
        }
        internal static string ALSTR_N_VERSION {
            get {
                return ResourceManager.GetString("ALSTR_N_VERSION", resourceCulture);
            }
        }
        internal static string ALSTR_NeedPrivateKey {
            get {
                return ResourceManager.GetString("ALSTR_NeedPrivateKey", resourceCulture);
            }
        }
        internal static string ALSTR_NoFileSpec {
            get {
                return ResourceManager.GetString("ALSTR_NoFileSpec", resourceCulture);
            }
        }
        internal static string ALSTR_NoInputs {
            get {
                return ResourceManager.GetString("ALSTR_NoInputs", resourceCulture);
            }
        }
        internal static string ALSTR_NoMainFound {
            get {
                return ResourceManager.GetString("ALSTR_NoMainFound", resourceCulture);
            }
        }
        internal static string ALSTR_NoMainOnDLLs {
            get {
                return ResourceManager.GetString("ALSTR_NoMainOnDLLs", resourceCulture);
            }
        }
        internal static string ALSTR_NoMemory {
            get {
                return ResourceManager.GetString("ALSTR_NoMemory", resourceCulture);
            }
        }
        internal static string ALSTR_NoOutput {
            get {
                return ResourceManager.GetString("ALSTR_NoOutput", resourceCulture);
            }
        }
        internal static string ALSTR_OpenResponseFile {
            get {
                return ResourceManager.GetString("ALSTR_OpenResponseFile", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_ARGORITHMID {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_ARGORITHMID", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_COMPANY {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_COMPANY", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_CONFIGURATION {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_CONFIGURATION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_COPYRIGHT {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_COPYRIGHT", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_CULTURE {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_CULTURE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_DESCRIPTION {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_DESCRIPTION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_EVIDENCE {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_EVIDENCE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_FILEVERSION {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_FILEVERSION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_FLAGS {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_FLAGS", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_PRODUCT {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_PRODUCT", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_PRODUCTVERSION {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_PRODUCTVERSION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_TEMPLATE {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_TEMPLATE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_TITLE {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_TITLE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_TRADEMARK {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_TRADEMARK", resourceCulture);
            }
        }
        internal static string ALSTR_OPTDSC_VERSION {
            get {
                return ResourceManager.GetString("ALSTR_OPTDSC_VERSION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTGRP_OPTIONS {
            get {
                return ResourceManager.GetString("ALSTR_OPTGRP_OPTIONS", resourceCulture);
            }
        }
        internal static string ALSTR_OPTGRP_SOURCES {
            get {
                return ResourceManager.GetString("ALSTR_OPTGRP_SOURCES", resourceCulture);
            }
        }
        internal static string ALSTR_OptionConflicts {
            get {
                return ResourceManager.GetString("ALSTR_OptionConflicts", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_ARGORITHMID {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_ARGORITHMID", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_COMPANY {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_COMPANY", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_CONFIGURATION {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_CONFIGURATION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_COPYRIGHT {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_COPYRIGHT", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_CULTURE {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_CULTURE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_DESCRIPTION {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_DESCRIPTION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_EVIDENCE {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_EVIDENCE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_FILEVERSION {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_FILEVERSION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_FLAGS {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_FLAGS", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_PRODUCT {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_PRODUCT", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_PRODUCTVERSION {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_PRODUCTVERSION", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_TEMPLATE {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_TEMPLATE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_TITLE {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_TITLE", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_TRADEMARK {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_TRADEMARK", resourceCulture);
            }
        }
        internal static string ALSTR_OPTSYN_VERSION {
            get {
                return ResourceManager.GetString("ALSTR_OPTSYN_VERSION", resourceCulture);
            }
        }
        internal static string ALSTR_OutputFileExists {
            get {
                return ResourceManager.GetString("ALSTR_OutputFileExists", resourceCulture);
            }
        }
        internal static string ALSTR_ParentNotAnAssembly {
            get {
                return ResourceManager.GetString("ALSTR_ParentNotAnAssembly", resourceCulture);
            }
        }
        internal static string ALSTR_RefHasCulture {
            get {
                return ResourceManager.GetString("ALSTR_RefHasCulture", resourceCulture);
            }
        }
        internal static string ALSTR_RefNotStrong {
            get {
                return ResourceManager.GetString("ALSTR_RefNotStrong", resourceCulture);
            }
        }
        internal static string ALSTR_REPROBINFILE {
            get {
                return ResourceManager.GetString("ALSTR_REPROBINFILE", resourceCulture);
            }
        }
        internal static string ALSTR_REPROCOMMANDLINE {
            get {
                return ResourceManager.GetString("ALSTR_REPROCOMMANDLINE", resourceCulture);
            }
        }
        internal static string ALSTR_REPROCORRECTBEHAVIOR {
            get {
                return ResourceManager.GetString("ALSTR_REPROCORRECTBEHAVIOR", resourceCulture);
            }
        }
        internal static string ALSTR_REPRODESCRIPTION {
            get {
                return ResourceManager.GetString("ALSTR_REPRODESCRIPTION", resourceCulture);
            }
        }
        internal static string ALSTR_REPRODIAGS {
            get {
                return ResourceManager.GetString("ALSTR_REPRODIAGS", resourceCulture);
            }
        }
        internal static string ALSTR_REPROLCID {
            get {
                return ResourceManager.GetString("ALSTR_REPROLCID", resourceCulture);
            }
        }
        internal static string ALSTR_REPROOS {
            get {
                return ResourceManager.GetString("ALSTR_REPROOS", resourceCulture);
            }
        }
        internal static string ALSTR_REPROSOURCEFILE {
            get {
                return ResourceManager.GetString("ALSTR_REPROSOURCEFILE", resourceCulture);
            }
        }
        internal static string ALSTR_REPROTITLE {
            get {
                return ResourceManager.GetString("ALSTR_REPROTITLE", resourceCulture);
            }
        }
        internal static string ALSTR_REPROURTVER {
            get {
                return ResourceManager.GetString("ALSTR_REPROURTVER", resourceCulture);
            }
        }
        internal static string ALSTR_REPROVER {
            get {
                return ResourceManager.GetString("ALSTR_REPROVER", resourceCulture);
            }
        }
        internal static string ALSTR_RequiredFileNotFound {
            get {
                return ResourceManager.GetString("ALSTR_RequiredFileNotFound", resourceCulture);
            }
        }
        internal static string ALSTR_SameOutAndSource {
            get {
                return ResourceManager.GetString("ALSTR_SameOutAndSource", resourceCulture);
            }
        }
        internal static string ALSTR_SwitchNeedsString {
            get {
                return ResourceManager.GetString("ALSTR_SwitchNeedsString", resourceCulture);
            }
        }
        internal static string ALSTR_TypeFwderMatchesDeclared {
            get {
                return ResourceManager.GetString("ALSTR_TypeFwderMatchesDeclared", resourceCulture);
            }
        }
        internal static string ALSTR_UnknownError {
            get {
                return ResourceManager.GetString("ALSTR_UnknownError", resourceCulture);
            }
        }
        internal static string CSCSTR_AbstractAndExtern {
            get {
                return ResourceManager.GetString("CSCSTR_AbstractAndExtern", resourceCulture);
            }
        }
        internal static string CSCSTR_AbstractAndSealed {
            get {
                return ResourceManager.GetString("CSCSTR_AbstractAndSealed", resourceCulture);
            }
        }
        internal static string CSCSTR_AbstractAttributeClass {
            get {
                return ResourceManager.GetString("CSCSTR_AbstractAttributeClass", resourceCulture);
            }
        }
        internal static string CSCSTR_AbstractBaseCall {
            get {
                return ResourceManager.GetString("CSCSTR_AbstractBaseCall", resourceCulture);
            }
        }
        internal static string CSCSTR_AbstractEventInitializer {
            get {
                return ResourceManager.GetString("CSCSTR_AbstractEventInitializer", resourceCulture);
            }
        }
    }
}
