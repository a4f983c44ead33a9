/*
 * Exercises the library's collection types through their public calls: sets with and without
 * insertion order, key-indexed lists, a multi-value dictionary, size-bounded caches, a cache pool
 * that releases values, a bounded stack, and a list that raises events and disposes its items.
 * Each test builds a collection, drives it through a short sequence of calls and checks contents,
 * counts and callbacks along the way, so the order of calls inside a test matters. The last test
 * also follows a cached index through inserts, moves, a sort and removals.
 */
using Quaratia;
using Quaratia.Linq;
using Quaratia.Linq.Collections;
using Quaratia.Utils;

namespace Tests.Collections;

public class CollectionTests
{
    [Fact]
    public void SetsKeepOneOfEachItem()
    {
        // The duplicate 3 is dropped, leaving three items with 3 ahead of 1 and 2; the indexer
        // reads by position, so position 1 holds 1.
        var set = new AxSet<int>(3, 1, 3, 2);
        Assert.Equal(3, set.Count);
        Assert.Equal(1, set[1]);
        // Intersection yields 2 then 3, which is the order of the argument, while the set itself
        // holds 3 before 2.
        Assert.Equal(new[] { 2, 3 }, set.Intersection(new[] { 5, 2, 3 }));
        Assert.Equal(new[] { 1 }, set.Difference(new[] { 2, 3 }));
        // The clone is separate: removing 1 from it leaves the original with three items, and
        // sorting the original leaves the clone as [3, 2].
        var clone = set.Clone();
        clone.Remove(1);
        set.Sort();
        Assert.Equal("[1, 2, 3]", set.ListString());
        Assert.Equal("[3, 2]", clone.ListString());

        var ordered = new OrderedAxSet<string>(new[] { "a", "b", "a", "c" });
        // After adding "a" again the order is [b, c, a], so an item that is added again ends up
        // last.
        ordered.Add("a");
        Assert.Equal("[b, c, a]", ordered.ListString());
        // Move(2, 0) takes the item at position 2 to position 0, turning [b, c, a] into [a, b, c].
        ordered.Move(2, 0);
        Assert.Equal("[a, b, c]", ordered.ListString());
    }

    [Fact]
    public void KeyedCollectionsFindItemsByKey()
    {
        // Each key comes from the selector, here the first letter, so "bob" is found under 'b',
        // and a missing key gives null instead of throwing.
        var names = new KeyList<string, char>(new[] { "ann", "bob" }, name => name[0]);
        Assert.Equal("bob", names.GetItemByKey('b'));
        Assert.Null(names.GetItemByKey('z'));
        // Replacing an item through the indexer keys the new item, so "amy" is then found under
        // 'a'.
        names[0] = "amy";
        Assert.Equal("amy", names.GetItemByKey('a'));
        // Removing the item also removes its key.
        Assert.True(names.Remove("bob"));
        Assert.False(names.ContainsKey('b'));

        var md = new MultiDictionary<string, int>();
        md.Add("a", 1);
        // Values for a key are kept in insertion order without repeats, so 1 followed by 2, 2, 3
        // reads as 1, 2, 3; an unknown key reads as an empty sequence.
        md.Add("a", new[] { 2, 2, 3 });
        Assert.Equal(new[] { 1, 2, 3 }, md["a"]);
        Assert.Empty(md["zz"]);
        Assert.True(md.Contains("a", 3));
    }

    [Fact]
    public void KeyListRefusesADuplicateKeyAndMultiDictionaryDropsAnEmptiedKey()
    {
        var names = new KeyList<string, char>(name => name[0]) { "ann" };
        // "amy" derives the same key 'a' as "ann", so Add throws ArgumentException and "ann" stays
        // under that key.
        Assert.Throws<ArgumentException>(() => names.Add("amy"));
        Assert.Equal("ann", names.GetItemByKey('a'));

        var md = new MultiDictionary<string, int>();
        md.Add("a", new[] { 1, 2 });
        Assert.True(md.Remove("a", 1));
        Assert.True(md.ContainsKey("a"));
        // Removing the last value of a key removes the key too, so Count falls to 0 and a further
        // Remove returns false.
        Assert.True(md.Remove("a", 2));
        Assert.False(md.ContainsKey("a"));
        Assert.Equal(0, md.Count);
        Assert.False(md.Remove("a", 2));
    }

