/*
 * Stream helpers for copying, turning streams into byte arrays or MemoryStreams, gzip wrapping and
 * detection, and byte-for-byte comparison. Several of them rewind with Seek and so need seekable
 * streams. The comparison pins two 4096-byte buffers and checks them with pointer reads in
 * UnsafeCompare.
 */
namespace Quaratia.IO
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using ICSharpCode.SharpZipLib.GZip;


    public static class StreamFunctions
    {
        /// <summary>
        /// src is rewound so the whole stream is copied; a seekable target is rewound afterwards so
        /// it can be read from the start.
        /// </summary>
        public static void CopyTo(Stream src, Stream target) {
            src.Seek(0, System.IO.SeekOrigin.Begin);
            src.CopyTo(target);
            if (target.CanSeek)
                target.Seek(0,SeekOrigin.Begin);
        }

        /// <summary>
        /// Copies contents of src to byte array.
        /// </summary>
        public static byte[] ToBytes(this Stream src) {
            // MemoryStream.ToArray returns the full contents whatever the position, while the
            // fallback copies only from src's current position to its end.
            switch (src) {
            case ChunkedMemoryStream chunked:
                return chunked.ToArray();
            case MemoryStream mm:
                return mm.ToArray();
            default:
                var bb = new ChunkedMemoryStream();
                src.CopyTo(bb);
                return bb.ToArray();
            }
        }

        public static void CopyFrom(Stream target, Stream src) {
            // Both streams are rewound; bytes in target past the copied length remain, since its
            // length is not set.
            src.Seek(0, SeekOrigin.Begin);
            target.Seek(0, SeekOrigin.Begin);
            src.CopyTo(target);
        }


        static readonly byte[] GZIP_MAGIC = new byte[] {
     0x1f, 0x8b
     };
        
        /// <summary>
        /// The wrapper must be finished or disposed for the gzip trailer to reach output.
        /// </summary>
        public static Stream Gzip(this Stream output) {
            return new GZipOutputStream(output);
        }

        public static Stream UnGzip(this Stream input) {
            return new GZipInputStream(input);
        }

        /// <summary>
        /// Returns source as a memorystream
        /// </summary>
        public static MemoryStream ToMemoryStream(this Stream source) {
            var result = new MemoryStream();
            source.CopyTo(result);
            // The copy starts at source's current position; the result is rewound so the caller
            // reads it from the start.
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        public static bool IsGzipped(this Stream source) {
            // Leaves source at position 0, not where it was; a stream shorter than two bytes keeps
            // zeros in buf and so compares unequal.
            source.Seek(0, SeekOrigin.Begin);


            var buf = new byte[2];
            source.Read(buf, 0, 2);
            source.Seek(0, SeekOrigin.Begin);


            return buf.SequenceEqual(GZIP_MAGIC);
        }

        public static unsafe bool Eq(this Stream s1, Stream s2) {

            var buf1 = new byte[4096];
            var buf2 = new byte[4096];

            fixed (byte* b1 = buf1, b2 = buf2) {

                // Lengths are checked first; reading then starts at each stream's current
                // position, so both should be at the start.
                if (s1.Length != s2.Length)
                    return false;

                for (; ; ) {
                    var read1 = s1.Read(buf1, 0, 4096);
                    var read2 = s2.Read(buf2, 0, 4096);

                    if (read1 != read2)
                        throw new InvalidOperationException("The same bytes should alsways be readable because of the length check");

                    if (!UnsafeCompare(b1, b2, read1))
                        return false;

                    // The loop ends only after a read returns 0, once that zero-length comparison
                    // has passed.
                    if (read1 <= 0)
                        break;
                }
            }

            return true;
        }

        static unsafe bool UnsafeCompare(byte* p1, byte* p2, long length) {
            byte* x1 = p1;
            byte* x2 = p2;


            // Compare eight bytes at a time.
            for (var i = 0; i < length / 8; i++) {
                if (*((long*)x1) != *((long*)x2))
                    return false;

                x1 += 8;
                x2 += 8;
            }

            // The remaining 0 to 7 bytes are split by the bits of length: for 13 bytes, one long
            // covers 8, bit 4 adds an int compare, bit 2 is clear, and bit 1 compares the last
            // byte.
            if ((length & 4) != 0) {
                if (*((int*)x1) != *((int*)x2))
                    return false;

                x1 += 4;
                x2 += 4;
            }

            if ((length & 2) != 0) {
                if (*((short*)x1) != *((short*)x2))
                    return false;
                x1 += 2;
                x2 += 2;
            }

            if ((length & 1) != 0) {
                if (*x1 != *x2)
                    return false;
            }

            return true;
        }
    }
}
