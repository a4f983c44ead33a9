/*
 * Checks the sequence operators of Quaratia.Linq and the list and dictionary helpers of its
 * Collections namespace against small fixed inputs. ListString renders a result as "[a, b]", so
 * each check compares one string. WORDS is only queried, never changed; its lengths are 4, 3, 5, 4
 * and 4, 20 in all. Several cases pin behaviour that differs from a set or a database join: Union
 * keeps duplicates, null keys group together and joins never match null keys.
 */
using Quaratia.Linq;
using Quaratia.Linq.Collections;

namespace Tests.Linq;

public class EnumerableTests
{
    private static readonly List<string> WORDS = new() { "pear", "fig", "apple", "kiwi", "date" };

    [Fact]
    public void SequenceOperatorsQueryAList()
    {
        Assert.Equal("[pear, kiwi, date]", WORDS.Where(w => w.Length == 4).ListString());
        // Ordered by length first: fig (3); date, kiwi, pear (4) in word order; apple (5).
        Assert.Equal("[fig, date, kiwi, pear, apple]", WORDS.OrderBy(w => w.Length).ThenBy(w => w).ListString());
        // Apple is longest; of the four-letter words pear comes first in descending word order.
        Assert.Equal("[apple, pear]", WORDS.OrderByDescending(w => w.Length).ThenByDescending(w => w).Take(2).ListString());
        // Groups come in the order their key is first seen: 4 from pear, 3 from fig, 5 from apple.
        Assert.Equal("[4:3, 3:1, 5:1]", WORDS.GroupBy(w => w.Length).Select(g => g.Key + ":" + g.Count()).ListString());
        Assert.Equal("[fig3, apple5]", WORDS.Join(new[] { 3, 5, 6 }, w => w.Length, n => n, (w, n) => w + n).ListString());
        // GroupJoin keeps an outer item with no match, so 6 gets an empty group and renders as "6
        // ".
        Assert.Equal("[3 fig, 5 apple, 6 ]", new[] { 3, 5, 6 }.GroupJoin(WORDS, n => n, w => w.Length, (n, ws) => n + " " + ws.ListString().Trim('[', ']')).ListString());
        Assert.Equal("pear", WORDS.First());
        Assert.Equal("date", WORDS.Last(w => w.Length == 4));
        // Skip with no argument skips one item, dropping pear.
        Assert.Equal("[fig, apple]", WORDS.Skip().Take(2).ListString());
        Assert.Equal(20, WORDS.Aggregate(0, (total, w) => total + w.Length));
        Assert.Equal(20, WORDS.Sum(w => w.Length));
        Assert.Equal(4.0, WORDS.Select(w => (double)w.Length).Average());
        Assert.Equal(3, WORDS.Select(w => w.Length).Min());
        Assert.Equal("pear", WORDS.Max(w => w));
        Assert.Equal("[1, 2, 3]", new[] { 1, 2, 1, 3 }.Distinct().ListString());
        // This Union appends the second sequence, keeping the repeated 2.
        Assert.Equal("[1, 2, 2, 3]", new[] { 1, 2 }.Union(new[] { 2, 3 }).ListString());
        // Items are kept when found in any of the given sequences, here {1} or {1, 2}.
        Assert.Equal("[1, 2]", new[] { 1, 2, 3 }.In(new[] { 1 }, new[] { 1, 2 }).ListString());
        Assert.True(new[] { 1, 1, 2 }.IsEquivalentTo(new[] { 2, 1, 1 }));
        // Equivalence compares how often each item occurs, ignoring order, so two 1s against one 1
        // fails.
        Assert.False(new[] { 1, 1, 2 }.IsEquivalentTo(new[] { 1, 2, 2 }));

        var pairs = new[] { new AxPair<string, int>("a", 1), new AxPair<string, int>("b", 2) };
        Assert.Equal("[a, b]", pairs.SelectFirst().ListString());
        Assert.Equal("[1, 2]", pairs.SelectSecond().ListString());
        Assert.Equal("a => 1\nb => 2", new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }.DictString());
    }

    [Fact]
    public void GroupByPutsNullKeysInOneGroupFirst()
    {
        // The null key gets one group and it comes first, although null is only the second item.
        var groups = new[] { "x", null, "y", "x", null }.GroupBy(s => s).ToList();

        Assert.Null(groups[0].Key);
        Assert.Equal(2, groups[0].Count());
        Assert.Equal("[x, y]", groups.Skip().Select(g => g.Key).ListString());
        Assert.Equal(2, groups[1].Count());
    }

    [Fact]
    public void JoinsMatchNoNullKeys()
    {
        var outer = new[] { null, "fig" };
        var inner = new[] { "fig", null };
        // The null items on both sides are not paired; only fig matches fig.
        Assert.Equal("[figfig]", outer.Join(inner, s => s, s => s, (o, i) => o + i).ListString());
        // The outer null still gets a result, with an empty group counted as 0.
        Assert.Equal("[0, 1]", outer.GroupJoin(inner, s => s, s => s, (o, group) => group.Count()).ListString());
    }

    [Fact]
    public void ListAndDictionaryHelpersEditInPlace()
    {
        var list = new List<string> { "a", "b", "c", "d", "e" };
        // Removing indexes 3 and 1 drops d and b, leaving a, c, e.
        list.RemoveAtIndexes(new[] { 3, 1 });
        // The count is of items actually removed: e is, z is absent, giving 1.
        Assert.Equal(1, list.RemoveItems("e", "z"));
        list.Push("f");
        Assert.Equal("f", list.Peek());
        Assert.Equal("f", list.Pop());
        Assert.Equal("[a, c]", list.ListString());

        var dupes = new List<string> { "Aa", "b", "aa", "B", "c" };
        // The first of each case-insensitive group is kept: Aa over aa and b over B.
        dupes.RemoveDuplicates((x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase));
        Assert.Equal("[Aa, b, c]", dupes.ListString());

        var ages = new Dictionary<string, int> { { "bo", 30 }, { "al", 20 }, { "cy", 25 } };
        // Keys sorted by value: al 20, cy 25, bo 30.
        Assert.Equal("[al, cy, bo]", ages.ToDictSortedByValue().Keys.ListString());
        Assert.Equal("cy", ages.KeyFromValue(25));
        // The missing key zz is skipped rather than yielding a value.
        Assert.Equal("[25, 20]", ages.ValuesFromKeys(new[] { "cy", "zz", "al" }).ListString());
    }

    [Fact]
    public void StableSortKeepsEqualItemsInOrderAndRemoveWhereReturnsTheRemoved()
    {
        var items = new List<string> { "b2", "a1", "b1", "a2", "c1" };
        // The comparer looks only at the first letter, so b2 and b1 compare equal and keep their
        // original order.
        items.StableSort(Comparer<string>.Create((x, y) => x[0].CompareTo(y[0])));
        Assert.Equal("[a1, a2, b2, b1, c1]", items.ListString());

        var numbers = new List<int> { 1, 2, 3, 4, 5 };
        ICollection<int> removed = numbers.RemoveWhere(n => n % 2 == 0);
        Assert.Equal("[2, 4]", removed.ListString());
        Assert.Equal("[1, 3, 5]", numbers.ListString());
        // When nothing matches, the removed collection is empty.
        Assert.Empty(numbers.RemoveWhere(n => n > 9));
    }
}
