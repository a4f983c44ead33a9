/*
 * Classifies characters for splitting bidirectional text, and flips letter case.
 */
using Quaratia.MathLib;
using System;

namespace Quaratia {
    public static class CharAdditions {
        /// <summary>
        /// Only the Arabic and Hebrew blocks listed below count as right-to-left; every other
        /// character, digits included, returns false.
        /// </summary>
        public static bool IsDirectionRTL(this char c) {
            // Arabic
            if (c >= 0x0600 && c <= 0x06FF) return true;
            // Arabic supplement
            if (c >= 0x0750 && c <= 0x077F) return true;
            // Arabic Presentation Forms-B
            if (c >= 0xFE70 && c <= 0xFEFF) return true;
            // Arabic Presentation Forms-A
            if (c >= 0xFB50 && c <= 0xFDFF) return true;
            // Hebrew
            if (c >= 0x0590 && c <= 0x05FF) return true;
            // Alphabetic Presentation Forms, Hebrew
            if (c >= 0xFB1D && c <= 0xFB4F) return true;
            return false;
        }

        /// <summary>
        /// Only whitespace and punctuation count; digits and symbols are not neutral.
        /// </summary>
        public static bool IsDirectionNeutral(this char c) {
            return (char.IsWhiteSpace(c) ||
                    char.IsPunctuation(c));
        }

        /// <summary>
        /// char.ToLower and char.ToUpper without a culture argument use the current culture.
        /// </summary>
        public static char ToggleCase(this char c) {
            return char.IsUpper(c) ? char.ToLower(c) : char.ToUpper(c);
        }
    }
}
