/*
 * Turns the tokens the lexer yields into a Tokens.expr tree by recursive descent. tables() gives
 * the runtime one start function, which builds a Reader around the runtime's token-pulling
 * callback. The Reader pulls its first token when it is constructed and keeps one token of
 * lookahead in _Current. Each precedence method gets its operands from the next tighter one, from
 * Or down through Prefix and Postfix to Primary, and Start then requires EOF after the whole
 * expression. Any token out of place throws an Exception naming the tag that was found.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Text.Lexing;
using Microsoft.FSharp.Text.Parsing;

namespace Markup
{
    /// <summary>
    /// The parser of marker expressions. Grammar, loosest first: || &lt; &amp;&amp; &lt; == != &lt;
    /// &lt; &lt;= &gt; &gt;= &lt; + - &lt; * / % &lt; prefix + - ! &lt; postfix ". name" and
    /// ". name(args)" &lt; a literal, a name or "( expr )". Binary operators are left-associative.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// A tagged token. Tag picks the case, and Item holds the value for INT, FLOAT, BOOLEAN,
        /// STRING, TARGET_ITEM, ITEM and ID. Each other tag has one shared instance whose Item is
        /// null.
        /// </summary>
        public class token
        {
            public enum Tags { INT, FLOAT, BOOLEAN, STRING, TARGET_ITEM, ITEM, ID, PLUS, MINUS, TIMES, DIVIDE, MODULO, EQ, NEQ, LTE, LT, GTE, GT, AND, OR, NOT, LPAREN, RPAREN, DOT, COMMA, EOF }

            private token(Tags tag, object item = null)
            {
                Tag = tag;
                Item = item;
            }

            public Tags Tag { get; }
            public object Item { get; }

            public static token NewINT(int item) => new(Tags.INT, item);
            public static token NewFLOAT(double item) => new(Tags.FLOAT, item);
            public static token NewBOOLEAN(bool item) => new(Tags.BOOLEAN, item);
            public static token NewSTRING(string item) => new(Tags.STRING, item);
            public static token NewTARGET_ITEM(string item) => new(Tags.TARGET_ITEM, item);
            public static token NewITEM(string item) => new(Tags.ITEM, item);
            public static token NewID(string item) => new(Tags.ID, item);

            public static readonly token PLUS = new(Tags.PLUS);
            public static readonly token MINUS = new(Tags.MINUS);
            public static readonly token TIMES = new(Tags.TIMES);
            public static readonly token DIVIDE = new(Tags.DIVIDE);
            public static readonly token MODULO = new(Tags.MODULO);
            public static readonly token EQ = new(Tags.EQ);
            public static readonly token NEQ = new(Tags.NEQ);
            public static readonly token LTE = new(Tags.LTE);
            public static readonly token LT = new(Tags.LT);
            public static readonly token GTE = new(Tags.GTE);
            public static readonly token GT = new(Tags.GT);
            public static readonly token AND = new(Tags.AND);
            public static readonly token OR = new(Tags.OR);
            public static readonly token NOT = new(Tags.NOT);
            public static readonly token LPAREN = new(Tags.LPAREN);
            public static readonly token RPAREN = new(Tags.RPAREN);
            public static readonly token DOT = new(Tags.DOT);
            public static readonly token COMMA = new(Tags.COMMA);
            public static readonly token EOF = new(Tags.EOF);
        }

        /// <summary>
        /// Start state 0 parses "expr EOF" into a Tokens.expr.
        /// </summary>
        public static Tables<token> tables()
        {
            // This is the only entry in the start array, so it is index 0, and startState 0 runs
            // it.
            return new Tables<token>(next => new Reader(next).Start());
        }

        /// <summary>
        /// Recursive descent, one method per precedence level. A token that fits nowhere throws.
        /// </summary>
        private class Reader(Func<(token Token, Position End)> next)
        {
            /// <summary>
            /// The token not yet consumed, paired with the position just past it.
            /// </summary>
            private (token Token, Position End) _Current = next();

            private token.Tags Peek => _Current.Token.Tag;

            private (token Token, Position End) Take()
            {
                var taken = _Current;
                // The next token is pulled before the taken one is returned, so Peek always shows
                // the token after it.
                _Current = next();
                return taken;
            }

            private (token Token, Position End) Expect(token.Tags tag)
            {
                if (Peek != tag)
                    throw new Exception($"parse error: {tag} expected, {Peek} found");
                // EOF is returned without Take, so no token is pulled once the end of the input is
                // reached.
                return tag == token.Tags.EOF ? _Current : Take();
            }

            public Tokens.expr Start()
            {
                var expr = Or();
                Expect(token.Tags.EOF);
                return expr;
            }

            /// <summary>
            /// Folds one precedence level to the left. For 1 - 2 - 3, left becomes Minus(1, 2) on
            /// the first turn and Minus(Minus(1, 2), 3) on the second. When no operator matches
            /// Peek, Array.Find returns the default tuple, and its null Make ends the loop.
            /// </summary>
            private Tokens.expr LeftAssociative(Func<Tokens.expr> operand, params (token.Tags Tag, Func<Tokens.expr, Tokens.expr, Tokens.expr> Make)[] operators)
            {
                var left = operand();
                while (true)
                {
                    var op = Array.Find(operators, o => o.Tag == Peek);
                    if (op.Make == null)
                        return left;
                    Take();
                    left = op.Make(left, operand());
                }
            }

            private Tokens.expr Or() => LeftAssociative(And,
                (token.Tags.OR, (l, r) => new Tokens.expr.Or(l, r)));

            private Tokens.expr And() => LeftAssociative(Equality,
                (token.Tags.AND, (l, r) => new Tokens.expr.And(l, r)));

            private Tokens.expr Equality() => LeftAssociative(Comparison,
                (token.Tags.EQ, (l, r) => new Tokens.expr.Equal(l, r)),
                (token.Tags.NEQ, (l, r) => new Tokens.expr.NotEqual(l, r)));

            private Tokens.expr Comparison() => LeftAssociative(Sum,
                (token.Tags.LT, (l, r) => new Tokens.expr.LessThan(l, r)),
                (token.Tags.LTE, (l, r) => new Tokens.expr.LessThanEqual(l, r)),
                (token.Tags.GT, (l, r) => new Tokens.expr.GreaterThan(l, r)),
                (token.Tags.GTE, (l, r) => new Tokens.expr.GreaterThanEqual(l, r)));

            private Tokens.expr Sum() => LeftAssociative(Product,
                (token.Tags.PLUS, (l, r) => new Tokens.expr.Plus(l, r)),
                (token.Tags.MINUS, (l, r) => new Tokens.expr.Minus(l, r)));

            private Tokens.expr Product() => LeftAssociative(Prefix,
                (token.Tags.TIMES, (l, r) => new Tokens.expr.Times(l, r)),
                (token.Tags.DIVIDE, (l, r) => new Tokens.expr.Divide(l, r)),
                (token.Tags.MODULO, (l, r) => new Tokens.expr.Modulo(l, r)));

            private Tokens.expr Prefix()
            {
                switch (Peek)
                {
                    case token.Tags.PLUS:
                        Take();
                        // Prefix calls itself, so prefixes stack: - ! x gives Negative(Not(x)).
                        // Because Product takes its operands from Prefix, -a * b parses as
                        // Times(Negative(a), b).
                        return new Tokens.expr.Positive(Prefix());
                    case token.Tags.MINUS:
                        Take();
                        return new Tokens.expr.Negative(Prefix());
                    case token.Tags.NOT:
                        Take();
                        return new Tokens.expr.Not(Prefix());
                    default:
                        return Postfix();
                }
            }

            private Tokens.expr Postfix()
            {
                var expr = Primary();
                while (Peek == token.Tags.DOT)
                {
                    Take();
                    // After a dot only an ID is accepted. A lexeme such as item.x never reaches
                    // this point, because LexerTables matches the whole of it as one ITEM token,
                    // the longest match.
                    var name = (string)Expect(token.Tags.ID).Token.Item;
                    // Without a following '(' the name is a property access. The loop then
                    // continues, so a.b.c gives PropCall(PropCall(a, b), c).
                    if (Peek != token.Tags.LPAREN)
                    {
                        expr = new Tokens.expr.PropCall(expr, name);
                        continue;
                    }

                    Take();
                    var args = new List<Tokens.expr>();
                    // Each argument is a full expression parsed from Or. An empty () gives an
                    // empty list. A trailing comma leaves RPAREN for Primary, which throws.
                    if (Peek != token.Tags.RPAREN)
                    {
                        args.Add(Or());
                        while (Peek == token.Tags.COMMA)
                        {
                            Take();
                            args.Add(Or());
                        }
                    }
                    Expect(token.Tags.RPAREN);
                    expr = new Tokens.expr.FuncCall(expr, name, ListModule.OfSeq(args));
                }
                return expr;
            }

            private Tokens.expr Primary()
            {
                // Primary consumes one token even when it rejects it. end is the position just
                // past that token and is stored only in name nodes.
                var (taken, end) = Take();
                switch (taken.Tag)
                {
                    case token.Tags.INT: return new Tokens.expr.Int((int)taken.Item);
                    case token.Tags.FLOAT: return new Tokens.expr.Float((double)taken.Item);
                    case token.Tags.BOOLEAN: return new Tokens.expr.Boolean((bool)taken.Item);
                    case token.Tags.STRING: return new Tokens.expr.String((string)taken.Item);
                    case token.Tags.ID: return new Tokens.expr.Val((string)taken.Item, end);
                    case token.Tags.ITEM: return new Tokens.expr.Item((string)taken.Item, end);
                    case token.Tags.TARGET_ITEM: return new Tokens.expr.TargetItem((string)taken.Item, end);
                    case token.Tags.LPAREN:
                        var expr = Or();
                        Expect(token.Tags.RPAREN);
                        // Parentheses stay in the tree as a Paren node instead of being dropped.
                        return new Tokens.expr.Paren(expr);
                    default:
                        throw new Exception($"parse error: {taken.Tag} not expected");
                }
            }
        }
    }
}
