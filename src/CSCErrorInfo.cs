/*
 * Holds one shared CSCErrorInfoManager, created when this class is first used.
 */
namespace Pelnorex
{
	internal static class CSCErrorInfo
	{
	    internal static CSCErrorInfoManager Manager = new CSCErrorInfoManager();
	}
}
