/*
 * Extension and static helpers for the library's numeric code. They cover unit conversion,
 * tolerant comparison, rounding, clamping, ranges, wrap-around indexing and some date and
 * font-size arithmetic. Most tolerant checks compare within an absolute margin of 1E-05. Several
 * helpers are built on the others: the angle tests, IsEven/IsOdd, DeltaToZero and
 * DeltaFloor/DeltaCeiling all use the DeltaEquals family, and NormalizeRotation uses ModPos.
 */
using System;
using System.Collections.Generic;

namespace Quaratia.MathLib
{
    public static class MathAdditions
    {
        public const double DEGREE_TO_RADIAN = 0.017453292519943295;

        public const double RADIAN_TO_DEGREE = 57.29577951308232;

        public static double ToRadian(this double f)
        {
            return (f * DEGREE_TO_RADIAN);
        }

        public static double ToDegrees(this double radians)
        {
            return (radians * RADIAN_TO_DEGREE);
        }

        /// <summary>
        /// The remainder keeps the sign of the input, so -270 gives -270 and is not reported as 90;
        /// the same holds for the 180 and 270 checks.
        /// </summary>
        public static bool IsDegrees90(this double degrees)
        {
            return ((degrees % 360.0).DeltaEquals(90.0, 1E-05));
        }

        /// <summary>
        /// A value just under a full turn, such as 359.999999, leaves a remainder near 360 rather
        /// than near 0, so both ends are tested.
        /// </summary>
        public static bool IsDegrees0(this double degrees)
        {
            return (((degrees % 360.0).DeltaEqualsZero(1E-05)) || ((degrees % 360.0).DeltaEquals(360.0, 1E-05)));
        }

        public static bool IsDegrees180(this double degrees)
        {
            return ((degrees % 360.0).DeltaEquals(180.0, 1E-05));
        }

        public static bool IsDegrees270(this double degrees)
        {
            return ((degrees % 360.0).DeltaEquals(270.0, 1E-05));
        }

        public static double NthRoot(this double num, double root)
        {
            return Math.Pow(num, (1.0 / root));
        }

        /// <summary>
        /// The comparison is strict: a difference exactly equal to delta counts as unequal.
        /// </summary>
        public static bool DeltaEquals(this double f, double other, double delta = 1E-05)
        {
            return (Math.Abs((f - other)) < delta);
        }

        public static bool DeltaEqualsZero(this double f, double delta = 1E-05)
        {
            return (Math.Abs(f) < delta);
        }

        public static bool DeltaEqualsOne(this double f, double delta = 1E-05)
        {
            return (Math.Abs((f - 1.0)) < delta);
        }

        public static bool DeltaEquals(this float f, float other, float delta = 1E-05f)
        {
            return (Math.Abs((f - other)) < delta);
        }

        public static bool DeltaEqualsZero(this float f, float delta = 1E-05f)
        {
            return (Math.Abs(f) < delta);
        }

        public static bool DeltaEqualsOne(this float f, float delta = 1E-05f)
        {
            return (Math.Abs((f - 1.0)) < delta);
        }

        public static double DeltaToZero(this double number)
        {
            if (number.DeltaEqualsZero(1E-05))
            {
                return 0.0;
            }
            else
            {
                return number;
            }
        }

        /// <summary>
        /// num % 2 lies strictly between -2 and 2 with the sign of num. A near-even value can
        /// therefore land close to 0, 2 or -2; for example, 3.999999 % 2 is 1.999999.
        /// </summary>
        public static bool IsEven(this double num)
        {
            return (((num % 2.0).DeltaEqualsZero(1E-05)) || (((num % 2.0).DeltaEquals(2.0, 1E-05)) || ((num % 2.0).DeltaEquals(-2.0, 1E-05))));
        }

        /// <summary>
        /// The remainder is about 1 for positive odd values and about -1 for negative ones; for
        /// example, -3 % 2 is -1.
        /// </summary>
        public static bool IsOdd(this double num)
        {
            double value = (num % 2);
            return ((value.DeltaEqualsOne(1E-05)) || ((-value).DeltaEqualsOne(1E-05)));
        }

