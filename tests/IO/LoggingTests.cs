/*
 * Checks the logging helpers, which keep their paths and the list of recent autosaves in statics.
 * The constructor points the temporary and backup paths at this test's folder. Dispose restores
 * the statics, refills the autosave list from its saved copy and then hands over to the base
 * class, so other tests see the earlier state.
 */
using Quaratia.Constants;
using Quaratia.IO;
using Quaratia.Linq;
using Tests.Diagnostics;

namespace Tests.IO;

/// <summary>
/// Logging keeps its paths in static state, so these tests run in the collection that runs alone.
/// </summary>
[Collection(StaticState.COLLECTION)]
public class LoggingTests : TempFolderTest
{
    /// <summary>
    /// Field initialisers run before the constructor body, so the statics and the autosave list are
    /// saved before the paths are changed.
    /// </summary>
    private readonly StaticState _Statics = new(typeof(Logging));
    private readonly List<string> _Autosaves = Logging.LastAutosaves.ToList();

    public LoggingTests()
    {
        Logging.AppTemporaryPath = Folder;
        Logging.BackupPath = Folder;
    }

    public override void Dispose()
    {
        _Statics.Dispose();
        Logging.LastAutosaves.Clear();
        // The saved list is added back from its last item to its first.
        foreach (string autosave in _Autosaves.ReverseEnumerable())
            Logging.LastAutosaves.Add(autosave);
        base.Dispose();
    }

    [Fact]
    public void EntriesGoToDatedLogFilesAndThePersistentLog()
    {
        Logging.LogError("boom");
        Logging.LogPost("posted");
        Logging.AddPersistentEntry("kept {0}", 7);

        // Log file names carry today's date and the revision of the assembly version; errors and
        // persistent entries go to the error log, and posts go to the post log.
        string suffix = $"_log_{DateTime.Now:yyyy-MM-dd}-v{AxConstants.ASSEMBLY_VERSION.Revision}.log";
        string errors = File.ReadAllText(Path.Combine(Folder, "logs", "error" + suffix));
        Assert.Contains("boom", errors);
        Assert.Contains("kept 7", errors);
        Assert.Contains("posted", File.ReadAllText(Path.Combine(Folder, "logs", "post" + suffix)));
        Assert.Contains("kept 7", Logging.LogString);
        // LogMemory starts with the working set and adds the peak working set when verbose.
        Assert.StartsWith("Set: ", Logging.LogMemory());
        Assert.Contains("Peak Working Set: ", Logging.LogMemory(verbose: true));
    }

    [Fact]
    public void CheckProcessesReportsTheFileOfADeadProcessOnly()
    {
        // The entry for the running process is not reported, while an entry file named
        // int.MaxValue, taken here as no running process's id, reports the file on its second
        // line.
        Logging.LogProcess("mine.rp");
        Assert.Equal("", Logging.CheckProcesses());

        File.WriteAllLines(Path.Combine(Logging.AutoRecoverDir, int.MaxValue.ToString()), new[] { "gone", "lost.rp" });
        Assert.Equal("lost.rp", Logging.CheckProcesses());
    }
}
