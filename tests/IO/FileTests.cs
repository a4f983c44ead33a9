/*
 * Checks the file and stream helpers: gzip compression and its detection, finding prototype files
 * by extension, copying and deleting folder trees, and splitting paths into name, folder and
 * extension. The tests that touch the disk work inside the temporary folder that TempFolderTest
 * provides.
 */
using Quaratia.IO;
using Quaratia.Linq;
using static Tests.IO.StoreFiles;

namespace Tests.IO;

public class FileTests : TempFolderTest
{
    [Fact]
    public void GzipRoundTripIsDetectedAndGivesTheBytesBack()
    {
        var zipped = new MemoryStream();
        // Disposing the gzip stream completes the compressed data, so the bytes are read only
        // after the using block.
        using (var gzip = zipped.Gzip())
            gzip.Write(Bytes(5000));

        var copy = new MemoryStream();
        // After IsGzipped the position is still 0, so UnGzip reads from the start.
        StreamFunctions.CopyTo(new MemoryStream(zipped.ToArray()), copy);
        Assert.True(copy.IsGzipped());
        Assert.Equal(0, copy.Position);
        Assert.Equal(Bytes(5000), copy.UnGzip().ToBytes());
        Assert.False(new MemoryStream(Bytes(10)).IsGzipped());
    }

    [Fact]
    public void FilesAreFoundCopiedAndDeleted()
    {
        string src = Path.Combine(Folder, "src"), dest = Path.Combine(Folder, "dest");
        Directory.CreateDirectory(Path.Combine(src, "sub"));
        foreach (string name in new[] { "a.rp", "d.rplib", "c.txt", Path.Combine("sub", "b.RP") })
            File.WriteAllText(Path.Combine(src, name), name);

        // Extension matching ignores case and can search subfolders, so sub/b.RP is found for .rp;
        // PrototypesFromFolder returns the .rp and .rplib files of the folder itself but not of
        // sub.
        Assert.Equivalent(new[] { Path.Combine(src, "a.rp"), Path.Combine(src, "sub", "b.RP") }, GetFiles.GetFilesFromDir(src, ".rp", true).ToList(), strict: true);
        Assert.Equivalent(new[] { Path.Combine(src, "a.rp"), Path.Combine(src, "d.rplib") }, GetFiles.PrototypesFromFolder(src).ToList(), strict: true);

        GetFiles.CopyDirectory(Path.Combine(src, "sub"), Path.Combine(Folder, "new"));
        Assert.True(File.Exists(Path.Combine(Folder, "new", "b.RP")));
        // The filter picks files to leave out: c.txt is not copied, while subfolders are copied
        // along with their files.
        GetFiles.CopyDirectory(src, dest, info => info.Name == "c.txt");
        Assert.Equal(Path.Combine("sub", "b.RP"), File.ReadAllText(Path.Combine(dest, "sub", "b.RP")));
        Assert.False(File.Exists(Path.Combine(dest, "c.txt")));

        // A read-only file inside the tree does not stop DeleteDirectory from removing it all.
        File.SetAttributes(Path.Combine(dest, "a.rp"), FileAttributes.ReadOnly);
        GetFiles.DeleteDirectory(dest);
        Assert.False(Directory.Exists(dest));
    }

    [Fact]
    public void PathHelpersIgnoreDotsInFolderNames()
    {
        // Only the last dot of the file name starts the extension, and dots in folder names are
        // ignored.
        string path = Path.Combine("x.d", "y", "name.v1.rp");

        Assert.Equal("name.v1", path.FileName());
        Assert.Equal("name.v1.rp", path.FileName(withExtension: true));
        Assert.Equal(Path.Combine("x.d", "y"), path.Folder());
        Assert.Equal(".rp", path.Extension());
        Assert.Equal(Path.Combine("x.d", "y", "name.v1"), path.NoExtension());
        // A file name with no dot gives an empty extension even though its folder name has one;
        // CombineHtml joins with a forward slash and drops the trailing slash.
        Assert.Equal("", Path.Combine("x.d", "noext").Extension());
        Assert.Equal("a/b", GetFiles.CombineHtml("a", "b/"));
    }
}
