/*
 * Tests how Local loads a translation file and a shortcut file from a language folder beside the
 * entry assembly, how ShortcutDictionary parses shortcut lines, and the English texts built by
 * Localizations, Errors and the exception types. Loading changes static state, so the class joins
 * StaticState.COLLECTION, whose tests xUnit does not run in parallel with each other, and each
 * file test runs inside WithLangFiles. Shortcut lines take the form "keys :: keys", where ^ adds
 * Control, ~ adds Alt, a bracketed or bare name gives the key and "_" maps a key to itself.
 */
using System.Reflection;
using System.Text;
using Quaratia;
using Quaratia.Constants;
using Quaratia.Diagnostics;
using Quaratia.International;
using Tests.Diagnostics;

namespace Tests.International;

[Collection(StaticState.COLLECTION)]
public class TranslationTests
{
    private static readonly string FRENCH = string.Join("\n", Local.INFO_HEADER, "lang = fr-FR", "checkForUpdates = false",
        Local.TRANSLATIONS_HEADER, "\"Yes\" :: \"Oui\"", "\"No\" :: \"_\"", "\"{0} files\" :: \"{0} fichiers\"");

    /// <summary>
    /// Writes lang/default and lang/default.shortcuts beside the entry assembly for the test, and
    /// removes them afterwards along with the restored statics of Local.
    /// </summary>
    private static void WithLangFiles(string translations, string shortcuts, Action<string[]> test)
    {
        // created records whether the folder already existed, so the finally block deletes the
        // folder only when this call made it.
        var lang = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), Local.LANGUAGE_LOCAL_VAR);
        var created = !Directory.Exists(lang);
        var files = new[] { Path.Combine(lang, "default"), Path.Combine(lang, "default.shortcuts") };
        Directory.CreateDirectory(lang);
        // As a using declaration it is disposed when the method ends, after the finally block has
        // deleted the files.
        using var state = new StaticState(typeof(Local));
        try
        {
            File.WriteAllText(files[0], translations);
            File.WriteAllText(files[1], shortcuts);
            test(files);
        }
        finally
        {
            foreach (var file in files)
                File.Delete(file);
            if (created)
                Directory.Delete(lang);
        }
    }

    /// <summary>
    /// On a parse error the map comes back null and error holds the message; on success error is
    /// null.
    /// </summary>
    private static Dictionary<AxKeys, AxKeys> LoadShortcuts(string text, out string error)
    {
        return ShortcutDictionary.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(text)), out error);
    }

    [Fact]
    public void TranslationAndShortcutFilesBesideTheEntryAssemblyAreUsed()
    {
        WithLangFiles(FRENCH, "^[S] :: ^~[D]\n", files =>
        {
            Local.LoadTranslationFile();

            Assert.Equal("Oui", "Yes".GetLocal());
            Assert.Equal("No", Local.GetString("No"));
            Assert.Equal("3 fichiers", Local.GetString("{0} files", 3));
            Assert.Equal("fr-FR", Local.LanguageFileLocale);
            Assert.True(Local.HasTranslation);
            Assert.False(Local.CheckForUpdates);
            // "^[S] :: ^~[D]" maps Control+S to Control+Alt+D.
            Assert.Equal(AxKeys.Control | AxKeys.Alt | AxKeys.D, Local.GetKeyData(AxKeys.Control | AxKeys.S));

            // Clearing drops shortcuts as well as translations, so Control+S maps back to itself.
            Local.ClearTranslations();
            Assert.Equal("Yes", "Yes".GetLocal());
            Assert.False(Local.HasTranslation);
            Assert.Equal(AxKeys.Control | AxKeys.S, Local.GetKeyData(AxKeys.Control | AxKeys.S));
        });
    }

    [Fact]
    public void BadFilesThrowWithTheirLineAndLeaveLookupsWorking()
    {
        // The fifth line's target lacks quotes, and the error message names that line.
        WithLangFiles(string.Join("\n", Local.INFO_HEADER, "lang = fr-FR", Local.TRANSLATIONS_HEADER, "\"Yes\" :: \"Oui\"", "\"Bad\" :: Oops"), "", files =>
        {
            var error = Assert.ThrowsAny<Exception>(Local.LoadTranslationFile);
            Assert.Equal("Error at line 5: Invalid translations format: missing \"", error.Message);
            // "Yes" stays untranslated although its valid pair comes before the bad line, so a
            // failed load applies none of the file's entries.
            Assert.Equal("Yes", Local.GetString("Yes"));

            File.WriteAllText(files[0], FRENCH);
            // The translation file is now valid; the error comes from the shortcut file, and its
            // line number counts within that file.
            File.WriteAllText(files[1], "[F5] :: [F6]\n[F5] :: [F7]\n");
            error = Assert.ThrowsAny<Exception>(Local.LoadTranslationFile);
            Assert.Equal("Error at line 2: Key code seen twice", error.Message);
            Assert.Equal(AxKeys.F5, Local.GetKeyData(AxKeys.F5));
        });
    }

    [Fact]
    public void ShortcutLinesMapKeyCombinations()
    {
        // The third line shows bare letters are accepted and their case ignored, so ^a and ^B give
        // Control+A and Control+B.
        var map = LoadShortcuts("^[S] :: ^~[D]\n[F5] :: _\n^a :: ^B", out var error);

        Assert.Null(error);
        // The "_" line is stored as an entry mapping F5 to itself, which is why the count is
        // three.
        Assert.Equal(3, map.Count);
        Assert.Equal(AxKeys.Control | AxKeys.Alt | AxKeys.D, map[AxKeys.Control | AxKeys.S]);
        Assert.Equal(AxKeys.F5, map[AxKeys.F5]);
        Assert.Equal(AxKeys.Control | AxKeys.B, map[AxKeys.Control | AxKeys.A]);
    }

    [Fact]
    public void ShortcutCommentsEndTheirLineAndErrorsNameIt()
    {
        // A whole-line comment is skipped and a trailing "# help" is cut off before the line is
        // parsed.
        var map = LoadShortcuts("# keys\n[F1] :: [F2] # help\n[F3] :: _\n", out var error);
        Assert.Null(error);
        Assert.Equal(AxKeys.F2, map[AxKeys.F1]);
        Assert.Equal(AxKeys.F3, map[AxKeys.F3]);

        // A single colon is not a separator, so the second line fails.
        Assert.Null(LoadShortcuts("[F1] :: [F2]\n[F3] : [F4]\n", out error));
        Assert.Equal("Error at line 2: Unrecognized Constant", error);
        Assert.Null(LoadShortcuts("# keys\n[F1] :: [Nope]\n", out error));
        Assert.StartsWith("Error at line 2: ", error);
        // The é is rejected by itself, with the message naming the character.
        Assert.Null(LoadShortcuts("[F1] :: é", out error));
        Assert.Equal("Error at line 1: Character é not allowed.", error);
    }

    [Fact]
    public void UiAndErrorTextsAreBuilt()
    {
        Assert.Equal("'File -> Publish'", Localizations.GetMenuPath("File", "Publish"));
        // The argument is appended to the download address as its query string.
        Assert.Equal("http://www.vendor.example/client-download?os=mac", Localizations.CLIENT_DOWNLOAD_LINK("?os=mac"));
        Assert.Equal("Too many failed login attempts. Please retry in 5 minute(s).", Errors.GetString(AxshareErrorType.LoginLockedOut, "5"));
        Assert.Equal("A team project could not be found at P1.", Errors.GetString(AxshareErrorType.ShortcutNotExist, projectId: "P1"));
        // With no known error type the given text is returned as is, while a license type of None
        // gives an empty string.
        Assert.Equal("raw", Errors.GetString(AxshareErrorType.None, "raw"));
        Assert.Equal("This license key has expired.", Errors.GetString(LicenseErrorType.LicenseKeyExpired));
        Assert.Equal("", Errors.GetString(LicenseErrorType.None));

        // The first sentence names the chain's first and second-to-last entries, and every entry
        // but the last is followed by " ==>"; passing true gives the snapshot wording instead.
        Assert.Equal("A contains an instance of C. Referencing C from A causes a circular reference.\n\nA ==>\nB ==>\nC ==>\nA",
            Errors.GetCircularChainMessage(new[] { "A", "B", "C", "A" }, false));
        Assert.Equal("A Snapshot cannot reference the page or component that contains it.\n\nA ==>\nA",
            Errors.GetCircularChainMessage(new[] { "A", "A" }, true));

        // A file made in 11.2 is refused by the current 11.0, and the true flag ends the text with
        // BETA_LINK.
        var loadError = Errors.GetFileLoadError(new AxVersion(11, 2), true);
        Assert.StartsWith("This file was created in Quaratia RP 11.2. Your current version, 11.0, cannot open files from version 11.2.", loadError);
        Assert.EndsWith(Localizations.BETA_LINK, loadError);
    }

    [Fact]
    public void ExceptionTextsCarryTheirDetails()
    {
        // A deleted shortcut needs no attention; an unknown error type does.
        var versionError = new AxVersionException(AxshareErrorType.ShortcutDeleted, "", null, "P1");
        Assert.Equal("The team project at P1 has been deleted.", versionError.Message);
        Assert.False(versionError.NeedAttention);
        Assert.True(new AxVersionException(AxshareErrorType.UnKnown, "raw").NeedAttention);

        var inner = new IOException("locked");
        // Each detail becomes "key : value" plus a newline, in the dictionary's insertion order.
        Assert.Equal("File : a.rp\nUser : ann\n", new DetailedException(inner, new Dictionary<string, string> { { "File", "a.rp" }, { "User", "ann" } }).Message);
        Assert.Equal("File at 'f' is held by the following process:\napp", new AxProcessHoldingFileException(inner, new List<string> { "app" }, "f", 0, 0).Message);
        Assert.Equal("File at 'f' is not held by any processes", new AxProcessHoldingFileException(inner, new List<string>(), "f", 0, 0).Message);
        // With START_FAIL the fourth argument is reported as the exit status and the null process
        // list is not used in the text.
        Assert.Equal("Failed trying to start restart manager session for file 'f'\nexit status: 5",
            new AxProcessHoldingFileException(inner, null, "f", 5, AxProcessHoldingFileException.START_FAIL).Message);

        var full = new Exception("outer", new InvalidOperationException("inner")).GetFullExceptionString();
        Assert.Contains("Message: outer", full);
        // Inner exceptions are numbered from 0; aggregated ones get their own label and index, so
        // the second is 1.
        Assert.Contains("========== Beg Inner Exception: 0 ==========" + Environment.NewLine + "Message: inner", full);
        var aggregate = new AggregateException(new Exception("one"), new Exception("two")).GetFullExceptionString();
        Assert.Contains("========== Beg Aggregated Inner Exception: 1 ==========" + Environment.NewLine + "Message: two", aggregate);
    }
}
