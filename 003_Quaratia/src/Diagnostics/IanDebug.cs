/*
 * Holds process-wide debug and configuration switches as static members, filled by parsing
 * name=value lines in ParseSettingsLine. SetupRunDebug reads Debug.txt from the default folder and
 * turns on RunDebug only if that file's first line is exactly RunDebug. LoadUserSettings reads the
 * server config file and quaratia-config.txt from a user folder. SetupDebugFolders must come after
 * SetupRunDebug: it returns at once unless RunDebug is true, then resolves the startup, share and
 * auto-test names that parsing stored, searching team, default and prototypes folders. Errors in
 * these loaders are swallowed, so a bad file leaves earlier values in place.
 */
using Quaratia.IO;
using Quaratia.Linq;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

#nullable enable

namespace Quaratia.Diagnostics;

/// <summary>
/// Static debug and settings switches, filled from Debug.txt and quaratia-config.txt. Most values
/// can be set by either file, and whichever loads later wins.
/// </summary>
public static class IanDebug
{
    /// <summary>
    /// Filled by the serveraddress key, not by a key of its own name; the static constructor resets
    /// it to null.
    /// </summary>
    public static string? ServerLocation = null;
    /// <summary>
    /// These URL values are stored as written in the file, with only blanks and quotes trimmed from
    /// the ends.
    /// </summary>
    public static string? AxShareHostUrl = null;
    public static string? PortalHostUrl = null;
    public static string? AccountsHostUrl = null;
    public static string? UpdaterBaseUrl = null;
    /// <summary>
    /// Lowercased when parsed, unlike the other URL values, so rpmessageendpoint=Host/Path is
    /// stored as host/path.
    /// </summary>
    public static string? RpMessageEndPoint = null;
    public static bool CliMode = false;
    /// <summary>
    /// Backing value of RunDebug; cleared at the start of SetupRunDebug and set only after
    /// Debug.txt's first line reads RunDebug.
    /// </summary>
    private static bool _RunDebugInRelease;
    /// <summary>
    /// Set by SetupRunDebug and used by GetValidPath as a base folder; only SetupRunDebug can make
    /// RunDebug true, so this is set whenever RunDebug-gated resolution runs.
    /// </summary>
    private static string? _DefaultFolder;
    /// <summary>
    /// Full path of Debug.txt, recorded only when its RunDebug header is accepted.
    /// </summary>
    public static string? DebugFilePath;
    /// <summary>
    /// Set by SetupDebugFolders; a null team folder makes GetValidPath skip its team-project
    /// lookups.
    /// </summary>
    private static string? _PrototypesFolder;
    private static string? _TeamFolder;
    /// <summary>
    /// Raw file and axsharefile values; SetupStartUpFile turns them into StartupFile and
    /// AxShareFile.
    /// </summary>
    private static string? _InitStartupFile;
    private static string? _InitAxShareFile;
    private static bool _AdjustRecentFiles;
    private static bool _SkipAutoRecoverCheck;
    private static bool _ShowStyleLibraries;
    public static bool ThrowMissingIconError = false;
    public static bool CountStylePropCreations;
    public static bool RecordInvalidationStacks = false;
    public static bool DrawEnclosingRects = false;
    public static bool ShowInvalidates = false;
    public static bool UseTiledLayer = true;
    public static bool RenderPerformanceStats = false;
    public static bool TestNoConnection = false;
    public static bool DebugLicensing = false;
    /// <summary>
    /// Read through CheckCaches, which also reports true when TurnOffCaches is set.
    /// </summary>
    private static bool _CheckCaches = false;
    public static bool TurnOffCaches = false;
    public static bool ForceReCacheLibraries = false;
    /// <summary>
    /// Raw autotestfolder value, resolved into AutoTestFolder by SetupTestFolder.
    /// </summary>
    private static string? _InitAutoTestFolder;
    /// <summary>
    /// Parsed with int.Parse, so a non-numeric value throws, and the catch in LoadSettings then
    /// stops reading the rest of that file.
    /// </summary>
    public static int RandomOpenings = 0;
    /// <summary>
    /// File name looked up in the folder given to LoadUserSettings; UpdatePrivateServer rewrites
    /// the same file.
    /// </summary>
    private const string SERVER_CONFIG = "axureserver.config";
    /// <summary>
    /// Recorded by SetupPrivateServer even when the folder does not exist; UpdatePrivateServer does
    /// nothing until this names an existing directory.
    /// </summary>
    private static string? _PrivateServerDefaultFolder;

