/*
 * Holds an ordered list of type symbols with value-style equality and a cached hash. The indexer
 * and ItemAsTYVARSYM return null outside the range and ignore writes outside it, while Count, Find
 * and the range helpers assume the list exists. Equals first checks reference identity and
 * TypeArrayID, then compares the elements in order. The hash is an XOR of the element hashes,
 * cached on first use. The copy and sub-array helpers turn range errors into a false result or an
 * untouched destination rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Pelnorex
{
    internal class TypeArray
    {
        private List<TYPESYM> items;
        /// <summary>
        /// A value of -1 means not yet computed. Nothing resets it when items change, so a hash
        /// taken before an Add or Clear stays in place.
        /// </summary>
        private int hashCode = -1;
        /// <summary>
        /// Taken from CObjectID for each new instance. Equals treats two arrays with the same id as
        /// equal.
        /// </summary>
        internal readonly int TypeArrayID = CObjectID.GenerateID();
        internal AggStateEnum AggState;
        internal bool HasErrors;
        internal bool Unresolved;

        internal TYPESYM this[int index]
        {
            get => this.items != null && index >= 0 && index < this.items.Count ? this.items[index] : default(TYPESYM);
            set
            {
                if (this.items != null && index >= 0 && index < this.items.Count)
                    this.items[index] = value;
            }
        }

        /// <summary>
        /// A null array counts as size 0.
        /// </summary>
        internal static int Size(TypeArray ta) => ta == null ? 0 : ta.Count;

        /// <summary>
        /// Exposes the live list, so changes made through it skip the null filtering in Add.
        /// </summary>
        internal List<TYPESYM> List => this.items;

        internal int Count => this.items.Count;

        internal TypeArray()
        {
            this.items = new List<TYPESYM>();
        }

        /// <summary>
        /// Fills the list with nulls, so TypeArray(3) has Count 3 with every slot null. A capacity
        /// of 0 gives an empty list, and a negative one makes the List constructor throw.
        /// </summary>
        internal TypeArray(int capacity)
        {
            this.items = new List<TYPESYM>(capacity);
            if (capacity > 0)
            {
                do
                {
                    this.items.Add(default(TYPESYM));
                }
                while ((--capacity) > 0);
            }
        }

        internal TypeArray(List<TYPESYM> syms)
        {
            // Keeps the caller's list itself, so the caller's later changes show through. A null
            // list leaves Count and Clear unusable.
            this.items = syms;
        }

        internal TypeArray(TYPESYM[] syms)
        {
            if (syms != null)
                this.items = new List<TYPESYM>(syms);
            else
                this.items = new List<TYPESYM>();
        }

        internal void Init() => this.Clear();

        internal void Clear() => this.items.Clear();

        internal void Add(TYPESYM sym)
        {
            // Null symbols are dropped here, although the indexer setter can still store a null.
            if (sym == null)
                return;
            this.items.Add(sym);
        }

        internal void Add(TypeArray typeArray)
        {
            if (typeArray == null || typeArray.items == null)
                return;
            this.items.AddRange(typeArray.items);
        }

        internal void Add(IEnumerable<TYPESYM> syms)
        {
            if (syms == null)
                return;
            this.items.AddRange(syms);
        }

        internal void Add(TYPESYM[] syms)
        {
            if (syms == null)
                return;
            this.items.AddRange(syms);
        }

        internal TYVARSYM ItemAsTYVARSYM(int i) => this.items != null && i >= 0 && i < this.items.Count ? this.items[i] as TYVARSYM : null;

        internal void CopyItems(int i, int c, List<TYPESYM> dest)
        {
            try
            {
                // An invalid range makes GetRange throw an ArgumentException or a subclass of it,
                // which is caught, so dest is left unchanged.
                dest.AddRange(new List<TYPESYM>(this.items.GetRange(i, c)));
            }
            catch (ArgumentException)
            {
            }
        }

        internal void CopyItems(int i, int c, TYPESYM[] dest)
        {
            // Nothing is copied if i is out of range or dest is shorter than c. Otherwise c is cut
            // to what remains. For example, with Count 5, i 3, c 4 and dest length 4, c becomes 2
            // and items 3 and 4 go into dest[0] and dest[1].
            if (i < 0 || i >= this.items.Count || dest.Length < c)
                return;
            if (i + c > this.items.Count)
                c = this.items.Count - i;
            try
            {
                for (int index = 0; index < c; ++index)
                    dest[index] = this.items[i + index];
            }
            catch (ArgumentException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
        }

        internal static bool EqualRange(
      TypeArray typeArray1,
      int i1,
      TypeArray typeArray2,
      int i2,
      int c)
        {
            // For example, comparing 2 items from index 1 of [A,B,C] with index 0 of [B,C] gives
            // true. A range running past either end gives false.
            int end = i1 + c;
            if (end > typeArray1.items.Count || i2 + c > typeArray2.items.Count)
                return false;
            while (i1 < end)
            {
                if (typeArray2.items[i2] != typeArray1.items[i1])
                    return false;
                ++i1;
                ++i2;
            }
            return true;
        }

        [Conditional("DEBUG")]
        internal void AssertValid()
        {
        }

        /// <summary>
        /// Returns the index of the first element equal to type under ==, or -1.
        /// </summary>
        internal int Find(TYPESYM type)
        {
            for (int index = 0; index < this.items.Count; ++index)
            {
                if (type == this.items[index])
                    return index;
            }
            return -1;
        }

        internal bool Contains(TYPESYM type) => this.Find(type) >= 0;

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            TypeArray typeArray = obj as TypeArray;
            // Only an array built from a null list has null items, and it equals nothing but
            // itself.
            if (typeArray == null || this.items == null || typeArray.items == null)
                return false;
            if (this.TypeArrayID == typeArray.TypeArrayID)
                return true;
            // Different instances with different ids still compare equal when they have the same
            // length and equal elements in order.
            int count = this.items.Count;
            if (count != typeArray.items.Count)
                return false;
            for (int index = 0; index < count; ++index)
            {
                if (this.items[index] != typeArray.items[index])
                    return false;
            }
            return true;
        }

        public override int GetHashCode() => this.hashCode < 0 ? this.CalcHashCode() : this.hashCode;

        internal int CalcHashCode()
        {
            // XOR ignores order, so [A,B] and [B,A] hash alike while Equals still tells them
            // apart. Null elements add nothing.
            int hash = 0;
            if (this.items != null)
            {
                foreach (TYPESYM sym in this.items)
                {
                    if (sym != null)
                        hash ^= sym.GetHashCode();
                }
                // Clearing the sign bit keeps a computed hash non-negative, so GetHashCode never
                // mistakes it for "not computed". With no list, the stored value is returned as it
                // is.
                this.hashCode = hash & int.MaxValue;
            }
            return this.hashCode;
        }

        internal bool GetSubArray(int start, int count, out TypeArray symArray, COMPILER comp)
        {
            try
            {
                // GetRange copies the slice. When comp is given, the result is replaced by
                // whatever comp.MainSymbolManager.AllocParams returns for it.
                symArray = new TypeArray(this.items.GetRange(start, count));
                if (comp != null)
                    symArray = comp.MainSymbolManager.AllocParams(symArray);
                return true;
            }
            catch (ArgumentException)
            {
            }
            symArray = null;
            return false;
        }

        internal bool GetSubArray(int start, int count, out TYPESYM[] symArray)
        {
            symArray = null;
            // The range is checked up front rather than caught. A count of 0 at a valid start
            // yields an empty array and true.
            if (start < 0 || count < 0 || start + count > this.items.Count)
                return false;
            symArray = new TYPESYM[count];
            if (count > 0)
            {
                for (int index = 0; index < count; ++index)
                    symArray[index] = this.items[start + index];
            }
            return true;
        }
    }
}
