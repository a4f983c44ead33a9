/*
 * Holds the regex that finds double-bracketed expression markers in text.
 */
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Text.Lexing;

namespace Markup
{
    static class MarkerPatterns
    {
        internal static readonly System.Text.RegularExpressions.Regex BracketLinkPattern;

        static  MarkerPatterns()
        {
            // Group 1 lazily captures up to the first "]]", and a run of three opening brackets
            // cannot start a match.
            BracketLinkPattern = new System.Text.RegularExpressions.Regex(@"\[\[(?!\[)(.*?)\]\](?=\]*)");
        }
    }
}
