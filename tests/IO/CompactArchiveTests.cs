/*
 * Round-trips multi-part stores through the compact archive format. RoundTrip reads a source
 * store, writes its parts to an archive through an optional group filter, loads the archive into a
 * new store and returns each part's bytes by full name. The tests check that names, sizes and
 * contents come back unchanged, that widget-info parts come back only when loading as a library
 * file, that a filter on top-level groups keeps parts outside any group, and that an archive with
 * a wrong header is refused with an error message.
 */
using Quaratia.IO;
using static Tests.IO.StoreFiles;

namespace Tests.IO;

public class CompactArchiveTests
{
    /// <summary>
    /// Writing leaves the archive positioned at its end, so it is rewound before loading;
    /// LoadArchive reports failure through its return value and error text, which the assert shows.
    /// </summary>
    private static Dictionary<string, byte[]> RoundTrip(MemoryStream source, Func<string, bool> filter, bool isLibFile)
    {
        var archive = new MemoryStream();
        using (var store = new MultiStore(source, AccessMode.Read))
            MultiStore.ToCompactArchive(archive, store, filter);

        archive.Seek(0, SeekOrigin.Begin);
        var loaded = Write(target =>
        {
            Assert.True(MultiStore.LoadArchive(archive, target, isLibFile, out string error), error);
        });
        using var result = new MultiStore(loaded, AccessMode.Read);
        return ReadParts(result);
    }

    [Fact]
    public void ArchiveLoadsBackTheSamePartsAndBytes()
    {
        // The parts cover a root part, nested groups, a 10000-byte part and an empty one, so sizes
        // from zero upward are checked.
        var source = WriteParts(("top", Text("root part")), ("g/a", Text("hello")), ("g/h/big", Bytes(10000)), ("g/empty", new byte[0]));

        var parts = RoundTrip(source, null, isLibFile: false);

        Assert.Equivalent(new[] { "g/a", "g/empty", "g/h/big", "top" }, parts.Keys, strict: true);
        Assert.Equal(Text("hello"), parts["g/a"]);
        Assert.Equal(Bytes(10000), parts["g/h/big"]);
        Assert.Empty(parts["g/empty"]);
        Assert.Equal(Text("root part"), parts["top"]);
    }

    [Fact]
    public void WidgetInfoPartsLoadOnlyForLibraryFiles()
    {
        var source = WriteParts(("w/widgetinfo", Text("info")), ("w/data", Text("data")));
        // Each round trip gets its own source stream, so the bytes are copied before the first one
        // runs.
        var copy = new MemoryStream(source.ToArray());

        Assert.False(RoundTrip(source, null, isLibFile: false).ContainsKey("w/widgetinfo"));
        Assert.Equal(Text("info"), RoundTrip(copy, null, isLibFile: true)["w/widgetinfo"]);
    }

    [Fact]
    public void FilterOnTopLevelGroupsKeepsRootParts()
    {
        var source = WriteParts(("top", Text("t")), ("keep/x", Text("x")), ("drop/y", Text("y")));

        // The filter is given each top-level group name; parts outside any group are kept whatever
        // it returns.
        var parts = RoundTrip(source, name => name == "keep", isLibFile: false);

        Assert.Equivalent(new[] { "keep/x", "top" }, parts.Keys, strict: true);
    }

    [Fact]
    public void BadMagicIsRefusedWithAMessage()
    {
        // Eight bytes that do not begin with the archive header make LoadArchive return false with
        // a non-empty error.
        var bad = new MemoryStream(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0 });
        var target = new MultiStore(new MemoryStream(), AccessMode.Write);

        Assert.False(MultiStore.LoadArchive(bad, target, false, out string error));
        Assert.False(string.IsNullOrEmpty(error));
    }
}
