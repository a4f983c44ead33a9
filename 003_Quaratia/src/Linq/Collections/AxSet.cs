/*
 * A hash set built on a dictionary whose keys are the elements and whose byte values are ignored.
 * Every write goes through the dictionary indexer, so adding a duplicate overwrites the entry
 * instead of throwing. Positional access, enumeration and `Sort` all follow the dictionary's key
 * order.
 */
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class AxSet<T> : ICollection<T>
{
    private readonly Dictionary<T, byte> _InternalDictionary;

    public AxSet()
    {
        _InternalDictionary = new Dictionary<T, byte>();
    }

    public AxSet(int capacity)
    {
        _InternalDictionary = new Dictionary<T, byte>(capacity);
    }

    /// <summary>
    /// Duplicates in `items` collapse to one entry because the indexer overwrites.
    /// </summary>
    public AxSet(IEnumerable<T> items) : this()
    {
        foreach (T item in items)
            _InternalDictionary[item] = 0;
    }

    /// <summary>
    /// The cast sends the array to the enumerable overload rather than back to this constructor.
    /// </summary>
    public AxSet(params T[] items) : this((IEnumerable<T>)items)
    {
    }

    /// <summary>
    /// Takes ownership of the given dictionary without copying it; only `Clone` calls this.
    /// </summary>
    private AxSet(Dictionary<T, byte> dict)
    {
        _InternalDictionary = dict;
    }

    public AxSet<T> Clone()
    {
        // Copies the dictionary, so later adds and removes on either set leave the other alone,
        // while the elements themselves are shared.
        return new AxSet<T>(new Dictionary<T, byte>(_InternalDictionary));
    }

    public void Add(T item)
    {
        _InternalDictionary[item] = 0;
    }

    public void Add(IEnumerable<T> items)
    {
        foreach (T item in items)
            Add(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        _InternalDictionary.Keys.CopyTo(array, arrayIndex);
    }

    public bool Remove(T item)
    {
        return _InternalDictionary.Remove(item);
    }

    public void Remove(IEnumerable<T> items)
    {
        foreach (T item in items)
            Remove(item);
    }

    public void Clear()
    {
        _InternalDictionary.Clear();
    }

    public int Count => _InternalDictionary.Count;
    public bool IsReadOnly => false;

    public T this[int index] => _InternalDictionary.GetItemAt(index).Key;

    public bool Contains(T item)
    {
        return _InternalDictionary.ContainsKey(item);
    }

    /// <summary>
    /// The result is lazy and follows `other`'s order, checked against this set's contents at
    /// enumeration time. An element that appears twice in `other` is yielded twice.
    /// </summary>
    public IEnumerable<T> Intersection(IEnumerable<T> other)
    {
        return other.Where(item => Contains(item));
    }

    public IEnumerable<T> Difference(IEnumerable<T> other)
    {
        // Evaluated lazily, and `other` is searched once for each element of this set.
        return this.Where(item => !other.Contains(item));
    }

    public IEnumerator<T> GetEnumerator()
    {
        foreach (T key in _InternalDictionary.Keys)
            yield return key;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Sort()
    {
        // Sorting needs a default comparer for `T`. The keys are then cleared and re-inserted in
        // sorted order, so the dictionary's key order becomes the sorted order.
        List<T> sortedLs = _InternalDictionary.Keys.ToList();
        sortedLs.Sort();
        _InternalDictionary.Clear();
        foreach (T node in sortedLs)
            _InternalDictionary[node] = 0;
    }

    public override string ToString()
    {
        return GetType().Name + ":" + this.ListString(false);
    }
}
