/*
 * A lazy equi-join that works in one of two modes. In pair mode, each outer item yields one result
 * for every inner item with an equal key. In group mode, each outer item yields exactly one result
 * built from its list of matches. The mode is set by which result selector is non-null. Every
 * enumeration first indexes the inner sequence by key, then streams the outer sequence against
 * that index, so each sequence is read once per enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace Quaratia.Linq;

internal class JoinEnumerable<TOuter, TInner, TKey, TResult>(
    IEnumerable<TOuter> outer,
    IEnumerable<TInner> inner,
    AxFunc<TOuter, TKey> outerKeySelector,
    AxFunc<TInner, TKey> innerKeySelector,
    AxFunc<TOuter, TInner, TResult> resultSelector) : IEnumerable<TResult>
{
    private readonly AxFunc<TOuter, TInner, TResult> _ResultJoinSelector = resultSelector;
    /// <summary>
    /// Stays null in pair mode; only the group-mode constructor sets it.
    /// </summary>
    private readonly AxFunc<TOuter, IEnumerable<TInner>, TResult> _ResultGroupJoinSelector;
    private readonly IEnumerable<TInner> _Inner = inner;
    private readonly IEnumerable<TOuter> _Outer = outer;
    private readonly AxFunc<TInner, TKey> _InnerKeySelector = innerKeySelector;
    private readonly AxFunc<TOuter, TKey> _OuterKeySelector = outerKeySelector;

    public JoinEnumerable(
        IEnumerable<TOuter> outer,
        IEnumerable<TInner> inner,
        AxFunc<TOuter, TKey> outerKeySelector,
        AxFunc<TInner, TKey> innerKeySelector,
        AxFunc<TOuter, IEnumerable<TInner>, TResult> resultSelector) : this(outer, inner, outerKeySelector, innerKeySelector, (AxFunc<TOuter, TInner, TResult>)null)
    {
        _ResultGroupJoinSelector = resultSelector;
    }

    public IEnumerator<TResult> GetEnumerator()
    {
        Dictionary<TKey, List<TInner>> innerKeyToListDict = new();

        // Only concerned about Reference type and Value type here
        foreach (TInner innerItem in _Inner)
        {
            TKey innerItemKey = _InnerKeySelector(innerItem);
            // A null key matches nothing, so its item is left out of the lookup.
            if (innerItemKey == null)
                continue;
            if (!innerKeyToListDict.TryGetValue(innerItemKey, out List<TInner> innerList))
                innerKeyToListDict[innerItemKey] = innerList = [];
            // Inner items with equal keys keep their source order inside each list.
            innerList.Add(innerItem);
        }

        // Pair mode is used whenever a pair selector was supplied.
        if (_ResultJoinSelector != null)
        {
            foreach (TOuter outerItem in _Outer)
            {
                // Only concerned about Reference type and Value type here
                TKey outerItemKey = _OuterKeySelector(outerItem);

                // For example, outer keys [1, 2] against inner items 1a, 1b and 3 give results for
                // (1,1a) and (1,1b), while 2 gives nothing.
                if (outerItemKey != null && innerKeyToListDict.TryGetValue(outerItemKey, out List<TInner> innerList))
                {
                    foreach (TInner innerItem in innerList)
                        yield return _ResultJoinSelector(outerItem, innerItem);
                }
            }
        }
        else
        {
            foreach (TOuter item in _Outer)
            {
                // Only concerned about Reference type and Value type here
                TKey outerItemKey = _OuterKeySelector(item);

                // Outer items with no match are passed an empty list.
                List<TInner> innerList = null;
                if (outerItemKey != null)
                    innerKeyToListDict.TryGetValue(outerItemKey, out innerList);
                // Each outer item produces one result, in outer order, whether or not it has
                // matches.
                yield return _ResultGroupJoinSelector(item, innerList ?? []);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
