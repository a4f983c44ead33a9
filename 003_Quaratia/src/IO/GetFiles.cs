/*
 * Static path and directory helpers. Case-insensitive regexes classify names by extension, and the
 * path methods cut a path at the last platform separator or '/'. The directory methods list,
 * filter, sort, delete, clean and copy files. GetFilesFromDir filters the recursive listing from
 * GetFileNames, and GetFilesWithExtension wraps its results as FileInfo objects. CleanDirsFrom
 * removes stale subfolders through DeleteDirectory. Every field is const or static readonly, so no
 * state changes between calls.
 */
using System.Text;
using System.Text.RegularExpressions;
using Quaratia.Linq;

namespace Quaratia.IO;

// I don't know what to name this, but it returns a list of
// file paths.
public static class GetFiles
{
    public static readonly char DIR_SEPARATOR = Path.DirectorySeparatorChar;

    public const char HTML_SEPARATOR = '/';
    public const string HTML_SEPARATOR_STRING = "/";

    public static readonly string ALL_FILE_FILTER = "*.rp;*.rplib;*.ubx";
    public static readonly string ALL_FILE_FILTER_TEAM = "*.rp;*.rpteam;*.rplib;*.rpteamlib;*.ubx;*.rpprj;*.rplibprj";
    public static readonly string RP_FILE_FILTER = "*.rp";

    public static readonly string LIBRARY_FILE_FILTER = "*.rplib;";
    public static readonly string LIBRARY_FILE_FILTER_TEAM = "*.rplib;*.rpteamlib";

    public static readonly string TEAM_FILE_FILTER = "*.rpteam;*.rpteamlib";

    public static readonly string UBIQUITY_FILE_FILTER = "*.ubx";

    public const string RP_FILE_EXTENSION = ".rp";
    public const string LIBRARY_FILE_EXTENSION = ".rplib";
    public const string TEAM_PROJECT_EXTENSION = ".rpteam";
    public const string TEAM_LIBRARY_EXTENSION = ".rpteamlib";

    public const string LEGACY_TEAM_PROJECT_EXTENSION = ".rpprj";
    public const string LEGACY_TEAM_LIBRARY_EXTENSION = ".rplibprj";

    public const string RP_20_FILE_EXTENSION = ".ubx";

    public const string GIF_EXTENSION = ".gif";
    public const string PNG_EXTENSION = ".png";
    public const string JPG_EXTENSION = ".jpg";
    public const string AXGFX_EXTENSION = ".axgfx";

    /// <summary>
    /// Matches the five current project and library extensions at the end of the name, ignoring
    /// case, so "A.RP" matches but the legacy ".rpprj" and ".rplibprj" do not.
    /// </summary>
    private static readonly Regex ALL_FILE_EXTENSIONS = new Regex(".*\\.(rp|rplib|rpteam|rpteamlib|ubx)$", RegexOptions.IgnoreCase);

    private static readonly Regex RP_FILE_REGEX = new Regex(".*\\.rp$", RegexOptions.IgnoreCase);
    private static readonly Regex LIBRARY_FILE_REGEX = new Regex(".*\\.rplib$", RegexOptions.IgnoreCase);
    private static readonly Regex TEAM_PROJECT_REGEX = new Regex(".*\\.rpteam$", RegexOptions.IgnoreCase);
    private static readonly Regex LEGACY_TEAM_PROJECT_REGEX = new Regex(".*\\.rpprj$", RegexOptions.IgnoreCase);
    private static readonly Regex TEAM_LIB_REGEX = new Regex(".*\\.rpteamlib$", RegexOptions.IgnoreCase);
    private static readonly Regex LEGACY_TEAM_LIB_REGEX = new Regex(".*\\.rplibprj$", RegexOptions.IgnoreCase);

    private static readonly Regex RP_20_FILE_REGEX = new Regex(".*\\.ubx$", RegexOptions.IgnoreCase);

    private static readonly Regex PNG_REGEX = new Regex(".*\\.png$", RegexOptions.IgnoreCase);
    private static readonly Regex GIF_REGEX = new Regex(".*\\.gif$", RegexOptions.IgnoreCase);
    private static readonly Regex JPG_REGEX = new Regex(".*\\.jpg$", RegexOptions.IgnoreCase);
    private static readonly Regex JPEG_REGEX = new Regex(".*\\.jpeg$", RegexOptions.IgnoreCase);
    private static readonly Regex BMP_REGEX = new Regex(".*\\.bmp$", RegexOptions.IgnoreCase);
    private static readonly Regex SVG_REGEX = new Regex(".*\\.svg$", RegexOptions.IgnoreCase);

    #region Valid File Stuff

