using System.Collections.Generic;

namespace Pelnorex
{
	// desc: Provides case-insensitive dictionary.
	//		The Keys are compared ignoring case.
	// use:	For CIdentCI: type identifier in NameSpace, interfaces, EnumMembers, 
	//			class/IF/E/D/D arrays, DT FormalArguments.
	internal class CDictionaryNoCase<CDATA> : CDictionary <CDATA>
		where CDATA : class
	{
		internal CDictionaryNoCase()
		{
			// Builds the map on the ignore-case comparer, so keys that differ only in letter case
			// refer to the same entry.
			this.SetDictionary();
		}

		internal override void SetDictionary()
		{
			this.cdataDictionary = new Dictionary<string, CDATA>(new StringEqualityComparerIgnoreCase());
		}

		internal override void DuplicateDictionary(out Dictionary<string, CDATA> destDic)
		{
			// The copy gets its own ignore-case comparer, because one built without it would match
			// keys case-sensitively. The source keys are already unique ignoring case, so the copy
			// cannot throw on duplicates.
			destDic = new Dictionary<string, CDATA>(this.cdataDictionary, new StringEqualityComparerIgnoreCase());
		}
	} // class CDictionaryNoCase<CDATA>
}
