/*
 * A set backed by a list, so it keeps insertion order and allows moving items by index. Adding an
 * existing item moves it to the end instead of duplicating it. `Contains`, `Add` and `Remove` each
 * scan the list.
 */
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class OrderedAxSet<T> : ICollection<T>
{
    private readonly List<T> _InternalList;

    public OrderedAxSet()
    {
        _InternalList = new List<T>();
    }

    public OrderedAxSet(int capacity)
    {
        _InternalList = new List<T>(capacity);
    }

    public OrderedAxSet(IEnumerable<T> collection) : this()
    {
        // The collection passes through `ToSet` before being added, so it goes in free of
        // duplicates.
        _InternalList.AddRange(collection.ToSet());
    }

    public int Count => _InternalList.Count;
    public bool IsReadOnly => false;

    public void Add(T item)
    {
        // An existing item is removed first so the following `Add` leaves a single copy at the
        // newest position.
        if (_InternalList.Contains(item))
            _InternalList.Remove(item);
        _InternalList.Add(item);
    }

    public void Clear()
    {
        _InternalList.Clear();
    }

    public bool Contains(T item)
    {
        return _InternalList.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        _InternalList.CopyTo(array, arrayIndex);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _InternalList.GetEnumerator();
    }

    public bool Remove(T item)
    {
        return _InternalList.Remove(item);
    }

    /// <summary>
    /// `newIndex` counts positions after the removal. For example, on [a, b, c], `Move(0, 2)`
    /// removes a to get [b, c], then inserts it to give [b, c, a].
    /// </summary>
    public void Move(int currentIndex, int newIndex)
    {
        var item = _InternalList[currentIndex];
        _InternalList.RemoveAt(currentIndex);
        _InternalList.Insert(newIndex, item);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
