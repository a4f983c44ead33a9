// Stand-in for K4os.Compression.LZ4.Legacy (the package is not served here). The data is
// compressed for real with the served K4os.Compression.LZ4 codec, in chunks of its own: each Flush
// writes what is buffered as one chunk (int32 raw length, int32 compressed length, bytes), and
// the decoder reads chunks until its stream ends. The inner stream is left open.
namespace K4os.Compression.LZ4.Legacy;

public static class LZ4Legacy
{
    public static Stream Encode(Stream target)
    {
        return new LZ4ChunkStream(target, true);
    }

    public static Stream Decode(Stream source)
    {
        return new LZ4ChunkStream(source, false);
    }

    private class LZ4ChunkStream(Stream inner, bool encoding) : Stream
    {
        private readonly MemoryStream _Pending = new();
        private byte[] _Chunk = Array.Empty<byte>();
        private int _ChunkPosition;

        public override bool CanRead => !encoding;
        public override bool CanSeek => false;
        public override bool CanWrite => encoding;
        public override long Length => throw new NotSupportedException();
        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!encoding)
                throw new NotSupportedException();
            _Pending.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            if (!encoding || _Pending.Length == 0)
                return;

            byte[] raw = _Pending.ToArray();
            byte[] compressed = new byte[LZ4Codec.MaximumOutputSize(raw.Length)];
            int length = LZ4Codec.Encode(raw, 0, raw.Length, compressed, 0, compressed.Length);
            inner.Write(BitConverter.GetBytes(raw.Length), 0, 4);
            inner.Write(BitConverter.GetBytes(length), 0, 4);
            inner.Write(compressed, 0, length);
            inner.Flush();
            _Pending.SetLength(0);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (encoding)
                throw new NotSupportedException();
            if (_ChunkPosition == _Chunk.Length && !ReadChunk())
                return 0;

            int read = Math.Min(count, _Chunk.Length - _ChunkPosition);
            Array.Copy(_Chunk, _ChunkPosition, buffer, offset, read);
            _ChunkPosition += read;
            return read;
        }

        private bool ReadChunk()
        {
            byte[] header = new byte[8];
            if (inner.ReadAtLeast(header, 8, false) < 8)
                return false;

            byte[] compressed = new byte[BitConverter.ToInt32(header, 4)];
            inner.ReadExactly(compressed);
            _Chunk = new byte[BitConverter.ToInt32(header, 0)];
            if (LZ4Codec.Decode(compressed, 0, compressed.Length, _Chunk, 0, _Chunk.Length) != _Chunk.Length)
                throw new InvalidDataException("Corrupt LZ4 chunk.");
            _ChunkPosition = 0;
            return true;
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Flush();
            base.Dispose(disposing);
        }
    }
}
