using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// Walks a list of symbols gathered by Reset. Current is null past the end.
    /// </summary>
    internal abstract class SymIterator<T> where T : SYM
    {
        private readonly List<T> items = new List<T>();
        private int index;

        internal T Current => index < items.Count ? items[index] : null;

        internal T Next()
        {
            if (index < items.Count)
            {
                ++index;
            }
            return Current;
        }

        protected T Start(IEnumerable<T> syms)
        {
            items.Clear();
            items.AddRange(syms);
            index = 0;
            return Current;
        }
    }
}
