/*
 * Keeps two dictionaries in step: _Forward maps each key to its value and _Reverse maps each value
 * back to its key. Each write changes _Reverse first. If the second step throws, the write rolls
 * the first step back, so a failed write leaves both maps as they were. Reads, counts, membership
 * tests and enumeration consult _Forward alone.
 */
using System.Collections;
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

/// <summary>
/// A dictionary that also maps each value back to its key; the reverse map follows every change, so
/// values must be distinct as well as keys.
/// </summary>
public class TwoWayDictionary<TKey, TValue> : IDictionary<TKey, TValue>
{
    private readonly Dictionary<TKey, TValue> _Forward = new();
    private readonly Dictionary<TValue, TKey> _Reverse = new();

    public bool ContainsValue(TValue value)
    {
        return _Reverse.ContainsKey(value);
    }

    /// <summary>
    /// Throws KeyNotFoundException when no key maps to value.
    /// </summary>
    public TKey GetKeyFromValue(TValue value)
    {
        return _Reverse[value];
    }

    public TValue this[TKey key]
    {
        get => _Forward[key];
        set
        {
            // The old value's reverse entry is dropped first. Setting a key to its current value
            // therefore re-adds the same pair instead of throwing as a duplicate. Example: with
            // {a: 1}, this[a] = 1 removes 1→a and then adds 1→a again.
            bool replacing = _Forward.TryGetValue(key, out TValue old);
            if (replacing)
                _Reverse.Remove(old);
            try
            {
                _Reverse.Add(value, key);
            }
            catch
            {
                // Add threw because the value already belongs to another key. old→key is restored
                // so _Reverse matches _Forward again before the exception is rethrown.
                if (replacing)
                    _Reverse.Add(old, key);
                throw;
            }
            _Forward[key] = value;
        }
    }

    public ICollection<TKey> Keys => _Forward.Keys;

    public ICollection<TValue> Values => _Forward.Values;

    public int Count => _Forward.Count;

    public bool IsReadOnly => false;

    public void Add(TKey key, TValue value)
    {
        // _Reverse is changed first, so a value already used by another key throws before _Forward
        // changes.
        _Reverse.Add(value, key);
        try
        {
            _Forward.Add(key, value);
        }
        catch
        {
            // The key was a duplicate, so the reverse entry is undone to keep both maps matched.
            _Reverse.Remove(value);
            throw;
        }
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        Add(item.Key, item.Value);
    }

    public void Clear()
    {
        _Forward.Clear();
        _Reverse.Clear();
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        return ((ICollection<KeyValuePair<TKey, TValue>>)_Forward).Contains(item);
    }

    public bool ContainsKey(TKey key)
    {
        return _Forward.ContainsKey(key);
    }

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        ((ICollection<KeyValuePair<TKey, TValue>>)_Forward).CopyTo(array, arrayIndex);
    }

    public bool Remove(TKey key)
    {
        if (!_Forward.Remove(key, out TValue value))
            return false;
        _Reverse.Remove(value);
        return true;
    }

    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        // The full pair is checked first, so a key that holds a different value is left in place.
        return Contains(item) && Remove(item.Key);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        return _Forward.TryGetValue(key, out value);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return _Forward.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
