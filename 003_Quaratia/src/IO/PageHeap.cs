/*
 * Keeps free pages as a list of ranges sorted by Start in descending order, so the lowest free
 * range is the last entry. Add places a page or range by binary search and joins it to a neighbour
 * when the two touch exactly. GetFreePage hands out the lowest page by shrinking or removing that
 * last range. Add and AddRange keep the order, while SetRangeList, SetRangesPreSorted and the
 * Ranges setter take the caller's order as given. Json.NET's serialization callbacks set a flag
 * that stops GetFreePage from changing the list while it is being written.
 */
namespace Quaratia.IO
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Quaratia.Core.Utils;
    using ICSharpCode.SharpZipLib.Zip;
    using Newtonsoft.Json;
    using Quaratia.Linq;
    using Range = Quaratia.Core.Utils.Range;


    // This class is for private use only -- but I don't know how to tell the json serializer that,
    // which sucks, because now some yahoo may come along and think they'll invoke one of Ranges/RangesArray/First
    // as if they mean something.

    [JsonObject]
    public class PageHeap : IEnumerable<Range>
    {
        /// <summary>
        /// The ranges of this heap, in decsending order by Start.
        /// </summary>
        public IEnumerable<Range> Ranges {
            get { return _Ranges;}
            set { 
                // The incoming sequence is copied into a new list, neither sorted nor merged.
                _Ranges = value.ToList();
                CheckRanges();
            }
        }
        /// <summary>
        /// ToArray builds a new array, so changes to it leave the heap as it was.
        /// </summary>
        public Range[] RangesArray { get { return _Ranges.ToArray();} }

        void CheckRanges() {
        }
        List<Range> _Ranges = new List<Range>();

        /// <summary>
        /// The given list becomes the heap's storage without a copy, so later changes by the caller
        /// or by the heap are seen by both.
        /// </summary>
        internal void SetRangeList(List<Range> val) {
            _Ranges = val;
        }
        /// <summary>
        /// The first page of this pageheap.
        /// </summary>
        public long First { get { return (_Ranges.Any()) ? _Ranges[_Ranges.Count - 1].Start : 0; } }

        public IEnumerator<Range> GetEnumerator() {
            return _Ranges.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public void Add(long page) {
            // A single page is stored as a range of length 1; the page number is narrowed to int.
            Add(new Range((int)page, 1));
        }

        /// <summary>
        /// Only ranges that touch exactly are joined: if r1's End equals r2's Start the result
        /// starts at r1.Start, in the mirrored case at r2.Start, and the length is the sum either
        /// way. Overlapping or separated ranges give false.
        /// </summary>
        bool CanBeCombined(Range r1, Range r2, out Range combined) {
            if (r1.End == r2.Start) {
                combined = new Range(r1.Start, r1.Length + r2.Length);
                return true;
            }

            if (r2.End == r1.Start) {
                combined = new Range(r2.Start, r1.Length + r2.Length);
                return true;
            }

            combined = new Range();
            return false;
        }


        public void Add(Range r) {
                // i starts at the lowest-Start end and j at the highest. A range whose Start
                // equals an existing entry's is never merged: it is dropped if no longer than that
                // entry, and rejected with ArgumentOutOfRangeException if longer.
                int i = _Ranges.Count - 1;
                int j = 0;

                if (_Ranges.Count == 0) {
                    _Ranges.Add(r);
                    return;
                }

                // The search below never compares r with the first or last entry, so a Start equal
                // to one of theirs is handled here as at a pivot.
                var edge = r.Start == _Ranges[0].Start ? _Ranges[0] : _Ranges[_Ranges.Count - 1];
                if (r.Start == edge.Start) {
                    if (r.Length > edge.Length)
                        throw new ArgumentOutOfRangeException(string.Format("Could not add range [{0}: {1}]", r.Start, r.Length));
                    return;
                }

                // With one entry there is no span to search, so r is joined to it or placed before
                // or after it to keep descending order.
                if (_Ranges.Count == 1) {
                    Range combined;
                    if (CanBeCombined(_Ranges[0], r, out combined)) {
                        _Ranges[0] = combined;
                        return;
                    }
                    if (r.Start < _Ranges[0].Start)
                        _Ranges.Add(r);
                    else
                        _Ranges.Insert(0,r);
                    return;
                }

                // The span from j to i is halved until they are neighbours, then r is joined to
                // one of them or inserted. Example: Starts [20, 10, 1], adding Start 5: the pivot
                // at index 1 has Start 10, above 5, so j becomes 1. Now i is 2 and j is 1, and if
                // neither neighbour touches r, it is inserted at index 2, giving [20, 10, 5, 1].
                while (true) {

                    if (i-j == 1) {
                        Range combined;
                        if (CanBeCombined(_Ranges[i], r, out combined)) {
                            _Ranges[i] = combined;
                            return;
                        }

                        if (CanBeCombined(_Ranges[j], r, out combined)) {
                            _Ranges[j] = combined;
                            return;
                        }

                        // r can still lie below the lowest Start or above the highest, so it goes
                        // after i, before j, or between them.
                        if (r.Start < _Ranges[i].Start)
                            _Ranges.Insert(i + 1, r);
                        else if (r.Start > _Ranges[j].Start)
                            _Ranges.Insert(j, r);
                        else
                            _Ranges.Insert(i, r);
                        return;
                    }

                    // A Start above the pivot's belongs at a lower index in this descending list,
                    // so the upper bound i moves down; a lower Start moves j up.
                    int pivot = (i + j) / 2;
                    var piv = _Ranges[pivot];

                    if (r.Start > piv.Start) {
                        i = pivot;
                        continue;
                    }

                    if (r.Start < piv.Start) {
                        j = pivot;
                        continue;
                    }

                    if (r.Length > piv.Length)
                        throw new ArgumentOutOfRangeException(string.Format("Could not add range [{0}: {1}]", r.Start, r.Length));
                    return;
                }
        }

        /// <summary>
        /// True only between Json.NET's OnSerializing and OnSerialized callbacks for this object.
        /// </summary>
        bool _Serializing=false;

        [OnSerializing]
        internal void OnSerializing(StreamingContext context) {
            _Serializing = true;
        }

        [OnSerialized]
        internal void OnSerialized(StreamingContext context) {
            _Serializing=false;
        }

        public int? GetFreePage() {

            if (_Ranges.Count == 0)
                return null;

            // Bug in JSON.net -- if an enumeration is changed because of serialization
            // it will be mangled during serialization. So...
            if (_Serializing)
                return null;

            // Taking from the last entry hands out the lowest free page: a last range starting at
            // 10 with length 3 returns 10 and leaves a range starting at 11 with length 2, while a
            // length-1 range is removed.
            int i = _Ranges.Count - 1;


            var r = _Ranges[i];


            if (r.Length == 1) {
                _Ranges.RemoveAt(i);
                return r.Start;
            }

            _Ranges[i] = new Range(r.Start+1, r.Length-1);
            return r.Start;
        }

        public void AddRange(IEnumerable<Range> ranges) {
            foreach (var r in ranges)
                Add(r);
        }

        /// <summary>
        /// Appends without merging or checking order, so the caller must pass descending Starts,
        /// each below those already stored.
        /// </summary>
        internal void SetRangesPreSorted(IEnumerable<Range> ranges) {
            _Ranges.AddRange(ranges);
        }

        public void Clear() {
            _Ranges.Clear();
        }
    }
}