    public static readonly string[] VALID_IMAGE_FORMATS = { ".gif", ".jpg", ".jpeg", ".png", ".bmp", ".svg" };
    /// <summary>
    /// Exact, case-sensitive comparison that needs the leading dot: ".png" is supported, but ".PNG"
    /// and "png" are not.
    /// </summary>
    public static bool IsSupportedImageExtension(string extension)
    {
        return VALID_IMAGE_FORMATS.Contains(extension);
    }

    /// <summary>
    /// Regex.IsMatch throws ArgumentNullException on null, so this check and the others without an
    /// explicit null test need a non-null name; IsLibraryFile and the image checks return false
    /// instead.
    /// </summary>
    public static bool IsValidFile(this string fileName)
    {
        return ALL_FILE_EXTENSIONS.IsMatch(fileName);
    }

    public static bool IsRpFile(this string fileName)
    {
        return RP_FILE_REGEX.IsMatch(fileName);
    }

    public static bool IsLibraryFile(this string fileName)
    {
        return fileName != null && (LIBRARY_FILE_REGEX.IsMatch(fileName) || TEAM_LIB_REGEX.IsMatch(fileName));
    }

    /// <summary>
    /// A ".rpteamlib" name counts as a team project as well as a team library.
    /// </summary>
    public static bool IsTeamProject(this string fileName)
    {
        return TEAM_PROJECT_REGEX.IsMatch(fileName) || TEAM_LIB_REGEX.IsMatch(fileName);
    }

    public static bool IsTeamLibraryFile(this string fileName)
    {
        return TEAM_LIB_REGEX.IsMatch(fileName) || LEGACY_TEAM_LIB_REGEX.IsMatch(fileName);
    }

    /// <summary>
    /// True for either legacy extension, project or library.
    /// </summary>
    public static bool IsLegacyTeamProject(this string fileName)
    {
        return LEGACY_TEAM_PROJECT_REGEX.IsMatch(fileName) || LEGACY_TEAM_LIB_REGEX.IsMatch(fileName);
    }


    public static bool IsRp20File(this string fileName)
    {
        return RP_20_FILE_REGEX.IsMatch(fileName);
    }

    public static bool IsImage(this string fileName)
    {
        return fileName.IsPng() ||
               fileName.IsGif() ||
               fileName.IsJpg() ||
               fileName.IsSvg() ||
               fileName.IsBmp();
    }

    public static bool IsPng(this string fileName)
    {
        return fileName != null && PNG_REGEX.IsMatch(fileName);
    }

    public static bool IsGif(this string fileName)
    {
        return fileName != null && GIF_REGEX.IsMatch(fileName);
    }

    public static bool IsJpg(this string fileName)
    {
        return fileName != null && (JPG_REGEX.IsMatch(fileName) || JPEG_REGEX.IsMatch(fileName));
    }

    public static bool IsBmp(this string fileName)
    {
        return fileName != null && BMP_REGEX.IsMatch(fileName);
    }

    public static bool IsSvg(this string fileName)
    {
        return fileName != null && SVG_REGEX.IsMatch(fileName);
    }

    #endregion

    #region File Types and Names

    /// <summary>
    /// Cuts at the last DIR_SEPARATOR and by default also drops the extension: where the separator
    /// is '/', "docs/plan.rp" gives "plan", or "plan.rp" with withExtension set.
    /// </summary>
    public static string FileName(this string path, bool withExtension = false)
    {
        return InternalFileName(path, DIR_SEPARATOR, withExtension);
    }

    public static string LastFolder(this string path)
    {
        return InternalFileName(path, DIR_SEPARATOR, true);
    }

    /// <summary>
    /// Needs at least one separator; without one LastIndexOf returns -1 and Substring throws. With
    /// '/', "a/b/c" gives "a/b".
    /// </summary>
    public static string Folder(this string path)
    {
        return path.Substring(0, path.LastIndexOf(DIR_SEPARATOR));
    }

    /// <summary>
    /// LastIndexOfAfter is handed the position just past the last separator; a negative result
    /// gives "", otherwise the result keeps its dot, as in ".rp".
    /// </summary>
    public static string Extension(this string path)
    {
        var i = path.LastIndexOfAfter(".", LastFolderIndex(path, DIR_SEPARATOR), StringComparison.Ordinal);
        return i < 0 ? "" : path.Substring(i);
    }

    public static string NoExtension(this string path)
    {
        var i = path.LastIndexOfAfter(".", LastFolderIndex(path, DIR_SEPARATOR), StringComparison.Ordinal);
        // A result of 0 also leaves the path unchanged, so the name is never cut down to an empty
        // string.
        return i <= 0 ? path : path.Remove(i);
    }

