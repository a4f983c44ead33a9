using Microsoft.FSharp.Text.Lexing;

namespace Markup
{
    /// <summary>
    /// The lexer's rules, one regular expression per action of Lexer._fslex_token; action 27 is
    /// the end of the input. The lexer runtime in stubs/ matches these patterns itself instead of
    /// running generated state tables, so Transitions and Actions hold no data.
    /// </summary>
    public static class LexerTables
    {
        public static readonly UInt16[][] Transitions = new UInt16[0][];
        public static readonly UInt16[] Actions = new UInt16[0];

        public static readonly UnicodeTables Tables = new UnicodeTables(new[]
        {
            @"[ \t]+",
            @"\r\n|\n|\r",
            @"[0-9]+",
            @"[0-9]+\.[0-9]+",
            @"(?i:true|false)",
            @"""(?:[^\\""]|\\[\s\S])*""|'(?:[^\\']|\\[\s\S])*'|“(?:[^\\”]|\\[\s\S])*”|‘(?:[^\\’]|\\[\s\S])*’",
            @"(?i:targetitem)\.[A-Za-z_][A-Za-z0-9_]*",
            @"(?i:item)\.[A-Za-z_][A-Za-z0-9_]*",
            @"[A-Za-z_][A-Za-z0-9_]*",
            @"\+", @"-", @"\*", @"/", @"%", @"==", @"!=", @"<=", @"<", @">=", @">", @"&&", @"\|\|", @"!", @"\(", @"\)", @"\.", @","
        }, 27);
    }
}
