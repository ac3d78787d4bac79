namespace uncs.Properties {
    internal partial class Resources {
        
        internal static string CSCSTR_OPTDSC_LINK {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_LINK", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_LINKRESOURCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_LINKRESOURCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_MAIN {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_MAIN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_MODULEASSEMBLYNAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_MODULEASSEMBLYNAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_MODULENAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_MODULENAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_NOCONFIG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_NOCONFIG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_NOLOGO {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_NOLOGO", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_NOSTDLIB {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_NOSTDLIB", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_NOWARNLIST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_NOWARNLIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_NOWIN32MANIFEST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_NOWIN32MANIFEST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_OPTIMIZATIONS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_OPTIMIZATIONS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_OUTPUTFILENAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_OUTPUTFILENAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_PARALLEL {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_PARALLEL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_PDBFILENAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_PDBFILENAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_PLATFORM {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_PLATFORM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_PREFERREDUILANG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_PREFERREDUILANG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_RECURSE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_RECURSE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_REFERENCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_REFERENCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_RESPONSEFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_RESPONSEFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_RULESET {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_RULESET", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_SUBSYSTEMVERSION {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_SUBSYSTEMVERSION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_TARGET {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_TARGET", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_TARGET_DLL {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_TARGET_DLL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_TARGET_EXE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_TARGET_EXE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_TARGET_MODULE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_TARGET_MODULE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_TARGET_WINEXE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_TARGET_WINEXE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_UNSAFE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_UNSAFE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_UTF8OUTPUT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_UTF8OUTPUT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_WARNASERRORLIST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_WARNASERRORLIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_WARNINGLEVEL {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_WARNINGLEVEL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_WARNINGSAREERRORS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_WARNINGSAREERRORS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_WIN32ICON {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_WIN32ICON", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_WIN32MANIFEST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_WIN32MANIFEST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_WIN32RESOURCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_WIN32RESOURCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTDSC_XML_DOCFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTDSC_XML_DOCFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OpTFRetType {
            get {
                return ResourceManager.GetString("CSCSTR_OpTFRetType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_ADVANCED {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_ADVANCED", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_ASSEMBLIES {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_ASSEMBLIES", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_CODEGENERATION {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_CODEGENERATION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_DEBUGGING {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_DEBUGGING", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_ERRORS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_ERRORS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_HELP {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_HELP", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_INPUT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_INPUT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_LANGUAGE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_LANGUAGE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_MISC {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_MISC", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_OBSOLETE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_OBSOLETE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_OPTIMIZATION {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_OPTIMIZATION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_OUTPUT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_OUTPUT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_PROPRCESSOR {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_PROPRCESSOR", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTGRP_RESOURCES {
            get {
                return ResourceManager.GetString("CSCSTR_OPTGRP_RESOURCES", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_ADDITIONALFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_ADDITIONALFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_ADDMODULE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_ADDMODULE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_ANALYZER {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_ANALYZER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_APPCONFIG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_APPCONFIG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_BASEADDRESS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_BASEADDRESS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_BUGREPORT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_BUGREPORT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_CHECKED {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_CHECKED", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_CHECKSUMALGORITHM {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_CHECKSUMALGORITHM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_CODEPAGE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_CODEPAGE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_DEBUG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_DEBUG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_DEBUGTYPE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_DEBUGTYPE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_DEFINECCSYMBOLS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_DEFINECCSYMBOLS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_DELAYSIGN {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_DELAYSIGN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_EMBEDRESOURCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_EMBEDRESOURCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_ERRORREPORT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_ERRORREPORT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_FILEALIGN {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_FILEALIGN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_FULLPATHS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_FULLPATHS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_HELP {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_HELP", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_HIGHENTROPYVA {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_HIGHENTROPYVA", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_KEYCONTAINER {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_KEYCONTAINER", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_KEYFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_KEYFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_LANGVERSION {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_LANGVERSION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_LIBPATH {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_LIBPATH", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_LINK {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_LINK", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_LINKRESOURCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_LINKRESOURCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_MAIN {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_MAIN", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_MODULEASSEMBLYNAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_MODULEASSEMBLYNAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_MODULENAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_MODULENAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_NOCONFIG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_NOCONFIG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_NOLOGO {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_NOLOGO", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_NOSTDLIB {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_NOSTDLIB", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_NOWARNLIST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_NOWARNLIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_NOWIN32MANIFEST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_NOWIN32MANIFEST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_OPTIMIZE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_OPTIMIZE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_OUTPUTFILENAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_OUTPUTFILENAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_PARALLEL {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_PARALLEL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_PDBFILENAME {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_PDBFILENAME", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_PLATFORM {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_PLATFORM", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_PREFERREDUILANG {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_PREFERREDUILANG", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_RECURSE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_RECURSE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_REFERENCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_REFERENCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_RESPONSEFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_RESPONSEFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_RULESET {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_RULESET", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_SUBSYSTEMVERSION {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_SUBSYSTEMVERSION", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_TARGET {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_TARGET", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_UNSAFE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_UNSAFE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_UTF8OUTPUT {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_UTF8OUTPUT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_WARNASERRORLIST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_WARNASERRORLIST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_WARNINGLEVEL {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_WARNINGLEVEL", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_WARNINGSASERRORS {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_WARNINGSASERRORS", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_WIN32ICON {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_WIN32ICON", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_WIN32MANIFEST {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_WIN32MANIFEST", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_WIN32RESOURCE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_WIN32RESOURCE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OPTSYN_XMLDOCFILE {
            get {
                return ResourceManager.GetString("CSCSTR_OPTSYN_XMLDOCFILE", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OutAttrOnRefParam {
            get {
                return ResourceManager.GetString("CSCSTR_OutAttrOnRefParam", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OutputFileExists {
            get {
                return ResourceManager.GetString("CSCSTR_OutputFileExists", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OutputFileNameTooLong {
            get {
                return ResourceManager.GetString("CSCSTR_OutputFileNameTooLong", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OutputNeedsInput {
            get {
                return ResourceManager.GetString("CSCSTR_OutputNeedsInput", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OutputNeedsName {
            get {
                return ResourceManager.GetString("CSCSTR_OutputNeedsName", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OutputWriteFailed {
            get {
                return ResourceManager.GetString("CSCSTR_OutputWriteFailed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OverloadRefOut {
            get {
                return ResourceManager.GetString("CSCSTR_OverloadRefOut", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OverrideFinalizeDeprecated {
            get {
                return ResourceManager.GetString("CSCSTR_OverrideFinalizeDeprecated", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OverrideNotExpected {
            get {
                return ResourceManager.GetString("CSCSTR_OverrideNotExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OverrideNotNew {
            get {
                return ResourceManager.GetString("CSCSTR_OverrideNotNew", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OverrideWithConstraints {
            get {
                return ResourceManager.GetString("CSCSTR_OverrideWithConstraints", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OvlBinaryOperatorExpected {
            get {
                return ResourceManager.GetString("CSCSTR_OvlBinaryOperatorExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OvlOperatorExpected {
            get {
                return ResourceManager.GetString("CSCSTR_OvlOperatorExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_OvlUnaryOperatorExpected {
            get {
                return ResourceManager.GetString("CSCSTR_OvlUnaryOperatorExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ParameterIsStaticClass {
            get {
                return ResourceManager.GetString("CSCSTR_ParameterIsStaticClass", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ParamsCantBeRefOut {
            get {
                return ResourceManager.GetString("CSCSTR_ParamsCantBeRefOut", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ParamsLast {
            get {
                return ResourceManager.GetString("CSCSTR_ParamsLast", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ParamsMustBeArray {
            get {
                return ResourceManager.GetString("CSCSTR_ParamsMustBeArray", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ParamUnassigned {
            get {
                return ResourceManager.GetString("CSCSTR_ParamUnassigned", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PARENT {
            get {
                return ResourceManager.GetString("CSCSTR_PARENT", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialMethodHasOutParameter {
            get {
                return ResourceManager.GetString("CSCSTR_PartialMethodHasOutParameter", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialMisplaced {
            get {
                return ResourceManager.GetString("CSCSTR_PartialMisplaced", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialModifierConflict {
            get {
                return ResourceManager.GetString("CSCSTR_PartialModifierConflict", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialMultipleBases {
            get {
                return ResourceManager.GetString("CSCSTR_PartialMultipleBases", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialTypeKindConflict {
            get {
                return ResourceManager.GetString("CSCSTR_PartialTypeKindConflict", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialWrongConstraints {
            get {
                return ResourceManager.GetString("CSCSTR_PartialWrongConstraints", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PartialWrongTypeParams {
            get {
                return ResourceManager.GetString("CSCSTR_PartialWrongTypeParams", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PatternBadSignature {
            get {
                return ResourceManager.GetString("CSCSTR_PatternBadSignature", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PatternIsAmbiguous {
            get {
                return ResourceManager.GetString("CSCSTR_PatternIsAmbiguous", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PatternStaticOrInaccessible {
            get {
                return ResourceManager.GetString("CSCSTR_PatternStaticOrInaccessible", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PointerInAsOrIs {
            get {
                return ResourceManager.GetString("CSCSTR_PointerInAsOrIs", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PossibleBadNegCast {
            get {
                return ResourceManager.GetString("CSCSTR_PossibleBadNegCast", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PossibleMistakenNullStatement {
            get {
                return ResourceManager.GetString("CSCSTR_PossibleMistakenNullStatement", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PPDefFollowsToken {
            get {
                return ResourceManager.GetString("CSCSTR_PPDefFollowsToken", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PPDirectiveExpected {
            get {
                return ResourceManager.GetString("CSCSTR_PPDirectiveExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PredefinedTypeBadType {
            get {
                return ResourceManager.GetString("CSCSTR_PredefinedTypeBadType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PredefinedTypeNotFound {
            get {
                return ResourceManager.GetString("CSCSTR_PredefinedTypeNotFound", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PrivateAbstractAccessor {
            get {
                return ResourceManager.GetString("CSCSTR_PrivateAbstractAccessor", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PropertyAccessModInInterface {
            get {
                return ResourceManager.GetString("CSCSTR_PropertyAccessModInInterface", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PropertyAccessorHasNoBody {
            get {
                return ResourceManager.GetString("CSCSTR_PropertyAccessorHasNoBody", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PropertyCantHaveVoidType {
            get {
                return ResourceManager.GetString("CSCSTR_PropertyCantHaveVoidType", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PropertyLacksGet {
            get {
                return ResourceManager.GetString("CSCSTR_PropertyLacksGet", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PropertyWithNoAccessors {
            get {
                return ResourceManager.GetString("CSCSTR_PropertyWithNoAccessors", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ProtectedInSealed {
            get {
                return ResourceManager.GetString("CSCSTR_ProtectedInSealed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ProtectedInStatic {
            get {
                return ResourceManager.GetString("CSCSTR_ProtectedInStatic", resourceCulture);
            }
        }
        
        internal static string CSCSTR_ProtectedInStruct {
            get {
                return ResourceManager.GetString("CSCSTR_ProtectedInStruct", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PtrExpected {
            get {
                return ResourceManager.GetString("CSCSTR_PtrExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_PtrIndexSingle {
            get {
                return ResourceManager.GetString("CSCSTR_PtrIndexSingle", resourceCulture);
            }
        }
        
        internal static string CSCSTR_QueryBodyHasNoSelectOrGroup {
            get {
                return ResourceManager.GetString("CSCSTR_QueryBodyHasNoSelectOrGroup", resourceCulture);
            }
        }
        
        internal static string CSCSTR_QueryPatternNotImplemented {
            get {
                return ResourceManager.GetString("CSCSTR_QueryPatternNotImplemented", resourceCulture);
            }
        }
        
        internal static string CSCSTR_QueryTypeInferenceFailed {
            get {
                return ResourceManager.GetString("CSCSTR_QueryTypeInferenceFailed", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RbraceExpected {
            get {
                return ResourceManager.GetString("CSCSTR_RbraceExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RecursiveConstructorCall {
            get {
                return ResourceManager.GetString("CSCSTR_RecursiveConstructorCall", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefConstraintNotSatisfied {
            get {
                return ResourceManager.GetString("CSCSTR_RefConstraintNotSatisfied", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefLvalueExpected {
            get {
                return ResourceManager.GetString("CSCSTR_RefLvalueExpected", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefProperty {
            get {
                return ResourceManager.GetString("CSCSTR_RefProperty", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonly {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonly", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonly2 {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonly2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonlyLocal {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonlyLocal", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonlyLocal2 {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonlyLocal2", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonlyLocal2Cause {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonlyLocal2Cause", resourceCulture);
            }
        }
        
        internal static string CSCSTR_RefReadonlyLocalCause {
            get {
                return ResourceManager.GetString("CSCSTR_RefReadonlyLocalCause", resourceCulture);
            }
        }
    }
}
