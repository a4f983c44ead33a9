/*
 * Checks two dictionary types: a typed hashtable whose indexer returns the default value for a
 * missing key, and a dictionary that also maps each value back to its key. The tests show that
 * updates and removals keep the reverse map in step, and that a refused add or set leaves both
 * directions unchanged.
 */
using Quaratia.Linq;
using Quaratia.Linq.Collections;

namespace Tests.Collections;

public class DictionaryTests
{
    [Fact]
    public void TypedHashtableReadsMissingKeysAsDefaultAndRefusesDuplicates()
    {
        // Reading a missing key returns null instead of throwing; Add refuses a key that is
        // already present, while the indexer replaces its value.
        var table = new TypedHashtable<string, List<int>>();
        Assert.Null(table["absent"]);

        table.Add("a", new List<int> { 1 });
        Assert.Throws<ArgumentException>(() => table.Add("a", new List<int>()));

        table["a"] = new List<int> { 2 };
        Assert.Equal(2, table["a"][0]);
        Assert.True(table.Remove("a"));
        Assert.Null(table["a"]);
    }

    [Fact]
    public void TwoWayDictionaryKeepsItsReverseMapInStep()
    {
        var map = new TwoWayDictionary<string, int> { { "one", 1 }, { "two", 2 } };
        Assert.Equal("two", map.GetKeyFromValue(2));

        // Setting a new value through the indexer drops the old value 2 from the reverse map.
        map["two"] = 22;
        Assert.False(map.ContainsValue(2));
        Assert.Equal("two", map.GetKeyFromValue(22));

        map.Remove("one");
        Assert.False(map.ContainsValue(1));
        Assert.Throws<KeyNotFoundException>(() => map.GetKeyFromValue(1));
        // KeysFromValues skips a value that has no key, 1 here, where GetKeyFromValue throws
        // KeyNotFoundException.
        Assert.Equal(new[] { "two" }, map.KeysFromValues(new[] { 1, 22 }).ToList());
    }

    [Fact]
    public void TwoWayDictionaryRefusesAValueTwiceAndStaysUnchanged()
    {
        var map = new TwoWayDictionary<string, int> { { "one", 1 }, { "two", 2 } };

        // Adding a value another key holds, adding an existing key and setting a key to a value
        // another key holds each throw, and the checks after show that nothing changed.
        Assert.Throws<ArgumentException>(() => map.Add("uno", 1));
        Assert.Throws<ArgumentException>(() => map.Add("one", 11));
        Assert.Throws<ArgumentException>(() => map["one"] = 2);

        Assert.Equal(2, map.Count);
        Assert.Equal("one", map.GetKeyFromValue(1));
        Assert.False(map.ContainsValue(11));
    }
}
