/*
 * A stack capped at `Limit` items that discards the oldest item to make room for a new push. Items
 * live in a list with the top at the end, and enumeration runs from top to bottom.
 */
using System.Collections.Generic;

namespace Quaratia.Linq.Collections;

public class LimitedStack<T>(int limit) : IEnumerable<T>
{
    public readonly int Limit = limit;
    private readonly List<T> _Stack = new(limit);

    public void Push(T item)
    {
        // When the stack is full, the bottom item (index 0) is dropped before the push.
        if (_Stack.Count == Limit)
            _Stack.RemoveAt(0);
        _Stack.Add(item);
    }

    public T Peek()
    {
        // On an empty stack, `[^1]` is index -1, so the list throws `ArgumentOutOfRangeException`;
        // `Pop` behaves the same.
        return _Stack[^1];
    }

    public void Pop()
    {
        _Stack.RemoveAt(_Stack.Count - 1);
    }

    public int Count => _Stack.Count;

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = Count - 1; i >= 0; --i)
            yield return _Stack[i];
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Clear()
    {
        _Stack.Clear();
    }
}
