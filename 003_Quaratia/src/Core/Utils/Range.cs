/*
 * Immutable span of integers given by a start and a length, with an exclusive End derived from
 * them. It offers value equality, shifting by an offset, and conversion to and from an (int, int)
 * tuple. Equality, the hash code and both comparison operators use only Start and Length.
 */
using System.Diagnostics;

namespace Quaratia.Core.Utils {
    [DebuggerDisplay("{GetType().Name} - (start:{Start}, len:{Length})")]
    public struct Range   
    {
        /// <summary>
        /// Equal to default(Range), since both of its fields are zero.
        /// </summary>
        public static readonly Range EMPTY = new Range(0, 0);
        public readonly int Start;
        public readonly int Length;
        /// <summary>
        /// Exclusive end, recomputed on each read; (3,4) gives 7.
        /// </summary>
        public int End => Start + Length;

        /// <summary>
        /// Stores both values as given with no check, so a negative length yields an End below
        /// Start.
        /// </summary>
        public Range(int start, int length)
        {
            Start = start;
            Length = length;
        }

        /// <summary>
        /// True when r begins in [Start, End), ends in (Start, End] or encloses this range. (0,10)
        /// with (8,5) is true; (0,10) with (10,5) is false, since touching ranges do not overlap.
        /// </summary>
        public bool Intersects(Range r) => (r.Start >= Start && r.Start < End) || (r.End > Start && r.End <= End) || (r.Start < Start && r.End > End);

        #region Equality

        public override bool Equals(object obj)
        {
            return obj is Range other && Equals(other);
        }

        public bool Equals(Range other)
        {
            return Start == other.Start
                && Length == other.Length;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap instead of throwing if the project is
            // compiled with overflow checking.
            unchecked
            {
                return (Start * 397) ^ Length;
            }
        }

        public static bool operator ==(Range r1, Range r2)
        {
            return r1.Equals(r2);
        }

        public static bool operator !=(Range r1, Range r2)
        {
            return !r1.Equals(r2);
        }

        /// <summary>
        /// Shifts the start and keeps the length: (2,3) + 5 gives (7,3).
        /// </summary>
        public static Range operator +(Range r1, int offset)
        {
            return new Range(r1.Start + offset, r1.Length);
        }

        #endregion

        #region Convert

        /// <summary>
        /// Allows Range r = (4, 2); the first tuple item becomes Start and the second becomes
        /// Length.
        /// </summary>
        public static implicit operator Range((int start, int length) val)
        {
            return new Range(val.start, val.length);
        }

        /// <summary>
        /// Enables var (s, len) = range, the reverse of the tuple conversion.
        /// </summary>
        public void Deconstruct(out int start, out int length)
        {
            start = Start;
            length = Length;
        }

        #endregion
    }
}
