/*
 * Wraps a List<T> so that writes, snapshots and copies run under a lock, and adds an enumerator
 * that holds that lock from creation until it is disposed. Reads by index, Count, Contains and
 * IndexOf go straight to the list without locking. The enumerator a caller gets depends on the
 * static type: foreach over a SynchronizedList<T> variable uses the plain list enumerator, while
 * callers holding an IEnumerable<T> reference get the locking one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Thread safe list implementation
    /// </summary>
    public class SynchronizedList<T> : IList<T>
    {
        private List<T> _internalList;
        /// <summary>
        /// Static, so every SynchronizedList&lt;T&gt; with the same T shares this one lock; locking
        /// is per closed generic type, not per instance.
        /// </summary>
        private static object _syncLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizedList{T}"/> class.
        /// </summary>
        public SynchronizedList()
        {
            _internalList = new List<T>();
        }

        public T this[int index]
        {
            get
            {
                return _internalList[index];
            }
            set
            {
                lock (_syncLock)
                {
                    _internalList[index] = value;
                }
            }
        }

        /// <summary>
        /// Returns a new array copied under the lock, so a caller can iterate it while other
        /// threads keep adding or removing.
        /// </summary>
        public T[] Items
        {
            get
            {
                lock (_syncLock)
                {
                    return _internalList.ToArray();
                }
            }
        }

        public int Count
        {
            get
            {
                return _internalList.Count;
            }
        }

        public bool IsReadOnly { get; set; }

        public void Add(T item)
        {
            lock (_syncLock)
            {
                _internalList.Add(item);
            }
        }

        public void Clear()
        {
            lock (_syncLock)
            {
                _internalList.Clear();
            }
        }

        public bool Contains(T item)
        {
            return _internalList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_syncLock)
            {
                _internalList.CopyTo(array, arrayIndex);
            }
        }

        public int IndexOf(T item)
        {
            return _internalList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            lock (_syncLock)
            {
                _internalList.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            bool retVal;
            lock (_syncLock)
            {
                retVal = _internalList.Remove(item);
            }

            return retVal;
        }

        /// <summary>
        /// match is called for each element while the lock is held; the count of removed items is
        /// returned, e.g. 0 for an empty list.
        /// </summary>
        public int RemoveAll(Predicate<T> match)
        {
            int retVal;
            lock (_syncLock)
            {
                retVal = _internalList.RemoveAll(match);
            }

            return retVal;
        }

        public void RemoveAt(int index)
        {
            lock (_syncLock)
            {
                _internalList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Returns the list's own enumerator without taking the lock; a foreach over a variable
        /// typed SynchronizedList&lt;T&gt; binds to this method.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _internalList.GetEnumerator();
        }

        /// <summary>
        /// Reached only through an IEnumerable&lt;T&gt; reference, such as a LINQ call; the
        /// returned enumerator keeps the lock until it is disposed.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new SynchronizedEnumerator<T>(_internalList.GetEnumerator(), _syncLock);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SynchronizedEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator<T> _internalEnumerator;
        /// <summary>
        /// Static and reassigned by each constructor call; Dispose exits whatever object this field
        /// holds at that moment.
        /// </summary>
        private static object _syncLock;

        public SynchronizedEnumerator(IEnumerator<T> internalEnumerator, object synclock)
        {
            _internalEnumerator = internalEnumerator;
            SynchronizedEnumerator<T>._syncLock = synclock;
            // Enters the lock before the first MoveNext and keeps it through the whole iteration;
            // Monitor is reentrant, so the owning thread can still take it again.
            System.Threading.Monitor.Enter(_syncLock);
        }

        public T Current
        {
            get
            {
                return _internalEnumerator.Current;
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Must run on the thread that created the enumerator, since Monitor.Exit requires the
        /// calling thread to own the lock; foreach disposes it automatically.
        /// </summary>
        public void Dispose()
        {
            System.Threading.Monitor.Exit(_syncLock);
        }

        public bool MoveNext()
        {
            return _internalEnumerator.MoveNext();
        }

        public void Reset()
        {
            _internalEnumerator.Reset();
        }
    }
}
