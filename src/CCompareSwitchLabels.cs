/*
 * Adapts FUNCBREC.CompareSwitchLabels to IComparer so switch labels can be sorted by standard
 * sorts.
 */
using System.Collections.Generic;

namespace Pelnorex
{
    internal class CCompareSwitchLabels : IComparer<EXPRSWITCHLABEL>
    {
        public int Compare(EXPRSWITCHLABEL e1, EXPRSWITCHLABEL e2)
        {
            return FUNCBREC.CompareSwitchLabels(e1, e2);
        }
    }
}
