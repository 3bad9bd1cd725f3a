/*
 * Keeps items in a list that is re-sorted with the given comparer after each add or remove, and
 * treats items that compare as 0 as duplicates. Lookups scan the whole list, and PopMax takes from
 * the front, so which end counts as the maximum depends on the comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Utilities
{
    public class OrderedSet<T> : IEnumerable<T>
    {
        private readonly List<T> list = new List<T>();
        private IComparer<T> comparer;

        public OrderedSet(IComparer<T> comparer)
        {
            this.comparer = comparer;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public T this[int index]
        {
            get
            {
                return list[index];
            }
        }

        public T PopMax()
        {
            // Returns default(T) when the set is empty.
            if(list.Count > 0)
            {
                T result = list[0];
                list.RemoveAt(0);

                Sort();

                return result;
            }

            return default(T);
        }

        /// <summary>
        /// Equality here is comparer equality, not Equals, and the check scans the list linearly.
        /// </summary>
        public bool Contains(T item)
        {
            foreach(var listItem in this.list)
            {
                if(comparer.Compare(listItem, item) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public void Add(T item)
        {
            // An item equal to one already held under the comparer is ignored, and the existing
            // item stays.
            if(Contains(item))
                return;

            this.list.Add(item);

            Sort();
        }

        public void Remove(T item)
        {
            // Only the first comparer-equal item is removed; Add keeps at most one such item.
            for(int i = 0; i < this.list.Count; i++)
            {
                var listItem = this.list[i];
                if(comparer.Compare(listItem, item) == 0)
                {
                    this.list.RemoveAt(i);

                    Sort();
                    return;
                }
            }
        }

        public void Clear()
        {
            this.list.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Returns the live backing list: adding through it skips the duplicate check and the
        /// sorting.
        /// </summary>
        public List<T> GetList()
        {
            return this.list;
        }

        /// <summary>
        /// A shallow copy that the caller can change freely.
        /// </summary>
        public List<T> GetListCopy()
        {
            return new List<T>(this.list);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void Sort()
        {
            this.list.Sort(this.comparer);
        }
    }
}
