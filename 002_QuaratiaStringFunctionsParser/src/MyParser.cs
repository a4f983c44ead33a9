/*
 * Builds STO nodes for a parser of string expressions. It turns identifiers, string literals, item
 * references, property and function calls, parentheses and operators into STOs whose Value holds
 * the rewritten expression text. All methods share one static SymbolTable for variable lookup and
 * an optional Refactorer that records where renamable variables occur. Variable lookups only
 * succeed against scopes opened through AddScope, CreateNewSymbolTable or TrapSymbolTable. Every
 * combining method returns the first ErrorSTO it meets among its inputs unchanged, so one error
 * travels up to the root of the expression.
 */
using System;
using System.Collections.Generic;
using Quaratia.Linq;
using Quaratia.Linq.Collections;
using Quaratia.Utils;

namespace Quaratia.StringFunctionsParser
{
    public static class MyParser
    {
        /// <summary>
        /// One table is shared by all calls; CreateNewSymbolTable replaces it, dropping every open
        /// scope and the variable set.
        /// </summary>
        private static SymbolTable _SymbolTable;
        /// <summary>
        /// Null until SetRefactorer is called. ID and Item skip location recording while it is
        /// null, but ClearRefactorerInstances and Refactor need it set.
        /// </summary>
        private static Refactorer _Refactorer;
        /// <summary>
        /// True while a TrapSymbolTable session is open, so a nested call gets null instead of
        /// resetting the table.
        /// </summary>
        private static bool _GuardTable;

        public static readonly List<string> ITEM_PROPS;

        static MyParser()
        {
            // Property names that Item treats as repeater-item properties. Matching is
            // case-insensitive through ITEM_PROPS_LOWER, and each name has a case in
            // SymbolTable.AccessProp, so the FuncSTO cast in Item holds.
            ITEM_PROPS = new List<string>(new [] { "index", "isFirst", "isLast", "isEven", "isOdd", "isMarked", "isVisible", "repeater" });
            _SymbolTable = new SymbolTable();
        }

        /// <summary>
        /// Starts a fresh table with globalScope as its outermost scope. It returns a Trapper whose
        /// action closes the innermost scope and clears the guard; while a session is open, further
        /// calls return null and change nothing.
        /// </summary>
        public static Trapper TrapSymbolTable(IScope globalScope = null)
        {
            if(_GuardTable) return null;
            _GuardTable = true;
            CreateNewSymbolTable(globalScope);
            return new Trapper(() => { CloseScope(); _GuardTable = false; });
        }

        public static void CreateNewSymbolTable(IScope globalScope = null)
        {
            _SymbolTable = new SymbolTable();
            if (globalScope != null)
                _SymbolTable.AddScope(globalScope);
        }

        public static void SetRefactorer(Refactorer refactorer)
        {
            _Refactorer = refactorer;
        }

        public static void ClearRefactorerInstances()
        {
            _Refactorer.ClearInstances();
        }

        public static void SetVariableSet(AxSet<IVariable> set)
        {
            _SymbolTable.SetVariableSet(set);
        }

        public static void AddScope(IScope scope)
        {
            _SymbolTable.AddScope(scope);
        }

        public static void CloseScope()
        {
            _SymbolTable.CloseScope();
        }

        /// <summary>
        /// Looks the name up through the open scopes; the result is a VarSTO whose Value is the
        /// name, or an ErrorSTO. loc is the offset just past the identifier, so "price" ending at
        /// 12 is recorded as starting at 7. The Refactorer keeps the STO only if that name is
        /// registered for renaming.
        /// </summary>
        public static STO ID(string id, int loc)
        {
            var varSTO = _SymbolTable.Access(id);
            if (_Refactorer != null)
            {
                varSTO.Location = loc - id.Length;
                _Refactorer.AddInstanceToRefactor(varSTO);
            }
            return varSTO;
        }

        /// <summary>
        /// The first and last characters (the quotes) are dropped and backslash escapes are
        /// resolved. LiteralSTO then re-encodes the text as a quoted JavaScript string when it
        /// forms its Value, e.g. 'It\'s' becomes It's.
        /// </summary>
        public static STO String(string str)
        {
            str = str.Substring(1, str.Length - 2);
            var valueString = "";
            var index = 0;
            while (true)
            {
                // Copies the text up to each backslash, then decodes the character after it; index
                // skips both.
                var i = str.IndexOf('\\', index);
                if (i == -1)
                {
                    valueString += str.Substring(index);
                    break;
                }
                valueString += str.Substring(index, i - index);
                index = i + 2;
                var escapeChar = str.Substring(i + 1, 1);
                // An escape not listed below adds nothing, so the backslash and its character are
                // both dropped.
                switch (escapeChar)
                {
                    case "\\":
                    case "/":
                    case "\"":
                    case "'":
                    case "“":
                    case "”":
                    case "‘":
                    case "’":
                        valueString += escapeChar;
                        break;
                    case "b":
                        valueString += "\b";
                        break;
                    case "f":
                        valueString += "\f";
                        break;
                    case "n":
                        valueString += "\n";
                        break;
                    case "r":
                        valueString += "\r";
                        break;
                    case "t":
                        valueString += "\t";
                        break;
                    case "u":
                        var codePoint = int.Parse(str.Substring(i + 2, 4), System.Globalization.NumberStyles.HexNumber);
                        valueString += char.ConvertFromUtf32(codePoint);
                        index = i + 6;
                        break;
                }
            }
            return new LiteralSTO(Type.String, valueString);
        }