    //If there is a private server override file this is the address in it.
    public static string? PrivateServerAddress;

    public static bool
        Use80WpfImageInitialization { get; private set; } =
        true; //Debugging flag, this should always be true, this is only turned false to test a custom version of the 8.0 image initializer

    //If there is a private server override file
    public static bool EnablePrivateServer;

    /// <summary>
    /// Cleared only by axgfxgendatecompare=false; any other value, including an empty one, leaves
    /// it true.
    /// </summary>
    public static bool AxgfxGenDateCompare { get; private set; } = true;

    //If there is a private server override file
    public static bool EnableServerConfig;


    /// <summary>
    /// The body runs after the field initializers, so values set here win; it is also the only
    /// place the get-only IsIan, ShowDebug, Popup and DebugAttributedString can be assigned.
    /// </summary>
    static IanDebug()
    {
        // SetupRunDebug sets this back to false before reading Debug.txt, so true lasts only if
        // that method is never called or a settings line turns it on again.
        CountStylePropCreations = true;
        UseTiledLayer = true;
        RenderPerformanceStats = false;
        TestNoConnection = false;
        DebugLicensing = false;
        IsIan = false;
        ShowDebug = false;
        Popup = false;
        DebugAttributedString = true;
        ServerLocation = null;
        AxShareHostUrl = null;
        PortalHostUrl = null;
        UpdaterBaseUrl = null;
    }

    /// <summary>
    /// Get-only, so these keep the static constructor's values for the life of the process; the
    /// Print, PrintPopup, Assert and PrintAttrString helpers test them.
    /// </summary>
    public static bool DebugAttributedString { get; }
    public static bool ShowDebug { get; }
    public static bool IsIan { get; }

    public static bool Popup { get; }

    /// <summary>
    /// Must run before SetupDebugFolders, which acts only once RunDebug is true and resolves names
    /// against the folder stored here.
    /// </summary>
    public static void SetupRunDebug(string folder)
    {
        // Cleared first, so a second call with a folder that lacks a valid Debug.txt turns
        // RunDebug off again.
        _RunDebugInRelease = false;
        _DefaultFolder = folder;
        CountStylePropCreations = false;
        LoadSettings(folder, "Debug.txt", true);
    }

