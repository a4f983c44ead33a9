/*
 * Tests the debug and build-reporting helpers that keep their settings in static state: TeamCity
 * service-message output, IanDebug settings read from a debug file and a user config folder, and
 * cache-pool clearing. Each test that changes statics saves them first with StaticState and runs
 * in the collection that runs alone, and TempFolder gives each test its own files. The TeamCity
 * test captures console output and checks it line by line, so its assertions depend on the order
 * in which messages were written.
 */
using System.Text.RegularExpressions;
using Quaratia;
using Quaratia.Diagnostics;
using Quaratia.Linq.Collections;

namespace Tests.Diagnostics;

[Collection(StaticState.COLLECTION)]
public class DiagnosticsTests
{
    [Fact]
    public void TeamCityPrintsServiceMessagesOnlyWhenTurnedOn()
    {
        // StaticState saves the fields of both types and the console writer and restores them on
        // dispose, so turning TeamCity output on here does not carry over to other tests.
        using var state = new StaticState(typeof(IanDebug), typeof(TeamCity));
        using var folder = new TempFolder();
        var output = new StringWriter();
        Console.SetOut(output);

        // With the debug settings still unset, a message prints nothing.
        TeamCity.Message("off");
        Assert.Equal("", output.ToString());

        // A Debug.txt that opens with the RunDebug line and sets teamcitytest=true turns TeamCity
        // output on once SetupRunDebug reads the folder.
        folder.Write("Debug.txt", "RunDebug\nteamcitytest=true\n");
        IanDebug.SetupRunDebug(folder.Path);
        // The argument a|b is escaped to a||b in the message line, and quotes in a block name are
        // escaped as |'.
        TeamCity.Message("built {0}", "a|b");
        TeamCity.BuildStatitics("size", "12");
        TeamCity.Block("compile 'all'", () => { });
        TeamCity.TestSuite("suite", () =>
        {
            TeamCity.Test("passes", () => { });
            // A test that throws writes testFailed with the exception message and then
            // testFinished, and the exception still reaches the caller.
            Assert.Throws<InvalidOperationException>(() => TeamCity.Test("fails", () => throw new InvalidOperationException("boom")));
        });

        // Each service message goes on its own line; the regex picks out the message name, the
        // test name and any failure message, so timestamps and other attributes are not compared.
        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Matches(@"^##teamcity\[message text='built a\|\|b' errorDetails='' status='NORMAL' timestamp='.+'\]$", lines[0]);
        Assert.Equal("##teamcity[buildStatisticValue key='size' value='12']", lines[1]);
        Assert.Equal("##teamcity[blockOpened name='compile |'all|'']", lines[2]);
        Assert.Equal("##teamcity[blockClosed name='compile |'all|'']", lines[3]);
        Assert.Equal(new[] { "testSuiteStarted name='suite'", "testStarted name='passes'", "testFinished name='passes'", "testStarted name='fails'",
                "testFailed name='fails' message='boom'", "testFinished name='fails'", "testSuiteFinished name='suite'" },
            Array.ConvertAll(lines[4..], line => Regex.Match(line, @"^##teamcity\[(\w+ name='\w+'( message='\w+')?)").Groups[1].Value));
    }

    [Fact]
    public void DebugSettingsFindStartupFileTestFolderAndServer()
    {
        using var state = new StaticState(typeof(IanDebug));
        using var folder = new TempFolder();
        var debug = Path.Combine(folder.Path, "debug");
        var prototypes = Path.Combine(folder.Path, "prototypes");
        // Values may have spaces around = and be quoted: file = "Demo" names the startup
        // prototype, which resolves to Demo.rp in the prototypes folder.
        folder.Write("debug/Debug.txt", "RunDebug\nfile = \"Demo\"\nautotestfolder=Auto\nrandomopenings=3\n");
        folder.Write("prototypes/Demo.rp", "");
        Directory.CreateDirectory(Path.Combine(prototypes, "Auto"));

        IanDebug.SetupRunDebug(debug);
        Assert.True(IanDebug.RunDebug);
        Assert.Equal(3, IanDebug.RandomOpenings);
        // SetupDebugFolders resolves the startup file and the auto-test folder against the given
        // prototypes folder; its second argument is null here.
        IanDebug.SetupDebugFolders(prototypes, null);
        Assert.Equal(Path.Combine(prototypes, "Demo.rp"), IanDebug.StartupFile);
        Assert.Equal(Path.Combine(prototypes, "Auto"), IanDebug.AutoTestFolder);

        // LoadUserSettings reads the address from the server config with the trailing slash
        // removed, along with the Enabled flag, and turnoffcaches=true in the other file sets
        // CheckCaches.
        var config = folder.Write("axureserver.config", "ServerAddress=https://old.example/ Enabled=false");
        folder.Write("quaratia-config.txt", "turnoffcaches=true\n");
        IanDebug.LoadUserSettings(folder.Path);
        Assert.True(IanDebug.CheckCaches);
        Assert.True(IanDebug.EnableServerConfig);
        Assert.False(IanDebug.EnablePrivateServer);
        Assert.Equal("https://old.example", IanDebug.PrivateServerAddress);

        // UpdatePrivateServer trims the spaces, quotes and trailing slash from the address and
        // rewrites the config file; loading again reads back the new values.
        IanDebug.UpdatePrivateServer(" 'https://new.example/' ", true);
        Assert.Equal("ServerAddress=https://new.example Enabled=True", File.ReadAllText(config).Trim());
        IanDebug.LoadUserSettings(folder.Path);
        Assert.True(IanDebug.EnablePrivateServer);
        Assert.Equal("https://new.example", IanDebug.PrivateServerAddress);
    }

    [Fact]
    public void DebugFileNeedsItsHeaderAndStopsAtABadNumber()
    {
        using var state = new StaticState(typeof(IanDebug));
        using var folder = new TempFolder();

        // The header must match RunDebug exactly, so with a lowercase rundebug the debug settings
        // stay off and the values below are not read.
        folder.Write("Debug.txt", "rundebug\nrandomopenings=4\n");
        IanDebug.SetupRunDebug(folder.Path);
        Assert.False(IanDebug.RunDebug);
        Assert.Equal(0, IanDebug.RandomOpenings);

        // Reading stops at the first value that does not parse, so randomopenings stays 4 and the
        // later 5 is never read.
        folder.Write("Debug.txt", "RunDebug\nrandomopenings=4\nrandomopenings=x\nrandomopenings=5\n");
        IanDebug.SetupRunDebug(folder.Path);
        Assert.True(IanDebug.RunDebug);
        Assert.Equal(4, IanDebug.RandomOpenings);
    }

    [Fact]
    public void CachePoolsClearAndHelpersReport()
    {
        var pool = new MultiValueCachePool<string, int>(4);
        pool.SetValue("a", 1);
        pool.SetValue("a", 2);
        CoreDebug.RegisterCachePool(pool);

        // The pool holds two values under one key; ClearCachePools returns 2 and leaves the pool
        // empty.
        Assert.Equal(2, CoreDebug.ClearCachePools());
        Assert.Equal(0, pool.Count);
        using (Timing.Time("work"))
        {
        }
        // CheckNull throws NullReferenceException with the given name followed by "is null" as its
        // message.
        Assert.Equal("value is null", Assert.Throws<NullReferenceException>(() => ExceptionFunctions.CheckNull(null, "value")).Message);
    }
}
