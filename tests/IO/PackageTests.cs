/*
 * Checks that MultiStore can fold all parts stored under a package id folder into one "bundle"
 * part and expand them again, both into a new stream and in place. PackageStore builds an
 * in-memory store with three parts under Pkg, plus any extra parts given. Each test opens it,
 * bundles or queries it, then reopens the resulting bytes and compares part names and contents
 * using the StoreFiles helpers. The last tests cover lookups by package id, version parts and
 * write times, and the path extension methods that map a package path to its bundle path and back.
 */
using Quaratia.IO;
using Quaratia.Linq;
using static Tests.IO.StoreFiles;

namespace Tests.IO;

public class PackageTests
{
    /// <summary>
    /// With the "N" format, Pkg is the same 32 hex digits with no hyphens, which is the folder name
    /// every package part sits under.
    /// </summary>
    private static readonly Guid PackageGuid = new("0123456789abcdef0123456789abcdef");
    private static readonly string Pkg = PackageGuid.ToString("N");

    /// <summary>
    /// The extra parts are added after the three package parts: a small text part named package,
    /// another named thumbnail, and a 5000-byte page.
    /// </summary>
    private static MemoryStream PackageStore(params (string Name, byte[] Data)[] more) =>
        WriteParts(new[] { (Pkg + "/package", Text("pkg")), (Pkg + "/thumbnail", Text("th")), (Pkg + "/pages/p1", Bytes(5000)) }.Union(more).ToArray());

    [Fact]
    public void BundledStoreServesAndExpandsThePackageParts()
    {
        var bundled = new MemoryStream();
        // The source store is disposed by this using statement before the bundled bytes are read
        // back.
        using (var source = new MultiStore(PackageStore(("top", Text("t"))), AccessMode.Read))
            MultiStore.ToBundledStore(bundled, source);

        // A new MemoryStream over the copied bytes starts at position 0 and does not share
        // bundled's position.
        using var store = new MultiStore(new MemoryStream(bundled.ToArray()), AccessMode.Read);
        // All three package parts now appear as the single part Pkg/bundle, while "top", which is
        // in no package, keeps its own name; strict equivalence rules out any further names.
        Assert.Equivalent(new[] { Pkg + "/bundle", "top" }, store.PartFullNames.ToList(), strict: true);
        // GetPart still serves a bundled part by its original full name.
        Assert.Equal(Text("pkg"), ReadAll(store.GetPart(Pkg + "/package")));
        // ContainsPart sees parts inside bundles only with checkBundles: true; the default call at
        // the next line looks at top-level names only.
        Assert.True(store.ContainsPart(Pkg + "/thumbnail", checkBundles: true));
        Assert.False(store.ContainsPart(Pkg + "/thumbnail"));
        Assert.False(store.ContainsPart(Pkg + "/none", checkBundles: true));

        // The bundle is addressed by its path segments; the expanded copy holds only the parts
        // from inside the bundle, under their full Pkg-prefixed names, and not "top".
        var expanded = Write(target => store.ExpandAndCopyBundle(new[] { Pkg, "bundle" }, target));
        using var result = new MultiStore(expanded, AccessMode.Read);
        var parts = ReadParts(result);
        Assert.Equivalent(new[] { Pkg + "/package", Pkg + "/thumbnail", Pkg + "/pages/p1" }, parts.Keys, strict: true);
        Assert.Equal(Bytes(5000), parts[Pkg + "/pages/p1"]);
    }

