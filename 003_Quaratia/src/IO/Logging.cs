/*
 * A static logger and crash detector. Each entry goes to a daily file per log type under LogPath,
 * and error entries are framed with separators, the time and the tick count. Session entries are
 * also kept in an in-memory buffer, persistent entries are appended to one file, and LogString
 * joins the two. LogProcess writes a marker file named by process id, CheckProcesses reports
 * markers whose process is gone, and CleanCurrentProcess removes the current one. AppTemporaryPath
 * and BackupPath must be set first, because LogPath, the persistent path and AutoRecoverDir all
 * come from them.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quaratia.Diagnostics;


namespace Quaratia.IO {
  public static class Logging {
    public enum LogType { error, post, timing, test, live_objects };

    private static string _AppTemporaryPath;
    public static string AppTemporaryPath {
      get { return _AppTemporaryPath; }
      set {
        _AppTemporaryPath = value;
        // If combining the paths throws, for example on a null value, both paths fall back to a
        // Quaratia folder under LocalApplicationData.
        try {
          LogPath = Path.Combine(AppTemporaryPath, "logs");
          _PersistentLogPath = Path.Combine(LogPath, "persistent_log");
        } catch(Exception ex) {
          LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                 "Quaratia", "logs");
          _PersistentLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                            "Quaratia", "persitent_log");
          // LogPath is assigned before this call, so the wrapped exception has a target folder to
          // be written to.
          LogWrappingException(ex, "Exception creating log folder at: \"{0}\"", AppTemporaryPath);
        }
        // Now try to create the directory
        try {
          // A failure here is swallowed, so later writes will fail quietly inside LogEntry's own
          // catch.
          var info = new DirectoryInfo(LogPath);
          if(!info.Exists) info.Create();
        } catch(Exception) { }
      }
    }
    public static string LogPath { get; private set; }
    public static string VersionAndSystemInfo { get; set; }

    private static string _BackupPath;
    private static string _PersistentLogPath { get; set; }
    public static string BackupPath {
      get { return _BackupPath; }
      set {
        _BackupPath = value;
        AutoRecoverDir = Path.Combine(_BackupPath, "auto");
      }
    }
    /// <summary>
    /// Appends to this buffer take LOG_ENTRY_LOCK. ClearEntries discards the buffer by replacing it
    /// with a new one.
    /// </summary>
    private static StringBuilder _SessionErrorLog = new StringBuilder();

    public static string AutoRecoverDir { get; private set; }

    /// <summary>
    /// One lock guards every file write and session append. ReaderWriterLockSlim rejects recursive
    /// entry by default, so callers run LogEntry before taking the lock, never while holding it.
    /// </summary>
    private static readonly ReaderWriterLockSlim LOG_ENTRY_LOCK = new  ReaderWriterLockSlim();

    /// <summary>
    /// The entry is written twice: once to the daily error file, then as a framed copy with no
    /// header (appending: true) into the session buffer.
    /// </summary>
    public static void AddSessionEntry(string entry) {
      LogEntry(entry, LogType.error);
      LOG_ENTRY_LOCK.EnterWriteLock();
      try {
        _SessionErrorLog.AppendLine(GetFullEntry(entry, LogType.error, appending: true));
      } finally {
        LOG_ENTRY_LOCK.ExitWriteLock();
      }
    }

    /// <summary>
    /// The persistent file keeps entries until ClearEntries deletes it. Every failure is swallowed,
    /// including a null path when AppTemporaryPath was never set.
    /// </summary>
    public static void AddPersistentEntry(string entry) {
      try {
        LogEntry(entry, LogType.error);
        var full_entry = GetFullEntry(entry, LogType.error, appending: true);
        LOG_ENTRY_LOCK.EnterWriteLock();
        try {
          using var sw = new StreamWriter(_PersistentLogPath, true);
          sw.Write(full_entry);
        } finally {
          LOG_ENTRY_LOCK.ExitWriteLock();
        }
      } catch(Exception) { }
    }

    /// <summary>
    /// string.Format runs outside the try, so a bad format string throws FormatException to the
    /// caller.
    /// </summary>
    public static void AddPersistentEntry(string entry, params object[] items) {
      AddPersistentEntry(string.Format(entry, items));
    }

   

    public static void LogError(string entry) {
      LogEntry(entry, LogType.error);
    }

    public static void LogFormat(string format, params object[] args) {
      LogEntry(string.Format(format, args), LogType.error);
    }

    public static void LogInstaller(string message) {
      LogEntry("[installer] " + message, LogType.error);
    }

    public static void LogException(Exception e) {
      LogEntry(e.GetFullExceptionString(), LogType.error);
    }

    public static void LogWrappingException(Exception e, string format, params object[] args) {
      // The formatted message becomes a new outer exception, with the original kept as its inner
      // exception.
      LogException(new Exception(string.Format(format, args), e));
    }
  
    public static void LogTaskResultIfFaulted(Task t) {
      if (t.IsFaulted) {
        // The Exception property is set whenever IsFaulted is true, so the AggregateException is
        // logged in full.
        LogException(t.Exception!);
      }
    }

    /// <summary>
    /// For example, LogType.post gives post_log_&lt;yyyy-MM-dd&gt;-v&lt;revision&gt;.log in
    /// LogPath. All exceptions are swallowed, and the finally block always releases the lock.
    /// </summary>
    private static void LogEntry(string entry, LogType type, bool sparse = false) {
      LOG_ENTRY_LOCK.EnterWriteLock();
      try {
        var expected_filename = $"{type}_log_{DateTime.Now:yyyy-MM-dd}-v{Constants.AxConstants.ASSEMBLY_VERSION.Revision}.log";
        var file_path = Path.Combine(LogPath, expected_filename);
        // The check happens before the StreamWriter creates the file, so only a brand-new file
        // gets the version and system header.
        var preexisting = File.Exists(file_path);

        using var sw = new StreamWriter(file_path, true);
        sw.Write(GetFullEntry(entry, type, sparse, appending: preexisting));
      } catch(Exception) { } finally {
        LOG_ENTRY_LOCK.ExitWriteLock();
      }
    }
  
    public static void LogSparse(string entry) {
      LogEntry(entry, LogType.error, sparse: true);
    }

    public static void LogPost(string entry) {
      LogEntry(entry, LogType.post);
    }

    public static void LogTiming(string entry) {
      LogEntry(entry, LogType.timing);
    }

    public static void LogLiveObjects(string entry) {
      LogEntry(entry, LogType.live_objects);
    }

    public static void LogTest(string format, params Object[] args) {
      LogEntry(String.Format(format, args), LogType.test);
    }

    /// <summary>
    /// Only returns text and writes nothing: a multi-line breakdown when verbose, otherwise one
    /// line with working set, private and virtual sizes.
    /// </summary>
    public static string LogMemory(bool verbose = false) {
      var proc = Process.GetCurrentProcess();
      return verbose ?
          $"Working Set: {proc.WorkingSet64.ToMBString(fullString: true)}\n" +
          $"Peak Working Set: {proc.PeakWorkingSet64.ToMBString(fullString: true)}\n\n" +
          $"Private: {proc.PrivateMemorySize64.ToMBString(fullString: true)}\n\n" +
          $"Virtual: {proc.VirtualMemorySize64.ToMBString(fullString: true)}\n" +
          $"Peak Virtual: {proc.PeakVirtualMemorySize64.ToMBString(fullString: true)}\n\n" +
          $"Paged: {proc.PagedMemorySize64.ToMBString(fullString: true)}\n" +
          $"Peak Paged: {proc.PeakPagedMemorySize64.ToMBString(fullString: true)}\n\n" +
          $"Paged System: {proc.PagedSystemMemorySize64.ToMBString(fullString: true)}\n" +
          $"Nonpaged System: {proc.NonpagedSystemMemorySize64.ToMBString(fullString: true)}\n" :
          $"Set: {proc.WorkingSet64.ToMBString(fullString: true)}, Pri: {proc.PrivateMemorySize64.ToMBString(fullString: true)}, Vir: {proc.VirtualMemorySize64.ToMBString(fullString: true)}";
    }

    private const string ENTRY_SEPARATOR = @"----------------------------------------";

    /// <summary>
    /// Non-error entries, and sparse error entries, come back unchanged apart from a guaranteed
    /// trailing newline; non-error ones also get the header on a new file. Other error entries are
    /// framed: for appending entry "x" the result is a newline, separator, "&lt;now&gt; --
    /// &lt;ticks&gt;", "x", separator and a blank line. On a new file the header replaces that
    /// first newline.
    /// </summary>
    private static string GetFullEntry(string entry, LogType type, bool sparse = false, bool appending = true) {
      if (!appending && type != LogType.error) {
        entry = VersionAndSystemInfo + Environment.NewLine + entry;
      }
      if (!entry.EndsWith(Environment.NewLine)) {
        entry += Environment.NewLine;
      }
      return sparse || type != LogType.error ? 
        entry : 
        $"{(!appending ? VersionAndSystemInfo + Environment.NewLine : Environment.NewLine)}{ENTRY_SEPARATOR}{Environment.NewLine}{DateTime.Now} -- {Environment.TickCount}{Environment.NewLine}{entry.Trim('\n', '\r')}{Environment.NewLine}{ENTRY_SEPARATOR}{Environment.NewLine}{Environment.NewLine}";
    }

    public static void AddSessionException(Exception e) {
      AddSessionEntry(e.GetFullExceptionString());
    }

    public static void AddPersistentException(Exception e) {
      AddPersistentEntry(e.GetFullExceptionString());
    }

    /// <summary>
    /// This step does not take LOG_ENTRY_LOCK.
    /// </summary>
    public static void ClearEntries() {
      try {
        if(File.Exists(_PersistentLogPath)) {
          File.Delete(_PersistentLogPath);
        }
      } catch(Exception) { }

      _SessionErrorLog = new StringBuilder();
    }

    /// <summary>
    /// Persistent data comes first, then session data, and an empty part is left out. If reading
    /// the file fails, only the session part is returned.
    /// </summary>
    public static string LogString {
      get {
        var session_string = "";
        try {
          session_string = _SessionErrorLog.Any() ? $"\n\n>>>>>>>>> SESSION LOG DATA >>>>>>>>>>\n{_SessionErrorLog}" : "";
          if(!File.Exists(_PersistentLogPath)) return session_string;
          using var reader = File.OpenText(_PersistentLogPath);
          String toRet = reader.ReadToEnd();
          reader.Close();
          return (toRet.Any() ? "\n\n>>>>>> PERSISTENT EXCEPTION DATA >>>>>\n" + toRet : "") + session_string;
        } catch { return session_string; }
      }
    }

    /// <summary>
    /// A cleaner way to figure out if a process has terminated unexpectedly (BSOD, Exception, etc.)
    /// </summary>
    public static void LogProcess(string fileName = "") {
      // The marker is named by the current PID and holds the process name on its first line and
      // fileName on its second. Each call overwrites it and also adds a timestamped record to
      // LastAutosaves.
      try {
        if(!Directory.Exists(AutoRecoverDir)) Directory.CreateDirectory(AutoRecoverDir);
        Process currentProc = Process.GetCurrentProcess();
        string filePath = Path.Combine(AutoRecoverDir, currentProc.Id.ToStringNoCulture());
        LastAutosaves.Add(string.Format("{0}: {1} -- {2}", fileName, DateTime.Now, Environment.TickCount));
        using(var sw = new StreamWriter(filePath, false)) {
          sw.WriteLine(currentProc.ProcessName);
          sw.Write(fileName);
        }
      } catch(Exception e) {
        LogException(e);
      }
    }

    public static readonly Quaratia.Linq.Collections.SimpleCache<string> LastAutosaves = new Quaratia.Linq.Collections.SimpleCache<string>(20);
    /// <summary>
    /// Returns the second line of the first marker whose PID is not running, or is running under a
    /// different process name. Such a marker means that run never reached CleanCurrentProcess.
    /// Returns "" when there is no such marker or on any error.
    /// </summary>
    public static string CheckProcesses() {
      try {
        if(!Directory.Exists(AutoRecoverDir)) return "";
        var processDict = new Dictionary<int, Process>();
        foreach(var process in Process.GetProcesses()) {
          // Reading Id can throw InvalidOperationException for a process that has exited, so such
          // processes are skipped.
          try {
            processDict[process.Id] = process;
          } catch(InvalidOperationException) {
          }
        }
        foreach(string path in Directory.GetFiles(AutoRecoverDir)) {
          using(var sr = new FileInfo(path).OpenText()) {
            string processName = sr.ReadLine();
            string curFileName = sr.ReadLine();
            // A file name that is not numeric makes int.Parse throw. That is caught below, logged,
            // and the method returns "".
            int pId = int.Parse(path.FileName(false));
            if(!processDict.ContainsKey(pId) || processDict[pId].ProcessName != processName) {
              return curFileName;
            }
          }
        }
      } catch(Exception e) {
        LogException(e);
      }
      return "";
    }

    /// <summary>
    /// Deletes the current process's marker, then passes days: 1 on to ClearProcesses for the rest
    /// of the folder.
    /// </summary>
    public static void CleanCurrentProcess() {
      try {
        if(!Directory.Exists(AutoRecoverDir)) return;
        Process currentProc = Process.GetCurrentProcess();
        string filePath = Path.Combine(AutoRecoverDir, currentProc.Id.ToStringNoCulture());
        if(File.Exists(filePath)) File.Delete(filePath);
        ClearProcesses(days: 1);
      } catch(Exception e) {
        LogException(e);
      }
    }

    /// <summary>
    /// The days value, including the Double.MinValue default, is passed unchanged to
    /// CleanFilesFrom.
    /// </summary>
    public static void ClearProcesses(double days = Double.MinValue) {
      try {
        if(Directory.Exists(AutoRecoverDir)) Quaratia.IO.GetFiles.CleanFilesFrom(AutoRecoverDir, days);
      } catch(Exception e) {
        LogException(e);
      }
    }

    public static string GetStackTraceString(StackTrace trace, string from = null) {
      // from.Any() is the string helper, so a null or empty from gives the plain heading.
      var toRet = new StringBuilder(from.Any() ? "----------" + from + " : Starting stack trace----------" : "----------Starting stack trace----------");
      toRet.AppendLine();
      int count = 0;
      foreach(var frame in trace.GetFrames()) {
        // The check runs before count increments. Frames 1 to 1000 are appended, and the 1001st
        // frame finds count at 1000 and stops the loop.
        if(count++ == 1000) break;
        // {0,2} right-aligns the frame number to two characters, and ReplaceFirst changes the
        // first space of the frame text to " -- ".
        toRet.AppendFormat("{0,2}. {1}.{2}", count,
                           frame.GetMethod().DeclaringType, frame.ToString().ReplaceFirst(" ", " -- "));
      }
      return toRet.ToString();
    }

    /// <summary>
    /// Calls to this method are compiled away in builds that do not define DEBUG.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void PrintBuildInfo() {
      try {
        var version = Constants.AxConstants.ASSEMBLY_VERSION;
        var file_path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var span = TimeSpan.MaxValue;
        var build_info = new FileInfo(Path.Combine(file_path, "build.info"));
        if(build_info.Exists) {
          span = DateTime.Now - build_info.LastWriteTime;
          using var f = new StreamReader(build_info.OpenRead());
          f.ReadLine();
          f.ReadLine();
          f.ReadLine();
        }
      } catch(Exception) { }
    }
  }
}
