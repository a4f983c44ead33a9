/*
 * Time and DoFullTiming return null, which a using statement accepts without disposing, so timed
 * blocks run with nothing measured.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Quaratia.Diagnostics;

public static class Timing
{
    private static bool TIMING_STARTED;
    private static Stopwatch? CURRENT_WATCH;

    private class TimingInfo
    {
        public double Total { get; set; }
        public int HitCount { get; set; }
        /// <summary>
        /// Divides as double, so a HitCount of 0 yields NaN or infinity rather than throwing.
        /// </summary>
        public double Average => Total / HitCount;
    }

    private static readonly Dictionary<string, TimingInfo> TIMINGS = new();

    public static void StartTiming()
    {
    }

    public static IDisposable? DoFullTiming(string category, params object[] args)
    {
        return null;
    }

    public static IDisposable? Time(string category = "", params object[] p)
    {
        return null;
    }

    public static void StopTimings()
    {
    }
}
