/*
 * A list that keeps its items in order and also indexes each one by the key its selector returns.
 * Each mutating member updates the list and the key table together. Lookups by item (`IndexOf`,
 * `Remove`) use the list's equality, while `Contains` and `ContainsKey` use the key table.
 */
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class KeyList<T, TKey>(AxFunc<T, TKey> selector) : IList<T>
{
    /// <summary>
    /// Called again on removal to find the entry, so an item's key must not change while it is
    /// stored.
    /// </summary>
    private readonly AxFunc<T, TKey> _KeySelector = selector;
    private readonly List<T> _InnerList = new();
    /// <summary>
    /// Maps each selector key to its item and must mirror `_InnerList` at all times.
    /// </summary>
    private readonly TypedHashtable<TKey, T> _KeyToItem = new();

    public KeyList(IEnumerable<T> items, AxFunc<T, TKey> selector) : this(selector)
    {
        AddRange(items);
    }

    public void AddRange(IEnumerable<T> items)
    {
        foreach (T item in items)
            Add(item);
    }

    public bool ContainsKey(TKey key)
    {
        return _KeyToItem.ContainsKey(key);
    }

    public T GetItemByKey(TKey key)
    {
        return _KeyToItem[key];
    }

    public int IndexOf(T item)
    {
        return _InnerList.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
        _InnerList.Insert(index, item);
        _KeyToItem.Add(_KeySelector(item), item);
    }

    public void RemoveAt(int index)
    {
        T item = _InnerList[index];
        _InnerList.RemoveAt(index);
        _KeyToItem.Remove(_KeySelector(item));
    }

    public T this[int index]
    {
        get => _InnerList[index];
        set
        {
            // The old item's key is dropped before the new one is stored, so replacing an item
            // with one that has the same key works.
            _KeyToItem.Remove(_KeySelector(_InnerList[index]));
            _InnerList[index] = value;
            _KeyToItem.Add(_KeySelector(value), value);
        }
    }

    public void Add(T item)
    {
        _InnerList.Add(item);
        _KeyToItem.Add(_KeySelector(item), item);
    }

    public void Clear()
    {
        _InnerList.Clear();
        _KeyToItem.Clear();
    }

    /// <summary>
    /// Matches by key, not by item equality: a different object with the same key as a stored item
    /// counts as contained.
    /// </summary>
    public bool Contains(T item)
    {
        return _KeyToItem.ContainsKey(_KeySelector(item));
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        _InnerList.CopyTo(array, arrayIndex);
    }

    public int Count => _InnerList.Count;

    public bool IsReadOnly => false;

    public bool Remove(T item)
    {
        // Only when the list held the item is its key removed from the table.
        bool result = _InnerList.Remove(item);
        if (result)
            _KeyToItem.Remove(_KeySelector(item));
        return result;
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _InnerList.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
