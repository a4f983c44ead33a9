using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

/// <summary>
/// A dictionary whose indexer reads a missing key as default instead of throwing. Add still throws
/// on a duplicate key.
/// </summary>
public class TypedHashtable<TKey, TValue> : Dictionary<TKey, TValue>
{
    public new TValue this[TKey key]
    {
        get => TryGetValue(key, out TValue value) ? value : default;
        set => base[key] = value;
    }
}
