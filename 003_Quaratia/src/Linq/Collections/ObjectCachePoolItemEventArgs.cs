/*
 * Event arguments carrying one key and its value, both fixed at construction.
 */
using System;

namespace Quaratia.Linq.Collections;

public class ObjectCachePoolItemEventArgs<TKey, TValue>(TKey key, TValue value) : EventArgs
{
    public TKey Key { get; } = key;
    public TValue Value { get; } = value;
}
