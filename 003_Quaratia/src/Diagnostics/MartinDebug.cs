/*
 * Debug output, asserts and failures pass through only when IsMartin is true, a value fixed once
 * by the static constructor; DEBUG_ObjectsRendered is a plain settable counter.
 */
using System.Diagnostics;
using System.IO;

namespace Quaratia.Diagnostics;

public static class MartinDebug
{
    public static int DEBUG_ObjectsRendered { get; set; }

    static MartinDebug()
    {
        // True only when /Users/developer exists and /Users/tester does not; checked once, so
        // creating either folder later has no effect.
        IsMartin = Directory.Exists("/Users/developer") && !Directory.Exists("/Users/tester");
    }

    public static bool IsMartin { get; }

    public static void Print(string format)
    {
        if (IsMartin)
            Debug.WriteLine("" + format);
    }

    public static void Print(string format, params object?[] args)
    {
        if (IsMartin)
            Debug.WriteLine(format, args);
    }

    public static void Assert(bool condition, string message)
    {
        if (IsMartin)
            Debug.Assert(condition, message);
    }

    public static void Fail(string message)
    {
        if (IsMartin)
            Debug.Fail(message);
    }
}
