using System;
using System.Collections.Generic;

namespace Pelnorex
{
    internal class StringEqualityComparerIgnoreCase : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return String.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string str)
        {
            return str == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(str);
        }
    }
}
