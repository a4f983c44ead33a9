/*
 * A multi-key sort: parallel lists hold each key selector and its direction. `ThenBy` and
 * `ThenByDescending` return new instances that copy both lists and append one level, so the
 * original ordering stays unchanged and can branch independently. Each enumeration copies the
 * source and sorts it again.
 */
using System.Collections;
using System.Collections.Generic;

namespace Quaratia.Linq;

internal class OrderedEnumerable<T> : IOrderedEnumerable<T>
{
    private IEnumerable<T> _Source;
    private readonly List<Ordering> _OrderList = [];
    /// <summary>
    /// Keys are compared through `IComparable`, so a key type that does not implement it fails on
    /// the cast in `ThenBy`.
    /// </summary>
    private readonly List<AxFunc<T, System.IComparable>> _KeyExprList = [];

    private OrderedEnumerable()
    {
    }

    public OrderedEnumerable(IEnumerable<T> source, AxFunc<T, System.IComparable> keyExpr, Ordering order = Ordering.Ascending)
    {
        _KeyExprList.Add(keyExpr);
        _OrderList.Add(order);
        _Source = source;
    }

    public IOrderedEnumerable<T> ThenBy<TKey>(AxFunc<T, TKey> keySelector)
    {
        OrderedEnumerable<T> orderedEnumerable = new OrderedEnumerable<T> { _Source = _Source };
        orderedEnumerable._OrderList.AddRange(_OrderList);
        orderedEnumerable._KeyExprList.AddRange(_KeyExprList);
        orderedEnumerable._OrderList.Add(Ordering.Ascending);
        // The cast runs on each key computation and throws `InvalidCastException` when the key
        // does not implement `IComparable`.
        orderedEnumerable._KeyExprList.Add(item => (System.IComparable)keySelector(item));
        return orderedEnumerable;
    }

    public IOrderedEnumerable<T> ThenByDescending<TKey>(AxFunc<T, TKey> keySelector)
    {
        OrderedEnumerable<T> orderedEnumerable = new OrderedEnumerable<T> { _Source = _Source };
        orderedEnumerable._OrderList.AddRange(_OrderList);
        orderedEnumerable._KeyExprList.AddRange(_KeyExprList);
        orderedEnumerable._OrderList.Add(Ordering.Descending);
        orderedEnumerable._KeyExprList.Add(item => (System.IComparable)keySelector(item));
        return orderedEnumerable;
    }

    public IEnumerator<T> GetEnumerator()
    {
        // The source is copied, so sorting never changes it and every enumeration sees its current
        // contents.
        List<T> list = new List<T>(_Source);
        // `List.Sort` is not stable, so items that tie on every key may come out in any order.
        list.Sort((first, second) =>
        {
            for (int i = 0; i < _KeyExprList.Count; ++i)
            {
                // Keys are computed again on every comparison, so each selector runs many times
                // per item.
                var firstIC = _KeyExprList[i](first);
                var secondIC = _KeyExprList[i](second);

                // Descending swaps the operands. For example, with age ascending then name
                // descending, (30, "b") against (30, "a") ties on age, then gives
                // "a".CompareTo("b") = -1, so (30, "b") sorts first.
                int res = _OrderList[i] == Ordering.Ascending
                    ? firstIC.CompareTo(secondIC)
                    : secondIC.CompareTo(firstIC);

                // The first level that differs decides; later levels only break ties.
                if (res != 0)
                    return res;
            }

            return 0;
        });
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
