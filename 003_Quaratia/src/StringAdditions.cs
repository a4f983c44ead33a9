/*
 * Extension helpers for strings, characters, numbers and enums. They cover reading-direction
 * splitting, newline and whitespace normalization, null-tolerant emptiness checks, search and
 * replace, size formatting, culture-invariant formatting and parsing. The newline helpers share
 * HARD_RETURN and SOFT_RETURN: \r\n and a lone \r both count as a hard return, and \n is the soft
 * form. Direction splitting relies on the char checks IsDirectionRTL and IsDirectionNeutral.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Quaratia.International;
using Quaratia.Linq;
using Quaratia.Linq.Collections;

namespace Quaratia {
    public static class StringAdditions {
        /// <summary>
        /// Matches \r\n or a lone \r, so replacing it never leaves a stray \r behind.
        /// </summary>
        public static readonly Regex HARD_RETURN = new Regex(@"\r\n?");
        private static readonly Regex WHITE_SPACE_START_END = new Regex(@"^[\s]+|[\s]+$");
        private static readonly Regex MULTIPLE_WHITE_SPACE = new Regex(@"[\s]+");

        public const string SOFT_RETURN = "\n";

        /// <summary>
        /// The letter, digit, connector and non-spacing-mark categories that IsWordOrApostrophe
        /// treats as part of a word.
        /// </summary>
        private static readonly AxSet<UnicodeCategory> _wordCategories = new AxSet<UnicodeCategory> {
            UnicodeCategory.DecimalDigitNumber,
            UnicodeCategory.UppercaseLetter,
            UnicodeCategory.ConnectorPunctuation,
            UnicodeCategory.LowercaseLetter,
            UnicodeCategory.OtherLetter,
            UnicodeCategory.TitlecaseLetter,
            UnicodeCategory.ModifierLetter,
            UnicodeCategory.NonSpacingMark
        };
        public static readonly CultureInfo INVARIANT = CultureInfo.InvariantCulture;

        /// <summary>
        /// Lazily splits text into runs of one direction. A neutral character stays in whichever
        /// run is open, and only a non-neutral left-to-right character ends a right-to-left run.
        /// With H standing for Hebrew letters, "ab HH, cd" gives "ab " LTR, "HH, " RTL and "cd"
        /// LTR.
        /// </summary>
        public static IEnumerable<AxPair<string, ReadingDirection>> SplitByReadingDirection(this string str) {
            var current = new StringBuilder();
            var currentDirection = ReadingDirection.LeftToRight;
            foreach(var currentChar in str) {
                if (((currentDirection == ReadingDirection.LeftToRight) && (currentChar.IsDirectionRTL()))
                    || ((currentDirection == ReadingDirection.RightToLeft) && (!currentChar.IsDirectionRTL() && !currentChar.IsDirectionNeutral()))) {
                    // Empty runs are skipped, so text that starts with a right-to-left letter
                    // yields no leading empty pair.
                    if(current.Length > 0) yield return new AxPair<string,ReadingDirection>(current.ToString(), currentDirection);
                    current = new StringBuilder();
                    currentDirection = currentDirection.Switch();
                }
                current.Append(currentChar);
            }
            // The last run is always yielded, so an empty string gives one empty left-to-right
            // pair.
            yield return new AxPair<string, ReadingDirection>(current.ToString(), currentDirection);
        }

        /// <summary>
        /// Skips leading whitespace and punctuation and judges the first other character; returns
        /// null for empty or all-neutral text.
        /// </summary>
        public static ReadingDirection? DetectStartingDirection(this string str) {
            var index = 0;
            while(index < str.Length) {
                if(str[index].IsDirectionNeutral()) {
                    ++index;
                } else {
                    return str[index].IsDirectionRTL() ? ReadingDirection.RightToLeft : ReadingDirection.LeftToRight;
                }
            }
            return null;
        }

        private static ReadingDirection Switch(this ReadingDirection dir) {
            return (dir == ReadingDirection.LeftToRight) ? ReadingDirection.RightToLeft : ReadingDirection.LeftToRight;
        }

        public static string ToHardReturns(this string text) {
            // Normalizing to \n first keeps existing \r\n pairs from turning into \r\r\n; null
            // becomes an empty string.
            return text.ToSoftReturns().Replace(SOFT_RETURN, "\r\n");
        }

        public static string ToSoftReturns(this string text) {
            return HARD_RETURN.Replace(text ?? "", SOFT_RETURN);
        }

        public static string RemoveNewlines(this string text, string replace = " ") {
            // Hard returns are replaced first, so a \r\n pair becomes a single replacement:
            // "a\r\nb\nc" gives "a b c".
            return HARD_RETURN.Replace(text, replace).Replace(SOFT_RETURN, replace);
        }

        public static string RemoveTabs(this string text) {
            // Each tab becomes five spaces, and vertical tabs are dropped.
            return text.Replace("\t", "     ").Replace("\v", "");
        }

        public static string RemoveWhitespace(this string text) {
            return Regex.Replace(text, @"\s", string.Empty);
        }
        public static string RemoveWhitespaceStartEnd(this string text) {
            return WHITE_SPACE_START_END.Replace(text, "");
        }
        public static string WhitespaceToUnderscore(this string text) {
            // Each run of whitespace becomes one underscore: "a  b\tc" gives "a_b_c".
            return MULTIPLE_WHITE_SPACE.Replace(text, "_");
        }

        public static bool IsHardReturn(this string text) {
            var length = text.Length;
            // Only "\r" or "\r\n" qualify; "\n" alone is not a hard return.
            return ((length == 1) && (text[0] == '\r')) ||
                   ((length == 2) && (text == "\r\n"));
        }

        public static string EmptyCoalesce(this string text, string other) {
            // Null and empty both fall back to other; Or below behaves the same way.
            return text.Any() ? text : other;
        }

        public static string AddEllipsis(this string text, int length, bool front = false) {

            int strLength = text.Length;
            if (strLength <= length) { return text; }

            // Three characters are held back for the dots, and at least one character is kept.
            // "abcdefghij" at 6 gives "abc..." or, from the front, "...hij", formatted through
            // Local.GetString.
            length = Math.Max(1, length - 3);
            return front
                ? Local.GetString("...{0}", text.Substring(strLength - length, length))
                : Local.GetString("{0}...", text.Substring(0, length));
        }

        public static string WithAsterisk(this string text, bool addAsterisk=true)
        {
            // Null or empty text gets no asterisk.
            return (addAsterisk && !text.IsNullOrEmpty()) ? text + "*" : text;
        }

        //string
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool Any(this string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        //StringBuilder
        public static bool Any(this StringBuilder text)
        {
            return (text != null) && (text.Length > 0);
        }

        public static string Or(this string text, string defaultText)
        {
            return text.Any() ? text : defaultText;
        }
        public static bool AnyNotWhitespace(this string text)
        {
            return !string.IsNullOrWhiteSpace(text);
        }

        public static bool EqualsEmpty(this string text,string other) {
            // Null and empty count as equal here, so null against "" is true.
            return !text.IsNullOrEmpty() ? (text == other) : other.IsNullOrEmpty();
        }

        public static bool IsWhitespace(this string text)
        {
            return text.All(Char.IsWhiteSpace);
        }

        public static bool IsWordOrApostrophe(this char c) {
            // The apostrophe counts as a word character alongside the listed categories.
            return _wordCategories.Contains(Char.GetUnicodeCategory(c)) || c=='\'';
        }

        public static bool Contains(this string text, string value, StringComparison comp)
        {
            return text.IndexOf(value, comp) >= 0;
        }

        public static string ToggleCase(this string text)
        {
            var builder = new StringBuilder(text.Length);
            foreach (var t in text)
            {
                builder.Append(t.ToggleCase());
            }
            return builder.ToString();
        }

        public static string ReplaceFirst(this string text, string search, string replace, int startIndex = 0)
        {
            int pos = text.IndexOf(search, startIndex, StringComparison.Ordinal);
            // Searches ordinally from startIndex and replaces the first match once; with no match,
            // the text is returned unchanged.
            return pos >= 0 ? text.Substring(0, pos) + replace + text.Substring(pos + search.Length) : text;
        }

        public static string ReplaceLast(this string text, string search, string replace)
        {
            int pos = text.LastIndexOf(search, StringComparison.Ordinal);
            // Same as ReplaceFirst, but acts on the last ordinal match.
            return pos >= 0 ? text.Substring(0, pos) + replace + text.Substring(pos + search.Length) : text;
        }

        public static string ReplaceText(this string text, int index, int length, string replace)
        {
            // Removes length characters at index and puts replace there; "hello" with 1, 3, "EY"
            // gives "hEYo".
            return text.Substring(0, index) + replace + text.Substring(index + length);
        }

        public static string Substring(this string text, long start)
        {
            return text.Substring((int)start);
        }

        public static string Substring(this string text, long start, long length)
        {
            return text.Substring((int)start, (int)length);
        }

        public static string First(this string text, int count)
        {
            // Keeps at most count characters.
            if (text.Length > count) { return text.Remove(count); }
            return text;
        }

        public static int LastIndexOfAfter(this string text, string value, int startIndex, StringComparison comparisonType = StringComparison.Ordinal) {
            int count = text.Length;
            // Searches backward from the end of text across count - startIndex characters, so only
            // the part from startIndex on is examined.
            return text.LastIndexOf(value, count, count - startIndex, comparisonType);
        }

        public static string ToDesc(this string text)
        {
            // Escapes newline characters as the two-character sequences \n and \r, so the text
            // stays on one line.
            return text.Replace("\n", @"\n").Replace("\r", @"\r");
        }

        public static string ToStringOrNull(this object obj)
        {
            // Null prints as the word null.
            return obj?.ToString() ?? "null";
        }

        public static string ToBoolString(this bool b)
        {
            return (b) ? "true" : "false";
        }

        public static string ToLetter(this bool b)
        {
            return (b) ? "T" : "F";
        }
        public static string ToMBString(this long bytes, bool fullString=true)
        {
            // Divides by 1024 squared and formats in the current culture: 1572864 gives "1.50mb",
            // or "1.50" without the suffix.
            return $"{bytes/ (1024.0 * 1024):0.00}{(fullString?"mb":"")}";
        }

        public static string ToKBString(this long bytes)
        {
            // Formats in the current culture; 1536 gives "1.50kb".
            return $"{bytes / 1024.0:0.00}kb";
        }

        public static string Description(this Enum value)
        {
            var text = value.ToString();
            // Reads the DescriptionAttribute on the enum member's field, and falls back to the
            // member name when there is none.
            var attributes = (DescriptionAttribute[])value.GetType().GetField(text).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return (attributes.Length==0)?text:attributes[0].Description;
        }

        public static string ToAx(this string text)
        {
            return "ax_" + text;
        }

        public static string Times(this string text, double multiple)
        {
            var sb = new StringBuilder();
            // The loop runs while i < multiple, so a fraction rounds up: 2.5 gives three copies,
            // and zero or less gives an empty string.
            for (var i = 0; i < multiple; i++)
            {
                sb.Append(text);
            }
            return sb.ToString();
        }

        public static string Join(this IEnumerable<string> items, char sepChar)
        {
            return items.Join(sepChar.ToString());
        }

        public static string Join(this IEnumerable<string> items, string sep)
        {
            return string.Join(sep, items);
        }

        public static string FormatNoCulture(this string text, params object[] args)
        {
            // Formats with the invariant culture, so numbers use '.' as the decimal separator
            // whatever the user's locale.
            return string.Format(INVARIANT, text, args);
        }

        public static string ToStringNoCulture(this bool value)
        {
            return value.ToString(); //culture doesn't matter
        }
        public static string ToStringNoCulture(this double value)
        {
            return value.ToString(INVARIANT);
        }
        public static string ToStringNoCulture(this int value)
        {
            return value.ToString(INVARIANT);
        }
        public static string ToStringNoCulture(this long value)
        {
            return value.ToString(INVARIANT);
        }
        public static string ToStringNoCulture(this ulong value)
        {
            return value.ToString(INVARIANT);
        }

        public static string ToStringNoCulturePx(this double value)
        {
            // 12.5 gives "12.5px" in the invariant culture.
            return value.ToString(INVARIANT) + "px";
        }
        public static string ToStringNoCulturePx(this int value)
        {
            return value.ToString(INVARIANT) + "px";
        }

        public static string DebugPrintChars(this string value)
        {
            return value.ToCharArray().DebugPrintChars();
        }
        /// <summary>
        /// Writes one line per character, giving the character and its code; NUL is written as
        /// "null :: 0".
        /// </summary>
        public static string DebugPrintChars(this IEnumerable<char> value)
        {
            var result = new StringBuilder();
            foreach (var c in value)
            {
                if (c == 0)
                {
                    result.AppendLine("null :: 0");
                }
                else
                {
                    result.AppendFormat("{0} :: {1}\n", c, (int)c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal point and
        /// an exponent, but no thousands separators.
        /// </summary>
        public static bool ReadDouble(string input, out double output)
        {
            //careful that this matches JS value!
            return double.TryParse(input, NumberStyles.Float, INVARIANT, out output);
        }
        /// <summary>
        /// Takes hex digits without a 0x prefix; "ff" gives 255, and "FFFFFFFF" gives -1.
        /// </summary>
        public static bool ReadIntHex(string input, out int output)
        {
            return int.TryParse(input, NumberStyles.HexNumber, INVARIANT, out output);
        }
        public static bool ReadInt(string input, out int output)
        {
            return int.TryParse(input, NumberStyles.Integer, INVARIANT, out output);
        }
    }

}
