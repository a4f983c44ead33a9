/*
 * Builds a MultiStore over a MemoryStream, lets a callback fill it, closes it while keeping the
 * stream and returns the stream so a test can reopen the bytes; the other helpers read every part
 * into a dictionary and make byte content.
 */
using System.Text;
using Quaratia.IO;

namespace Tests.IO;

/// <summary>
/// Stores kept in memory streams: written in one go, then opened again as a caller would.
/// </summary>
internal static class StoreFiles
{
    public static MemoryStream Write(Action<MultiStore> fill)
    {
        var data = new MemoryStream();
        using var store = new MultiStore(data, AccessMode.Write);
        fill(store);
        // retainStream keeps data open after the store closes, so the caller can still read or
        // copy it.
        store.Close(retainStream: true);
        return data;
    }

    public static MemoryStream WriteParts(params (string Name, byte[] Data)[] parts)
    {
        return Write(store =>
        {
            foreach (var (name, bytes) in parts)
                using (var part = store.CreatePart(name))
                    part.Write(bytes);
        });
    }

    public static Dictionary<string, byte[]> ReadParts(MultiStore store)
    {
        var parts = new Dictionary<string, byte[]>();
        // Each part is opened, read to the end and disposed before the next one.
        foreach (string name in store.PartFullNames)
            using (var part = store.GetPart(name))
                parts[name] = ReadAll(part);
        return parts;
    }

    public static byte[] Text(string text) => Encoding.UTF8.GetBytes(text);

    public static byte[] Bytes(int count)
    {
        var bytes = new byte[count];
        for (int i = 0; i < count; i++)
            bytes[i] = (byte)(i * 7 + i / 251);
        return bytes;
    }

    public static byte[] ReadAll(Stream stream)
    {
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        return copy.ToArray();
    }
}
