/*
 * Holds the parameter descriptions of a property as an array.
 */
namespace Pelnorex
{
    internal class PROPINFO
    {
        internal PARAMINFO[] ParameterInfos;
    }
}
