/*
 * Stores many named parts inside one seekable stream divided into 4096-byte pages, and converts
 * such stores to and from a compact archive format. Each part is written through a PartStream as a
 * chain of pages: every page starts with the part's Id and ends with an epilogue naming either the
 * next page or the byte count on the last page. A header part, which always begins at page 0,
 * holds LZ4-compressed JSON describing each item's key, page ranges, length and write time, plus a
 * heap of free pages. It is loaded when the store opens and rewritten by Save or Close. All access
 * to the underlying stream goes through one reentrant monitor lock, so callers on several threads
 * serialize on its single position.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Quaratia.Constants;
using Quaratia.Core.Utils;
using Quaratia.Diagnostics;
using Quaratia.IO.LegacyBitPort;
using Quaratia.Linq;
using Quaratia.Utils;

using ICSharpCode.SharpZipLib.Zip;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using K4os.Compression.LZ4;
using K4os.Compression.LZ4.Legacy;

using ErrorEventArgs = Newtonsoft.Json.Serialization.ErrorEventArgs;
using Range = Quaratia.Core.Utils.Range;

namespace Quaratia.IO {
   /// <summary>
   /// Implements the store and archive-reader interfaces over a single stream. Mode is fixed at
   /// construction and decides whether the header is read, created fresh or rewritten.
   /// </summary>
   public class MultiStore : IDisposable, IMultiStore, IArchiveReader {
        /// <summary>
        /// Every part occupies whole pages. A page's byte offset in the stream is its page number
        /// times this size.
        /// </summary>
        private const long PAGE_SIZE = 4096;
        /// <summary>
        /// The preamble holds the owning part's 4-byte Id, written with BitConverter in host byte
        /// order.
        /// </summary>
        private const long PAGE_PREAMBLE_SIZE = 4;
        /// <summary>
        /// The epilogue is a 4-byte tagged word followed by 4 zero bytes. Only the first word is
        /// read back.
        /// </summary>
        private const long PAGE_EPILOGUE_SIZE = 8;
        /// <summary>
        /// Usable bytes per page are 4096 - 4 - 8 = 4084. Part positions map onto pages in steps of
        /// this size.
        /// </summary>
        private const long PAGE_PAYLOAD = PAGE_SIZE - PAGE_PREAMBLE_SIZE - PAGE_EPILOGUE_SIZE;
        public const long PAGE_METADATA_SIZE = PAGE_PREAMBLE_SIZE + PAGE_EPILOGUE_SIZE;

        /// <summary>
        /// Stored in the top byte of the epilogue word. The low 24 bits carry either the next page
        /// number or the byte count on the final page.
        /// </summary>
        private enum EpilogueTag : byte
        {
            NextPage = 1,
            EndLocation = 2
        }
        public const uint MAGIC_WORD = 0;

        /// <summary>
        /// Number of pages added to the free heap each time the store runs out of free pages.
        /// </summary>
        const int STORE_GROWTH_SIZE = 256;

        public const char DEFAULT_SEPARATOR = '/';

        string _DebugFile;
        [DebuggerDisplay("{GetType().Name} - {Info.Key}")]
        private class PartStream : Stream {
            /// <summary>
            /// Last name extension, compared in lower case, that marks a part whose content must
            /// begin with the gzip magic bytes when the compressed-stream check is on.
            /// </summary>
            private static readonly string[] GZIPPED_SUFFIXES = { "package", "designdocument", "documentsettings", "version" };

            private readonly MultiStore _ParentStore;
            private long _CurrentPage;
            /// <summary>
            /// In read mode this is the true byte offset in the underlying stream. In write mode it
            /// starts at 0 for the first page and only its value modulo PAGE_SIZE is used, giving
            /// the offset within the current page.
            /// </summary>
            private long _CurrentAbsolutePosition;
            /// <summary>
            /// Zero-based index of the current page within this part's chain, used to turn page
            /// offsets into part positions.
            /// </summary>
            private long _CurrentPartPageNumber;
            /// <summary>
            /// Payload bytes on the current page: PAGE_PAYLOAD when another page follows, otherwise
            /// the count stored in the end epilogue.
            /// </summary>
            private long _CurrentPageDataLength;
            private readonly byte[] _ReadBuffer;
            /// <summary>
            /// Next page in the chain as read from the epilogue, or -1 on the part's last page.
            /// </summary>
            private int _NextPage;
            private readonly bool _IsGzipped;
            /// <summary>
            /// Epilogue tag values already shifted into the top byte, matching EpilogueTag.NextPage
            /// and EpilogueTag.EndLocation.
            /// </summary>
            private const uint NEXT_PAGE = 0x1000000;
            private const uint END_LOCATION = 0x2000000;

            private bool _IsClosed;

            private AccessMode Mode { get; }
            private long StartPage { get; }
            public MultiStoreItemInfo Info { get; }
            /// <summary>
            /// Pages claimed while writing, or the part's recorded ranges when reading.
            /// </summary>
            private PageHeap UsedPages { get; } = new();
            /// <summary>
            /// Pages visited by reads, in order. LoadHeader uses this list to learn which pages the
            /// header occupies.
            /// </summary>
            public List<long> ReadPages { get; } = new();

            /// <summary>
            /// Opens a part while holding the store's data lock. For writing, it starts at the
            /// first recorded page if the info already has page ranges, or at a fresh free page
            /// otherwise, and writes the Id preamble at once. For reading, it loads the first page
            /// into the buffer so Read can serve data immediately. A null mode falls back to the
            /// store's own mode.
            /// </summary>
            public PartStream(MultiStore parentStore, MultiStoreItemInfo info, AccessMode? mode = null) {
                Info = info;
                if (IanDebug.CheckCompressedPartstreams)
                    _IsGzipped = GZIPPED_SUFFIXES.Contains(info.Key.Path.Last().Split('.').Last().ToLower());
                
                Mode = mode ?? parentStore.Mode;
                _ParentStore = parentStore;

                // Only an explicitly passed Write mode marks the store dirty. A Write mode
                // inherited from the store does not.
                if (mode == AccessMode.Write)
                    _ParentStore._IsDirty = true;
                using (_ParentStore.GetDataLock()) {


                    if (Mode == AccessMode.Write) {
                        _CurrentAbsolutePosition = 0;
                        if (info.PageRanges != null) {
                            StartPage = info.PageRanges.First().Start;
                            _ParentStore.SeekData(StartPage * PAGE_SIZE, SeekOrigin.Begin);
                        } else {
                            StartPage = parentStore.GetNextFreePage();
                            _ParentStore.SeekData(StartPage * PAGE_SIZE, SeekOrigin.Begin);

                        }
                        UsedPages.Add(StartPage);

                        _CurrentPage = StartPage;
                        _ParentStore.WriteData(BitConverter.GetBytes(Info.Id), 0, 4);
                        _CurrentAbsolutePosition += PAGE_PREAMBLE_SIZE;
                        // Only infos that already carry page ranges get the version block at the
                        // start of their data. In the shown code that is the header, whose load
                        // info always holds page 0.
                        if (info.PageRanges != null)
                            BeginHeaderWrite();
                    } else {
                        // Close stores the ranges reversed, so reversing them again here restores
                        // the heap's order.
                        UsedPages.SetRangesPreSorted(info.PageRanges.ReverseEnumerable());
                        // Infos without a stored start page begin at the first page of the heap.
                        StartPage = info.StartPage ?? UsedPages.First;
                        _CurrentPage = StartPage;
                        _ParentStore.SeekData(StartPage * PAGE_SIZE, SeekOrigin.Begin);

                        _ReadBuffer = new byte[PAGE_SIZE];
                        _CurrentAbsolutePosition = 0;
                        ReadPage(StartPage);
                    }
                }
            }

            /// <summary>
            /// Writes the store's version block after the preamble. CheckAndDiscardHeaderVersion
            /// reads it back when the header is loaded.
            /// </summary>
            private void BeginHeaderWrite() {
                _ParentStore.WriteData(HEADER_BLOCK, 0, HEADER_BLOCK.Length);
                _CurrentAbsolutePosition += HEADER_BLOCK.Length;
            }

            /// <summary>
            /// Moves the underlying stream to the current page plus the in-page offset, and skips
            /// the seek when the stream is already there. Each write needs this first, because all
            /// parts share the same stream position.
            /// </summary>
            private void SeekToAbsoluteLocation() {
                int offsetOnPage = (int)(_CurrentAbsolutePosition % PAGE_SIZE);
                var position = (_CurrentPage * PAGE_SIZE) + offsetOnPage;
                if (_ParentStore.DataPosition != position)
                    _ParentStore.SeekData(position, SeekOrigin.Begin);
            }

            private void ReadNextPage() {
                // Rounds the stream length up to whole pages. A chain that needs more pages than
                // the store holds is corrupt or looping, so reading stops with an exception. For
                // example, with 10 pages in the store a chain may reach part page index 9, but
                // asking for the next page from there throws.
                long totalPages = (_ParentStore.DataLength + PAGE_SIZE - 1) / PAGE_SIZE;
                if (_CurrentPartPageNumber + 1 >= totalPages)
                    throw new Exception("Malformed page chain: " + StringAdditions.Join(Info.Key.Path, '/'));
                _CurrentPartPageNumber++;
                ReadPage(_NextPage);
            }

            /// <summary>
            /// Reads one whole page into the buffer, places the cursor just after the preamble, and
            /// decodes the epilogue to learn the payload length and the next page. A short read
            /// means the stream ends inside this page.
            /// </summary>
            private void ReadPage(long page) {
                using (_ParentStore.GetDataLock()) {
                    var pagePosition = page * PAGE_SIZE;
                    if (_ParentStore.DataPosition != pagePosition)
                        _ParentStore.SeekData(pagePosition, SeekOrigin.Begin);

                    if (_ParentStore.ReadData(_ReadBuffer, 0, (int)PAGE_SIZE) < PAGE_SIZE)
                        throw new Exception($"Missing Block {page}");

                    // Bytes 4 and 5 are the first payload bytes, directly after the 4-byte
                    // preamble.
                    if (IanDebug.CheckCompressedPartstreams && _IsGzipped && page == StartPage) {
                        if (_ReadBuffer[4] != 0x1F || _ReadBuffer[5] != 0x8b)
                            throw new Exception("Bad read; beginning of a gzipped stream should start with gzip magic bytes");
                    }
                    
                    _CurrentPage = page;
                    _CurrentAbsolutePosition = (page * PAGE_SIZE) + PAGE_PREAMBLE_SIZE;

                    // The epilogue word sits at offset 4088. For example, 0x01000007 decodes to
                    // tag NextPage with page 7, and 0x02000064 decodes to EndLocation with 100
                    // bytes on this page.
                    uint epilogue = BitConverter.ToUInt32(_ReadBuffer, (int)(PAGE_SIZE - PAGE_EPILOGUE_SIZE));
                    var tag = (EpilogueTag)(epilogue >> 24);
                    var pageData = (int)(epilogue & 0xFFFFFF);
                    switch (tag)
                    {
                        case EpilogueTag.NextPage:
                            _CurrentPageDataLength = PAGE_PAYLOAD;
                            _NextPage = pageData;
                            break;
                        case EpilogueTag.EndLocation:
                            // An end count above 4084 cannot fit on one page.
                            if (pageData > PAGE_PAYLOAD)
                                throw new Exception("Malformed Epilogue: " + StringAdditions.Join(Info.Key.Path, '/'));
                            _CurrentPageDataLength = pageData;
                            _NextPage = -1;
                            break;
                        default: throw new Exception("Malformed Epilogue: " + StringAdditions.Join(Info.Key.Path, '/'));

                    }

                    ReadPages.Add(_CurrentPage);
                }
            }

            /// <summary>
            /// Read and write ability follow the store's mode, while seeking follows this stream's
            /// own mode.
            /// </summary>
            public override bool CanRead => _ParentStore.Mode == AccessMode.Read || _ParentStore.Mode == AccessMode.ReadWrite;
            public override bool CanSeek => Mode == AccessMode.Read;
            public override bool CanWrite => _ParentStore.Mode == AccessMode.Write || _ParentStore.Mode == AccessMode.ReadWrite;

            public override void Flush() {
                _ParentStore.FlushData();
            }

            public override long Length => GetLength();

           /// <summary>
           /// Returns the recorded part length when it is known (non-negative). Otherwise it can
           /// only report the current page's payload. Not available while the store is in Write
           /// mode.
           /// </summary>
           private long GetLength() {
                using (_ParentStore.GetDataLock()) {
                    if (_ParentStore.Mode == AccessMode.Write)
                        throw new Exception("The method or operation is not implemented.");

                    var fullLength = Info.Length;
                    if (fullLength >= 0) return fullLength;

                    return _NextPage == -1 ? _CurrentPageDataLength : PAGE_PAYLOAD;
                }
            }

            public override long Position {
                get {
                    using (_ParentStore.GetDataLock()) {
                        if (_ParentStore.Mode == AccessMode.Write)
                            throw new Exception("The method or operation is not implemented.");

                        int offsetOnPage = (int)(_CurrentAbsolutePosition % PAGE_SIZE);
                        // Part position equals earlier pages × 4084 plus the offset past the
                        // preamble. For example, part page 2 at page offset 104 gives 2 × 4084 +
                        // 100 = 8268.
                        var partPosition = _CurrentPartPageNumber * PAGE_PAYLOAD + (offsetOnPage - PAGE_PREAMBLE_SIZE);
                        return partPosition;
                    }
                }
                set => Seek(value, SeekOrigin.Begin);
            }

            public override int Read(byte[] buffer, int offset, int count) {
                return InternalRead(buffer, offset, count);
            }
            /// <summary>
            /// Copies from the buffered page, moving into following pages as needed, and advances
            /// the cursor. A null buffer only advances, which Seek uses to skip forward. It returns
            /// fewer bytes than asked only when the part's last page runs out, and returns 0 once
            /// at the end.
            /// </summary>
            private int InternalRead(byte[] buffer, int offset, int count)
            {
                using (_ParentStore.GetDataLock())
                {
                    int bytesRead = 0;
                    int offsetOnPage = (int)(_CurrentAbsolutePosition % PAGE_SIZE);
                    // Bytes between the cursor and the end of this page's payload. Right after
                    // ReadPage the cursor is at offset 4, so a full page leaves 4084 - 4 + 4 =
                    // 4084.
                    int bytesLeftOnPage = (int)(_CurrentPageDataLength - offsetOnPage + PAGE_PREAMBLE_SIZE);

                    // Uses >= so a request ending exactly on a page boundary still moves on to the
                    // next page. For 5000 bytes over full pages, 4084 are taken here, the next
                    // page is loaded, and the remaining 916 are copied after the loop.
                    while (count >= bytesLeftOnPage) {
                        if (buffer != null)
                            Array.Copy(_ReadBuffer, offsetOnPage, buffer, offset, bytesLeftOnPage);

                        _CurrentAbsolutePosition += bytesLeftOnPage;

                        // Last page of the part: the read is cut short to what was left.
                        if (_NextPage < 0)
                            return bytesRead + bytesLeftOnPage;

                        ReadNextPage();

                        bytesRead += bytesLeftOnPage;
                        count -= bytesLeftOnPage;
                        offset += bytesLeftOnPage;

                        offsetOnPage = (int)(_CurrentAbsolutePosition % PAGE_SIZE);
                        bytesLeftOnPage = (int)(_CurrentPageDataLength - offsetOnPage + PAGE_PREAMBLE_SIZE);
                    }

                    _CurrentAbsolutePosition += count;
                    bytesRead += count;

                    if (buffer != null)
                        Array.Copy(_ReadBuffer, offsetOnPage, buffer, offset, count);

                    return bytesRead;
                }
            }

            /// <summary>
            /// Handles only absolute seeks. Going backward restarts at the first page and skips
            /// forward with null reads. Going forward reloads the current page from its start, then
            /// skips the remaining distance. Either way the cost grows with the number of pages
            /// walked.
            /// </summary>
            public override long Seek(long offset, SeekOrigin origin) {
                if (!CanSeek)
                    throw new NotSupportedException("Seeking is only allowed on readonly PartStreams");

                switch (origin)
                {
                    case SeekOrigin.Begin:
                        {
                            using (_ParentStore.GetDataLock()) {
                                if (offset < Position) {
                                    _CurrentPage = StartPage;
                                    _CurrentPartPageNumber = 0;
                                    ReadPages.Clear();
                                    ReadPage(_CurrentPage);
                                    InternalRead(null, 0, (int)offset);
                                } else if (offset > Position) {
                                    // Position is evaluated again after this reload, so the skip
                                    // below is measured from the start of the current page.
                                    ReadPage(_CurrentPage);
                                    InternalRead(null, 0, (int)(offset - Position));
                                }
                                return Position;
                            }
                        }
                    default:
                        throw new Exception($"The method or operation is not implemented. Resquested offset {offset} from {origin}");
                }
            }

            public override void SetLength(long value) {
                throw new Exception("The method or operation is not implemented.");
            }

            /// <summary>
            /// Spreads the data across pages, taking a fresh free page only when more bytes remain
            /// than fit on the current one. A finished page gets its epilogue, pointing at the new
            /// page, just before the move. The last page's epilogue waits for Close.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count) {
                using (_ParentStore.GetDataLock())
                {
                    // With the check on, the first bytes written at the start of the part's first
                    // page must be the gzip magic bytes.
                    if (IanDebug.CheckCompressedPartstreams &&_IsGzipped && _CurrentAbsolutePosition == PAGE_PREAMBLE_SIZE) {
                        if (!(buffer[offset] == 0x1f && buffer[offset + 1] == 0x8b))
                            throw new Exception("Attempting to write non-gzipped data to the beginning of a gzipped part stream");
                    }
                    
                    while (count > 0) {
                        // Capacity left before the epilogue. For example, 5000 bytes on a fresh
                        // page gives 4084 now and 916 on the next page.
                        int spaceLeft = Math.Min(SpaceLeft(), count);

                        SeekToAbsoluteLocation();

                        _ParentStore.WriteData(buffer, offset, spaceLeft);
                        _CurrentAbsolutePosition += spaceLeft;

                        count -= spaceLeft;


                        // A page filled exactly, with nothing left over, gets no next link here.
                        // Close later writes an end epilogue for it with 4084 bytes.
                        if (count > 0) {
                            var nextPageIndex = _ParentStore.GetNextFreePage();
                            UsedPages.Add(nextPageIndex);

                            WritePageEpilogue(nextPageIndex);
                            StartNewPage(nextPageIndex);

                            offset += spaceLeft;
                        }
                    }
                }
            }

            /// <summary>
            /// Room left before the epilogue on the current page, computed from the cursor's offset
            /// within the page.
            /// </summary>
            private int SpaceLeft() {
                int offsetOnPage = (int)(_CurrentAbsolutePosition % PAGE_SIZE);
                return (int)(PAGE_SIZE - offsetOnPage - PAGE_EPILOGUE_SIZE);
            }

            /// <summary>
            /// Moves to another page and writes this part's Id as its preamble, which leaves the
            /// in-page offset at 4.
            /// </summary>
            private void StartNewPage(long nextPage) {
                using (_ParentStore.GetDataLock()) {
                    _CurrentPartPageNumber++;
                    _CurrentPage = nextPage;
                    SeekToAbsoluteLocation();
                    _ParentStore.WriteData(BitConverter.GetBytes(Info.Id), 0, 4);
                    _CurrentAbsolutePosition += PAGE_PREAMBLE_SIZE;
                }
            }

            /// <summary>
            /// Writes the NextPage word and 4 zero bytes at the end of the current page. The page
            /// number is ORed into the low bits, so only its low 24 bits decode back.
            /// </summary>
            private void WritePageEpilogue(long nextPage) {
                using (_ParentStore.GetDataLock()) {
                    SeekToAbsoluteLocation();

                    byte[] nextPageData = BitConverter.GetBytes(NEXT_PAGE | (uint)nextPage);
                    _ParentStore.WriteData(nextPageData, 0, 4);

                    _ParentStore.WriteData(BitConverter.GetBytes(0), 0, 4);

                    _CurrentAbsolutePosition += PAGE_EPILOGUE_SIZE;
                }

            }

            /// <summary>
            /// A written part becomes visible only when it is closed. Close writes the end
            /// epilogue, records length, write time, page ranges and start page on the info, and
            /// commits the info to the header. A second Close on a written part returns early, so
            /// the info is not committed twice.
            /// </summary>
            public override void Close() {
                using (_ParentStore.GetDataLock()) {
                    if (Mode == AccessMode.Write) {
                        if (_IsClosed) 
                            return;
                        
                        // Bytes used on the last page. For example, an in-page offset of 104 gives
                        // 100.
                        int pageDataLength = (int)(_CurrentAbsolutePosition % PAGE_SIZE - PAGE_PREAMBLE_SIZE);
                        var endOfPageLocation = (_CurrentPage + 1) * PAGE_SIZE;
                        // If the last page does not yet reach the end of the stream, the stream is
                        // first extended to the epilogue's offset. The 8 epilogue bytes written
                        // next then complete the page.
                        if (_ParentStore.DataLength < (endOfPageLocation)) {
                            _ParentStore.DataLength = endOfPageLocation - PAGE_EPILOGUE_SIZE;
                            _ParentStore.SeekData(endOfPageLocation - PAGE_EPILOGUE_SIZE, SeekOrigin.Begin);
                        } else
                            _ParentStore.SeekData(endOfPageLocation - PAGE_EPILOGUE_SIZE, SeekOrigin.Begin);

                        byte[] endOfPartMarker = BitConverter.GetBytes(END_LOCATION | (uint)pageDataLength);
                        _ParentStore.WriteData(endOfPartMarker, 0, 4);
                        _ParentStore.WriteData(BitConverter.GetBytes(0), 0, 4); // write the 4bytes relevant to local next page in a complete stream.

                        // Length equals full pages before the last × 4084 plus the last page's
                        // bytes. For example, 2 earlier pages and 100 bytes give 8268.
                        Info.Length = (int)(_CurrentPartPageNumber* PAGE_PAYLOAD + pageDataLength);
                        // A write time given to CreatePart is kept. Otherwise the close time is
                        // used.
                        if (Info.LastWriteTime == default)
                            Info.LastWriteTime = DateTime.Now;

                        _ParentStore.UpdateLastWriteCache(Info.Key, Info.LastWriteTime);
                        // Reversed here and reversed again by the reading constructor.
                        var arr = UsedPages.RangesArray;
                        Array.Reverse(arr);
                        Info.SetOrderedPageRanges(arr);
                        Info.StartPage = StartPage;
                        _ParentStore.Commit(this);
                        _IsClosed = true;
                    }

                    base.Close();
                }
            }
        }

        /// <summary>
        /// Stores a Range as a two-element JSON array, [start, length].
        /// </summary>
        public class RangeJsonConverter : JsonConverter {
            public override bool CanConvert(Type objectType) {
                return objectType == typeof(Range) || objectType == typeof(Range?);
            }

            /// <summary>
            /// Expects the reader on the array start. The first two reads land on the two numbers,
            /// which the JSON reader delivers as Int64, and the third read consumes the closing
            /// bracket.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
                reader.Read();
                long start = (long)reader.Value;
                reader.Read();
                long length = (long)reader.Value;

                reader.Read();
                return new Range((int)start, (int)length);
               
            }

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer) {
                var range = (Range)value;
                writer.WriteStartArray();
                writer.WriteValue(range.Start);
                writer.WriteValue(range.Length);
                writer.WriteEndArray();

            }
        }

        /// <summary>
        /// Set while a TrapTransaction scope is open. Save does nothing during that time.
        /// </summary>
        public bool IsTransactionInProgress { get; private set; }

        /// <summary>
        /// Grows the stream by 256 pages past its current last page and gives those pages to the
        /// free heap. For example, a length of 5000 counts as 2 pages, so the new length is 258 ×
        /// 4096 and pages 2 to 257 become free.
        /// </summary>
        private void ExpandStore() {
            long currentEndPage = DataLength / PAGE_SIZE + (DataLength % PAGE_SIZE != 0 ? 1 : 0);
            DataLength = (STORE_GROWTH_SIZE + currentEndPage) * PAGE_SIZE;
            Header.Heap.Add(new Range((int)currentEndPage, STORE_GROWTH_SIZE));
        }

        public MultiStoreHeader Header { get; private set; }

        public char Separator { get; set; } = DEFAULT_SEPARATOR;

        /// <summary>
        /// Pages the header occupied when it was last loaded or saved. The next header save frees
        /// them for reuse.
        /// </summary>
        readonly PageHeap _SavedHeaderRanges = new ();

        /// <summary>
        /// Loads the header before resizing the stream, because Write mode then truncates the
        /// stream to a single page, page 0, which is reserved for the header. ReadWrite keeps
        /// existing data but guarantees that page exists. The dirty flag is cleared at the end, so
        /// opening a store never forces a save on its own.
        /// </summary>
        public MultiStore(Stream s, AccessMode mode, bool teamProject = false) {
            if (s is FileStream fileStream)
                _DebugFile = fileStream.Name;

            Mode = mode;
            _Data = s;
            _TeamProject = teamProject;
            LoadHeader();

            switch (mode) {
                case AccessMode.Write:
                    if (s.CanSeek)
                        s.Seek(0, SeekOrigin.Begin);

                    s.SetLength(PAGE_SIZE);
                    break;
                case AccessMode.ReadWrite:
                    s.Seek(0, SeekOrigin.Begin);
                    if (s.Length < PAGE_SIZE)
                        s.SetLength(PAGE_SIZE);
                    break;
            }

            _IsDirty = false;
        }

        readonly bool _TeamProject;
        bool _IsClosed;
        /// <summary>
        /// Writes the header on close in Write mode. In ReadWrite mode it does so only for
        /// team-project stores with unsaved changes; other ReadWrite stores must call Save. With
        /// retainStream the underlying stream stays open for the caller.
        /// </summary>
        public void Close(bool retainStream = false) {
            if (_IsClosed)
                return;

            if (Mode == AccessMode.Write || (_TeamProject && Mode != AccessMode.Read && _IsDirty)) {
                SaveHeader();
            }

            if (!retainStream)
                _Data.Close();

            _IsClosed = true;
        }

        public void Dispose() {
            Close();
            GC.SuppressFinalize(this);
        }

        public IEnumerable<string> PartFullNames {
            get
            {
                using (GetDataLock())
                    return Header.ItemKeys.Select(x => x.ToString(Separator));
            }
        }

        public IEnumerable<MultiStoreKey> PartKeys {
            get
            {
                using (GetDataLock())
                    return Header.ItemKeys;
            }
        }

        private const int HEADER_START_PAGE = 0;
        /// <summary>
        /// Returns a new info on every access, so the changes Close makes to the header's info
        /// (length, ranges) never alter later loads.
        /// </summary>
        public static MultiStoreItemInfo HEADER_LOAD_INFO { 
            get => new() {
                Id = HEADER_START_PAGE,
                PageRanges = new[] { new Range(HEADER_START_PAGE, 1) },
                Key = new MultiStoreKey(MultiStoreHeader.HEADER_PATH) 
            };
        }

        /// <summary>
        /// Starts true. The constructor clears it after loading, and writes, commits and deletes
        /// set it again.
        /// </summary>
        bool _IsDirty = true;// When we close a store, we need to save the header.
        private void LoadHeader() {
            using (GetDataLock()) {
                // There is no header to read in a fresh Write store or in a ReadWrite stream
                // shorter than one page.
                if (Mode == AccessMode.Write || (Mode == AccessMode.ReadWrite && _Data.Length < PAGE_SIZE)) {
                    Header = new MultiStoreHeader();
                    return;
                }

                // Read header value
                using (PartStream ps = new(this, HEADER_LOAD_INFO, AccessMode.Read))
                using (var compStream = LZ4Legacy.Decode(ps))
                using (var sr = new StreamReader(compStream))
                using (JsonTextReader jsonReader = new(sr))
                {
                    // Skips the leading version block when present. Headers without the block are
                    // rewound, so JSON decoding starts at the first data byte.
                    CheckAndDiscardHeaderVersion(ps);
                    Header = MultiStoreReader.LoadHeader(jsonReader);

                    // Only stores that can save again need to know which pages the old header
                    // used, so the next save can free them.
                    if (Mode != AccessMode.Read) {
                        var tempHeap = new PageHeap();
                        ps.ReadPages.ForEach(page => tempHeap.Add(page));
                        _SavedHeaderRanges.AddRange(tempHeap);
                    }
                }
            }
        }

        /// <summary>
        /// Compares only the first two bytes of the block. The two version bytes are read and
        /// discarded without being checked.
        /// </summary>
        void CheckAndDiscardHeaderVersion(PartStream headerStream)
        {
            byte[] headerBytes = new byte[HEADER_BLOCK.Length];
            headerStream.Read(headerBytes, 0, HEADER_BLOCK.Length);
            
            if (headerBytes[0] != HEADER_BLOCK[0] || headerBytes[1] != HEADER_BLOCK[1])
                headerStream.Seek(0, SeekOrigin.Begin);
        }
        
        /// <summary>
        /// Serializes the header to LZ4-compressed JSON in memory, then writes it as a part
        /// starting at page 0 and flushes. The heap that gets serialized is the one from before the
        /// write, because the header is encoded before any pages are taken for it.
        /// </summary>
        private void SaveHeader() {
            using (Timing.Time(nameof(SaveHeader))) {
                using (GetDataLock())
                {
                    using MemoryStream ms = new();
                    using (var compressionStream = LZ4Legacy.Encode(ms))
                    using (var sw = new StreamWriter(compressionStream))
                    {
                        StrictJsonWriter writer = new(sw);
                        MultiStoreHeaderJson.ToJson(Header, writer);
                        sw.Flush();
                        ms.Seek(0, SeekOrigin.Begin);

                        // Write header value
                        MultiStoreItemInfo headerInfo;
                        // Within this scope, free pages come only from the previous header's pages
                        // or from store expansion.
                        using (TrapHeaderSave())
                            using (PartStream ps = GetHeaderWriteStream()) {
                                ms.CopyTo(ps);
                                headerInfo = ps.Info;
                            }

                        FlushData();

                        // The new header's pages become the ranges freed on the next save.
                        _SavedHeaderRanges.AddRange(headerInfo.PageRanges);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the free heap for one holding only the previous header's pages, minus page 0, and
        /// clears the saved list. Disposing the result adds the earlier free ranges back.
        /// </summary>
        private IDisposable TrapHeaderSave() {
            List<Range> oldRanges = Header.Heap.Ranges.ToList();
            Header.Heap.Clear();
            FreeHeaderRanges(_SavedHeaderRanges);
            _SavedHeaderRanges.Clear();

            return new Trapper(() => Header.Heap.AddRange(oldRanges));
        }

        /// <summary>
        /// Groups header changes into one save. Nested calls return null, which a using statement
        /// accepts, so only the outermost scope ends the transaction and saves.
        /// </summary>
        public IDisposable TrapTransaction() {
            if (IsTransactionInProgress)
                return null;

            Header.BeginTransaction();

            IsTransactionInProgress = true;
            return new Trapper(
                () => {
                        IsTransactionInProgress = false;
                        Header.EndTransaction();
                        Save();
                }
                );
        }

        private PartStream GetHeaderWriteStream() {
            // Pads the stream to a whole number of pages so new pages stay aligned. For example,
            // 5000 bytes become 8192.
            if (DataLength % PAGE_SIZE != 0)
                DataLength = ((DataLength / PAGE_SIZE) + 1) * PAGE_SIZE;

            return new PartStream(this, HEADER_LOAD_INFO, AccessMode.Write);
        }

        private void Serializer_Error(object sender, ErrorEventArgs e) {
            Logging.LogError($@"Got an error saving the MultiStoreHeader

CurrentObject: {e.CurrentObject?.GetType()}

Member type: {e.ErrorContext?.Member?.GetType()}

Path: {e.ErrorContext?.Path?.ToString()}

{e.ErrorContext?.Error?.ToString()}");
        }

        /// <summary>
        /// Page 0 is never freed, because every header starts there. A range that starts at 0 gives
        /// up only its remaining pages, so (0,3) frees (1,2).
        /// </summary>
        private void FreeHeaderRanges(IEnumerable<Range> rangesToFree) {
            foreach (var rng in rangesToFree)
                if (rng.Start == HEADER_START_PAGE) {
                    if (rng.Length != 1)
                        Header.Heap.Add(new Range(rng.Start + 1, rng.Length - 1));
                } else {
                    Header.Heap.Add(rng);
                }
        }

        /// <summary>
        /// Does nothing inside a transaction or when nothing has changed. In Read mode it only
        /// clears the dirty flag.
        /// </summary>
        public void Save() {
            if (IsTransactionInProgress)
                return;

            if (!_IsDirty)
                return;

            if (Mode != AccessMode.Read)
                SaveHeader();

            _IsDirty = false;
        }

        static readonly bool _Multithreaded = true;

        /// <summary>
        /// Callers that already hold the data lock enter it again here, which works because Monitor
        /// locks are reentrant for the same thread.
        /// </summary>
        private long GetNextFreePage() {
            using (GetDataLock()) {
                var bestFit = Header.Heap.GetFreePage();

                //if we have a bestFit, we can use that page,
                //otherwise, we grow the store and try again.
                if (bestFit != null) return bestFit.Value;
                ExpandStore();


                return Header.Heap.GetFreePage().Value; //should never come back as null now

            }
        }

        private Stream _Data { get; }

        public string DataPath => _Data is FileStream fs ? fs.Name : throw new InvalidOperationException("Non-filestream MultiStore doesn't have a path");

        readonly object _DataLock = new();
        /// <summary>
        /// Monitor is reentrant, so nested helpers taking this lock on the same thread do not
        /// block. The returned object releases the lock on dispose. With the flag fixed at true,
        /// the lock is always taken.
        /// </summary>
        private IDisposable GetLock(object o) {
            if (!_Multithreaded) return null;

            Monitor.Enter(o);
            return new Trapper(
                () => Monitor.Exit(o)
                );
        }

        private IDisposable GetDataLock() => GetLock(_DataLock);

        /// <summary>
        /// Reads, writes and seeks share one stream position, so each call holds the lock. Callers
        /// that seek and then write hold it around both steps.
        /// </summary>
        private void WriteData(byte[] buffer, int offset, int count) {
            using (GetDataLock())
                _Data.Write(buffer, offset, count);
        }

        private int ReadData(byte[] buffer, int offset, int count) {
            using (GetDataLock())
                return _Data.Read(buffer, offset, count);
        }

        private long SeekData(long offset, SeekOrigin origin) {
            using (GetDataLock())
                return _Data.Seek(offset, origin);
        }

        private void FlushData() {
            using (GetDataLock())
                _Data.Flush();
        }

        private long DataPosition {
            get {
                using (GetDataLock())
                    return _Data.Position;
            }
            set {
                using (GetDataLock())
                    _Data.Position = value;
            }
        }

        private long DataLength {
            get {
                using (GetDataLock())
                    return _Data.Length;
            }
            set {
                using (GetDataLock())
                    _Data.SetLength(value);
            }
        }

        public AccessMode Mode { get; }

        /// <summary>
        /// Rounds the stream up to whole pages, reuses the Id of an existing item with the same key
        /// or draws a new one, and returns a write stream. The item appears in the header only when
        /// that stream is closed.
        /// </summary>
        public Stream CreatePart(MultiStoreKey key, DateTime? writeTime = null) {
            using (GetDataLock()) {
                if (DataLength % PAGE_SIZE != 0)
                    DataLength = ((DataLength / PAGE_SIZE) + 1) * PAGE_SIZE; //fit new part to a page

                var existingInfo = Header[key];

                MultiStoreItemInfo info = new() { Id = existingInfo?.Id ?? Header.GetNextPartId(), Key = key };
                if (writeTime != null) info.LastWriteTime = writeTime.Value;

                return new PartStream(this, info, AccessMode.Write);
            }
        }

        public Stream CreatePart(string name, DateTime? writeTime = null) {
            return CreatePart(MultiStoreKey.FromString(name, Separator), writeTime);
        }

        public Stream CreatePart(string[] paths, DateTime? writeTime = null) {
            return CreatePart(new MultiStoreKey(paths), writeTime);
        }

        public Stream GetPart(string name) {
            return GetPart(MultiStoreKey.FromString(name, Separator));
        }

        public Stream GetPart(params string[] paths) {
            return GetPart(new MultiStoreKey(paths));
        }

        /// <summary>
        /// Package groups sit under the root, keyed by the GUID in format N (32 hex digits, no
        /// hyphens). Returns an empty list if no such group exists.
        /// </summary>
        public List<MultiStoreKey> GetParts(Guid pkgId) {
            List<MultiStoreKey> results = new();
            using (GetDataLock())
            {
                var key = pkgId.ToString("N");
                Group packageGroup = (Header.Root.ChildGroups?.ValueOrDefault(key));
                if (packageGroup != null) 
                    GetPartKeysHelper(packageGroup, results);
            }
            return results;
        }
        /// <summary>
        /// Depth-first: child groups are collected before the group's own items.
        /// </summary>
        static void GetPartKeysHelper(Group g, List<MultiStoreKey> results) {

            if (g.ChildGroups != null) {
                foreach (var child in g.ChildGroups) {
                    GetPartKeysHelper(child.Value, results);
                }
            }

            if (g.Items != null) {
                foreach (var item in g.Items) {
                    results.Add(item.Value.Key);
                }
            }

        }

        /// <summary>
        /// Considers only root-level item names containing ".version", and returns an empty list if
        /// the root has no items.
        /// </summary>
        public List<string> GetVersionParts() {
            using (GetDataLock())
                return Header.Root.Items?.Keys.Where(x => x.Contains(".version")).ToList() ?? new List<string>();
        }

        public MultiStoreItemInfo GetItem(MultiStoreKey partKey) {
            using (GetDataLock())
                return Header.GetItem(partKey);
        }

        public IEnumerable<MultiStoreItemInfo> Items
        {
            get
            {
                using (GetDataLock())
                    return Header.Root.GetItems();
            }
        }

        public Dictionary<string, Group> Groups
        {
            get
            {
                using (GetDataLock())
                    return Header.Root.ChildGroups;
            }
        }

        public bool ContainsGroup(MultiStoreKey groupPath) {
            using (GetDataLock())
                return Header.ContainsGroup(groupPath);
        }

        /// <summary>
        /// Returns null when the key is absent and cannot be found inside its package bundle. Parts
        /// found in a bundle come back as in-memory copies.
        /// </summary>
        public Stream GetPart(MultiStoreKey key) {
            using (GetDataLock()) {
                MultiStoreItemInfo itemInfo = Header.GetItem(key);

                if (itemInfo == null && key.PackageId() != Guid.Empty && ContainsPart(key.ToBundleKey())) {
                    return GetPartFromBundle(key);

                }

                return itemInfo == null ? null : new PartStream(this, itemInfo, AccessMode.Read);
            }
        }

        /// <summary>
        /// Loads the whole bundle archive and copies the one part into a MemoryStream rewound to 0,
        /// so the result stays usable after the bundle stream is disposed. Returns null if the
        /// archive fails to load or lacks the part.
        /// </summary>
        private Stream GetPartFromBundle(MultiStoreKey key) {
            using (GetDataLock())
            {
                string[] bundleKey = key.Path.ToBundlePath();

                using (Stream bundle = GetPart(bundleKey))
                {
                    if (CompactArchive.Load(bundle, out var package, out var errorMessage)) {
                        using (Stream part = package.GetPart(key.Path.ToBundledPartPath())) {
                            if (part == null) return null;

                            var s = new MemoryStream();
                            part.CopyTo(s);
                            s.Seek(0, SeekOrigin.Begin);
                            return s;
                        }
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Writes each part of the bundle into the target store under its unbundled key, optionally
        /// stamping every part with the bundle's write time. A bundle that fails to load throws
        /// with the loader's message.
        /// </summary>
        public void ExpandAndCopyBundle(MultiStoreKey bundleKey, MultiStore targetStore, bool copyWriteTime = false) {
            using (GetDataLock())
            {
                using (Stream packageStream = GetPart(bundleKey))
                {
                    if (CompactArchive.Load(packageStream, out var package, out var errorMessage)) {
                        var bundleWriteTime = GetItem(bundleKey).LastWriteTime;
                        var pId = bundleKey.PackageId();
                        foreach (var packagePartKey in package.AllKeys) {
                            using (Stream part = package.GetPart(packagePartKey)) {
                                using (Stream targetStream = targetStore.CreatePart(packagePartKey.FromBundledPartKey(pId), copyWriteTime ? bundleWriteTime : null)) {
                                    part.CopyTo(targetStream);
                                }
                            }
                        }
                    } else
                        throw new Exception(errorMessage);
                }
            }
        }
        
        /// <summary>
        /// Without recurse, only the single item at the path is removed. With recurse, the whole
        /// path is removed. Either way the header is marked for saving.
        /// </summary>
        public void Delete(string[] path, bool recurse = false) {
            using (GetDataLock())
            {
                if (!recurse) {
                    Header.DeleteItem(new MultiStoreKey(path));
                } else {
                    Header.DeletePath(path);
                }

                _IsDirty = true;
            }
        }

        public bool ContainsPart(string[] path, bool checkBundles = false) {
            return ContainsPart(new MultiStoreKey(path), checkBundles);
        }

        public bool ContainsPart(string name, bool checkBundles = false) {
            return ContainsPart(MultiStoreKey.FromString(name, Separator), checkBundles);
        }

        /// <summary>
        /// With checkBundles, a key absent from the header also counts if its package's bundle
        /// contains it, which requires loading that bundle.
        /// </summary>
        public bool ContainsPart(MultiStoreKey key, bool checkBundles = false) {
            using (GetDataLock())
                return checkBundles ? Header[key] != null || ContainsBundledPart(key) : Header[key] != null;
        }

        /// <summary>
        /// Keys without a package id cannot be bundled.
        /// </summary>
        private bool ContainsBundledPart(MultiStoreKey key) {
            if (key.PackageId() == Guid.Empty)
                return false;

            var bundleKey = key.ToBundleKey();
            if (ContainsPart(bundleKey)) {
                using (Stream bundleStream = GetPart(bundleKey))
                    return CompactArchive.Load(bundleStream, out var archive, out string errorMessage) && archive.AllKeys.Contains(key.ToBundledPartKey()); 
            }

            return false;
        }

        /// <summary>
        /// Replaces any header entry with the same key by the closed part's info.
        /// </summary>
        private void Commit(PartStream part) {
            using (GetDataLock())
            {
                var info = part.Info;
                Header[info.Key] = info;
                _IsDirty = true;
            }
        }
        
        public Dictionary<string, DateTime> LastWriteCache { get; set; } = new();

        /// <summary>
        /// Passes Length - 1 so only the item's enclosing groups are updated, not the item itself.
        /// For example, [a, b, c] updates "a" and "a/b".
        /// </summary>
        private void UpdateLastWriteCache(MultiStoreKey key, DateTime timestamp) {
            UpdateLastWriteCache(key.Path, timestamp, key.Path.Length - 1);
        }

        /// <summary>
        /// Each prefix is joined with '/', whatever Separator is set to, and keeps the newest
        /// timestamp seen for it.
        /// </summary>
        private void UpdateLastWriteCache(string[] path, DateTime timestamp, int pathCount = -1) {
            pathCount = (pathCount >= 0) ? pathCount : path.Length;

            for (int i = 0; i < pathCount; i++) {
                var p = string.Join("/", path.Take(i + 1));
                if (!LastWriteCache.TryGetValue(p, out var cached) || cached < timestamp)
                    LastWriteCache[p] = timestamp;
            }
        }

        /// <summary>
        /// Checks the cache first, then the item's own write time. Returns default when the path
        /// matches neither.
        /// </summary>
        public DateTime GetLastWrite(string[] path) {
            var pathAsString = string.Join("/", path);
            if (LastWriteCache.TryGetValue(pathAsString, out var cachedWriteTime))
                return cachedWriteTime;

            var item = Header.GetItem(new MultiStoreKey(path));
            return item?.LastWriteTime ?? default;
        }

        /// <summary>
        /// Falls back from the cache to the item, and then to the latest LastWriteTime found by
        /// mapping over the group, caching that result. Returns DateTime.MinValue when the group is
        /// missing or nothing beneath it is newer.
        /// </summary>
        public DateTime GetLastGroupWrite(string[] path) {
            var pathAsString = string.Join("/", path);
            if (LastWriteCache.TryGetValue(pathAsString, out var cachedWriteTime))
                return cachedWriteTime;

            var item = Header.GetItem(new MultiStoreKey(path));
            if (item != null)
                return item.LastWriteTime;


            var lastWriteTime = DateTime.MinValue;
            Header.GetGroup(path, false)?.RecursiveMap(x => {
                if (x.LastWriteTime > lastWriteTime)
                    lastWriteTime = x.LastWriteTime;
            });

            LastWriteCache[pathAsString] = lastWriteTime;

            return lastWriteTime;
        }

        /// <summary>
        /// Written after the preamble of the header's first page. Only the first two bytes are
        /// compared on load; the last two carry the current file version's major and minor numbers.
        /// </summary>
        public static readonly byte[] HEADER_BLOCK = { 0xDD, 0xA9, (byte)AxConstants.CurrentFileVersion.Major, (byte)AxConstants.CurrentFileVersion.Minor };

        /// <summary>
        /// Reads an archive's group tree and copies every record into the target, prefixing keys
        /// with pathPrefix. Returns false with the loader's error when no root group is found.
        /// </summary>
        public static bool LoadArchive(Stream source, MultiStore target, bool isLibFile, out string errorMessage, List<string> pathPrefix = null) {
            var archive = CompactArchive.LoadHeader(source, out var headerOffset, out errorMessage);
            var group = archive?.root;
            if (group == null)
                return false;
            LoadGroupToStore(source, headerOffset + 8, group, target, pathPrefix ?? new List<string>(), isLibFile);
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Opens the source as a team-project store in Read mode and unbundles its contents into
        /// target.
        /// </summary>
        public static void LoadFromBundledStore(Stream source, MultiStore target, bool isLibFile) {
            using var bundledStore = new MultiStore(source, AccessMode.Read, true);
            LoadAndUnbundle(bundledStore.Header.Root, bundledStore, target, isLibFile);
        }

        /// <summary>
        /// Walks child groups before parts, keeping the current key path in currentPath. Each
        /// record starts with an 8-byte header whose bytes 4 to 7 hold the payload size, matching
        /// WriteGroup's CRC-then-length layout. Record offsets are relative to recordsStart.
        /// </summary>
        static void LoadGroupToStore(Stream source, long recordsStart, CompactArchive.CompactGroup group, MultiStore store, List<string> currentPath, bool isLibFile) {
            if (group.children != null) {
                foreach (var child in group.children) {
                    currentPath.Push(child.Key);
                    LoadGroupToStore(source, recordsStart, child.Value, store, currentPath, isLibFile);
                    currentPath.Pop();
                }
            }
            if (group.parts != null) {
                foreach (var part in group.parts) {
                    // widgetinfo parts are loaded only for library files.
                    if (part.Key == "widgetinfo" && !isLibFile)
                        continue;
                    string[] path = new string[currentPath.Count + 1];
                    for (int i = 0; i < currentPath.Count; i++)
                        path[i] = currentPath[i];
                    path[currentPath.Count] = part.Key;
                    source.Seek(part.Value + recordsStart, SeekOrigin.Begin);
                    byte[] headerBytes = new byte[8];
                    source.Read(headerBytes, 0, headerBytes.Length);
                    uint size = BitConverter.ToUInt32(headerBytes, 4);
                    using Stream stream = store.CreatePart(new MultiStoreKey(path));
                    CompactArchive.ReadBytes(source, stream, size);
                }
            }
        }

        /// <summary>
        /// Replaces each package group in the store with a single bundle part.
        /// </summary>
        public static void BundleInPlace(MultiStore store) {
            BundlePackages(store.Header.Root, store);
        }

        public static void ToBundledStore(Stream target, MultiStore source) {
            using var ms = new MultiStore(target, AccessMode.Write, true);
            SaveAndBundle(source.Header.Root, source, ms);
        }

        public static void ToCompactArchive(Stream target, MultiStore source, Func<string, bool> saveFilter) {
            ArchiveGroup(source.Header.Root, source, target, saveFilter);
        }

        /// <summary>
        /// The output layout is the archive's 4-byte header block, a 4-byte length, that many bytes
        /// of LZ4-compressed JSON describing the tree with record offsets, and then the records.
        /// The filter applies only to the top-level child groups.
        /// </summary>
        public static void ArchiveGroup(Group group, MultiStore source, Stream target, Func<string, bool> saveFilter) {
            target.Write(CompactArchive.HEADER_BLOCK, 0, 4);
            using MemoryStream stream = new();
            using (var compStream = LZ4Legacy.Encode(stream))
            using (var jsonWriter = new JsonTextWriter(new StreamWriter(compStream))) {
                CompactArchiveItemWriter caiw = new();
                using (jsonWriter.TrapObject()) {
                    jsonWriter.WritePropertyName("root");
                    SaveGroup(group, jsonWriter, caiw.Writer, saveFilter);
                }
                jsonWriter.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                // The length is written in host byte order through BitConverter.
                WriteUInt(target, (uint)stream.Length);
                stream.CopyTo(target);
            }

            // Records must follow in exactly the order in which SaveGroup assigned offsets:
            // children first, then items, with the same top-level filter.
            WriteGroup(group, source, target, saveFilter);
        }

      
        /// <summary>
        /// Writes a group as {children: {...}, parts: {name: offset}}, recursing with no filter
        /// below the first level. The children key is left out when no child passes the filter.
        /// </summary>
        private static void SaveGroup(Group group, Newtonsoft.Json.JsonWriter writer, AxAction<MultiStoreItemInfo, Newtonsoft.Json.JsonWriter> itemWriter, Func<string, bool> initialFilter) {
            using (writer.TrapObject()) {
                if (group.ChildGroups != null) {
                    IEnumerable<KeyValuePair<string, Group>> filteredChildGroups = initialFilter == null ? group.ChildGroups : group.ChildGroups.Where(pair => initialFilter(pair.Key));
                    if (filteredChildGroups.Any()) {
                        writer.WritePropertyName("children");
                        using (writer.TrapObject())
                            foreach (var child in filteredChildGroups) {
                                writer.WritePropertyName(child.Key, true);
                                SaveGroup(child.Value, writer, itemWriter, null);
                            }
                    }
                }
                if (group.Items != null) {
                    writer.WritePropertyName("parts");
                    using (writer.TrapObject())
                        foreach (var part in group.Items) {
                            writer.WritePropertyName(part.Key, true);
                            itemWriter(part.Value, writer);
                        }
                }
            }
        }

        /// <summary>
        /// For each item, writes its CRC32 and length as 4-byte values followed by the part's
        /// bytes, so each record takes 8 + length bytes.
        /// </summary>
        public static void WriteGroup(Group group, MultiStore store, Stream target, Func<string, bool> initialFilter) {
            initialFilter ??= x => true;
            group.ChildGroups?.Where(pair => initialFilter(pair.Key))?.ForEach(pair => WriteGroup(pair.Value, store, target, null));
            if (group.Items != null)
                foreach (var item in group.Items.Values) {
                    WriteUInt(target, item.Crc32);
                    WriteUInt(target, (uint)item.Length);
                    using Stream part = store.GetPart(item.Key);
                    part.CopyTo(target);
                }
        }

        private static void WriteUInt(Stream target, uint value) {
            var bytes = BitConverter.GetBytes(value);
            target.Write(bytes, 0, 4);
        }

        /// <summary>
        /// Copies loose items unchanged. Each child group with root package info becomes one bundle
        /// part holding its archive and keeps that package's write time; other groups are walked
        /// further.
        /// </summary>
        private static void SaveAndBundle(Group group, MultiStore source, MultiStore target) {
            if (!group.Items.IsNullOrEmpty()) {
                foreach (var item in group.Items.Values)
                    source.CopyPart(item.Key, target, item.Key);
            }
            if (!group.ChildGroups.IsNullOrEmpty()) {
                foreach (var child in group.ChildGroups.Values) {
                    var childPackageInfo = child.RootPackageInfo;
                    if (childPackageInfo != null) {
                        using Stream part = target.CreatePart(childPackageInfo.Key.ToBundleKey(), childPackageInfo.LastWriteTime);
                        ArchiveGroup(child, source, part, null);
                    } else {
                        SaveAndBundle(child, source, target);
                    }
                }
            }
        }

        private static void BundlePackages(Group group, MultiStore store) {
            if (!group.ChildGroups.IsNullOrEmpty())
            {
                // ToList snapshots the children, because the loop deletes groups and creates parts
                // in the same store.
                foreach (var child in group.ChildGroups.Values.ToList())
                {
                    var childPackageInfo = child.RootPackageInfo;
                    if (childPackageInfo != null)
                    {
                        using MemoryStream ms = new();
                        // The archive is built in memory first, because its source parts are
                        // deleted next.
                        ArchiveGroup(child, store, ms, null);
                        // Recursively deletes the folder holding the package info item, which is
                        // its key path without the last element.
                        store.Delete(childPackageInfo.Key.Path.Take(childPackageInfo.Key.Path.Length - 1).ToArray(), true);
                        using Stream part = store.CreatePart(childPackageInfo.Key.ToBundleKey(), childPackageInfo.LastWriteTime);
                        ms.Seek(0, SeekOrigin.Begin);
                        ms.CopyTo(part);
                    } else {
                        BundlePackages(child, store);
                    }
                }
            }
        }

        /// <summary>
        /// Bundle items are expanded back into parts under the bundle's own folder. Other items are
        /// copied unchanged.
        /// </summary>
        private static void LoadAndUnbundle(Group group, MultiStore source, MultiStore target, bool isLibFile) {
            if (!group.Items.IsNullOrEmpty()) {
                foreach (var item in group.Items.Values) {
                    if (item.IsPackageBundle) {
                        using Stream part = source.GetPart(item.Key);
                        if (!LoadArchive(part, target, isLibFile, out var errorMessage, item.Key.Path.Take(item.Key.Path.Length - 1).ToList()))
                            throw new Exception(errorMessage);
                    } else {
                        source.CopyPart(item.Key, target, item.Key);
                    }
                }
            }
            if (!group.ChildGroups.IsNullOrEmpty())
                foreach (var child in group.ChildGroups.Values)
                    LoadAndUnbundle(child, source, target, isLibFile);
        }

        /// <summary>
        /// Assigns each item's record offset while SaveGroup runs. Each record takes 8 header bytes
        /// plus its length, so lengths 10 and 20 give offsets 0 and 18, and the next record starts
        /// at 46.
        /// </summary>
        class CompactArchiveItemWriter {
            long CurrentOffset;

            public void Writer(MultiStoreItemInfo item, Newtonsoft.Json.JsonWriter writer) {
                //Encoded information also consists of uint crc and uint size
                writer.WriteValue(CurrentOffset);
                CurrentOffset += 8 + item.Length;
            }
        }
    }
}
