/*
 * Converts characters into Parser tokens by running fslex transition tables taken from
 * LexerTables. _fslex_token loops on the action number the table interpreter returns. Actions 0
 * and 1 consume input without producing a token, and actions 2 to 8 build tokens that carry the
 * lexeme text or its parsed value. Higher actions map to fixed operator, punctuation and end
 * tokens. token starts in state 0, which is also how eval drives the lexer.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Text.Lexing;
using Markup;

public static class Lexer{
    public static UInt16[][] trans
    {
        get
        {
            return LexerTables.Transitions;
        }
    }

    public static UInt16[] actions
    {
        get
        {
            return LexerTables.Actions;
        }
    }

    public static UnicodeTables _fslex_tables
    {
        get
        {
            return LexerTables.Tables;
        }
    }

    public static T _fslex_dummy<T>()
    {
        while (true)
        {
        }
    }

    public static Parser.token token(LexBuffer<char> lexbuf)
    {
        return _fslex_token(0, lexbuf);
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static Parser.token _fslex_token(int _fslex_state, LexBuffer<char> lexbuf)
    {
        while (true)
        {
                // Interpret advances lexbuf over the next lexeme the tables accept from the given
                // state and returns its action number.
                switch (_fslex_tables.Interpret(_fslex_state, lexbuf))
                {
                    case 0: 
                    case 1: 
                        // These actions produce no token, so the loop resets to state 0 and scans
                        // the next lexeme.
                        _fslex_state = 0;
                        continue;
                    case 2: 
                        // The invariant culture keeps number parsing independent of the machine
                        // locale. An integer literal too large for int throws OverflowException,
                        // which eval turns into an ErrorSTO.
                        return Parser.token.NewINT(int.Parse(LexBuffer<string>.LexemeString(lexbuf), System.Globalization.CultureInfo.InvariantCulture));
                    case 3: 
                        return Parser.token.NewFLOAT(double.Parse(LexBuffer<string>.LexemeString(lexbuf), System.Globalization.CultureInfo.InvariantCulture));
                    case 4: 
                        // bool.Parse ignores case and throws on any other text.
                        return Parser.token.NewBOOLEAN(bool.Parse(LexBuffer<string>.LexemeString(lexbuf)));
                    case 5: 
                        return Parser.token.NewSTRING(LexBuffer<string>.LexemeString(lexbuf));
                    case 6: 
                        return Parser.token.NewTARGET_ITEM(LexBuffer<string>.LexemeString(lexbuf));
                    case 7: 
                        return Parser.token.NewITEM(LexBuffer<string>.LexemeString(lexbuf));
                    case 8: 
                        return Parser.token.NewID(LexBuffer<string>.LexemeString(lexbuf));
                    case 9: 
                        return Parser.token.PLUS;
                    case 10: 
                        return Parser.token.MINUS;
                    case 11: 
                        return Parser.token.TIMES;
                    case 12: 
                        return Parser.token.DIVIDE;
                    case 13: 
                        return Parser.token.MODULO;
                    case 14: 
                        return Parser.token.EQ;
                    case 15: 
                        return Parser.token.NEQ;
                    case 16: 
                        return Parser.token.LTE;
                    case 17: 
                        return Parser.token.LT;
                    case 18: 
                        return Parser.token.GTE;
                    case 19: 
                        return Parser.token.GT;
                    case 20: 
                        return Parser.token.AND;
                    case 21: 
                        return Parser.token.OR;
                    case 22: 
                        return Parser.token.NOT;
                    case 23: 
                        return Parser.token.LPAREN;
                    case 24: 
                        return Parser.token.RPAREN;
                    case 25: 
                        return Parser.token.DOT;
                    case 26: 
                        return Parser.token.COMMA;
                    case 27: 
                        return Parser.token.EOF;
                    default: 
                        // An action number outside 0 to 27 means the tables and this switch
                        // disagree, so lexing stops with an exception.
                        throw new System.Exception("token");
                }
        }
    }
}