    private static string InternalFileName(string path, char separator, bool withExtension)
    {
        // The substring starts past the last separator, so NoExtension only sees the bare name;
        // with no separator the whole path is used.
        var lastFolderIndex = LastFolderIndex(path, separator);

        path = path.Substring(lastFolderIndex);
        if (!withExtension)
        {
            return path.NoExtension();
        }

        return path;
    }

    private static int LastFolderIndex(string path, char separator)
    {
        var lastFolder = path.LastIndexOf(separator);
        // Returns the start of the last segment: 0 when there is no separator, and 2 for "a/b.rp"
        // with '/'.
        return lastFolder < 0 ? 0 : lastFolder + 1;
    }

    public static string HtmlFileName(this string path, bool withExtension = false)
    {
        return InternalFileName(path, HTML_SEPARATOR, withExtension);
    }

    public static string LastHtmlFolder(this string path)
    {
        return InternalFileName(path, HTML_SEPARATOR, true);
    }

    public static string ChangeHtmlDir(this string path, string newDir = "")
    {
        // Keeps everything through the last '/' and appends newDir: "x/y/z.html" with "img" gives
        // "x/y/img". With no '/', -1 + 1 gives 0 and only newDir remains.
        return path.Substring(0, path.LastIndexOf(HTML_SEPARATOR) + 1) + newDir;
    }

    public static string CombineHtml(params string[] paths)
    {
        var builder = new StringBuilder();
        foreach (var path in paths)
        {
            builder.Append(path);
            builder.Append(HTML_SEPARATOR);
        }

        // TrimEnd strips every trailing '/', even ones the last argument brought, so ("a", "b/")
        // gives "a/b". Inner slashes stay: ("a/", "b") gives "a//b".
        return builder.ToString().TrimEnd(HTML_SEPARATOR);
    }

    #endregion

    /// <summary>
    /// Goes through and finds only the prototype files from the folder string.
    /// </summary>
    /// <param name="folder"></param>
    /// <returns></returns>
    public static IEnumerable<string> PrototypesFromFolder(string folder)
    {
        // A missing folder yields an empty list, not an exception. Otherwise only the folder's own
        // files are taken, not subfolders, filtered lazily through IsValidFile.
        if (!Directory.Exists(folder))
        {
            return new List<string>();
        }

        return Directory.GetFiles(folder).Where(IsValidFile);
    }

    // Recursive function to list all files.
    private static IEnumerable<string> GetFileNames(this string directory, bool recurse)
    {
        // Builds the whole list eagerly, depth-first: a directory's own files come before those of
        // its subfolders.
        List<string> list = new List<string>();
 
        try
        {
            list.AddRange(Directory.GetFiles(directory));
        }
        catch(IOException e)
        {
            // Only IOException, which includes DirectoryNotFoundException, is wrapped with the
            // directory name; UnauthorizedAccessException passes through. A wrapped exception from
            // a deeper call is a plain Exception, so the catch below does not wrap it again.
            throw new Exception("Got an IO exception getting files from the directory: " + directory, e);
        }
        
        try
        {
            if (recurse)
            {
                foreach (string subdir in Directory.GetDirectories(directory))
                {
                    list.AddRange(GetFileNames(subdir, true));
                }
            }
        }
        catch(IOException e)
        {
            throw new Exception("Got an IO exception getting sub directories from the directory: " + directory, e);
        }

        return list;
    }
    
    public static IEnumerable<FileInfo> GetFilesWithExtension(this DirectoryInfo dirInfo, string extension, bool recurse)
    {
        return GetFilesFromDir(dirInfo.FullName, extension, recurse).Select(file => new FileInfo(file));
    }

    // Recursive function to list all files.
    public static IEnumerable<string> GetFilesFromDir(string directory, string extension, bool recurse)
    {
        // A leading '^' inverts the match. Every '^' is removed and the rest lower-cased, so
        // "^.RP" keeps files whose extension is not ".rp"; the extension needs its dot.
        var negateResult = extension.StartsWith("^");
        var lowerExt = extension.Replace("^", "").ToLower();
        // Because this is an iterator, the directory is read, and any exception raised, only when
        // enumeration starts.
        foreach (var file in GetFileNames(directory, recurse))
        {
            var extIndex = file.LastIndexOf(".", StringComparison.Ordinal);
            // The extension runs from the last dot in the whole path, not only the file name; a
            // dot at index 0 counts as no extension.
            var ext = extIndex > 0 ? file.Substring(extIndex) : "";
            var sameExt = ext.ToLower() == lowerExt;
            if (negateResult && !sameExt)
            {
                yield return file;
            }

            if (!negateResult && sameExt)
            {
                yield return file;
            }
        }
    }
    
