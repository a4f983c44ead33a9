/*
 * Keeps an ordered list together with a dictionary from each value to its index. Contains and
 * IndexOfCached are hash lookups, while IndexOf still scans the list. Insert, Add, RemoveAt,
 * Remove and the indexer each re-cache indexes from the changed position and then raise Inserted
 * or Removed. SendToIndex, SetListOrder, Sort and Clear change the order or contents without
 * raising either event. Values are dictionary keys, so adding a null item throws while its index
 * is cached, and a value held twice maps to its last index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaratia.Linq;
using Quaratia.Event;
using Quaratia.MathLib;

namespace Quaratia
{
    /// <summary>
    /// Carries the position and value of the item that was inserted or removed.
    /// </summary>
    public class CollectionChangedEventArgs<T>:EventArgs
    {
        public CollectionChangedEventArgs(int index, T val)
        {
            Index = index;
            Value = val;
        }

        public int Index{get;private set;}
        public T Value{get;private set;}
    }

    public class CollectionWithEvents<T> : IList<T>, IDisposable
    {
        /// <summary>
        /// Handlers go into an AxWeakEvent created on the first subscription; until then the field
        /// stays null and raising the event does nothing.
        /// </summary>
        public event EventHandler<CollectionChangedEventArgs<T>> Inserted
        {
            add
            {
                if(_Inserted==null){_Inserted = new AxWeakEvent<CollectionChangedEventArgs<T>>();}
                _Inserted.Add(value, true);
            }
            remove
            {
                _Inserted?.Remove(value);
            }
        }
        private AxWeakEvent<CollectionChangedEventArgs<T>> _Inserted;
        public event EventHandler<CollectionChangedEventArgs<T>> Removed
        {
            add
            {
                if(_Removed==null){_Removed = new AxWeakEvent<CollectionChangedEventArgs<T>>();}
                _Removed.Add(value, true);
            }
            remove
            {
                _Removed?.Remove(value);
            }
        }
        private AxWeakEvent<CollectionChangedEventArgs<T>> _Removed;

        private void OnInsertComplete(int index, T val)
        {
            _Inserted?.Invoke(this,new CollectionChangedEventArgs<T>(index,val));
        }

        private void OnRemoveComplete(int index, T val)
        {
            _Removed?.Invoke(this, new CollectionChangedEventArgs<T>(index, val));
        }

        public CollectionWithEvents() { }

        /// <summary>
        /// Goes through Add, but no handler can be subscribed yet, so no event reaches anyone.
        /// </summary>
        public CollectionWithEvents(IEnumerable<T> items) {
            foreach (var item in items) {
                Add(item);
            }
        }

        /// <summary>
        /// Disposes each item that is IDisposable, then suppresses finalization; the items stay in
        /// the list.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var item in this.OfType<IDisposable>())
            {
                item.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #region Inner List
        readonly List<T> _InnerList = new List<T>();
        readonly Dictionary<T, int> _InnerDict = new Dictionary<T, int>();

        public void Clear()
        {
            _InnerList.Clear();
            _InnerDict.Clear();
        }

        public virtual bool Contains(T item)
        {
            return _InnerDict.ContainsKey(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _InnerList.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index < 0) { return false; }

            RemoveAt(index);
            return true;
        }

        public int Count
        {
            get { return _InnerList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(T item)
        {
            return _InnerList.IndexOf(item);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the item is absent, unlike IndexOf, which returns -1.
        /// </summary>
        public int IndexOfCached(T item)
        {
            return _InnerDict[item];
        }

        public virtual void Add(T item)
        {
            Insert(_InnerList.Count, item);
        }

        public virtual void Insert(int index, T item)
        {
            _InnerList.Insert(index, item);
            // Items after the insertion point shift by one, so their cached indexes are rewritten
            // from index onward.
            UpdateCachedIndexes(index);
            OnInsertComplete(index, item);
        }

        public void RemoveAt(int index)
        {
            var old = this[index];
            _InnerList.RemoveAt(index);
            _InnerDict.Remove(old);
            // A remaining copy of the value is cached again by a pass from the start.
            UpdateCachedIndexes(_InnerList.Contains(old) ? 0 : index);
            OnRemoveComplete(index, old);
        }

        public T this[int index]
        {
            get
            {
                return _InnerList[index];
            }
            set
            {
                var old = _InnerList[index];
                // Setting an equal value does nothing; otherwise Removed and then Inserted are
                // raised at the same index.
                if (!Equals(old,value))
                {
                    RemoveAt(index);
                    Insert(index, value);
                }
            }
        }
        #endregion

        public void SendToIndex(int index, int target)
        {
            if(index==target) { return; }
            
            var item = _InnerList[index];
            _InnerList.RemoveAt(index);
            // The item is removed before it is reinserted, so target is a position in the
            // shortened list; no event is raised.
            _InnerList.Insert(target.Trap(0, Count), item);
            UpdateCachedIndexes(Math.Min(index, target).Trap(0, Count));
        }

        /// <summary>
        /// Replaces the contents without raising events; a repeated value keeps the index of its
        /// last occurrence.
        /// </summary>
        public void SetListOrder(IEnumerable<T> list)
        {
            _InnerList.Clear();
            _InnerDict.Clear();
            var index = 0;
            foreach (var item in list)
            {
                _InnerList.Add(item);
                _InnerDict[item] = index++;
            }
        }

        public void Sort(IComparer<T> comparer)
        {
            _InnerList.Sort(comparer);
            // Any index may have moved, so the whole cache is rebuilt.
            UpdateCachedIndexes(0);
        }

        /// <summary>
        /// Caches the index of each item from start on; a value held twice keeps its last index.
        /// </summary>
        private void UpdateCachedIndexes(int start)
        {
            for (var i = start; i < _InnerList.Count; i++)
            {
                _InnerDict[_InnerList[i]] = i;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var item in _InnerList)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

    }
}