    [Fact]
    public void CachesDropTheirOldestItems()
    {
        // Capacity two, filled with a and b. Adding a, which is present, returns false; adding c
        // returns true and pushes out b, so the cache reads c, a with the newest first.
        var recent = new SimpleCache<string>(2, new[] { "a", "b" });
        Assert.False(recent.Add("a"));
        Assert.True(recent.Add("c"));
        Assert.Equal(new[] { "c", "a" }, recent);

        var released = new List<string>();
        // The capacity is two, so the third SetValue releases the oldest value, a1; the callback
        // given to the constructor logs it before the ItemReleased handler does.
        var pool = new MultiValueCachePool<string, int>(2, (key, value) => released.Add($"{key}{value}"));
        pool.ItemReleased += (sender, e) => released.Add($"event {e.Key}{e.Value}");
        pool.SetValue("a", 1);
        pool.SetValue("b", 2);
        pool.SetValue("a", 3);
        Assert.Equal(new[] { "a1", "event a1" }, released);
        Assert.Equal(2, pool.Count);
        // GetValue returns a value of the key that meets the predicate, or the default, 0 for int,
        // when none does; a1 was released, so no value equals 1.
        Assert.Equal(3, pool.GetValue("a", v => v > 0));
        Assert.Equal(0, pool.GetValue("a", v => v == 1));

        var stream = new MemoryStream();
        // AutoDispose clears the registered pool and disposes the registered stream, which then
        // reports CanRead false.
        CacheUtils.RegisterAutoCleanCachePool(pool);
        CacheUtils.RegisterAutoDisposeObjects(stream);
        CacheUtils.AutoDispose();
        Assert.Equal(0, pool.Count);
        Assert.False(stream.CanRead);
    }

    [Fact]
    public void CachePoolReleasesTheLeastRecentlyUsedValue()
    {
        var released = new List<MemoryStream>();
        // With autoDispose on, the pool disposes each value it releases or removes.
        var pool = new MultiValueCachePool<string, MemoryStream>(2, autoDispose: true);
        pool.ItemReleased += (sender, e) => released.Add(e.Value);
        var first = new MemoryStream();
        var second = new MemoryStream();
        pool.SetValue("a", first);
        pool.SetValue("a", second);
        // Reading first marks it as used, so after first is set again and b is added the pool is
        // over capacity and second, the least recently used value, is released and disposed.
        Assert.Same(first, pool.GetValue("a", s => s == first));
        pool.SetValue("a", first);
        pool.SetValue("b", new MemoryStream());

        Assert.Equal(new[] { second }, released);
        Assert.False(second.CanRead);
        Assert.True(first.CanRead);
        // Removing the key disposes its remaining value and leaves only b.
        pool.Remove("a");
        Assert.False(first.CanRead);
        Assert.Equal(1, pool.Count);
    }

    [Fact]
    public void LimitedStackKeepsTheLastPushes()
    {
        // Capacity two: pushing 3 drops the oldest item, 1, and enumeration runs from the top
        // down.
        var stack = new LimitedStack<int>(2);
        stack.Push(1);
        stack.Push(2);
        stack.Push(3);
        Assert.Equal(new[] { 3, 2 }, stack);
        stack.Pop();
        Assert.Equal(2, stack.Peek());
        Assert.Equal(1, stack.Count);
    }

    [Fact]
    public void CollectionWithEventsReportsChangesAndDisposesItsItems()
    {
        var log = new List<string>();
        var first = new MemoryStream();
        var second = new MemoryStream();
        var items = new CollectionWithEvents<MemoryStream>();
        // Handlers receive the position of each change. The log reads: Add at 0, Insert at 0,
        // Remove of first from 1, then the indexer set logs a removal and an insertion, both at 0.
        items.Inserted += (sender, e) => log.Add($"+{e.Index}");
        items.Removed += (sender, e) => log.Add($"-{e.Index}");

        items.Add(first);
        items.Insert(0, second);
        Assert.True(items.Remove(first));
        items[0] = first;
        Assert.Equal(new[] { "+0", "+0", "-1", "-0", "+0" }, log);
        Assert.Equal(new[] { first }, items);

        // Dispose disposes only the items still held: first is disposed, while second, replaced
        // earlier, stays open.
        items.Dispose();
        Assert.False(first.CanRead);
        Assert.True(second.CanRead);

        // The cached index follows every change of order.
        var names = new CollectionWithEvents<string>(new[] { "b", "c" });
        // Inserting "a" at 0 makes the list [a, b, c], so "c" moves from position 1 to 2.
        names.Insert(0, "a");
        Assert.Equal(2, names.IndexOfCached("c"));
        // SendToIndex(2, 0) moves the item at position 2 to position 0, turning [a, b, c] into [c,
        // a, b], so "b" is at 2; sorting then gives [a, b, c].
        names.SendToIndex(2, 0);
        Assert.Equal(2, names.IndexOfCached("b"));
        names.Sort(Comparer<string>.Default);
        Assert.Equal(0, names.IndexOfCached("a"));
        // The second "a" goes to position 3 and RemoveAt(3) removes that copy, so the first "a" is
        // still found; removing it leaves [b, c] with "c" at 1.
        names.Add("a");
        names.RemoveAt(3);
        Assert.True(names.Contains("a"));
        Assert.True(names.Remove("a"));
        Assert.Equal(1, names.IndexOfCached("c"));
    }
}
