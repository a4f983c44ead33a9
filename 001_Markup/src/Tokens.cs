/*
 * Defines the tree that the parser builds: an abstract expr with one nested subclass per grammar
 * case. Three abstract bases group the cases by shape. Named holds a name and a position,
 * Single<T> holds one value or child, and Binary holds two children. PropCall and FuncCall cover
 * member access and calls. The Is properties test the runtime class, so a caller can check a
 * node's case before casting it to read its Item fields.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Text.Lexing;

namespace Markup
{
    public static class Tokens
    {
        /// <summary>
        /// The parsed expression tree: one nested class per case. Only Val, Item and TargetItem
        /// carry a Position, the offset just past their token.
        /// </summary>
        public abstract class expr
        {
            /// <summary>
            /// Each Is property is a plain type test. No case class derives from another, so a node
            /// answers true for exactly one of these properties.
            /// </summary>
            public bool IsVal => this is Val;
            public bool IsItem => this is Item;
            public bool IsTargetItem => this is TargetItem;
            public bool IsInt => this is Int;
            public bool IsFloat => this is Float;
            public bool IsBoolean => this is Boolean;
            public bool IsString => this is String;
            public bool IsParen => this is Paren;
            public bool IsPositive => this is Positive;
            public bool IsNegative => this is Negative;
            public bool IsNot => this is Not;
            public bool IsPlus => this is Plus;
            public bool IsMinus => this is Minus;
            public bool IsTimes => this is Times;
            public bool IsDivide => this is Divide;
            public bool IsModulo => this is Modulo;
            public bool IsEqual => this is Equal;
            public bool IsNotEqual => this is NotEqual;
            public bool IsLessThan => this is LessThan;
            public bool IsLessThanEqual => this is LessThanEqual;
            public bool IsGreaterThan => this is GreaterThan;
            public bool IsGreaterThanEqual => this is GreaterThanEqual;
            public bool IsAnd => this is And;
            public bool IsOr => this is Or;
            public bool IsFuncCall => this is FuncCall;
            public bool IsPropCall => this is PropCall;

            /// <summary>
            /// Item1 is the name text. Item2 is the position just past the token, the end that
            /// Parser.Primary passes in.
            /// </summary>
            public abstract class Named(string item1, Position item2) : expr
            {
                public string Item1 { get; } = item1;
                public Position Item2 { get; } = item2;
            }

            public class Val(string item1, Position item2) : Named(item1, item2);
            public class Item(string item1, Position item2) : Named(item1, item2);
            public class TargetItem(string item1, Position item2) : Named(item1, item2);

            /// <summary>
            /// A case that holds one value.
            /// </summary>
            public abstract class Single<T>(T item) : expr
            {
                /// <summary>
                /// new is needed because the nested case class expr.Item is inherited under the
                /// same name. Within the Single cases, Item means this property.
                /// </summary>
                public new T Item { get; } = item;
            }

            public class Int(int item) : Single<int>(item);
            public class Float(double item) : Single<double>(item);
            public class Boolean(bool item) : Single<bool>(item);
            public class String(string item) : Single<string>(item);
            /// <summary>
            /// Paren, Positive, Negative and Not each hold a child expr. The four cases above hold
            /// literal values.
            /// </summary>
            public class Paren(expr item) : Single<expr>(item);
            public class Positive(expr item) : Single<expr>(item);
            public class Negative(expr item) : Single<expr>(item);
            public class Not(expr item) : Single<expr>(item);

            /// <summary>
            /// Item1 is the left operand and Item2 the right, in the order LeftAssociative passes
            /// them. A chain such as 1 - 2 - 3 therefore nests on the left side.
            /// </summary>
            public abstract class Binary(expr item1, expr item2) : expr
            {
                public expr Item1 { get; } = item1;
                public expr Item2 { get; } = item2;
            }

            public class Plus(expr item1, expr item2) : Binary(item1, item2);
            public class Minus(expr item1, expr item2) : Binary(item1, item2);
            public class Times(expr item1, expr item2) : Binary(item1, item2);
            public class Divide(expr item1, expr item2) : Binary(item1, item2);
            public class Modulo(expr item1, expr item2) : Binary(item1, item2);
            public class Equal(expr item1, expr item2) : Binary(item1, item2);
            public class NotEqual(expr item1, expr item2) : Binary(item1, item2);
            public class LessThan(expr item1, expr item2) : Binary(item1, item2);
            public class LessThanEqual(expr item1, expr item2) : Binary(item1, item2);
            public class GreaterThan(expr item1, expr item2) : Binary(item1, item2);
            public class GreaterThanEqual(expr item1, expr item2) : Binary(item1, item2);
            public class And(expr item1, expr item2) : Binary(item1, item2);
            public class Or(expr item1, expr item2) : Binary(item1, item2);

            /// <summary>
            /// Item1 is the receiver and Item2 the property name: for a.b these are a and "b".
            /// </summary>
            public class PropCall(expr item1, string item2) : expr
            {
                public expr Item1 { get; } = item1;
                public string Item2 { get; } = item2;
            }

            /// <summary>
            /// Item3 holds the arguments in source order as an F# list. For a.f() it is empty.
            /// </summary>
            public class FuncCall(expr item1, string item2, FSharpList<expr> item3) : expr
            {
                public expr Item1 { get; } = item1;
                public string Item2 { get; } = item2;
                public FSharpList<expr> Item3 { get; } = item3;
            }
        }
    }
}
