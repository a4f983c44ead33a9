/*
 * Tests MultiStore, a single stream that holds named parts arranged in groups, as it writes,
 * reads, seeks, edits and saves. Parts are addressed by a key of name segments or by a full name
 * joined with the store's separator; Items lists only parts outside any group. Copy opens a new
 * read-only store over a snapshot of the bytes, so each check sees only what was saved. The later
 * tests edit in ReadWrite mode: overwriting, adding, deleting single parts and whole groups, a
 * header longer than a page, and a nested transaction that leaves its save to the outer one.
 */
using Quaratia.IO;
using Quaratia.Linq;
using static Tests.IO.StoreFiles;

namespace Tests.IO;

public class MultiStoreTests : TempFolderTest
{
    /// <summary>
    /// Snapshots the bytes, so the reader sees only what had been written when Copy was called.
    /// </summary>
    private static MultiStore Copy(MemoryStream data) => new(new MemoryStream(data.ToArray()), AccessMode.Read);

    [Fact]
    public void StoreFileWrittenThenReopenedGivesBackEveryPart()
    {
        string file = Path.Combine(Folder, "store.rp");
        // Parts are created from key segments, a full name and a MultiStoreKey, plus an empty part
        // disposed without writing; disposing the store writes them all to the file.
        using (var store = new MultiStore(File.Create(file), AccessMode.Write))
        {
            using (var part = store.CreatePart(new[] { "a", "b" }))
                part.Write(Text("hello"));
            using (var part = store.CreatePart("big"))
                part.Write(Bytes(10000));
            using (var part = store.CreatePart(new MultiStoreKey(new[] { "exact" })))
                part.Write(Bytes(8168));
            store.CreatePart("empty").Dispose();
        }

        using var read = new MultiStore(File.OpenRead(file), AccessMode.Read);
        // Full names join segments with /; GetPart returns null for a missing name, and
        // ContainsPart is false for a group name.
        Assert.Equivalent(new[] { "a/b", "big", "exact", "empty" }, read.PartFullNames.ToList(), strict: true);
        Assert.Contains(new MultiStoreKey(new[] { "a", "b" }), read.PartKeys.ToList());
        Assert.Equal(Text("hello"), ReadAll(read.GetPart("a", "b")));
        Assert.Equal(Bytes(10000), ReadAll(read.GetPart("big")));
        Assert.Equal(Bytes(8168), ReadAll(read.GetPart("exact")));
        Assert.Empty(ReadAll(read.GetPart("empty")));
        Assert.Null(read.GetPart("missing"));
        Assert.Equal(8168, read.GetItem(new[] { "exact" }).Length);
        Assert.Equivalent(new[] { "big", "exact", "empty" }, read.Items.Select(i => i.Key.ToString()).ToList(), strict: true);
        Assert.Equal(new[] { "a" }, read.Groups.Keys.ToList());
        Assert.True(read.ContainsPart("a/b"));
        Assert.False(read.ContainsPart("a"));
        Assert.True(read.ContainsGroup(new[] { "a" }));
        Assert.False(read.ContainsGroup(new[] { "zz" }));
        // Changing Separator changes how full names are split, so a\b then names the same part.
        read.Separator = '\\';
        Assert.True(read.ContainsPart("a\\b"));
        Assert.Equal(Text("hello"), ReadAll(read.GetPart("a\\b")));
    }

    [Fact]
    public void SeekingBackAndForthReadsTheRightBytes()
    {
        using var store = new MultiStore(WriteParts(("big", Bytes(10000))), AccessMode.Read);
        using var part = store.GetPart("big");
        var buffer = new byte[10];

        // The offsets jump forward and back across the part, down to 0, so each Seek must find the
        // right bytes; Seek returns the new position and each read advances it by 10.
        foreach (int offset in new[] { 5000, 100, 9000, 4084, 0 })
        {
            Assert.Equal(offset, part.Seek(offset, SeekOrigin.Begin));
            Assert.Equal(10, part.Read(buffer, 0, 10));
            Assert.Equal(Bytes(10000).Skip(offset).Take(10).ToArray(), buffer);
            Assert.Equal(offset + 10, part.Position);
        }
    }

    [Fact]
    public void ReadsThatEndOnAPageBoundaryGoOnToTheNextPage()
    {
        // Two reads of 4084 bytes cover all 8168 bytes, the second starting where the first
        // stopped; a third read at the end returns 0, as does any read of an empty part.
        using var store = new MultiStore(WriteParts(("exact", Bytes(8168)), ("empty", new byte[0])), AccessMode.Read);
        using var part = store.GetPart("exact");
        var buffer = new byte[4084];

        Assert.Equal(4084, part.Read(buffer, 0, 4084));
        Assert.Equal(4084, part.Position);
        Assert.Equal(4084, part.Read(buffer, 0, 4084));
        Assert.Equal(Bytes(8168).Skip(4084).ToArray(), buffer);
        Assert.Equal(0, part.Read(buffer, 0, 4084));
        Assert.Equal(0, store.GetPart("empty").Read(buffer, 0, 1));
    }

