/*
 * Builds the table that maps each ALERRID value to its diagnostic record for an AL-specific
 * subclass of the shared BCErrorInfoManager base. The constructor sets the base's Prefix and
 * InvalidErrorID. InitErrorInfoDic, which the constructor does not call, adds 72 ERRORINFO records
 * to the inherited ErrorInfoDic, one per id. Each record carries the id again, a hand-written code
 * from 1001 to 1077, a third integer and a ResNo message resource. That third integer follows the
 * id prefix: every ERR_ id passes 0, every WRN_ id passes 1, and every FTL_ id but one passes -1.
 */
namespace Pelnorex
{
	/// <summary>
	/// Closing the generic base over ALERRID means ErrorInfoDic is keyed by that enum and
	/// InvalidErrorID holds one of its values.
	/// </summary>
	internal class ALErrorInfoManager : BCErrorInfoManager<ALERRID>
	{
		/// <summary>
		/// Only the two base members are set here. The table holds none of this class's entries
		/// until InitErrorInfoDic runs.
		/// </summary>
		internal ALErrorInfoManager()
		{
			Prefix = "AL";
			// ALERRID.Invalid gets no entry in InitErrorInfoDic. It is the one enum value named in
			// this class that has no ERRORINFO record.
			InvalidErrorID = ALERRID.Invalid;
		}