    [Fact]
    public void PackagesBundledInPlaceLoadBackIntoAnotherStore()
    {
        var data = PackageStore(("other/x", Text("x")));
        using (var store = new MultiStore(data, AccessMode.ReadWrite))
        {
            // BundleInPlace rewrites the ReadWrite store itself, and Save writes the result into
            // data, which is why data is read only after the using block.
            MultiStore.BundleInPlace(store);
            store.Save();
            Assert.Equivalent(new[] { Pkg + "/bundle", "other/x" }, store.PartFullNames.ToList(), strict: true);
        }

        // LoadFromBundledStore expands the bundle and also copies parts that were never bundled,
        // so other/x comes through as well.
        var loaded = Write(target => MultiStore.LoadFromBundledStore(new MemoryStream(data.ToArray()), target, isLibFile: false));
        using var result = new MultiStore(loaded, AccessMode.Read);
        var parts = ReadParts(result);
        Assert.Equivalent(new[] { Pkg + "/package", Pkg + "/thumbnail", Pkg + "/pages/p1", "other/x" }, parts.Keys, strict: true);
        Assert.Equal(Text("pkg"), parts[Pkg + "/package"]);
        Assert.Equal(Bytes(5000), parts[Pkg + "/pages/p1"]);

        // A bundle part whose bytes are not a bundle makes loading throw; Assert.Throws requires
        // the exact Exception type, not a subclass.
        var broken = WriteParts((Pkg + "/bundle", Text("junk")));
        Assert.Throws<Exception>(() => Write(target => MultiStore.LoadFromBundledStore(broken, target, isLibFile: false)));
    }

    [Fact]
    public void StoreQueriesFindPackagePartsVersionsAndTheLatestWrite()
    {
        var y2020 = new DateTime(2020, 1, 1);
        var y2021 = new DateTime(2021, 1, 1);
        var data = Write(store =>
        {
            // Each part gets only a name and a last-write time and is disposed at once without
            // content.
            foreach (var (name, time) in new[] { (Pkg + "/package", y2020), (Pkg + "/pages/p1", y2020), ("file.version", y2020), ("a/x", y2021), ("a/y", y2020) })
                store.CreatePart(name, time).Dispose();
            // Asked on the store being written, the group time is the latest among a/x (2021) and
            // a/y (2020).
            Assert.Equal(y2021, store.GetLastGroupWrite(new[] { "a" }));
        });

        using var read = new MultiStore(data, AccessMode.Read);
        // Only the two parts under Pkg are returned, not the version or group parts.
        Assert.Equivalent(new[] { Pkg + "/pages/p1", Pkg + "/package" }, read.GetParts(PackageGuid).Select(k => k.ToString()).ToList(), strict: true);
        // Of the five parts only file.version is reported as a version part.
        Assert.Equal(new[] { "file.version" }, read.GetVersionParts());
        Assert.Equal(y2020, read.GetLastWrite(new[] { "a", "y" }));
        Assert.Equal(y2021, read.GetLastGroupWrite(new[] { "a" }));
        // A group with no parts yields DateTime.MinValue rather than throwing.
        Assert.Equal(DateTime.MinValue, read.GetLastGroupWrite(new[] { "nope" }));

        var copied = Write(target => read.CopyPart(new[] { "a", "x" }, target, new[] { "c" }));
        using var copy = new MultiStore(copied, AccessMode.Read);
        Assert.Equal(y2021, copy.GetItem(new[] { "c" }).LastWriteTime);
    }

    [Fact]
    public void PackagePathsMapToAndFromTheirBundle()
    {
        string sub = new string('1', 32);
        // Rooted under "P" with the package id as the second segment it counts; with a package id
        // as the first segment, or "x" in the id's place, it does not.
        Assert.True(new[] { "P", Pkg, "package" }.IsRootPackagePart());
        Assert.False(new[] { Pkg, sub, "package" }.IsRootPackagePart());
        Assert.False(new[] { "P", "x", "package" }.IsRootPackagePart());
        Assert.Equal(PackageGuid, new[] { Pkg, sub, "package" }.PackageId());
        Assert.Equal(Guid.Empty, new[] { "x", "package" }.PackageId());
        // Everything after the package id is replaced by the single segment "bundle".
        Assert.Equal(new[] { "P", Pkg, "bundle" }, new[] { "P", Pkg, "x", "package" }.ToBundlePath());
        Assert.Equal(new[] { sub, "package" }, new[] { Pkg, sub, "package" }.ToBundledPartPath());
        Assert.Equal(new[] { Pkg, "a", "b" }, new[] { "a", "b" }.FromBundledPartPath(PackageGuid));
    }
}
