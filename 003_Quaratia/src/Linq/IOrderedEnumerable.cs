/*
 * Sequence that accepts further ThenBy or ThenByDescending keys through AxFunc selectors, while
 * Ordering names the two sort directions.
 */
using System.Collections.Generic;

namespace Quaratia.Linq
{
    public interface IOrderedEnumerable<out T> : IEnumerable<T>
    {
        IOrderedEnumerable<T> ThenBy<TKey>(AxFunc<T, TKey> keySelector);
        IOrderedEnumerable<T> ThenByDescending<TKey>(AxFunc<T, TKey> keySelector);
    }

    internal enum Ordering
    {
        Ascending,
        Descending
    }
}
