/*
 * Maps each key to a list of values on top of a key-to-list table. The code treats a null list
 * from the table as "key absent", and both `Add` overloads create the list on first use.
 * `Remove(key, value)` drops a key once its list is emptied. `Count` counts keys, not values.
 */
using System.Collections;
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class MultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, IEnumerable<TValue>>>
{
    private readonly TypedHashtable<TKey, List<TValue>> _InternalDictionary = new();

    public IEnumerable<TValue> this[TKey key]
    {
        // An absent key reads as a fresh empty list that is not stored, so changes made to it are
        // lost.
        get => _InternalDictionary[key] ?? new List<TValue>();
        // `ToList` copies the given values, so later changes to the source sequence do not reach
        // the stored list.
        set => _InternalDictionary[key] = value.ToList();
    }

    public IEnumerable<KeyValuePair<TKey, TValue>> KeyValuePairs
    {
        get
        {
            foreach (TKey key in _InternalDictionary.Keys)
                foreach (TValue value in _InternalDictionary[key])
                    yield return new KeyValuePair<TKey, TValue>(key, value);
        }
    }

    public void Add(TKey key, TValue value)
    {
        if (_InternalDictionary[key] == null)
            _InternalDictionary[key] = new List<TValue>();

        _InternalDictionary[key].Add(value);
    }

    public void Add(TKey key, IEnumerable<TValue> values)
    {
        if (_InternalDictionary[key] == null)
            _InternalDictionary[key] = new List<TValue>();
        
        // Duplicates are removed only within the incoming values, not against what is already
        // stored. For example, stored [1] plus added [1, 1, 2] becomes [1, 1, 2].
        AxSet<TValue> set = new AxSet<TValue>(values);
        _InternalDictionary[key].AddRange(set);
    }

    public bool ContainsKey(TKey key)
    {
        return _InternalDictionary.ContainsKey(key);
    }

    public ICollection<TKey> Keys => _InternalDictionary.Keys;

    public bool Remove(TKey key)
    {
        return _InternalDictionary.Remove(key);
    }

    public bool Remove(TKey key, TValue value)
    {
        List<TValue> valueList = _InternalDictionary[key];
        if (valueList != null)
        {
            bool removed = valueList.Remove(value);
            // Dropping an emptied key keeps `Keys` and `Count` from counting keys that have no
            // values.
            if (valueList.IsEmpty())
                _InternalDictionary.Remove(key);

            return removed;
        }

        return false;
    }

    public void Clear()
    {
        _InternalDictionary.Clear();
    }

    public bool Contains(TKey key, TValue value)
    {
        List<TValue> valueList = _InternalDictionary[key];
        return valueList != null && valueList.Contains(value);
    }

    public int Count => _InternalDictionary.Count;

    public IEnumerator<KeyValuePair<TKey, IEnumerable<TValue>>> GetEnumerator()
    {
        foreach (TKey key in _InternalDictionary.Keys)
            yield return new KeyValuePair<TKey, IEnumerable<TValue>>(key, _InternalDictionary[key]);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _InternalDictionary.GetEnumerator();
    }
}
