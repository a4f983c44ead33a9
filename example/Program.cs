using System.Text;
using Quaratia.IO;

// Writes two parts to a MultiStore in a temp file, reopens the file and prints them.
string path = Path.Combine(Path.GetTempPath(), $"example-{Guid.NewGuid():N}.store");
try
{
    using (var file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
    using (var store = new MultiStore(file, AccessMode.Write))
    {
        using (var part = store.CreatePart(new[] { "docs", "greeting" }))
            part.Write(Encoding.UTF8.GetBytes("Hello from a MultiStore part."));
        using (var part = store.CreatePart("notes"))
            part.Write(Encoding.UTF8.GetBytes("Parts are stored in pages of 4 KB."));
    }

    using (var file = new FileStream(path, FileMode.Open, FileAccess.Read))
    using (var store = new MultiStore(file, AccessMode.Read))
    {
        foreach (string name in store.PartFullNames)
        {
            using var reader = new StreamReader(store.GetPart(name));
            Console.WriteLine($"{name}: {reader.ReadToEnd()}");
        }
    }
}
finally
{
    File.Delete(path);
}
