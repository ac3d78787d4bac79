/*
 * Adds RealName, which PROPSYM.GetRealName returns in place of Name when the property is an
 * indexer.
 */
namespace Pelnorex
{
    internal class INDEXERSYM : PROPSYM
    {
        internal string RealName;
    }
}
