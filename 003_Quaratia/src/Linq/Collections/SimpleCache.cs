/*
 * Keeps the `_Size` most recently added distinct items, newest first, in a linked list. Adding an
 * item already present moves it to the front, and overflow drops the item at the back.
 */
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class SimpleCache<T> : IEnumerable<T>
{
    private readonly int _Size;
    private readonly LinkedList<T> _LinkedList = new();

    public SimpleCache(int size, IEnumerable<T> items = null)
    {
        _Size = size;
        if (items != null)
        {
            // Items are added in order, so the last one given ends up at the front.
            foreach (T item in items)
                Add(item);
        }
    }

    public bool Add(T value)
    {
        // A linear scan, so each `Add` costs time proportional to the number of items held.
        bool alreadyContains = _LinkedList.Contains(value);
        if (alreadyContains)
            _LinkedList.Remove(value);
        _LinkedList.AddFirst(value);

        // For example, with a size of 2, adding x then y gives [y, x]; adding z gives [z, y, x],
        // and x is then dropped.
        if (_LinkedList.Count > _Size)
            _LinkedList.RemoveLast();

        return !alreadyContains;
    }

    public void Clear()
    {
        _LinkedList.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
        foreach (var item in _LinkedList)
            yield return item;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public override string ToString()
    {
        // Joins the items with ",\n" and trims the trailing separator; `TrimEnd` also strips any
        // commas or newlines at the end of the last item's own text.
        return this.AggregateString(item => item.ToString() + ",\n").TrimEnd(',', '\n');
    }
}
