/*
 * A bounded, least-recently-used cache of (key, value) pairs, where one key may hold several
 * values. `_LinkedList` orders pairs from oldest to newest; `_KeyToNodeValuePair` points from each
 * key to its nodes so they can be found without a scan. `SetValue` and `GetValue` move a pair to
 * the newest end. An insert that pushes `Count` past the size evicts the oldest pair, and every
 * removal runs the release action, the `ItemReleased` event and, if enabled, `Dispose`. Public
 * members take a lock on the instance; the private helpers assume it is already held.
 */
using Quaratia.Linq;
using System;
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class MultiValueCachePool<TKey, TValue>(int size, AxAction<TKey, TValue> itemReleaseAction = null, bool autoDispose = false) : ICachePool
{
    public event EventHandler<ObjectCachePoolItemEventArgs<TKey, TValue>> ItemReleased;

    private readonly int _Size = size;
    private readonly AxAction<TKey, TValue> _ItemReleasedAction = itemReleaseAction;
    private readonly LinkedList<(TKey, TValue)> _LinkedList = new();
    /// <summary>
    /// A key is present only while it has at least one node; `RemoveNode` drops the key with its
    /// last node.
    /// </summary>
    private readonly Dictionary<TKey, List<LinkedListNode<(TKey, TValue)>>> _KeyToNodeValuePair = new();
    public int Count { get; private set; }
    public bool AutoDispose { get; } = autoDispose;

    private void OnItemReleased(ObjectCachePoolItemEventArgs<TKey, TValue> e)
    {
        // AxAction
        _ItemReleasedAction?.Invoke(e.Key, e.Value);

        // Event
        ItemReleased?.Invoke(this, e);

        // Auto dispose
        if (AutoDispose)
        {
            if (e.Value is IDisposable disposable)
                disposable.Dispose();
        }
    }

    public void SetValue(TKey key, TValue val)
    {
        lock (this)
        {
            if (_KeyToNodeValuePair.TryGetValue(key, out var nodeLs))
            {
                // A matching pair is found with `Equals` on the value, and a hit only moves that
                // node to the newest end, so `Count` stays the same.
                var existingNode = nodeLs.Where(x => x.Value.Item2.Equals(val)).FirstOrDefault();
                if (existingNode != null)
                {
                    _LinkedList.Remove(existingNode);
                    _LinkedList.AddLast(existingNode);
                    return;
                }
            }

            var node = _LinkedList.AddLast((key, val));
            // When `TryGetValue` misses, `nodeLs` is null, which marks a key that needs a new node
            // list.
            if (nodeLs == null)
                _KeyToNodeValuePair[key] = nodeLs = new List<LinkedListNode<(TKey, TValue)>>();
            nodeLs.Add(node);

            ++Count;

            // For example, with a size of 2, setting (a,1), (a,2), then (b,1) raises `Count` to 3
            // and evicts (a,1), the oldest.
            if (Count > _Size)
                RemoveFirst();
        }
    }

    private void RemoveFirst()
    {
        var node = _LinkedList.First;
        RemoveNode(node);
    }

    private void RemoveNode(LinkedListNode<(TKey, TValue)> node)
    {
        (TKey key, TValue value) = node.Value;
        List<LinkedListNode<(TKey, TValue)>> nodeList = _KeyToNodeValuePair.ValueOrDefault(key);
        // Removing the key along with its last node keeps the table free of empty lists.
        if (nodeList.Count == 1)
            _KeyToNodeValuePair.Remove(key);
        else
            nodeList.Remove(node);
        _LinkedList.Remove(node);

        --Count;

        // Release callbacks run after the pair is unlinked and while the caller's lock is still
        // held.
        OnItemReleased(new ObjectCachePoolItemEventArgs<TKey, TValue>(key, value));
    }

    public void Remove(TKey key)
    {
        lock (this)
        {
            var nodeList = _KeyToNodeValuePair.ValueOrDefault(key);
            if (nodeList != null)
            {
                // The list is copied first because `RemoveNode` changes `nodeList` during the
                // loop.
                foreach (var node in nodeList.ToList())
                    RemoveNode(node);
            }
        }
    }

    public void Remove(Predicate<TKey> filter)
    {
        lock (this)
        {
            // The matches are materialized before any node is removed, because `RemoveNode`
            // changes the dictionary being filtered.
            foreach (var node in _KeyToNodeValuePair.Where(kv => filter(kv.Key)).SelectMany(kv => kv.Value).ToList())
                RemoveNode(node);
        }
    }

    public void Clear()
    {
        lock (this)
        {
            // Every pair is released from oldest to newest before the structures are cleared.
            foreach ((TKey key, TValue value) in _LinkedList)
                OnItemReleased(new ObjectCachePoolItemEventArgs<TKey, TValue>(key, value));
            _LinkedList.Clear();
            _KeyToNodeValuePair.Clear();
            Count = 0;
        }
    }

    public TValue GetValue(TKey key, Predicate<TValue> valQuery)
    {
        lock (this)
        {
            if (_KeyToNodeValuePair.TryGetValue(key, out var nodeLs))
            {
                // The first value accepted by `valQuery` counts as a use and is moved to the
                // newest end.
                var existingNode = nodeLs.Where(x => valQuery(x.Value.Item2)).FirstOrDefault();
                if (existingNode != null)
                {
                    _LinkedList.Remove(existingNode);
                    _LinkedList.AddLast(existingNode);
                    return existingNode.Value.Item2;
                }
            }
            // A miss returns `default`, which looks the same as a stored default value.
            return default;
        }
    }

}