		/// <summary>
		/// Entries are added in ascending code order. The first ERRORINFO argument repeats the key
		/// passed to Add, so a new entry should keep the two identical. The codes are written out
		/// by hand rather than derived from the enum's order, so a new entry needs a code picked by
		/// hand.
		/// </summary>
		internal override void InitErrorInfoDic()
		{
			// Example of the FTL_ shape: FTL_InternalError maps to code 1001, third argument -1,
			// and the ALSTR_InternalError resource.
			ErrorInfoDic.Add(ALERRID.FTL_InternalError,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_InternalError,
                    1001, -1, ResNo.ALSTR_InternalError));
			ErrorInfoDic.Add(ALERRID.FTL_NoMemory,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_NoMemory,
                    1002, -1, ResNo.ALSTR_NoMemory));
			// This is the first ERR_ entry, and it shows the 0 that all ERR_ ids pass as the third
			// argument.
			ErrorInfoDic.Add(ALERRID.ERR_MissingOptionArg,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_MissingOptionArg,
                    1003, 0, ResNo.ALSTR_MissingOptionArg));  
			ErrorInfoDic.Add(ALERRID.FTL_ComPlusInit,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_ComPlusInit,
                    1004, -1, ResNo.ALSTR_ComPlusInit));
			ErrorInfoDic.Add(ALERRID.FTL_FileTooBig,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_FileTooBig,
                    1005, -1, ResNo.ALSTR_FileTooBig));
			ErrorInfoDic.Add(ALERRID.ERR_DuplicateResponseFile,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_DuplicateResponseFile,
                    1006, 0, ResNo.ALSTR_DuplicateResponseFile));
			ErrorInfoDic.Add(ALERRID.ERR_OpenResponseFile,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_OpenResponseFile,
                    1007, 0, ResNo.ALSTR_OpenResponseFile));
			ErrorInfoDic.Add(ALERRID.ERR_NoFileSpec,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_NoFileSpec,
                    1008, 0, ResNo.ALSTR_NoFileSpec));  
			ErrorInfoDic.Add(ALERRID.ERR_CantOpenFileWrite,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantOpenFileWrite,
                    1009, 0, ResNo.ALSTR_CantOpenFileWrite));  
			ErrorInfoDic.Add(ALERRID.ERR_SwitchNeedsString,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_SwitchNeedsString,
                    1010, 0, ResNo.ALSTR_SwitchNeedsString));  
			ErrorInfoDic.Add(ALERRID.ERR_CantOpenBinaryAsText, 
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantOpenBinaryAsText,
                    1011, 0, ResNo.ALSTR_CantOpenBinaryAsText));
			ErrorInfoDic.Add(ALERRID.ERR_BadOptionValue,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_BadOptionValue,
                    1012, 0, ResNo.ALSTR_BadOptionValue));
			ErrorInfoDic.Add(ALERRID.ERR_BadSwitch,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_BadSwitch,
                    1013, 0, ResNo.ALSTR_BadSwitch));  
			ErrorInfoDic.Add(ALERRID.FTL_InitError,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_InitError,
                    1014, -1, ResNo.ALSTR_InitError));
			// Codes are not contiguous. 1015 is skipped here, and 1024, 1038, 1064 and 1071 are
			// skipped further down, which is why 72 entries span a range of 77 codes.
			ErrorInfoDic.Add(ALERRID.ERR_NoInputs,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_NoInputs,
                    1016, 0, ResNo.ALSTR_NoInputs));
			ErrorInfoDic.Add(ALERRID.ERR_NoOutput,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_NoOutput,
                    1017, 0, ResNo.ALSTR_NoOutput));
			ErrorInfoDic.Add(ALERRID.FTL_RequiredFileNotFound,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_RequiredFileNotFound,
                    1018, -1, ResNo.ALSTR_RequiredFileNotFound));
			ErrorInfoDic.Add(ALERRID.ERR_MetaDataError, 
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_MetaDataError,
                    1019, 0, ResNo.ALSTR_MetaDataError));
			// This is the first WRN_ entry, and it shows the 1 that every WRN_ id in the table
			// passes as the third argument.
			ErrorInfoDic.Add(ALERRID.WRN_IgnoringAssembly,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_IgnoringAssembly,
                    1020, 1, ResNo.ALSTR_IgnoringAssembly));  
			ErrorInfoDic.Add(ALERRID.WRN_OptionConflicts,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_OptionConflicts,
                    1021, 1, ResNo.ALSTR_OptionConflicts));  
			ErrorInfoDic.Add(ALERRID.ERR_CantReadResource, 
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantReadResource,
                    1022, 0, ResNo.ALSTR_CantReadResource));  
			ErrorInfoDic.Add(ALERRID.ERR_CantEmbedResource,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantEmbedResource,
                    1023, 0, ResNo.ALSTR_CantEmbedResource));  
			ErrorInfoDic.Add(ALERRID.ERR_InvalidFileDefInComType,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_InvalidFileDefInComType,
                    1025, 0, ResNo.ALSTR_InvalidFileDefInComType));  
			// The message text comes from the ResNo argument, not from the id's name. This entry,
			// code 1026, uses ALSTR_InvalidVersionString, while the InvalidVersionString ids at
			// 1053 and 1054 use ALSTR_InvalidVersionFormat.
			ErrorInfoDic.Add(ALERRID.ERR_InvalidVersionFormat,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_InvalidVersionFormat,
                    1026, 0, ResNo.ALSTR_InvalidVersionString));  
			ErrorInfoDic.Add(ALERRID.ERR_InvalidOSString,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_InvalidOSString,
                    1027, 0, ResNo.ALSTR_InvalidOSString));  
			ErrorInfoDic.Add(ALERRID.ERR_NeedPrivateKey,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_NeedPrivateKey,
                    1028, 0, ResNo.ALSTR_NeedPrivateKey));  
			ErrorInfoDic.Add(ALERRID.ERR_CryptoNoKeyContainer,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CryptoNoKeyContainer,
                    1029, 0, ResNo.ALSTR_CryptoNoKeyContainer));  
			ErrorInfoDic.Add(ALERRID.ERR_CryptoFailed,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CryptoFailed,
                    1030, 0, ResNo.ALSTR_CryptoFailed));  
			ErrorInfoDic.Add(ALERRID.ERR_CantReadIcon,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantReadIcon,
                    1031, 0, ResNo.ALSTR_CantReadIcon));  
			ErrorInfoDic.Add(ALERRID.ERR_AutoResGen,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_AutoResGen,
                    1032, 0, ResNo.ALSTR_AutoResGen));  
			ErrorInfoDic.Add(ALERRID.ERR_DuplicateCA,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_DuplicateCA,
                    1033, 0, ResNo.ALSTR_DuplicateCA));  
			ErrorInfoDic.Add(ALERRID.ERR_CantRenameAssembly,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantRenameAssembly,
                    1034, 0, ResNo.ALSTR_CantRenameAssembly));  
			// ResNo names need not match the id's spelling: ERR_NoMainOnDlls reads
			// ALSTR_NoMainOnDLLs. When tracing a message, search by the ResNo value itself.
			ErrorInfoDic.Add(ALERRID.ERR_NoMainOnDlls,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_NoMainOnDlls,
                    1035, 0, ResNo.ALSTR_NoMainOnDLLs));  
			ErrorInfoDic.Add(ALERRID.ERR_AppNeedsMain,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_AppNeedsMain,
                    1036, 0, ResNo.ALSTR_AppNeedsMain));  
			ErrorInfoDic.Add(ALERRID.ERR_NoMainFound,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_NoMainFound,
                    1037, 0, ResNo.ALSTR_NoMainFound));  
			ErrorInfoDic.Add(ALERRID.FTL_FusionInit, 
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_FusionInit,
                    1039, -1, ResNo.ALSTR_FusionInit));  
			ErrorInfoDic.Add(ALERRID.ERR_FusionInstallFailed,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_FusionInstallFailed,
                    1040, 0, ResNo.ALSTR_FusionInstallFailed));  
			ErrorInfoDic.Add(ALERRID.ERR_BadMainFound,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_BadMainFound,
                    1041, 0, ResNo.ALSTR_BadMainFound));  
			ErrorInfoDic.Add(ALERRID.ERR_CantAddExes,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantAddExes,
                    1042, 0, ResNo.ALSTR_CantAddExes));  
			ErrorInfoDic.Add(ALERRID.ERR_SameOutAndSource,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_SameOutAndSource,
                    1043, 0, ResNo.ALSTR_SameOutAndSource));  
			ErrorInfoDic.Add(ALERRID.ERR_CryptoFileFailed,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CryptoFileFailed,
                    1044, 0, ResNo.ALSTR_CryptoFileFailed));  
			ErrorInfoDic.Add(ALERRID.ERR_FileNameTooLong,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_FileNameTooLong,
                    1045, 0, ResNo.ALSTR_FileNameTooLong));  
			ErrorInfoDic.Add(ALERRID.ERR_DupResourceIdent,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_DupResourceIdent,
                    1046, 0, ResNo.ALSTR_DupResourceIdent));  
			ErrorInfoDic.Add(ALERRID.ERR_ModuleImportError,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_ModuleImportError,
                    1047, 0, ResNo.ALSTR_ModuleImportError));  
			ErrorInfoDic.Add(ALERRID.ERR_AssemblyModuleImportError,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_AssemblyModuleImportError,
                    1048, 0, ResNo.ALSTR_AssemblyModuleImportError));  
			ErrorInfoDic.Add(ALERRID.WRN_InvalidTime,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_InvalidTime,
                    1049, 1, ResNo.ALSTR_InvalidTime));  
			ErrorInfoDic.Add(ALERRID.WRN_FeatureDeprecated,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_FeatureDeprecated,
                    1050, 1, ResNo.ALSTR_FeatureDeprecated));  
			ErrorInfoDic.Add(ALERRID.ERR_EmitCAFailed,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_EmitCAFailed,
                    1051, 0, ResNo.ALSTR_EmitCAFailed));  
			ErrorInfoDic.Add(ALERRID.ERR_ParentNotAnAssembly,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_ParentNotAnAssembly,
                    1052, 0, ResNo.ALSTR_ParentNotAnAssembly));  
			// Code 1053 uses the same message resource as 1054 below. The same text is
			// shown once as a warning and once as an error. Editing that resource changes both
			// diagnostics.
			ErrorInfoDic.Add(ALERRID.WRN_InvalidVersionString,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_InvalidVersionString,
                    1053, 1, ResNo.ALSTR_InvalidVersionFormat));  
			ErrorInfoDic.Add(ALERRID.ERR_InvalidVersionString,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_InvalidVersionString,
                    1054, 0, ResNo.ALSTR_InvalidVersionFormat));  
			ErrorInfoDic.Add(ALERRID.ERR_RefNotStrong,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_RefNotStrong,
                    1055, 0, ResNo.ALSTR_RefNotStrong));  
			ErrorInfoDic.Add(ALERRID.WRN_RefHasCulture,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_RefHasCulture,
                    1056, 1, ResNo.ALSTR_RefHasCulture));  
			ErrorInfoDic.Add(ALERRID.ERR_ExeHasCulture,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_ExeHasCulture,
                    1057, 0, ResNo.ALSTR_ExeHasCulture));  
			ErrorInfoDic.Add(ALERRID.ERR_CantAddAssembly,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CantAddAssembly,
                    1058, 0, ResNo.ALSTR_CantAddAssembly));  
			ErrorInfoDic.Add(ALERRID.ERR_UnknownError,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_UnknownError,
                    1059, 0, ResNo.ALSTR_UnknownError));  
			ErrorInfoDic.Add(ALERRID.ERR_CryptoHashFailed,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_CryptoHashFailed,
                    1060, 0, ResNo.ALSTR_CryptoHashFailed));  
			// Only the line layout differs here, with code 1061 on the id's line. The argument
			// order is the same as in every other entry.
			ErrorInfoDic.Add(ALERRID.ERR_BadOptionValueHR,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_BadOptionValueHR, 1061,
                    0, ResNo.ALSTR_BadOptionValueHR));  
			// WRN_IgnoringDuplicateSource at 1062 passes 1, the same as the other WRN_ entries.
			ErrorInfoDic.Add(ALERRID.WRN_IgnoringDuplicateSource,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_IgnoringDuplicateSource,
                    1062, 1, ResNo.ALSTR_IgnoringDuplicateSource));  
			ErrorInfoDic.Add(ALERRID.ERR_DuplicateExportedType,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_DuplicateExportedType,
                    1063, 0, ResNo.ALSTR_DuplicateExportedType));  
			// This is the only FTL_ id in the table whose third argument is 0 rather than -1. On
			// that value, code 1065 groups with the ERR_ entries, while FTL_OutputFileExists at
			// 1069 goes back to -1.
			ErrorInfoDic.Add(ALERRID.FTL_InputFileNameTooLong,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_InputFileNameTooLong,
                    1065, 0, ResNo.ALSTR_InputFileNameTooLong));  
			ErrorInfoDic.Add(ALERRID.ERR_IllegalOptionChar,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_IllegalOptionChar,
                    1066, 0, ResNo.ALSTR_IllegalOptionChar));  
			ErrorInfoDic.Add(ALERRID.ERR_BinaryFile,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_BinaryFile,
                    1067, 0, ResNo.ALSTR_BinaryFile));
			ErrorInfoDic.Add(ALERRID.ERR_DuplicateModule,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_DuplicateModule,
                    1068, 0, ResNo.ALSTR_DuplicateModule));
			ErrorInfoDic.Add(ALERRID.FTL_OutputFileExists, 
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.FTL_OutputFileExists,
                    1069, -1, ResNo.ALSTR_OutputFileExists));  
			// A resource name can carry a suffix the id lacks. Here ERR_AgnosticToMachine reads
			// ALSTR_AgnosticToMachineModule.
			ErrorInfoDic.Add(ALERRID.ERR_AgnosticToMachine,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_AgnosticToMachine,
                    1070, 0, ResNo.ALSTR_AgnosticToMachineModule));  
			// ConflictingMachine exists both as an ERR_ id (1072, third argument 0) and as a WRN_
			// id (1073, third argument 1). Unlike 1053 and 1054, the two take different resources,
			// the Module text and the Assembly text, so each message can be edited without
			// touching the other.
			ErrorInfoDic.Add(ALERRID.ERR_ConflictingMachine,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_ConflictingMachine,
                    1072, 0, ResNo.ALSTR_ConflictingMachineModule));  
			ErrorInfoDic.Add(ALERRID.WRN_ConflictingMachine,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_ConflictingMachine,
                    1073, 1, ResNo.ALSTR_ConflictingMachineAssembly));  
			ErrorInfoDic.Add(ALERRID.ERR_ModuleNameDifferent,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_ModuleNameDifferent,
                    1074, 0, ResNo.ALSTR_ModuleNameDifferent));  
			ErrorInfoDic.Add(ALERRID.WRN_DelaySignWithNoKey,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.WRN_DelaySignWithNoKey,
                    1075, 1, ResNo.ALSTR_DelaySignWithNoKey));  
			ErrorInfoDic.Add(ALERRID.ERR_DuplicateTypeForwarders,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_DuplicateTypeForwarders,
                    1076, 0, ResNo.ALSTR_DuplicateTypeForwarders));  
			// This is the last and highest code, 1077. A new entry appended after it keeps the
			// ascending order only with 1078 or above.
			ErrorInfoDic.Add(ALERRID.ERR_TypeFwderMatchesDeclared,
                new BCErrorInfoManager<ALERRID>.ERRORINFO(ALERRID.ERR_TypeFwderMatchesDeclared,
                    1077, 0, ResNo.ALSTR_TypeFwderMatchesDeclared));
		}
	}
}
