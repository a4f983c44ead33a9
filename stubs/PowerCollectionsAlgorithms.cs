// Stand-in for Wintellect PowerCollections' Algorithms class (the package is not served here):
// only the two members the library calls, written from those callers.
namespace Wintellect.PowerCollections;

public static class Algorithms
{
    /// <summary>
    /// Sorts list in place; items that compare equal keep their order.
    /// </summary>
    public static void StableSortInPlace<T>(IList<T> list, IComparer<T> comparer)
    {
        T[] sorted = list.OrderBy(item => item, comparer).ToArray();
        for (int i = 0; i < sorted.Length; i++)
            list[i] = sorted[i];
    }

    /// <summary>
    /// Removes the items that match predicate, keeping the others in order, and returns the
    /// removed items. The predicate is called once for each item, front to back.
    /// </summary>
    public static ICollection<T> RemoveWhere<T>(ICollection<T> collection, Predicate<T> predicate)
    {
        List<T> removed = new();
        List<T> kept = new();
        foreach (T item in collection)
            (predicate(item) ? removed : kept).Add(item);

        if (removed.Count > 0)
        {
            collection.Clear();
            foreach (T item in kept)
                collection.Add(item);
        }
        return removed;
    }
}
