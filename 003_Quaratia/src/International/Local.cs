/*
 * Holds the process-wide translation table and keyboard shortcut remapping, both loaded from files
 * in a "lang" folder beside the entry assembly. A file named after the current UI culture is used,
 * or "default" when there is none. The translation file may start with an info section of
 * key=value settings, followed by lines of the form "english" :: "translation". GetString looks up
 * the exact English text and returns the input itself when there is no entry, so any text
 * requested before LoadTranslationFile runs, or after ClearTranslations, stays in English.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Quaratia.Constants;
using Quaratia.Linq;

namespace Quaratia.International
{
    public static class Local
    {
        //file format constants
        public const string INFO_HEADER = @"#################### Info Header ####################";
        /// <summary>
        /// Ends the info section. Because it contains no "::", passing it on to
        /// ParseTranslationLine has no effect.
        /// </summary>
        public const string TRANSLATIONS_HEADER = @"#################### Translations ####################";
        /// <summary>
        /// Serves both as the header key for the file's locale and as the name of the folder the
        /// files are read from.
        /// </summary>
        public const string LANGUAGE_LOCAL_VAR = "lang";
        public const string CHECK_UPDATES_LOCAL_VAR = "checkForUpdates";

        /// <summary>
        /// An unquoted underscore on either side of "::" is accepted. An entry whose translation is
        /// the underscore is not stored, so that text stays English.
        /// </summary>
        public const string EMPTY_VALUE = "_";

        //info
        public static string LanguageFileLocale;
        /// <summary>
        /// Reports true only when the loaded file did not set checkForUpdates to false and
        /// Localizations also allows updates for the current culture.
        /// </summary>
        public static bool CheckForUpdates { get { return _CheckForUpdates && Quaratia.International.Localizations.LegacyCanUpdateCurrentCulture; } }

        //translations
        private static Dictionary<string, string> _Strings = new Dictionary<string, string>();

        /// <summary>
        /// Maps a key combination to the one that should be used in its place; GetKeyData reads it.
        /// </summary>
        private static Dictionary<AxKeys, AxKeys> _ShortcutMappings = new Dictionary<AxKeys, AxKeys>();

        /// <summary>
        /// Starts as true and is changed only by a checkForUpdates header line. ClearTranslations
        /// does not reset it.
        /// </summary>
        private static bool _CheckForUpdates = true;

        /// <summary>
        /// Loads the translations file as specified from '/lang/' this assemblyEntry directory.
        /// </summary>
        public static void LoadTranslationFile()
        {
            // There is no catch here, so load errors propagate to the caller. The finally block
            // still guarantees that both tables are non-null afterwards.
            try
            {
                // For example, "de-DE" leads to the files lang/de-DE and lang/de-DE.shortcuts; the
                // translation file has no extension.
                var currCulture = Thread.CurrentThread.CurrentUICulture.Name;

                var assembly = Assembly.GetEntryAssembly();
                // GetEntryAssembly can return null when the process was not started from a managed
                // entry point. In that case nothing is loaded and the current tables are kept.
                if (assembly != null)
                {
                    var fileInfo = new FileInfo(assembly.Location);
                    var dirInfo = fileInfo.Directory;

                    //get correct localization file
                    var localizedFile = Path.Combine(dirInfo.FullName, LANGUAGE_LOCAL_VAR, currCulture);
                    if (!File.Exists(localizedFile))
                    {
                        localizedFile = Path.Combine(dirInfo.FullName, LANGUAGE_LOCAL_VAR, "default");
                    }

                    // When neither the culture file nor the default file exists, _Strings keeps
                    // its previous contents.
                    if (File.Exists(localizedFile))
                    {
                        string error;
                        // On a parse error LoadFromFile returns null, so _Strings becomes null
                        // before the throw. The finally block then replaces it with an empty
                        // table, which means all text falls back to English.
                        _Strings = LoadFromFile(localizedFile, out error);
                        if (error != null)
                        {
                            throw new Exception(error);
                        }
                    }

                    var localized = Path.Combine(dirInfo.FullName, "lang/" + currCulture + ".shortcuts");
                    if (!File.Exists(localized))
                    {
                        localized = Path.Combine(dirInfo.FullName, "lang/default.shortcuts");
                    }

                    if (File.Exists(localized))
                    {
                        string error;
                        // The shortcut file is read by ShortcutDictionary in its own format. Its
                        // error is handled in the same way as the translation file's error.
                        _ShortcutMappings = ShortcutDictionary.LoadFromFile(localized, out error);
                        if (error != null)
                        {
                            throw new Exception(error);
                        }
                    }
                }
            }
            finally
            {
                if (_Strings == null)
                {
                    _Strings = new Dictionary<string, string>();
                }
                if (_ShortcutMappings == null)
                {
                    _ShortcutMappings = new Dictionary<AxKeys, AxKeys>();
                }
            }
        }

        /// <summary>
        /// A missing file gives an empty table and a null error. Any exception while reading or
        /// parsing is turned into "Error at line N: ..." together with a null result. Header lines
        /// also change the static LanguageFileLocale and _CheckForUpdates as a side effect.
        /// </summary>
        public static Dictionary<string, string> LoadFromFile(string fileName, out string error)
        {
            var dict = new Dictionary<string, string>();

            // i tracks the one-based number of the line being parsed, so that errors report where
            // they happened.
            int i = 1;
            try
            {
                if (File.Exists(fileName))
                {
                    FileInfo info = new FileInfo(fileName);

                    using StreamReader reader = info.OpenText();
                    var line = reader.ReadLine();

                    //parse headers
                    if (line == INFO_HEADER)
                    {
                        // Stops at end of file, at a second info header, or at the translations
                        // header. Each info line is read both as a setting and as a possible
                        // translation.
                        for (line = reader.ReadLine(); line != null && line != INFO_HEADER && line != TRANSLATIONS_HEADER; line = reader.ReadLine())
                        {
                            i++;
                            ParseHeaderLine(line);
                            ParseTranslationLine(line, dict);
                        }
                        // The line that ended the info section counts too.
                        i++;
                    }

                    if (line == null)
                    {
                        reader.Close();
                        error = null;
                        return dict;
                    }

                    // Handles the line that ended the info section. When the file has no info
                    // header, this is the first line, which is then treated as a translation line.
                    ParseTranslationLine(line, dict);

                    while ((line = reader.ReadLine()) != null)
                    {
                        i++;
                        ParseTranslationLine(line, dict);
                    }

                    reader.Close();
                }
            }
            catch (Exception e)
            {
                error = string.Format("Error at line {0}: {1}", i, e.Message);
                return null;
            }

            error = null;
            return dict;
        }

        /// <summary>
        /// Only the text between the first and second "=" is taken as the value, so "lang=a=b" sets
        /// "a". Unknown keys are ignored.
        /// </summary>
        private static void ParseHeaderLine(string line)
        {
            if (!line.Contains("="))
            {
                return;
            }

            var split = line.Split('=');
            var key = split[0].Trim();
            var value = split[1].Trim();
            switch (key)
            {
                case LANGUAGE_LOCAL_VAR:
                    LanguageFileLocale = value;
                    break;
                case CHECK_UPDATES_LOCAL_VAR:
                    // Any value other than "false", in any letter case, keeps update checks on;
                    // for example "no" leaves them enabled.
                    _CheckForUpdates = (value.ToLower() != "false");
                    break;
            }
        }

        private static void ParseTranslationLine(string line, Dictionary<string, string> dict)
        {
            // Lines without "::", such as blank lines or headers, are skipped without an error.
            if (!line.Contains("::"))
            {
                return;
            }
            // The split is on every "::", including one inside the quotes. A line with two of them
            // yields 3 parts and fails.
            var split = Regex.Split(line, "::");
            if (split.Length != 2)
            {
                //error
                throw new Exception(string.Format("Incorrect number of items {0}.", split.Length));
            }
            var eng = split[0].TrimItem();
            var trans = split[1].TrimItem();
            // When the same English text appears more than once, the later line overwrites the
            // earlier one. Worked example: "Cancel" :: "Abbrechen" stores Cancel → Abbrechen.
            if (trans != EMPTY_VALUE && trans != eng)
            {
                dict[eng] = trans;
            }
        }

        /// <summary>
        /// Apart from the bare underscore, both sides must be wrapped in double quotes. A lone
        /// quote character passes this check, but Substring then throws, and LoadFromFile reports
        /// that as a line error.
        /// </summary>
        private static string TrimItem(this String item)
        {
            item = item.Trim();
            if (item == EMPTY_VALUE)
            {
                return item;
            }
            if (!item.StartsWith("\"") || !item.EndsWith("\""))
            {
                throw new Exception("Invalid translations format: missing \"");
            }

            return Unescape(item.Substring(1, item.Length - 2));
        }

        private static string Unescape(this string item)
        {
            // One pass, so an escaped backslash followed by "n" stays a backslash and an "n".
            return Regex.Replace(item, @"\\([\\'""nrt])", m => m.Groups[1].Value switch { "n" => "\n", "r" => "\r", "t" => "\t", var c => c });
        }

        /// <summary>
        /// Resets both tables, but not LanguageFileLocale or the update-check setting.
        /// </summary>
        public static void ClearTranslations()
        {
            _Strings = new Dictionary<string, string>();
            _ShortcutMappings = new Dictionary<AxKeys, AxKeys>();
        }

        public static bool HasTranslation { get { return _Strings.Any(); } }

        /// <summary>
        /// Interprets the provided English text and provides the translated version.
        /// </summary>
        /// <param name="englishFormatString">English format string, parameters denoted by '{0}' '{1}' '{2}', etc.</param>
        /// <param name="args">Arguments for parameters.</param>
        /// <returns>Translated text.</returns>
        public static string GetString(string englishFormatString, params object[] args)
        {
            // The lookup uses the English format string before substitution, so a translation must
            // keep the same placeholder indexes. A translation that uses an index with no matching
            // argument makes string.Format throw.
            return string.Format(GetString(englishFormatString), args);
        }

        /// <summary>
        /// Interprets the provided English text and provides the translated version.
        /// </summary>
        /// <param name="english">English text.</param>
        /// <returns>Translated text.</returns>
        public static string GetString(string english)
        {
            string trans;
            // The match is exact and case-sensitive. A null argument makes TryGetValue throw
            // ArgumentNullException.
            return _Strings.TryGetValue(english, out trans) ? trans : english;
        }

        /// <summary>
        /// The translated version of this English text.
        /// </summary>
        public static string GetLocal(this string english)
        {
            return GetString(english);
        }

        public static AxKeys GetKeyData(AxKeys keyData)
        {
            AxKeys mappedKey;
            // A key combination with no mapping is returned unchanged.
            return _ShortcutMappings.TryGetValue(keyData, out mappedKey) ? mappedKey : keyData;
        }
    }
}
