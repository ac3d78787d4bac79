namespace Pelnorex
{
	// desc: Provides case-sensitive dictionary. 
	//		The keys are saved in identifier dictionary as they appear in source code,
	//		with exact case.
	// use:	for identifiers
	internal class CIdentDictionary : CDictionary<string>
	{
		/// <summary>
		/// Nothing here overrides SetDictionary, so keys are compared however the base class sets
		/// up.
		/// </summary>
		public CIdentDictionary()
		{
		}
	}
}
