/*
 * Defines the STO node kinds built while parsing, each carrying a Name, a Type and a Value that
 * holds the expression text the node produces. ToString emits that text, wrapping Value in
 * GetNum(...) when a consumer has set DesiredType to a numeric type but the node's own type isn't
 * numeric. Literals format their values culture-independently, composite nodes keep references to
 * their children, and ErrorSTO carries its message in Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaratia.Linq.Collections;
using Quaratia.Utils;

namespace Quaratia.StringFunctionsParser
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Only Int and Float count as numeric; Unknown, String and every other type don't.
		/// </summary>
		public static bool IsNumeric(this Type type)
		{
			return type == Type.Int || type == Type.Float;
		}
	}

	public abstract class STO
    {
        protected STO(string name, Type type, string value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; }
        public Type Type { get; }
        /// <summary>
        /// MyParser.PropCall and FuncCall set this on a callee to the receiver type the property or
        /// function requires.
        /// </summary>
        public Type DesiredType { get; set; }
        public string Value { get; }
        public int Location { get; set; }

        public override string ToString()
        {
            // Example: a VarSTO price typed Unknown with DesiredType Float prints GetNum(price);
            // with DesiredType String it prints price.
            if (DesiredType.IsNumeric() && !Type.IsNumeric()) return "GetNum(" + Value + ")";
            return Value;
        }
    }

    public class LiteralSTO : STO
    {
        public LiteralSTO(Type type, object value) : base("Literal", type, ExtractValue(value))
        {
            LiteralValue = value;
        }

        /// <summary>
        /// Doubles use the invariant culture (1.5, never 1,5), and booleans are lowercase. Strings
        /// become quoted JavaScript literals with quotes, backslashes and control characters
        /// escaped. Other values use their own ToString.
        /// </summary>
        private static string ExtractValue(object value)
        {
            if (value is double) return ((double) value).ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (value is bool) return (bool) value ? "true" : "false";
            if (value is string) return System.Web.HttpUtility.JavaScriptStringEncode((string) value, true);
            return value.ToString();
        }

        public object LiteralValue { get; }

        /// <summary>
        /// The typed getters cast LiteralValue directly and throw InvalidCastException on a
        /// mismatch, so check IsNumeric or IsBoolean first.
        /// </summary>
        public double LiteralValueNumeric
        {
            get { return (double) LiteralValue; }
        }

        public bool LiteralValueBool
        {
            get { return (bool) LiteralValue; }
        }

        public string LiteralValueString
        {
            get { return LiteralValue.ToString(); }
        }

        public bool IsNumeric
        {
            get { return (LiteralValue is double); }
        }

        public bool IsBoolean
        {
            get { return (LiteralValue is bool); }
        }
    }

    public class VarSTO : STO
    {
        public VarSTO(string name, Type type, string value) : base(name, type, value) { }
    }

    public class ItemSTO : STO
    {
        /// <summary>
        /// Value is the full name as written, e.g. item.price, and the type is always Unknown.
        /// </summary>
        public ItemSTO(string name, string baseName, bool isTarget) : base(name, Type.Unknown, name)
        {
            IsTarget = isTarget;
            BaseName = baseName;
        }

        public bool IsTarget { get; }
        public string BaseName { get; }
    }

    public class ParenSTO : STO
    {
        /// <summary>
        /// The inner text is read through expr.ToString at construction, so any DesiredType on expr
        /// must be set before wrapping.
        /// </summary>
        public ParenSTO(STO expr) : this("paren", expr.Type, "(" + expr + ")")
        {
            InnerSTO = expr;
        }

        private ParenSTO(string name, Type type, string value) : base(name, type, value) { }

        public STO InnerSTO { get; }
    }

    public class FuncSTO : STO
    {
        /// <summary>
        /// The type of receiver the function or property needs; Unknown when none is given.
        /// </summary>
        public Type RequiredType { get; }

        public FuncSTO(string name, Type type, string value, Type neededType = Type.Unknown) : base(name, type, value)
        {
            RequiredType = neededType;
        }
    }

    public class FCallSTO : STO
    {
        public FCallSTO(string name, Type type, string value, STO thisSto, FuncSTO func, IEnumerable<STO> args) : base(name, type, value)
        {
            ThisSTO = thisSto;
            Func = func;
            Args = args;
        }

        public STO ThisSTO { get; }
        public FuncSTO Func { get; }

        private IEnumerable<STO> _Args;
        public IEnumerable<STO> Args
        {
            get
            {
                return _Args;
            }
            // Copies the argument sequence into a list, so later enumeration sees a fixed
            // snapshot.
            private set
            {
                _Args = value.ToList();
            }
        }
    }

    public class PropCallSTO : STO
    {
        public PropCallSTO(string name, Type type, string value, STO thisSTO, FuncSTO prop) : base(name, type, value)
        {
            ThisSTO = thisSTO;
            Prop = prop;
        }

        public STO ThisSTO { get; }
        public FuncSTO Prop { get; }
    }

    public class BinaryOperationSTO : STO
    {
        /// <summary>
        /// The node's type is computed once here from the operator and both operand types.
        /// </summary>
        public BinaryOperationSTO(string name, string value, BinaryOperator op, STO leftSTO, STO rightSTO) : base(name, op.GetType(leftSTO, rightSTO), value)
        {
            Op = op;
            LeftSTO = leftSTO;
            RightSTO = rightSTO;
        }

        public BinaryOperator Op { get; }
        public STO LeftSTO { get; }
        public STO RightSTO { get; }
    }

    public class UnaryOperationSTO : STO
    {
        public UnaryOperationSTO(string name, string value, UnaryOperator op, STO input) : base(name, op.GetType(input), value)
        {
            Op = op;
            InputSTO = input;
        }

        public UnaryOperator Op { get; }
        public STO InputSTO { get; }
    }

    public class ErrorSTO : STO
    {
        /// <summary>
        /// Logs the exception to the console and returns a generic error node named overall.
        /// </summary>
        public static STO GetOverallErrorSTO(Exception e)
        {
            Console.WriteLine("An error occurred while parsing: {0}", e);
            return new ErrorSTO("overall", Type.Error, "There was an error while parsing");
        }

        public ErrorSTO(string name, Type type, string value) : base(name, type, value) { }
    }
}