    /// <summary>
    /// Returns quietly when the folder or file is missing; any exception, such as an unreadable
    /// file or a bad number in ParseSettingsLine, is swallowed, and settings parsed before it are
    /// kept.
    /// </summary>
    private static void LoadSettings(string folder, string fileName, bool forDebug = false)
    {
        try
        {
            if (Directory.Exists(folder))
            {
                var filePath = Path.Combine(folder, fileName);
                if (File.Exists(filePath))
                {
                    var debugFile = new FileInfo(filePath);
                    using (var sr = debugFile.OpenText())
                    {
                        // For Debug.txt the first line is a header: it is consumed, never parsed
                        // as a setting, and anything but exactly RunDebug, case and spacing
                        // included, skips the whole file. Other files have every line parsed.
                        if (forDebug)
                        {
                            if (sr.ReadLine() != "RunDebug")
                                return;

                            _RunDebugInRelease = true;
                            DebugFilePath = filePath;
                        }

                        string? s;
                        while ((s = sr.ReadLine()) != null)
                        {
                            // Lines without '=' are skipped, so blank lines and plain notes may
                            // appear in the file.
                            if (s.Contains("="))
                                ParseSettingsLine(s);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Example: the line ` Axshare = "TRUE" ` gives name axshare and value TRUE, and the lowercase
    /// compare sets EmulateAxShare to true.
    /// </summary>
    private static void ParseSettingsLine(string line)
    {
        // Only the text between the first and second '=' becomes the value: a=b=c gives value b.
        var pair = line.Split('=');
        // Names are matched in lowercase after trimming, so key case does not matter; unknown
        // names fall through the switch and are ignored.
        var name = pair[0].TrimNames().ToLower();
        var value = pair[1].TrimNames();

        switch (name)
        {
            case "file":
                _InitStartupFile = value.TrimNames();
                break;
            case "axshare":
                // Boolean keys tested this way become true only for the word true in any case;
                // yes, 1 or an empty value give false.
                EmulateAxShare = value.ToLower() == "true";
                break;
            case "axsharefile":
                _InitAxShareFile = value.TrimNames();
                break;
            case "recentfiles":
                AdjustRecentFiles = value.ToLower() == "true";
                break;
            case "skipautorecovercheck":
                SkipAutoRecoverCheck = value.ToLower() == "true";
                break;
            case "showstylelibraries":
                ShowStyleLibraries = value.ToLower() == "true";
                break;
            case "throwmissingiconerror":
                ThrowMissingIconError = value.ToLower() == "true";
                break;
            case "largehotzonedrawing":
                LargeHotZoneDrawing = value.ToLower() == "true";
                break;
            case "autotestfolder":
                _InitAutoTestFolder = value.TrimNames();
                break;
            case "randomopenings":
                RandomOpenings = int.Parse(value.TrimNames());
                break;
            case "countstylepropcreations":
                CountStylePropCreations = value.ToLower() == "true";
                break;
            case "recordinvalidationstacks":
                RecordInvalidationStacks = value.ToLower() == "true";
                break;
            case "drawenclosingrects":
                DrawEnclosingRects = value.ToLower() == "true";
                break;
            case "showinvalidates":
                ShowInvalidates = value.ToLower() == "true";
                break;
            case "checkcaches":
                CheckCaches = value.ToLower() == "true";
                break;
            case "turnoffcaches":
                TurnOffCaches = value.ToLower() == "true";
                break;
            case "forcerecachelibraries":
                ForceReCacheLibraries = value.ToLower() == "true";
                break;
            case "serveraddress":
                ServerLocation = value;
                break;
            case "axsharehosturl":
                AxShareHostUrl = value;
                break;
            case "accountshosturl":
                AccountsHostUrl = value;
                break;
            case "portalhosturl":
                PortalHostUrl = value;
                break;
            case "updaterbaseurl":
                UpdaterBaseUrl = value;
                break;
            case "donttestspecgen":
                DontTestSpecGen = value.ToLower() == "true";
                break;
            case "processidintitle":
                ProcessIdInTitle = value.ToLower() == "true";
                break;
            case "installerfile":
                InstallerFile = value;
                break;
            case "exitaftertest":
            // Both exitaftertest and teamcitytest set TeamCityTest, and like enablesignpost they
            // ignore the value, so teamcitytest=false still turns it on.
            case "teamcitytest":
                TeamCityTest = true;
                break;
            case "enablesignpost":
                EnableSignPost = true;
                break;
            case "use80wpfimageinitialization":
                // These three keys use the opposite test: only the word false, in any case, turns
                // them off.
                Use80WpfImageInitialization = value.ToLower() != "false";
                break;
            case "axgfxgendatecompare":
                AxgfxGenDateCompare = value.ToLower() != "false";
                break;
            case "isqa":
                IsQA = value.ToLower() != "false";
                break;
            case "requestresponsetimeout":
                // Timeout values stay null unless their key appears; a present key must hold an
                // integer, or parsing of that file stops.
                RequestResponseTimeout = int.Parse(value.TrimNames());
                break;
            case "readwritetimeout":
                ReadWriteTimeout = int.Parse(value.TrimNames());
                break;
            case "writebuffertimeout":
                WriteBufferTimeout = int.Parse(value.TrimNames());
                break;
            case "requestsetuptimeout":
                RequestSetupTimeout = int.Parse(value.TrimNames());
                break;
            case "responsesetuptimeout":
                ResponseSetupTimeout = int.Parse(value.TrimNames());
                break;
            case "uploadsetuptimeout":
                UploadSetupTimeout = int.Parse(value.TrimNames());
                break;
            case "downloadsetuptimeout":
                DownloadSetupTimeout = int.Parse(value.TrimNames());
                break;
            case "maxconnectiontimeout":
                MaxConnectionTimeout = int.Parse(value.TrimNames());
                break;
            case "debugprintposts":
                DebugPrintPosts = value.ToLower() == "true";
                break;
            case "forceteamcommittimeout":
                ForceTeamCommitTimeout = value.ToLower() == "true";
                break;
            case "checkcompressedpartstreams":
                CheckCompressedPartstreams = value.ToLower() == "true";
                break;
            case "alwaysregeneratehtml":
                AlwaysRegenerateHtml = value.ToLower() == "true";
                break;
            case "showlayerresizerects":
                ShowLayerResizeRects = value.ToLower() == "true";
                break;
            case "usetiledlayer":
                UseTiledLayer = value.ToLower() == "true";
                break;
            case "renderstats":
                RenderPerformanceStats = value.ToLower() == "true";
                break;
            case "testnoconnection":
                TestNoConnection = value.ToLower() == "true";
                break;
            case "debuglicensing":
                DebugLicensing = value.ToLower() == "true";
                break;
            case "debugimageoptimization":
                DebugImageOptimization = value.ToLower() == "true";
                break;
            case "rpmessageendpoint":
                RpMessageEndPoint = value.ToLower();
                break;
        }
    }

    /// <summary>
    /// Private extension used within this class; strips spaces, tabs and both kinds of quote from
    /// both ends, so " 'Demo.rp' " becomes Demo.rp while inner characters stay.
    /// </summary>
    private static string TrimNames(this string name)
    {
        return name.Trim(' ', '\t', '\"', '\'');
    }

    /// <summary>
    /// Stores the folders and resolves StartupFile, AxShareFile and AutoTestFolder from values
    /// parsed earlier; it is the only caller of SetupStartUpFile, so file values loaded after it
    /// are not resolved. An exception here is swallowed, so a throw in SetupStartUpFile leaves
    /// AutoTestFolder unset.
    /// </summary>
    public static void SetupDebugFolders(string prototypes, string? team)
    {
        try
        {
            if (!RunDebug)
                return;

            _PrototypesFolder = prototypes;
            _TeamFolder = team;
            SetupStartUpFile();
            AutoTestFolder = SetupTestFolder();
        }
        catch (Exception)
        {
            //ignore
        }
    }

    /// <summary>
    /// Reflects only the Debug.txt header check in SetupRunDebug; LoadUserSettings never changes
    /// it.
    /// </summary>
    public static bool RunDebug => _RunDebugInRelease;

    public static string? StartupFile { get; private set; }

    public static string? AxShareFile { get; private set; }

    private static void SetupStartUpFile()
    {
        if (!RunDebug)
            return;

        if (IsIan && _InitStartupFile == null)
            _InitStartupFile = "TestAlways";

        // A name that is already an existing file path is kept; otherwise GetValidPath searches
        // for it and may return null, leaving StartupFile null even though a name was given.
        if (_InitStartupFile.Any()) StartupFile = _InitStartupFile.IsValidFile() && File.Exists(_InitStartupFile) ? _InitStartupFile : GetValidPath(_InitStartupFile, true);
        if (_InitAxShareFile.Any()) AxShareFile = _InitAxShareFile.IsValidFile() && File.Exists(_InitAxShareFile) ? _InitAxShareFile : GetValidPath(_InitAxShareFile, true);
    }

    public static bool AdjustRecentFiles
    {
        get => _AdjustRecentFiles;
        private set => _AdjustRecentFiles = value;
    }

    public static bool SkipAutoRecoverCheck
    {
        get => _SkipAutoRecoverCheck;
        private set => _SkipAutoRecoverCheck = value;
    }

    public static bool ShowStyleLibraries
    {
        get => _ShowStyleLibraries;
        private set => _ShowStyleLibraries = value;
    }

    public static bool LargeHotZoneDrawing
    {
        get;
        set;
    }

    public static bool EmulateAxShare { get; private set; }

    /// <summary>
    /// Example: checkcaches=false with turnoffcaches=true still reads as true; the setter changes
    /// only the checkcaches part.
    /// </summary>
    public static bool CheckCaches
    {
        get => _CheckCaches || TurnOffCaches;
        set => _CheckCaches = value;
    }

    public static bool TeamCityTest { get; private set; }

    public static string? AutoTestFolder { get; private set; }

    public static bool DontTestSpecGen { get; private set; }

    public static bool ProcessIdInTitle { get; private set; }

    public static string? InstallerFile { get; set; }

    public static bool EnableSignPost { get; private set; }
    public static bool IsQA { get; private set; }

    public static int? RequestResponseTimeout { get; private set; }

    public static int? ReadWriteTimeout { get; private set; }

    public static int? WriteBufferTimeout { get; private set; }

    public static int? RequestSetupTimeout { get; private set; }

    public static int? ResponseSetupTimeout { get; private set; }

    public static int? UploadSetupTimeout { get; private set; }

    public static int? DownloadSetupTimeout { get; private set; }

    public static int? MaxConnectionTimeout { get; private set; }


    public static bool DebugPrintPosts { get; private set; }

    public static bool ForceTeamCommitTimeout { get; private set; }

    public static bool CheckCompressedPartstreams { get; private set; }

    public static bool AlwaysRegenerateHtml { get; set; }

    public static bool ShowLayerResizeRects { get; set; }

    public static bool DebugImageOptimization { get; set; }

    /// <summary>
    /// An existing directory path is returned unchanged; any other non-empty name is searched for
    /// as a folder under the default and prototypes folders, and an unset value gives null.
    /// </summary>
    private static string? SetupTestFolder()
    {
        if (!_InitAutoTestFolder.IsNullOrEmpty())
        {
            if (!Directory.Exists(_InitAutoTestFolder))
                return GetValidPath(_InitAutoTestFolder!, false);

            return _InitAutoTestFolder;
        }

        return null;
    }

    /// <summary>
    /// For files with a team folder, first tries &lt;team&gt;/&lt;name minus its last
    /// extension&gt;/&lt;name&gt; when IsTeamProject accepts the name, then
    /// &lt;team&gt;/&lt;name&gt;/&lt;name&gt;.rpprj; then the default folder, its Prototypes
    /// subfolder and the prototypes folder, each as &lt;name&gt; then &lt;name&gt;.rp. Folders skip
    /// the team step and test directory existence at those three bases. The first match wins; null
    /// if none.
    /// </summary>
    private static string? GetValidPath(string name, bool forFile)
    {
        string? path;
        if (forFile && _TeamFolder != null)
        {
            if (name.IsTeamProject())
            {
                // Example: name Demo.rpprj gives the candidate <team>/Demo/Demo.rpprj.
                path = Path.Combine(_TeamFolder, name[..name.LastIndexOf('.')], name);
                if (File.Exists(path))
                    return path;
            }
            // Example: name Demo gives <team>/Demo/Demo.rpprj, so a team project can be named
            // without its extension.
            path = Path.Combine(_TeamFolder, name, name + ".rpprj");
            if (File.Exists(path))
                return path;
        }
        // Path.Combine throws on a null part; this relies on _DefaultFolder, which SetupRunDebug
        // sets before RunDebug can become true.
        path = Path.Combine(_DefaultFolder, name);
        if (forFile)
        {
            if (File.Exists(path))
                return path;
            if (File.Exists(path + ".rp"))
                return path + ".rp";
        }
        else if (Directory.Exists(path))
            return path;
        path = Path.Combine(_DefaultFolder, "Prototypes", name);
        if (forFile)
        {
            if (File.Exists(path))
                return path;
            if (File.Exists(path + ".rp"))
                return path + ".rp";
        }
        else if (Directory.Exists(path))
            return path;
        path = Path.Combine(_PrototypesFolder, name);
        if (forFile)
        {
            if (File.Exists(path))
                return path;
            if (File.Exists(path + ".rp"))
                return path + ".rp";
        }
        else if (Directory.Exists(path))
            return path;

        return null;
    }

    /// <summary>
    /// These helpers write only when their gating flags are true; the flags are get-only and come
    /// from the static constructor, so no settings file can switch them on.
    /// </summary>
    public static void Print(string format, params object[] args)
    {
        if (IsIan && ShowDebug)
            Debug.WriteLine(format, args);
    }

    public static void PrintPopup(string format, params object[] args)
    {
        if (IsIan && ShowDebug && Popup)
            Debug.WriteLine(format, args);
    }

    public static void Assert(bool condition, string message)
    {
        if (IsIan)
            Debug.Assert(condition, message);
    }

    public static void PrintAttrString(string format, params object[] args)
    {
        if (IsIan && DebugAttributedString)
            Debug.WriteLine(format, args);
    }

    /// <summary>
    /// Appends to the fixed log file only if that file already exists and never creates it; when it
    /// is missing the message goes to Debug output instead, whatever debugPrint was.
    /// </summary>
    public static void Log(string txt, bool debugPrint = false)
    {
        if (File.Exists(@"c:\workspace\debug.log"))
        {
            var sw = new StreamWriter(File.Open(@"c:\workspace\debug.log", FileMode.Append, FileAccess.Write));
            sw.WriteLine(txt);
            sw.Close();
        }
        else
        {
            debugPrint = true;
        }

        if (debugPrint)
            Debug.WriteLine(txt);
    }

    /// <summary>
    /// Compares the public instance properties declared on T, not on the runtime type, skipping
    /// names in ignore. A pair passes if both are null, the same reference, or
    /// selfValue.Equals(toValue): two separately boxed 3s fail the reference test and then match by
    /// Equals. If either argument is null the result is reference equality, so two nulls count as
    /// equal.
    /// </summary>
    public static bool PublicInstancePropertiesEqual<T>(T self, T to, params string[] ignore) where T : class
    {
        if (self != null && to != null)
        {
            var type = typeof(T);
            var ignoreList = new List<string>(ignore);
            foreach (var pi in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (!ignoreList.Contains(pi.Name))
                {
                    var selfValue = type.GetProperty(pi.Name)?.GetValue(self, null);
                    var toValue = type.GetProperty(pi.Name)?.GetValue(to, null);

                    if (selfValue != toValue && (selfValue == null || !selfValue.Equals(toValue)))
                        return false;
                }
            }
            return true;
        }
        return self == to;
    }

    /// <summary>
    /// Writes the address and flag into the first line of the server config file, creating it if
    /// needed and keeping any later lines, then updates the static fields. It does nothing until
    /// SetupPrivateServer has recorded an existing folder, and on any error the fields keep their
    /// old values.
    /// </summary>
    public static void UpdatePrivateServer(string address, bool enabled)
    {
        try
        {
            if (Directory.Exists(_PrivateServerDefaultFolder))
            {
                var filePath = Path.Combine(_PrivateServerDefaultFolder!, SERVER_CONFIG);
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }

                // Example: " 'srv/' " becomes srv, giving the line ServerAddress=srv
                // Enabled=False, which SetupPrivateServer reads back as address srv with the
                // server disabled.
                address = address.TrimNames().TrimEnd('/');
                var lines = File.ReadAllLines(filePath).ToList();
                var newLine = "ServerAddress=" + address + " Enabled=" + enabled;
                if (lines.Count == 0)
                {
                    lines.Add(newLine);
                }
                else
                {
                    lines[0] = newLine; //Just take the first line, as its the only one guaranteed to work.
                }

                File.WriteAllLines(filePath, lines);

                PrivateServerAddress = address;
                EnablePrivateServer = enabled;
            }
        }
        catch (Exception)
        {
            //Ignore Private server just wont show up until next restart.
        }
    }

    /// <summary>
    /// Resets the private-server state, then reads only the first line of the server config file; a
    /// missing file, or a line without a serveraddress entry, leaves the server disabled with an
    /// empty address.
    /// </summary>
    private static void SetupPrivateServer(string folder)
    {
        try
        {
            EnableServerConfig = false;
            EnablePrivateServer = false;
            PrivateServerAddress = "";

            _PrivateServerDefaultFolder = folder;

            if (Directory.Exists(folder))
            {
                var filePath = Path.Combine(folder, SERVER_CONFIG);
                if (File.Exists(filePath))
                {
                    EnableServerConfig = true;
                    var serverConfigFile = new FileInfo(filePath);
                    string? line;
                    using (var reader = serverConfigFile.OpenText())
                        line = reader.ReadLine(); //for now only support single line
                    if (line != null)
                    {
                        // Case-insensitive; the address is the run of non-blank characters after
                        // '=', so in ServerAddress = srv/ enabled=false it captures srv/, whose
                        // trailing slash is then removed.
                        var match = Regex.Match(line, @"^serveraddress\s*=\s*([\S]+)", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            PrivateServerAddress = match.Groups[1].Value.TrimEnd('/');
                            // Enabled unless whitespace is followed by enable or enabled set to
                            // false; leaving out the flag, or giving any other value, enables it.
                            EnablePrivateServer = !Regex.IsMatch(line, @"\s+enabled?\s*=\s*false", RegexOptions.IgnoreCase);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            //Ignore Private server just wont show up until restart.
        }
    }

    public static bool FalseForDebug() => false;

    /// <summary>
    /// The server config is read before quaratia-config.txt, which is loaded without the RunDebug
    /// header check, so every line with '=' is applied and RunDebug is untouched.
    /// </summary>
    public static void LoadUserSettings(string folder)
    {
        SetupPrivateServer(folder);
        LoadSettings(folder, "quaratia-config.txt");
    }
}