        /// <summary>
        /// This is an exact comparison, so 2.0000001 is not round even though it is within the
        /// library's usual tolerance.
        /// </summary>
        public static bool IsRoundNumber(this double num)
        {
            return (num == num.Round(0, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// The default is away-from-zero rounding rather than Math.Round's banker's rounding: 2.5
        /// gives 3, not 2.
        /// </summary>
        public static double Round(this double num, int digits = 0, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
        {
            return Math.Round(num, digits, midpointRounding);
        }

        public static double RoundAway(this double num, int digits = 0)
        {
            return num.Round(digits, MidpointRounding.AwayFromZero);
        }

        public static bool IsNan(this double num)
        {
            return double.IsNaN(num);
        }

        public static bool IsNanOrInfinity(this double f)
        {
            return (double.IsNaN(f) || double.IsInfinity(f));
        }

        public static double Floor(this double f)
        {
            return Math.Floor(f);
        }

        public static double Ceiling(this double f)
        {
            return Math.Ceiling(f);
        }

        /// <summary>
        /// When f lies within 1E-05 below the next integer, f is returned unchanged. For example,
        /// 2.999999 stays 2.999999, while 2.5 gives 2.
        /// </summary>
        public static double DeltaFloor(this double f)
        {
            double floored = Math.Floor(f);
            return (((f - floored).DeltaEqualsOne(1E-05)) ? f : floored);
        }

        /// <summary>
        /// When f lies within 1E-05 above the previous integer, f is returned unchanged. For
        /// example, 2.000001 stays 2.000001, while 2.5 gives 3.
        /// </summary>
        public static double DeltaCeiling(this double f)
        {
            double ceiling = Math.Ceiling(f);
            return (((ceiling - f).DeltaEqualsOne(1E-05)) ? f : ceiling);
        }

        public static double Abs(this double f)
        {
            return Math.Abs(f);
        }

        public static int Abs(this int i)
        {
            return Math.Abs(i);
        }

        public static double Max(this double first, double second)
        {
            return Math.Max(first, second);
        }

        public static int Max(this int first, int second)
        {
            return Math.Max(first, second);
        }

        public static double Min(this double first, double second)
        {
            return Math.Min(first, second);
        }

        public static int Min(this int first, int second)
        {
            return Math.Min(first, second);
        }

        public static double Max(params double[] args)
        {
            return Quaratia.Linq.Enumerable.Max((IEnumerable<double>)args);
        }

        public static double Min(params double[] args)
        {
            return Quaratia.Linq.Enumerable.Min((IEnumerable<double>)args);
        }

        /// <summary>
        /// Both ends are included. The sequence counts upward when to &gt; from and downward
        /// otherwise, so Range(3, 1) yields 3, 2, 1 and Range(2, 2) yields just 2.
        /// </summary>
        public static IEnumerable<int> Range(int from, int to)
        {
            if (to > from)
            {
                for (int i = from; i <= to; i++)
                    yield return i;
            }
            else
            {
                for (int i = from; i >= to; i--)
                    yield return i;
            }
        }

        public static bool IsBetween(this double val, double low, double high, bool inclusive = true)
        {
            return (inclusive
                ? (val >= low && val <= high)
                : (val > low && val < high));
        }

        public static bool IsBetween(this int val, int low, int high, bool inclusive = true)
        {
            return (inclusive
                ? (val >= low && val <= high)
                : (val > low && val < high));
        }

        /// <summary>
        /// Clamps num into [min, max]. If min &gt; max, the result is min.
        /// </summary>
        public static double Trap(this double num, double min, double max)
        {
            return Math.Max(min, Math.Min(max, num));
        }

        public static int Trap(this int num, int min, int max)
        {
            return Math.Max(min, Math.Min(max, num));
        }

        public static double NormalizeRotation(this double rotation)
        {
            return rotation.ModPos(360);
        }

        /// <summary>
        /// Shifts a negative remainder up by one period so the result falls in [0, mod) for
        /// positive mod; for example, -30 with mod 360 gives -30 + 360 = 330.
        /// </summary>
        public static double ModPos(this double num, int mod)
        {
            double remainder = (num % mod);
            return ((remainder < 0) ? (remainder + mod) : remainder);
        }

        public static int ModPos(this int num, int mod)
        {
            int remainder = (num % mod);
            return ((remainder >= 0) ? remainder : (remainder + mod));
        }

        /// <summary>
        /// Subtracting the remainder truncates toward zero. For example, 7 with multiple 5 gives 5,
        /// but -7 gives -7 - (-2) = -5.
        /// </summary>
        public static double FloorToNearestMultiple(double value, double multple)
        {
            return value - value % multple;
        }

        public static int FloorToNearestMultiple(int value, int multple)
        {
            return value - value % multple;
        }

        /// <summary>
        /// For example, 7 with multiple 5 gives ceil(1.4) * 5 = 10.
        /// </summary>
        public static double CeilingToNearestMultiple(double f, double muliple)
        {
            return (Math.Ceiling((f/muliple)) * muliple);
        }

        /// <summary>
        /// This is also true when end is before start, because the negative span is still no
        /// greater than the limit.
        /// </summary>
        public static bool IsInLimit(this DateTime start, DateTime end, double milliseconds)
        {
            TimeSpan timeSpan = end - start;
            var inMilliseconds = timeSpan.TotalMilliseconds;

            return inMilliseconds <= milliseconds;
        }

        /// <summary>
        /// Uses local time, so start should be a local DateTime.
        /// </summary>
        public static bool IsWithinSeconds(this DateTime start, double seconds)
        {
            return IsInLimit(start, DateTime.Now, seconds*1000);
        }

        public static double SecondsFromNow(this DateTime start)
        {
            return ((DateTime.Now - start).TotalMilliseconds / 1000);
        }

        /// <summary>
        /// Uses 96 pixels and 72 points per inch, so 12 pt gives 16 px.
        /// </summary>
        public static double PointsToPixels(this double axFontSize)
        {
            return axFontSize * 96 / 72;
        }

        public static double PixelsToPoints(this double axFontSize)
        {
            return axFontSize * 72 / 96;
        }

        public static float PointsToPixels(this float axFontSize)
        {
            return axFontSize * 96 / 72;
        }

        public static float PixelsToPoints(this float axFontSize)
        {
            return axFontSize * 72 / 96;
        }

        /// <summary>
        /// Lifted nullable arithmetic passes a null input through as null.
        /// </summary>
        public static double? PointsToPixels(this double? axFontSize)
        {
            return axFontSize * 96 / 72;
        }

        public static double? PixelsToPoints(this double? axFontSize)
        {
            return axFontSize * 72 / 96;
        }

        /// <summary>
        /// Equal inputs take the else branch, giving min = num2 and max = num1.
        /// </summary>
        public static void AssignMinMax(int num1, int num2, out int min, out int max)
        {
            if (num1 < num2)
            {
                min = num1;
                max = num2;
            }
            else
            {
                min = num2;
                max = num1;
            }
        }

        public static void AssignMinMax(double num1, double num2, out double min, out double max)
        {
            if (num1 < num2)
            {
                min = num1;
                max = num2;
            }
            else
            {
                min = num2;
                max = num1;
            }
        }

        /// <summary>
        /// Positive when one lies in the future. isUtc only selects which "now" to compare against;
        /// one itself is not converted.
        /// </summary>
        public static double DaysAway(this DateTime one, bool isUtc = false)
        {
            var two = isUtc ? DateTime.UtcNow : DateTime.Now;
            return (one - two).TotalDays;
        }

        public static double DaysPast(this DateTime one, bool isUtc = false)
        {
            var two = isUtc ? DateTime.UtcNow : DateTime.Now;
            return (two - one).TotalDays;
        }

        /// <summary>
        /// Wraps to 0 only when index becomes exactly baseNumber. For base 3, index 2 becomes 0,
        /// while an index already above the base keeps climbing.
        /// </summary>
        public static void IncrementMod(int baseNumber, ref int index)
        {
            index++;

            if (index == baseNumber)
                index = 0;
        }

        /// <summary>
        /// For base 3, index 0 becomes 2.
        /// </summary>
        public static void DecrementMod(int baseNumber, ref int index)
        {
            index = index == 0 ? baseNumber - 1 : index - 1;
        }
    }
}
