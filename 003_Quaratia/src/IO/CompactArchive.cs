using System;
using System.Collections.Generic;
using System.IO;

using K4os.Compression.LZ4.Legacy;
using Newtonsoft.Json;

namespace Quaratia.IO.LegacyBitPort
{
    /// <summary>
    /// Reader of the archive that MultiStore.ArchiveGroup writes: HEADER_BLOCK, a uint32 length L,
    /// L bytes of LZ4 compressed JSON index, then one record per part (uint32 crc, uint32 length,
    /// the bytes). The index gives each part's offset counted from the first record.
    /// </summary>
    public class CompactArchive
    {
        public static readonly byte[] HEADER_BLOCK = { 0x51, 0x43, 0x41, 0x01 };

        public class CompactGroup
        {
            public Dictionary<string, CompactGroup> children;
            public Dictionary<string, long> parts;
        }

        public CompactGroup root;

        private Stream _Source;
        private long _RecordsStart;

        /// <summary>
        /// Reads the magic and the index. headerOffset is the archive's start plus the index
        /// length, so the first record lies 8 bytes after it. Returns null and an error on failure.
        /// </summary>
        public static CompactArchive LoadHeader(Stream source, out long headerOffset, out string error)
        {
            headerOffset = 0;
            try
            {
                long start = source.Position;
                byte[] header = new byte[8];
                source.ReadExactly(header);
                for (int i = 0; i < HEADER_BLOCK.Length; i++)
                {
                    if (header[i] != HEADER_BLOCK[i])
                    {
                        error = "Not a compact archive: bad header.";
                        return null;
                    }
                }

                uint length = BitConverter.ToUInt32(header, 4);
                using MemoryStream index = new();
                ReadBytes(source, index, length);
                index.Seek(0, SeekOrigin.Begin);

                CompactArchive archive;
                using (Stream decoded = LZ4Legacy.Decode(index))
                using (StreamReader reader = new(decoded))
                    archive = JsonConvert.DeserializeObject<CompactArchive>(reader.ReadToEnd());

                if (archive?.root == null)
                {
                    error = "Not a compact archive: no root in the index.";
                    return null;
                }

                headerOffset = start + length;
                archive._Source = source;
                archive._RecordsStart = headerOffset + 8;
                error = null;
                return archive;
            }
            catch (Exception e)
            {
                error = "Not a compact archive: " + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads the index; the archive keeps source open to read its parts.
        /// </summary>
        public static bool Load(Stream source, out CompactArchive archive, out string error)
        {
            archive = LoadHeader(source, out _, out error);
            return archive != null;
        }

        /// <summary>
        /// Paths of every part, relative to the archive's root.
        /// </summary>
        public IEnumerable<MultiStoreKey> AllKeys => KeysOf(root, new List<string>());

        private static IEnumerable<MultiStoreKey> KeysOf(CompactGroup group, List<string> path)
        {
            if (group.children != null)
            {
                foreach (var child in group.children)
                {
                    path.Add(child.Key);
                    foreach (var key in KeysOf(child.Value, path))
                        yield return key;
                    path.RemoveAt(path.Count - 1);
                }
            }

            if (group.parts != null)
            {
                foreach (var part in group.parts.Keys)
                    yield return new MultiStoreKey([.. path, part]);
            }
        }

        /// <summary>
        /// A stream of the part's bytes, or null when the archive has no such part.
        /// </summary>
        public Stream GetPart(MultiStoreKey key)
        {
            var group = root;
            for (int i = 0; i < key.Path.Length - 1 && group != null; i++)
                group = group.children?.GetValueOrDefault(key.Path[i]);

            if (group?.parts == null || !group.parts.TryGetValue(key.Path[^1], out long offset))
                return null;

            _Source.Seek(_RecordsStart + offset, SeekOrigin.Begin);
            byte[] record = new byte[8];
            _Source.ReadExactly(record);
            MemoryStream part = new();
            ReadBytes(_Source, part, BitConverter.ToUInt32(record, 4));
            part.Seek(0, SeekOrigin.Begin);
            return part;
        }

        /// <summary>
        /// Copies exactly count bytes from source to target.
        /// </summary>
        public static void ReadBytes(Stream source, Stream target, long count)
        {
            byte[] buffer = new byte[81920];
            while (count > 0)
            {
                int read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read == 0)
                    throw new EndOfStreamException();
                target.Write(buffer, 0, read);
                count -= read;
            }
        }
    }
}
