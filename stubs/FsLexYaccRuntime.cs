// Stand-in for the FsLexYacc runtime (package FsLexYacc.Runtime, not served here): only what the
// Markup lexer and parser call. The lexer rules come as one regular expression per action instead
// of generated state tables, and the parser as one parse function per start state.
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text.Lexing;

namespace Microsoft.FSharp.Text.Lexing
{
    /// <summary>
    /// A place in the input; pos_cnum is the character offset.
    /// </summary>
    public class Position(int cnum)
    {
        public int pos_cnum { get; } = cnum;
    }

    /// <summary>
    /// The input text and the bounds of the current lexeme.
    /// </summary>
    public class LexBuffer<T>
    {
        internal string Text { get; private init; }
        public Position StartPos { get; internal set; } = new(0);
        public Position EndPos { get; internal set; } = new(0);

        public static LexBuffer<char> FromChars(char[] chars)
        {
            return new LexBuffer<char> { Text = new string(chars) };
        }

        public static string LexemeString(LexBuffer<char> lexbuf)
        {
            return lexbuf.Text.Substring(lexbuf.StartPos.pos_cnum, lexbuf.EndPos.pos_cnum - lexbuf.StartPos.pos_cnum);
        }
    }

    /// <summary>
    /// The lexer rules: patterns[i] is the regular expression of action i, and eofAction is the
    /// action taken at the end of the input.
    /// </summary>
    public class UnicodeTables(string[] patterns, int eofAction)
    {
        private readonly Regex[] _Rules = patterns.Select(p => new Regex(@"\G(?:" + p + ")", RegexOptions.CultureInvariant)).ToArray();

        /// <summary>
        /// Moves the lexeme to the longest match at the end of the last one and returns its
        /// action; on a tie the earlier action wins. The one start state the lexer uses is 0.
        /// </summary>
        public int Interpret(int state, LexBuffer<char> lexbuf)
        {
            int start = lexbuf.EndPos.pos_cnum;
            lexbuf.StartPos = lexbuf.EndPos;
            if (start == lexbuf.Text.Length)
                return eofAction;

            int action = -1, length = 0;
            for (int i = 0; i < _Rules.Length; i++)
            {
                var match = _Rules[i].Match(lexbuf.Text, start);
                if (match.Success && match.Length > length)
                {
                    action = i;
                    length = match.Length;
                }
            }

            if (action < 0)
                throw new Exception($"unrecognized input at position {start}");

            lexbuf.EndPos = new Position(start + length);
            return action;
        }
    }
}

namespace Microsoft.FSharp.Text.Parsing
{
    /// <summary>
    /// The parser: starts[s] parses from start state s, pulling each token with the position just
    /// past it.
    /// </summary>
    public class Tables<tok>(params Func<Func<(tok Token, Position End)>, object>[] starts)
    {
        public object Interpret<TChar>(FSharpFunc<LexBuffer<TChar>, tok> lexer, LexBuffer<TChar> lexbuf, int startState)
        {
            return starts[startState](() => (lexer.Invoke(lexbuf), lexbuf.EndPos));
        }
    }
}
