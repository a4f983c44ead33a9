/*
 * Checks assorted utilities: encryption, string shaping and reading direction, weak events, GC
 * thresholds, ignored task faults, overridable values, undoing traps and JSON helpers. The class
 * joins a shared xUnit collection, which keeps it from running in parallel with the others there,
 * since its facts touch static state such as AxGC.BitmapCreations and
 * TaskScheduler.UnobservedTaskException.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Quaratia;
using Quaratia.Async;
using Quaratia.Constants;
using Quaratia.Diagnostics;
using Quaratia.Event;
using Quaratia.GarbageCollection;
using Quaratia.Linq;
using Quaratia.Utils;
using Tests.Diagnostics;

namespace Tests.Utils;

[Collection(StaticState.COLLECTION)]
public class UtilityTests
{
    private static int _StaticHits;
    private int _Hits;

    private void OnEvent(object sender, EventArgs e) => _Hits++;

    private static void OnStaticEvent(object sender, EventArgs e) => _StaticHits++;

    /// <summary>
    /// Kept out of line so the new instance is reachable only through the weak event and can be
    /// collected.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AddShortLivedHandler(AxWeakEvent weakEvent) => weakEvent.Add((EventHandler)new UtilityTests().OnEvent);

    /// <summary>
    /// Kept out of line so the task stays reachable only through the weak reference after return.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static WeakReference FaultAndIgnore()
    {
        var task = Task.FromException(new Exception("ignored fault"));
        task.Ignore();
        return new WeakReference(task);
    }

    [Fact]
    public void EncryptDecryptAndHash()
    {
        // The ciphertext is compared exactly, so Encrypt must give the same output for the same
        // text.
        var secret = Encryption.Encrypt("hello world");

        Assert.Equal("PQnqkHOqKHws2rK5rSU+8J==", secret);
        Assert.Equal("hello world", Encryption.Decrypt(secret));
        Assert.Equal("4c96fec126422d241ff35240090c03459d6dc57f2be9d9849c60d6a481fcc960cce2f0b3012e79dee62c4a6b29a9ae6a4f41b82bda65a9ce692b6c805409dcfe",
            Encryption.HashPassword("secret"));
    }

    [Fact]
    public void DecryptOfTextThatIsNotBase64GivesEmpty()
    {
        // Input that fails Base64 decoding yields an empty string, not an exception.
        Assert.Equal("", Encryption.Decrypt("notbase64!!"));
    }

    [Fact]
    public void StringHelpersShapeText()
    {
        // The limit of 6 includes the three dots, so three characters remain, taken from the end
        // when the flag is set.
        Assert.Equal("abc...", "abcdefgh".AddEllipsis(6));
        Assert.Equal("...fgh", "abcdefgh".AddEllipsis(6, true));
        Assert.Equal("abc", "abc".AddEllipsis(6));
        // 3 × 512 × 1024 bytes is 1.5 MB.
        Assert.Equal($"{1.5:0.00}mb", (3L * 512 * 1024).ToMBString());
        Assert.Equal("a\r\nb\r\nc\r\nd", "a\nb\r\nc\rd".ToHardReturns());
        Assert.Equal("a+b-c", "a-b-c".ReplaceFirst("-", "+"));
        Assert.Equal("a-b+c", "a-b-c".ReplaceLast("-", "+"));
        Assert.Equal("aBc", "AbC".ToggleCase());

        // Runs pair text with a direction and keep their trailing spaces; leading neutral
        // characters are skipped, and all-neutral text gives null.
        var parts = "abc שלום def".SplitByReadingDirection().ToList();
        Assert.Equal(new[] { "abc ", "שלום ", "def" }, parts.SelectFirst().ToArray());
        Assert.Equal(new[] { ReadingDirection.LeftToRight, ReadingDirection.RightToLeft, ReadingDirection.LeftToRight }, parts.SelectSecond().ToArray());
        Assert.Equal(ReadingDirection.RightToLeft, " (שלום".DetectStartingDirection());
        Assert.Null(" ...".DetectStartingDirection());
        Assert.True('ש'.IsDirectionRTL());
        Assert.True(','.IsDirectionNeutral());
    }

    [Fact]
    public void WeakEventInvokesAndRemovesInstanceAndStaticHandlers()
    {
        var weakEvent = new AxWeakEvent();
        weakEvent.Add((EventHandler)OnEvent);
        weakEvent.Add((EventHandler)OnStaticEvent);

        // Three Invokes: both handlers, then only the instance one, then none, giving (2, 1).
        weakEvent.Invoke(this, EventArgs.Empty);
        weakEvent.Remove((EventHandler)OnStaticEvent);
        weakEvent.Invoke(this, EventArgs.Empty);
        weakEvent.Remove((EventHandler)OnEvent);
        weakEvent.Invoke(this, EventArgs.Empty);

        Assert.Equal((2, 1), (_Hits, _StaticHits));
        Assert.False(weakEvent.HasInfos());
    }

    [Fact]
    public void WeakEventDropsHandlersWhoseTargetDied()
    {
        var weakEvent = new AxWeakEvent();
        AddShortLivedHandler(weakEvent);
        // The target is collected here, and its dead entry is gone once Invoke has run.
        AxGC.FullGC();

        weakEvent.Invoke(this, EventArgs.Empty);
        Assert.False(weakEvent.HasInfos());
    }

    [Fact]
    public void GCLevelsSetThresholdsForBitmapCollection()
    {
        // Aggresive allows 100 bitmap creations and 20 MB, Normal 500 and 100 MB; at 99 creations
        // no collection runs, at 100 it does and the counter resets to 0.
        Assert.Equal(100, GCLevel.Aggresive.LevelToCreations(out var size));
        Assert.Equal(20 * AxConstants.MB, size);
        Assert.Equal(500, GCLevel.Normal.LevelToCreations(out size));
        Assert.Equal(100 * AxConstants.MB, size);

        AxGC.BitmapCreations = 99;
        AxGC.FullGCBitmap(GCLevel.Aggresive);
        Assert.Equal(99, AxGC.BitmapCreations);
        AxGC.BitmapCreations = 100;
        AxGC.FullGCBitmap(GCLevel.Aggresive);
        Assert.Equal(0, AxGC.BitmapCreations);
    }

    [Fact]
    public void IgnoredFaultIsNotReportedAsUnobserved()
    {
        var reported = false;
        // The event wraps faults in an AggregateException, hence InnerException.
        EventHandler<UnobservedTaskExceptionEventArgs> onUnobserved = (sender, e) => reported |= e.Exception.InnerException?.Message == "ignored fault";
        TaskScheduler.UnobservedTaskException += onUnobserved;
        try
        {
            // The task dies once its continuation has run; a fault nobody read is reported then.
            var task = FaultAndIgnore();
            // Up to 500 × 20 ms, about 10 s, of full collections so the finalizer runs; the task
            // must be gone before the missing report means anything.
            for (var i = 0; i < 500 && task.IsAlive; i++)
            {
                Thread.Sleep(20);
                AxGC.FullGC();
            }
            Assert.False(task.IsAlive);
            Assert.False(reported);
        }
        finally
        {
            TaskScheduler.UnobservedTaskException -= onUnobserved;
        }
    }

    [Fact]
    public void OverridableFollowsOverrideKeysAndDisableEnableReset()
    {
        // A fresh root key makes the override apply, and 20 is stored under it. Under key "a" the
        // value reads 20, then 30 once set, and drops back to 20 when the key is popped. Disable
        // shows the default 10, Enable restores 20, and Reset leaves two values, both 10.
        var root = OverridableBase.GetNextRootKey();
        var width = new Overridable<int>(10);

        width.UpdateOverrides(new OverridableInfo(OverridableAction.Override, root));
        width.Value = 20;
        using (OverridableBase.PushCurrentKey("a"))
        {
            Assert.Equal(20, width.Value);
            width.Value = 30;
            Assert.Equal(30, width.Value);
        }
        Assert.Equal(20, width.Value);

        width.UpdateOverrides(new OverridableInfo(OverridableAction.Disable, root));
        Assert.Equal(10, width.Value);
        width.UpdateOverrides(new OverridableInfo(OverridableAction.Enable, root));
        Assert.Equal(20, width.Value);
        width.UpdateOverrides(new OverridableInfo(OverridableAction.Reset, root));
        Assert.Equal(new[] { 10, 10 }, width.AllOverrides().ToArray());
    }

    [Fact]
    public void TrapsUndoTheirChangesLatestFirst()
    {
        var value = "a";
        // Traps undo newest first: c to b, b to b, then b to a, ending at "a"; undoing oldest
        // first would end at "b".
        using (var traps = new CompositeTrapper(Trapper.TrapVar(v => value = v, value, "b"), Trapper.TrapVar(v => value = v, "b", "b")))
        {
            traps.AddTrap(Trapper.TrapVar(v => value = v, value, "c"));
            Assert.Equal("c", value);
        }
        Assert.Equal("a", value);

        var flag = false;
        // Guard sets the flag for the scope; while it is already set a second Guard returns null,
        // and disposal clears it.
        using (Trapper.Guard(v => flag = v, flag))
        {
            Assert.True(flag);
            Assert.Null(Trapper.Guard(v => flag = v, flag));
        }
        Assert.False(flag);
    }

    [Fact]
    public void JsonHelpersWriteBalancedObjects()
    {
        var text = new StringWriter();
        // The trap closes the object before the writer is disposed; the null string property is
        // left out and the empty array writes [].
        using (var writer = new JsonTextWriter(text))
        using (writer.TrapObject())
        {
            writer.Property("name", "x");
            writer.Property("skipped", (string)null);
            writer.Property("count", 1);
            writer.Property("size", 5L);
            writer.WritePropertyName("list");
            using (writer.TrapArray())
            {
            }
        }

        Assert.Equal("{\"name\":\"x\",\"count\":1,\"size\":5,\"list\":[]}", text.ToString());
    }
}
