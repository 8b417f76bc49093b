// Stand-in for the outside library C5 (C5.IntervalHeap / IPriorityQueue): a double-ended priority queue with handles.
using System;
using System.Collections.Generic;

namespace C5
{
    public interface IPriorityQueueHandle<T>
    {
    }

    /// <summary>
    /// Only part of C5's IPriorityQueue. The real interface also has Comparer, a handle indexer,
    /// Replace, and the forms of FindMin, FindMax, DeleteMin and DeleteMax with an out handle, none
    /// of which are declared here.
    /// </summary>
    public interface IPriorityQueue<T>
    {
        int Count { get; }
        bool Add(T item);
        bool Add(ref IPriorityQueueHandle<T> handle, T item);
        T FindMin();
        T FindMax();
        T DeleteMin();
        T DeleteMax();
        bool Find(IPriorityQueueHandle<T> handle, out T item);
        T Delete(IPriorityQueueHandle<T> handle);
    }

    public class NoSuchItemException : Exception
    {
        public NoSuchItemException(string message) : base(message)
        {
        }
    }

    public class InvalidPriorityQueueHandleException : Exception
    {
        public InvalidPriorityQueueHandleException(string message) : base(message)
        {
        }
    }

    // Two binary heaps (one ordered low-first, one high-first) share the same entries; every entry
    // knows its slot in both, so FindMin/FindMax are O(1) and every removal is O(log n).
    public class IntervalHeap<T> : IPriorityQueue<T>
    {
        private sealed class Handle : IPriorityQueueHandle<T>
        {
            public T item;
            public int minPos;
            public int maxPos;
            public IntervalHeap<T> owner;
        }

        private readonly IComparer<T> comparer;
        private Handle[] minHeap;
        private Handle[] maxHeap;
        private int size;

        /// <summary>
        /// The only constructor here, whereas C5's IntervalHeap also offers parameterless,
        /// capacity-only and comparer-only ones.
        /// </summary>
        public IntervalHeap(int capacity, IComparer<T> comparer)
        {
            this.comparer = comparer ?? Comparer<T>.Default;
            capacity = Math.Max(capacity, 4);
            minHeap = new Handle[capacity];
            maxHeap = new Handle[capacity];
        }

        public int Count
        {
            get { return size; }
        }

        public bool Add(T item)
        {
            Insert(item);
            return true;
        }

        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            if (handle != null)
            {
                Handle old = handle as Handle;
                if (old == null || old.owner != null)
                {
                    throw new InvalidPriorityQueueHandleException("Handle is already in use");
                }
            }
            // A free handle passed in is dropped and a new handle object is returned, whereas C5
            // reuses the unused handle it is given.
            handle = Insert(item);
            return true;
        }

        public T FindMin()
        {
            CheckNotEmpty();
            return minHeap[0].item;
        }

        public T FindMax()
        {
            CheckNotEmpty();
            return maxHeap[0].item;
        }

        public T DeleteMin()
        {
            CheckNotEmpty();
            Handle h = minHeap[0];
            Remove(h);
            return h.item;
        }

        public T DeleteMax()
        {
            CheckNotEmpty();
            Handle h = maxHeap[0];
            Remove(h);
            return h.item;
        }

        public bool Find(IPriorityQueueHandle<T> handle, out T item)
        {
            Handle h = handle as Handle;
            if (h == null || h.owner != this)
            {
                item = default(T);
                return false;
            }
            item = h.item;
            return true;
        }

        public T Delete(IPriorityQueueHandle<T> handle)
        {
            Handle h = Check(handle);
            Remove(h);
            return h.item;
        }

        private Handle Check(IPriorityQueueHandle<T> handle)
        {
            Handle h = handle as Handle;
            if (h == null || h.owner != this)
            {
                throw new InvalidPriorityQueueHandleException("Handle is not valid for this queue");
            }
            return h;
        }

        private void CheckNotEmpty()
        {
            if (size == 0)
            {
                throw new NoSuchItemException("Priority queue is empty");
            }
        }

        private Handle Insert(T item)
        {
            if (size == minHeap.Length)
            {
                Array.Resize(ref minHeap, size * 2);
                Array.Resize(ref maxHeap, size * 2);
            }
            Handle h = new Handle { item = item, minPos = size, maxPos = size, owner = this };
            minHeap[size] = h;
            maxHeap[size] = h;
            size++;
            UpMin(h.minPos);
            UpMax(h.maxPos);
            return h;
        }

        private void Remove(Handle h)
        {
            int last = size - 1;
            int pMin = h.minPos;
            int pMax = h.maxPos;
            size--;

            if (pMin != last)
            {
                minHeap[pMin] = minHeap[last];
                minHeap[pMin].minPos = pMin;
                minHeap[last] = null;
                if (!UpMin(pMin))
                {
                    DownMin(pMin);
                }
            }
            else
            {
                minHeap[last] = null;
            }

            if (pMax != last)
            {
                maxHeap[pMax] = maxHeap[last];
                maxHeap[pMax].maxPos = pMax;
                maxHeap[last] = null;
                if (!UpMax(pMax))
                {
                    DownMax(pMax);
                }
            }
            else
            {
                maxHeap[last] = null;
            }

            h.owner = null;
            h.minPos = -1;
            h.maxPos = -1;
        }

        // "a before b" in the low-first heap / in the high-first heap.
        private bool Lower(Handle a, Handle b)
        {
            return comparer.Compare(a.item, b.item) < 0;
        }

        private bool Higher(Handle a, Handle b)
        {
            return comparer.Compare(a.item, b.item) > 0;
        }

        private bool UpMin(int pos)
        {
            bool moved = false;
            while (pos > 0)
            {
                int parent = (pos - 1) / 2;
                if (!Lower(minHeap[pos], minHeap[parent]))
                {
                    break;
                }
                SwapMin(pos, parent);
                pos = parent;
                moved = true;
            }
            return moved;
        }

        private void DownMin(int pos)
        {
            while (true)
            {
                int left = 2 * pos + 1;
                if (left >= size)
                {
                    return;
                }
                int best = left;
                if (left + 1 < size && Lower(minHeap[left + 1], minHeap[left]))
                {
                    best = left + 1;
                }
                if (!Lower(minHeap[best], minHeap[pos]))
                {
                    return;
                }
                SwapMin(pos, best);
                pos = best;
            }
        }

        private bool UpMax(int pos)
        {
            bool moved = false;
            while (pos > 0)
            {
                int parent = (pos - 1) / 2;
                if (!Higher(maxHeap[pos], maxHeap[parent]))
                {
                    break;
                }
                SwapMax(pos, parent);
                pos = parent;
                moved = true;
            }
            return moved;
        }

        private void DownMax(int pos)
        {
            while (true)
            {
                int left = 2 * pos + 1;
                if (left >= size)
                {
                    return;
                }
                int best = left;
                if (left + 1 < size && Higher(maxHeap[left + 1], maxHeap[left]))
                {
                    best = left + 1;
                }
                if (!Higher(maxHeap[best], maxHeap[pos]))
                {
                    return;
                }
                SwapMax(pos, best);
                pos = best;
            }
        }

        private void SwapMin(int a, int b)
        {
            Handle t = minHeap[a];
            minHeap[a] = minHeap[b];
            minHeap[b] = t;
            minHeap[a].minPos = a;
            minHeap[b].minPos = b;
        }

        private void SwapMax(int a, int b)
        {
            Handle t = maxHeap[a];
            maxHeap[a] = maxHeap[b];
            maxHeap[b] = t;
            maxHeap[a].maxPos = a;
            maxHeap[b].maxPos = b;
        }
    }
}