        public static IEnumerable<string> ITEM_PROPS_LOWER
        {
            get { return ITEM_PROPS.Select(item => item.ToLower()); }
        }

        /// <summary>
        /// Handles item.X, or targetitem.X when isTarget is set. The prefix is cut by its length,
        /// so id must begin with it. A repeater-item property such as Item.IsFirst becomes a
        /// Boolean PropCallSTO on the item variable with Value item.isfirst. Any other name is
        /// recorded for refactoring like ID and returned as an Unknown-typed ItemSTO whose BaseName
        /// is the part after the prefix.
        /// </summary>
        public static STO Item(string id, int loc, bool isTarget)
        {
            var itemBase = "item";
            if(isTarget) itemBase = "target" + itemBase;

            var prefix = itemBase + ".";
            var propID = id.Substring(prefix.Length).ToLower();

            if (ITEM_PROPS_LOWER.Contains(propID))
            {
                var func = (FuncSTO)SymbolTable.AccessProp(propID);
                return new PropCallSTO("prop", func.Type, prefix + func.Name, _SymbolTable.Access(itemBase), func);
            }

            var varSTO = _SymbolTable.Access(id);
            if (_Refactorer != null)
            {
                varSTO.Location = loc - id.Length;
                _Refactorer.AddInstanceToRefactor(varSTO);
            }
            return new ItemSTO(id, id.Substring(prefix.Length), isTarget);
        }

        public static STO Paren(STO expr)
        {
            if (expr is ErrorSTO) return expr;

            return new ParenSTO(expr);
        }

        public static STO GetFunc(string id)
        {
            return SymbolTable.AccessFunc(id);
        }

        public static STO GetProp(string id)
        {
            return SymbolTable.AccessProp(id);
        }

        public static string Refactor(string expr)
        {
            return _Refactorer.Refactor(expr);
        }

        /// <summary>
        /// Setting callee.DesiredType before building the text lets callee.ToString wrap a
        /// non-numeric callee in GetNum(...) when the property needs a numeric receiver. A callee
        /// with a null Value yields a Null Reference Exception ErrorSTO.
        /// </summary>
        public static STO PropCall(STO callee, STO propSTO)
        {
            if (callee is ErrorSTO) return callee;
            if (propSTO is ErrorSTO) return propSTO;

            if (callee.Value == null) return new ErrorSTO(callee.Name, Type.Error, "Null Reference Exception");

            var prop = (FuncSTO)propSTO;
            callee.DesiredType = prop.RequiredType;
            return new PropCallSTO("prop", prop.Type, callee + "." + prop.Name, callee, prop);
        }

        /// <summary>
        /// Same checks as PropCall, plus the first erroring argument is returned. Example: price (a
        /// VarSTO typed Unknown) with toFixed and no arguments gets DesiredType Float, so the Value
        /// is GetNum(price).toFixed().
        /// </summary>
        public static STO FuncCall(STO callee, STO funcSTO, IEnumerable<STO> list)
        {
            if (callee is ErrorSTO) return callee;
            if (funcSTO is ErrorSTO) return funcSTO;
            var argError = list.FirstOrDefault(arg => arg is ErrorSTO);
            if (argError != null) return argError;

            if (callee.Value == null) return new ErrorSTO(callee.Name, Type.Error, "Null Reference Exception");

            var func = (FuncSTO)funcSTO;
            callee.DesiredType = func.RequiredType;
            return new FCallSTO("func", func.Type, callee + "." + func.Name + "(" + string.Join(", ", list) + ")", callee, func, list);
        }

        public static STO BinaryOperation(STO left, STO right, BinaryOperator op)
        {
            if (left is ErrorSTO) return left;
            if (right is ErrorSTO) return right;

            // The result type comes from op.GetType on both operands; Value joins the operand
            // texts around the symbol with single spaces.
            return new BinaryOperationSTO(op.ToString(), left + " " + op.ToString() + " " + right, op, left, right);
        }

        public static STO UnaryOperation(STO input, UnaryOperator op)
        {
            if(input is ErrorSTO) return input;

            // Value is the symbol placed directly before the operand text, e.g. -x, with no space.
            return new UnaryOperationSTO(op.ToString(), op.ToString() + input, op, input);
        }
    }
}
