using System.Collections.Generic;

namespace Pelnorex
{
    /// <summary>
    /// A dictionary keyed by string; the comparison of keys is chosen by SetDictionary.
    /// </summary>
    internal class CDictionary<CDATA> where CDATA : class
    {
        protected Dictionary<string, CDATA> cdataDictionary;

        internal CDictionary()
        {
            SetDictionary();
        }

        internal virtual void SetDictionary()
        {
            this.cdataDictionary = new Dictionary<string, CDATA>();
        }

        internal virtual void DuplicateDictionary(out Dictionary<string, CDATA> destDic)
        {
            destDic = new Dictionary<string, CDATA>(this.cdataDictionary);
        }

        internal Dictionary<string, CDATA> Dictionary
        {
            get { return this.cdataDictionary; }
        }

        internal int Count
        {
            get { return this.cdataDictionary.Count; }
        }

        /// <summary>
        /// Returns false and leaves the entry as it is when the key is already there.
        /// </summary>
        internal bool Add(string key, CDATA data)
        {
            if (key == null || this.cdataDictionary.ContainsKey(key))
            {
                return false;
            }
            this.cdataDictionary.Add(key, data);
            return true;
        }

        internal bool Contains(string key)
        {
            return key != null && this.cdataDictionary.ContainsKey(key);
        }

        internal bool TryGetValue(string key, out CDATA data)
        {
            data = null;
            return key != null && this.cdataDictionary.TryGetValue(key, out data);
        }

        /// <summary>
        /// Adds every entry of src whose key is not here yet.
        /// </summary>
        internal void CopyContentsFrom(CDictionary<CDATA> src)
        {
            foreach (KeyValuePair<string, CDATA> pair in src.cdataDictionary)
            {
                Add(pair.Key, pair.Value);
            }
        }

        internal void Clear()
        {
            this.cdataDictionary.Clear();
        }
    }
}