    public static IEnumerable<string> SortByDate(IEnumerable<string> files)
    {
        // Sorts newest first: the comparer compares y against x, by last access time, then last
        // write time, then creation time. Any exception while reading the times makes the pair
        // compare as equal.
        return files.ToListSorted((x, y) =>
                                  {
                                      try
                                      {
                                          var fileX = new FileInfo(x);
                                          var fileY = new FileInfo(y);
                                          var lastAccessResult = fileY.LastAccessTime.CompareTo(fileX.LastAccessTime);
                                          if (lastAccessResult != 0)
                                              return lastAccessResult;
                                          var writeResult = fileY.LastWriteTime.CompareTo(fileX.LastWriteTime);
                                          return writeResult != 0 ? writeResult : fileY.CreationTime.CompareTo(fileX.CreationTime);
                                      }
                                      catch (Exception)
                                      {
                                          return 0;
                                      }
                                  });
    }

    public static string DebugStringDates(this FileInfo info)
    {
        // Right-aligns the ticks in 20 characters and each date in 22, so lines for several files
        // line up in columns.
        return $"FileInfo: {info.LastAccessTime.Ticks,20} - {info.LastAccessTime,22}, {info.LastWriteTime,22}, {info.CreationTime,22}, {info.FullName}";
    }

    public static void DeleteDirectory(string dir)
    {
        if (!Directory.Exists(dir))
        {
            return;
        }

        // Attributes are reset to Normal first because File.Delete fails on read-only files; a
        // failure here is not caught and stops the whole delete.
        foreach (var file in Directory.GetFiles(dir))
        {
            File.SetAttributes(file, FileAttributes.Normal);
            File.Delete(file);
        }

        // Subfolders are emptied and removed depth-first, so the folder should be empty when the
        // non-recursive Directory.Delete below runs.
        foreach (var subDir in Directory.GetDirectories(dir))
        {
            DeleteDirectory(subDir);
        }

        try
        {
            Directory.Delete(dir, false);
        }
        catch (UnauthorizedAccessException e)
        {
            Logging.LogException(e);
        }
        catch (DirectoryNotFoundException e)
        {
            Logging.LogException(e);
        }
    }
		
    /// <summary>
    /// Removes outdated directories, default 30 days. Used to cleanup caches that pile up.
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="days"></param>
    public static void CleanDirsFrom(string dir, double days = 30.0)
    {
        var subdirs = Directory.GetDirectories(dir);
        foreach (var subdir in subdirs)
        {
            // Only direct subfolders are tested, each by its own last write time, and a stale one
            // goes with everything beneath it. With days = 30, 31 days old is removed and 29 is
            // kept.
            if (DateTime.Now.Subtract(Directory.GetLastWriteTime(subdir)).TotalDays > days)
            {
                DeleteDirectory(subdir);
            }
        }
    }

    /// <summary>
    /// Removes outdated files, default 30 days. Used to cleanup caches that pile up.
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="days"></param>
    public static void CleanFilesFrom(string dir, double days = 30.0)
    {
        var files = Directory.GetFiles(dir);
        foreach (var file in files)
        {
            try
            {
                // Any failure on one file, whether reading its time or deleting it, is swallowed
                // so the remaining files are still processed.
                if (DateTime.Now.Subtract(Directory.GetLastWriteTime(file)).TotalDays > days)
                {
                    // Get info about the file, turn off the Read-Only Flag and delete
                    var fileAtrributes = File.GetAttributes(file);

                    if ((fileAtrributes & FileAttributes.ReadOnly) > 0)
                    {
                        // Setting Normal clears every other attribute too, not only ReadOnly.
                        File.SetAttributes(file, FileAttributes.Normal);
                    }

                    File.Delete(file);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static void CopyDirectory(string src, string dest, Predicate<FileSystemInfo> skip = null)
    {
        var dir = new DirectoryInfo(src);
        Directory.CreateDirectory(dest);

        foreach (var info in dir.GetFileSystemInfos())
        {
            // The predicate sees files and folders at every depth; a skipped folder is not created
            // and none of its contents are copied.
            if (skip != null && skip(info))
            {
                continue;
            }

            string out_path = Path.Combine(dest, info.Name);

            if (info is FileInfo)
            {
                File.Copy(info.FullName, out_path, true);
            }
            else
            {
                Directory.CreateDirectory(out_path);
                CopyDirectory(info.FullName, out_path, skip);
            }
        }
    }

    public static void CopyFile(string src, string dest)
    {
        var destInfo = new FileInfo(dest);
        if (destInfo.Exists)
        {
            // The existing destination is deleted before copying, so if File.Copy then fails the
            // old file is already gone.
            destInfo.Delete();
        }

        if (!destInfo.Directory.Exists)
        {
            destInfo.Directory.Create();
        }

        File.Copy(src, dest);
    }
}
