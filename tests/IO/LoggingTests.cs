using System.Reflection;
using Quaratia.Constants;
using Quaratia.IO;
using Quaratia.Linq;

namespace Tests.IO;

/// <summary>
/// Logging keeps its paths in static state, so these tests run apart from all others.
/// </summary>
[CollectionDefinition("Logging", DisableParallelization = true)]
public class LoggingCollection
{
}

[Collection("Logging")]
public class LoggingTests : TempFolderTest
{
    private readonly List<(FieldInfo Field, object Value)> _Saved = new();
    private readonly List<string> _Autosaves = Logging.LastAutosaves.ToList();

    public LoggingTests()
    {
        foreach (var field in typeof(Logging).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!field.IsInitOnly && !field.IsLiteral)
                _Saved.Add((field, field.GetValue(null)));
        Logging.AppTemporaryPath = Folder;
        Logging.BackupPath = Folder;
    }

    public override void Dispose()
    {
        foreach (var (field, value) in _Saved)
            field.SetValue(null, value);
        Logging.LastAutosaves.Clear();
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

        string suffix = $"_log_{DateTime.Now:yyyy-MM-dd}-v{AxConstants.ASSEMBLY_VERSION.Revision}.log";
        string errors = File.ReadAllText(Path.Combine(Folder, "logs", "error" + suffix));
        Assert.Contains("boom", errors);
        Assert.Contains("kept 7", errors);
        Assert.Contains("posted", File.ReadAllText(Path.Combine(Folder, "logs", "post" + suffix)));
        Assert.Contains("kept 7", Logging.LogString);
        Assert.StartsWith("Set: ", Logging.LogMemory());
        Assert.Contains("Peak Working Set: ", Logging.LogMemory(verbose: true));
    }

    [Fact]
    public void CheckProcessesReportsTheFileOfADeadProcessOnly()
    {
        Logging.LogProcess("mine.rp");
        Assert.Equal("", Logging.CheckProcesses());

        File.WriteAllLines(Path.Combine(Logging.AutoRecoverDir, int.MaxValue.ToString()), new[] { "gone", "lost.rp" });
        Assert.Equal("lost.rp", Logging.CheckProcesses());
    }
}
