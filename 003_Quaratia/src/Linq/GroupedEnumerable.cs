/*
 * A lazy group-by: each enumeration reads the source once, calls both selectors once per item, and
 * builds the groups then. Items whose key is null go into a separate group that is yielded first,
 * because the dictionary cannot hold a null key. The other groups follow in the dictionary's value
 * order, and each group keeps its elements in source order.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quaratia.Linq;

internal class GroupedEnumerable<TSrc, TKey, TElement>(IEnumerable<TSrc> source, AxFunc<TSrc, TKey> keySelector, AxFunc<TSrc, TElement> elementSelector) : IEnumerable<IGrouping<TKey, TElement>>
{
    private readonly IEnumerable<TSrc> _Source = source;
    private readonly AxFunc<TSrc, TKey> _KeySelector = keySelector;
    private readonly AxFunc<TSrc, TElement> _ElementSelector = elementSelector;

    private class Grouping : IGrouping<TKey, TElement>
    {
        /// <summary>
        /// Filled only by the enclosing enumerator while grouping; callers read it through the
        /// enumerator.
        /// </summary>
        public readonly List<TElement> _Elements = [];

        public TKey Key { get; set; }
        public IEnumerable<TElement> Group => _Elements;

        public IEnumerator<TElement> GetEnumerator()
        {
            return _Elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
    {
        // Group collecting elements whose key is null
        Grouping invalidKeyGroup = null;
        Dictionary<TKey, Grouping> keyToGroupingDict = new();
        // Only concerned about Reference type and Value type here
        foreach (TSrc item in _Source)
        {
            TKey key = _KeySelector(item);
            TElement element = _ElementSelector(item);

            // For a non-nullable value-type key this check is always false, so every item goes to
            // the dictionary.
            if (key == null)
            {
                invalidKeyGroup ??= new Grouping();
                invalidKeyGroup.Key = default;
                invalidKeyGroup._Elements.Add(element);
            }
            else
            {
                if (!keyToGroupingDict.ContainsKey(key))
                {
                    Grouping grouping = new Grouping { Key = key };
                    keyToGroupingDict[key] = grouping;
                }

                keyToGroupingDict[key]._Elements.Add(element);
            }
        }

        // The null-key group carries `Key = default` and comes before every keyed group.
        if (invalidKeyGroup != null)
            yield return invalidKeyGroup;
        foreach (IGrouping<TKey, TElement> item in keyToGroupingDict.Values)
            yield return item;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
