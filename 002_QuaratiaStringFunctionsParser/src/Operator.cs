/*
 * Defines the operator singletons used by MyParser and the operation STOs. Each operator supplies
 * its symbol through ToString, and binary operators also supply the result type of an operation.
 * Binary operators share one typing rule driven by the Numeric flag: comparison and logical
 * operators report Boolean, arithmetic ones Int or Float, and addition always reports Unknown.
 * Unary operators keep the operand's type. Constructors are internal, so code outside this
 * assembly can only use the static fields.
 */
namespace Quaratia.StringFunctionsParser
{
    /// <summary>
    /// Every operator must supply its symbol, which becomes both the STO name and part of the STO
    /// text.
    /// </summary>
    public abstract class Operator{ public abstract string ToString(); }

    #region BinaryOperator

    public abstract class BinaryOperator : Operator
    {
        /// <summary>
        /// One shared instance per binary operator kind.
        /// </summary>
        public static readonly AdditionOperator ADDITION = new AdditionOperator();
        public static readonly SubtractionOperator SUBTRACTION = new SubtractionOperator();
        public static readonly MultiplicationOperator MULTIPLICATION = new MultiplicationOperator();
        public static readonly DivisionOperator DIVISION = new DivisionOperator();
        public static readonly ModulusOperator MODULUS = new ModulusOperator();
        public static readonly EqualOperator EQUAL = new EqualOperator();
        public static readonly NotEqualOperator NOT_EQUAL = new NotEqualOperator();
        public static readonly LessThanOperator LESS_THAN = new LessThanOperator();
        public static readonly LessThanEqualOperator LESS_THAN_EQUAL = new LessThanEqualOperator();
        public static readonly GreaterThanOperator GREATER_THAN = new GreaterThanOperator();
        public static readonly GreaterThanEqualOperator GREATER_THAN_EQUAL = new GreaterThanEqualOperator();
        public static readonly AndOperator AND = new AndOperator();
        public static readonly OrOperator OR = new OrOperator();

        /// <summary>
        /// True for arithmetic operators; the comparison and logical subclasses override it to
        /// false.
        /// </summary>
        protected virtual bool Numeric { get { return true; } }

        /// <summary>
        /// Non-numeric operators give Boolean; otherwise the result is Float if either side is
        /// Float, else Int. So Unknown - Int yields Int, and Int * Float yields Float.
        /// </summary>
        public virtual Type GetType(STO left, STO right)
        {
            if (!Numeric) return Type.Boolean;
            if (left.Type != Type.Float && right.Type != Type.Float) return Type.Int;
            return Type.Float;
        }
    }

    public class AdditionOperator : BinaryOperator
    {
        internal AdditionOperator() { }

        /// <summary>
        /// Replaces the shared rule, so every sum is typed Unknown whatever its operands; e.g. Int
        /// + Int is Unknown, not Int.
        /// </summary>
        public override Type GetType(STO left, STO right)
        {
            return Type.Unknown;
        }

        public override string ToString() { return "+"; }
    }

    public class SubtractionOperator : BinaryOperator
    {
        internal SubtractionOperator() { }

        public override string ToString() { return "-"; }
    }

    public class MultiplicationOperator : BinaryOperator
    {
        internal MultiplicationOperator() { }

        public override string ToString() { return "*"; }
    }

    public class DivisionOperator : BinaryOperator
    {
        internal DivisionOperator() { }

        public override string ToString() { return "/"; }
    }

    public class ModulusOperator : BinaryOperator
    {
        internal ModulusOperator() { }

        public override string ToString() { return "%"; }
    }

    public class EqualOperator : BinaryOperator
    {
        internal EqualOperator() { }

        /// <summary>
        /// Makes == Boolean-typed; the other comparison classes, &amp;&amp; and || repeat this
        /// override.
        /// </summary>
        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return "=="; }
    }

    public class NotEqualOperator : BinaryOperator
    {
        internal NotEqualOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return "!="; }
    }

    public class LessThanOperator : BinaryOperator
    {
        internal LessThanOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return "<"; }
    }

    public class LessThanEqualOperator : BinaryOperator
    {
        internal LessThanEqualOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return "<="; }
    }

    public class GreaterThanOperator : BinaryOperator
    {
        internal GreaterThanOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return ">"; }
    }

    public class GreaterThanEqualOperator : BinaryOperator
    {
        internal GreaterThanEqualOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return ">="; }
    }

    public class AndOperator : BinaryOperator
    {
        internal AndOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return "&&"; }
    }

    public class OrOperator : BinaryOperator
    {
        internal OrOperator() { }

        protected override bool Numeric
        {
            get { return false; }
        }

        public override string ToString() { return "||"; }
    }

    #endregion

    #region UnaryOperator

    public abstract class UnaryOperator : Operator
    {
        /// <summary>
        /// One shared instance per unary operator kind.
        /// </summary>
        public static readonly PositiveOperator POSITIVE = new PositiveOperator();
        public static readonly NegativeOperator NEGATIVE = new NegativeOperator();
        public static readonly NotOperator NOT = new NotOperator();

        /// <summary>
        /// The result keeps the operand's type for every unary operator, including NOT, so !x on an
        /// Int is typed Int.
        /// </summary>
        public Type GetType(STO sto)
        {
            return sto.Type;
        }
    }

    public class PositiveOperator : UnaryOperator
    {
        internal PositiveOperator() { }

        public override string ToString() { return "+"; }
    }

    public class NegativeOperator : UnaryOperator
    {
        internal NegativeOperator() { }

        public override string ToString() { return "-"; }
    }

    public class NotOperator : UnaryOperator
    {
        internal NotOperator() { }

        public override string ToString() { return "!"; }
    }

    #endregion
}
