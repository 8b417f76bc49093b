// Stand-in for the outside library C5 (C5.SortedArray): a sorted set kept in an array, no two items comparing equal.
using System;
using System.Collections.Generic;

namespace C5
{
    public class SortedArray<T>
    {
        private readonly IComparer<T> comparer;
        private readonly List<T> items;

        public SortedArray(int capacity, IComparer<T> comparer)
        {
            this.comparer = comparer ?? Comparer<T>.Default;
            items = new List<T>(Math.Max(capacity, 0));
        }

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                return items[index];
            }
        }

        // Like a set: an item that compares equal to one already held is not added.
        public bool Add(T item)
        {
            int lo = 0;
            int hi = items.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                int c = comparer.Compare(items[mid], item);
                if (c == 0)
                {
                    return false;
                }
                if (c < 0)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            items.Insert(lo, item);
            return true;
        }

        public T RemoveAt(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new IndexOutOfRangeException();
            }
            T item = items[index];
            items.RemoveAt(index);
            return item;
        }
    }
}