    [Fact]
    public void HeaderLongerThanOnePageIsReadAndSavedAgain()
    {
        // Three hundred 32-character names make the header longer than one page; reopening in
        // ReadWrite, adding a part and saving must keep all 301 parts.
        var names = System.Linq.Enumerable.Range(0, 300).Select(i => Guid.NewGuid().ToString("N")).ToList();
        var data = Write(store =>
        {
            foreach (string name in names)
                using (var part = store.CreatePart(name))
                    part.Write(Text(name));
        });

        using (var store = new MultiStore(data, AccessMode.ReadWrite))
        {
            using (var part = store.CreatePart("added"))
                part.Write(Text("added"));
            store.Save();
            store.Close(retainStream: true);
        }

        using var read = Copy(data);
        var parts = ReadParts(read);
        Assert.Equal(301, parts.Count);
        foreach (string name in names)
            Assert.Equal(Text(name), parts[name]);
        Assert.Equal(Text("added"), parts["added"]);
    }

    [Fact]
    public void ReadWriteStoreSavesOverwrittenAddedAndDeletedParts()
    {
        // Overwriting a/x replaces its bytes, Delete without recurse removes a single part and
        // Delete with recurse removes a whole group; Save writes all of it back into the same
        // stream.
        var data = WriteParts(("a/x", Text("old")), ("a/y", Text("y")), ("g/h/z", Text("z")), ("keep", Bytes(5000)));
        using (var store = new MultiStore(data, AccessMode.ReadWrite))
        {
            using (var part = store.CreatePart("a/x"))
                part.Write(Text("new"));
            using (var part = store.CreatePart("b/added"))
                part.Write(Bytes(9000));
            store.Delete(new[] { "a", "y" });
            store.Delete(new[] { "g" }, recurse: true);
            store.Save();
        }

        using var read = Copy(data);
        var parts = ReadParts(read);
        Assert.Equivalent(new[] { "a/x", "b/added", "keep" }, parts.Keys, strict: true);
        Assert.Equal(Text("new"), parts["a/x"]);
        Assert.Equal(Bytes(9000), parts["b/added"]);
        Assert.Equal(Bytes(5000), parts["keep"]);
    }

    [Fact]
    public void GroupsAreDeletedAlsoWhenTheirParentHasNoPartsOfItsOwn()
    {
        var data = WriteParts(("g/h/x", Text("x")), ("g/h/y", Text("y")), ("g/k/z", Text("z")), ("o/w", Text("w")));
        using (var store = new MultiStore(data, AccessMode.ReadWrite))
        {
            // No part sits outside a group, so Items is empty; deleting g/h leaves the sibling
            // group g/k untouched.
            Assert.Empty(store.Items);
            store.Delete(new[] { "g", "h" }, recurse: true);
            Assert.Equivalent(new[] { "g/k/z", "o/w" }, store.PartFullNames.ToList(), strict: true);
            // Deleting g with recurse removes g/k/z as well.
            store.Delete(new[] { "g" }, recurse: true);
            // The freed pages are handed out again to the next part.
            using (var part = store.CreatePart("n"))
                part.Write(Bytes(9000));
            store.Save();
        }

        using var read = Copy(data);
        var parts = ReadParts(read);
        Assert.Equivalent(new[] { "n", "o/w" }, parts.Keys, strict: true);
        Assert.Equal(Bytes(9000), parts["n"]);
        Assert.Equal(Text("w"), parts["o/w"]);
    }

    [Fact]
    public void NestedTransactionLeavesTheSaveAndFreedPagesToTheOuterOne()
    {
        var data = WriteParts(("a", Text("a")));
        var store = new MultiStore(data, AccessMode.ReadWrite);
        // The inner TrapTransaction returns null, so the outer one keeps control; the Save inside
        // does not write yet, as the snapshot still holds part a.
        using (store.TrapTransaction())
        {
            Assert.Null(store.TrapTransaction());
            store.Delete(new[] { "a" });
            using (var part = store.CreatePart("b"))
                part.Write(Bytes(5000));
            store.Save();

            using var before = Copy(data);
            Assert.Equal(Text("a"), ReadParts(before)["a"]);
        }

        // Ending the outer transaction writes the delete and the new part, so only b remains, with
        // its 5000 bytes.
        using var after = Copy(data);
        Assert.Equal(new[] { "b" }, after.PartFullNames.ToList());
        Assert.Equal(Bytes(5000), ReadAll(after.GetPart("b")));
        store.Close();
    }
}
