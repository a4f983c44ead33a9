/*
 * Resolves names for the expression parser. Variables are looked up through a stack of scopes,
 * while functions and properties come from fixed built-in tables shared by all instances. Scopes
 * are pushed with AddScope and popped with CloseScope, and a lookup walks them until one knows the
 * name, recording each found variable in an optional caller-supplied set. Function and property
 * entries pair a result type with the receiver type the call needs; MyParser turns that receiver
 * type into the callee's DesiredType, which decides whether the callee text gets a GetNum wrapper.
 * Each failed lookup returns an ErrorSTO.
 */
using System.Collections.Generic;
using Quaratia.Linq.Collections;
using Quaratia.Utils;
using Quaratia.Linq;

namespace Quaratia.StringFunctionsParser
{
    /// <summary>
    /// Instances hold the per-parse scope state; the function and property tables are static.
    /// </summary>
    internal class SymbolTable
    {
        /// <summary>
        /// Maps each built-in function name to a pair: First is the result type and Second the
        /// receiver type, as AccessFunc reads them.
        /// </summary>
        private static readonly Dictionary<string, AxPair<Type, Type>> FUNCS;

        static SymbolTable()
        {
            FUNCS = new Dictionary<string, AxPair<Type, Type>>();
            // Number formatting functions return String and need a Float receiver, so a callee
            // that isn't numeric gets wrapped in GetNum.
            FUNCS["toExponential"] = new AxPair<Type, Type>(Type.String, Type.Float);
            FUNCS["toFixed"] = new AxPair<Type, Type>(Type.String, Type.Float);
            FUNCS["toPrecision"] = new AxPair<Type, Type>(Type.String, Type.Float);
            // String functions need a String receiver; charCodeAt, indexOf and lastIndexOf return
            // Int.
            FUNCS["charAt"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["charCodeAt"] = new AxPair<Type, Type>(Type.Int, Type.String);
            FUNCS["concat"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["indexOf"] = new AxPair<Type, Type>(Type.Int, Type.String);
            FUNCS["lastIndexOf"] = new AxPair<Type, Type>(Type.Int, Type.String);
            FUNCS["slice"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["split"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["substr"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["substring"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["replace"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["toLowerCase"] = new AxPair<Type, Type>(Type.String, Type.String);
            // toString needs no particular receiver type, so its callee is never wrapped.
            FUNCS["toString"] = new AxPair<Type, Type>(Type.String, Type.Unknown);
            FUNCS["toUpperCase"] = new AxPair<Type, Type>(Type.String, Type.String);
            FUNCS["trim"] = new AxPair<Type, Type>(Type.String, Type.String);
            // Date getters need a Date receiver; getDayOfWeek and getMonthName return String, and
            // the rest return Int.
            FUNCS["getDate"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getDay"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getDayOfWeek"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["getFullYear"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getHours"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getMilliseconds"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getMinutes"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getMonth"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getMonthName"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["getSeconds"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getTime"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getTimezoneOffset"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCDate"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCDay"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCFullYear"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCHours"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCMilliseconds"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCMinutes"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCMonth"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            FUNCS["getUTCSeconds"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            // parse and UTC require the Class receiver type and return Int.
            FUNCS["parse"] = new AxPair<Type, Type>(Type.Int, Type.Class);
            // These conversions all return String and need a Date receiver.
            FUNCS["toDateString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toISOString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toJSON"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toLocaleDateString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toLocaleTimeString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toLocaleString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toTimeString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["toUTCString"] = new AxPair<Type, Type>(Type.String, Type.Date);
            FUNCS["UTC"] = new AxPair<Type, Type>(Type.Int, Type.Class);
            FUNCS["valueOf"] = new AxPair<Type, Type>(Type.Int, Type.Date);
            // The add functions return Date, so their result can serve as the receiver of another
            // Date function.
            FUNCS["addYears"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            FUNCS["addMonths"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            FUNCS["addDays"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            FUNCS["addHours"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            FUNCS["addMinutes"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            FUNCS["addSeconds"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            FUNCS["addMilliseconds"] = new AxPair<Type, Type>(Type.Date, Type.Date);
            // Math functions return Float and require the Class receiver type.
            FUNCS["abs"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["acos"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["asin"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["atan"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["atan2"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["ceil"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["cos"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["exp"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["floor"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["log"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["max"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["min"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["pow"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["random"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["sin"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["sqrt"] = new AxPair<Type, Type>(Type.Float, Type.Class);
            FUNCS["tan"] = new AxPair<Type, Type>(Type.Float, Type.Class);
        }

        public SymbolTable()
        {
            // The last entry of the list is the most recently opened scope.
            _ScopeStack = new List<IScope>();
        }

        public void AddScope(IScope scope)
        {
            _ScopeStack.Add(scope);
        }

        public void CloseScope()
        {
            // Removes the most recently added scope; with no scope open, RemoveAt(-1) throws
            // ArgumentOutOfRangeException.
            _ScopeStack.RemoveAt(_ScopeStack.Count - 1);
        }

        private readonly List<IScope> _ScopeStack;
        /// <summary>
        /// Optional; while it is null, found variables are not recorded.
        /// </summary>
        private AxSet<IVariable> _VariableSet;

        public STO Access(string varName)
        {
            // The first scope in ReverseEnumerable order that returns a variable decides the
            // result; null scopes are skipped.
            foreach(var scope in _ScopeStack.ReverseEnumerable())
            {
                if(scope != null)
                {
                    IVariable var;
                    if ((var = scope.GetVarByName(varName)) != null)
                    {
                        // The variable is recorded even when it reports an error.
                        AddVariableToSet(var);

                        // An erroring variable yields an ErrorSTO with an empty message and ends
                        // the search.
                        if(var.HasError())
                            return new ErrorSTO(varName, Type.Error, "");

                        // The type is left Unknown, so a numeric receiver requirement produces
                        // GetNum(name) in the output.
                        return new VarSTO(varName, Type.Unknown, varName);
                    }
                }
            }
            // Reached when no scope knows the name, including when no scope is open.
            return new ErrorSTO(varName, Type.Error, "Variable not found in the current scope.");
        }

        private void AddVariableToSet(IVariable variable)
        {
            _VariableSet?.Add(variable);
        }

        public void SetVariableSet(AxSet<IVariable> set)
        {
            _VariableSet = set;
        }

        /// <summary>
        /// Matches case-insensitively by scanning FUNCS. For example, TOFIXED finds toFixed and
        /// returns a FuncSTO named toFixed, typed String and needing Float, so the output uses the
        /// table's casing. An unknown name gives an ErrorSTO named with the lowercased input.
        /// </summary>
        public static STO AccessFunc(string funcName)
        {
            funcName = funcName.ToLower();
            foreach(var func in FUNCS.Where(func => funcName == func.Key.ToLower()))
            {
                return new FuncSTO(func.Key, func.Value.First, func.Key, func.Value.Second);
            }
            return new ErrorSTO(funcName, Type.Error, "unknown function");
        }

        /// <summary>
        /// Names are matched after lowercasing, and the FuncSTO name and value use that lowercase
        /// form, so .Width is written out as .width.
        /// </summary>
        public static STO AccessProp(string propName)
        {
            propName = propName.ToLower();

            switch(propName)
            {
                // [DataReferenceMap] properties
                case "length": return new FuncSTO(propName, Type.Int, propName, Type.String);
                // url and img return String and need an ItemProp receiver.
                case "url": return new FuncSTO(propName, Type.String, propName, Type.ItemProp);
                case "img": return new FuncSTO(propName, Type.String, propName, Type.ItemProp);

                // [RepeaterItemMap] properties
                case "index": return new FuncSTO(propName, Type.Int, propName, Type.Item);
                // The item flags return Boolean and need an Item receiver.
                case "isfirst": return new FuncSTO(propName, Type.Boolean, propName, Type.Item);
                case "islast": return new FuncSTO(propName, Type.Boolean, propName, Type.Item);
                case "iseven": return new FuncSTO(propName, Type.Boolean, propName, Type.Item);
                case "isodd": return new FuncSTO(propName, Type.Boolean, propName, Type.Item);
                case "ismarked": return new FuncSTO(propName, Type.Boolean, propName, Type.Item);
                case "isvisible": return new FuncSTO(propName, Type.Boolean, propName, Type.Item);

                // [Repeater State] properties
                case "repeater": return new FuncSTO(propName, Type.Widget, propName);

                // [Widget] properties
                case "x": return new FuncSTO(propName, Type.Int, propName);
                // Properties created without a receiver type default to Unknown, so their callee
                // is never wrapped in GetNum. label, name, text and the positional properties
                // after them need a Widget receiver.
                case "y": return new FuncSTO(propName, Type.Int, propName);
                case "width": return new FuncSTO(propName, Type.Int, propName);
                case "height": return new FuncSTO(propName, Type.Int, propName);
                case "scrollx": return new FuncSTO(propName, Type.Int, propName);
                case "scrolly": return new FuncSTO(propName, Type.Int, propName);
                case "label": return new FuncSTO(propName, Type.String, propName, Type.Widget);
                case "name": return new FuncSTO(propName, Type.String, propName, Type.Widget);
                case "text": return new FuncSTO(propName, Type.String, propName, Type.Widget);
                case "left": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "top": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "right": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "bottom": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "leftfixed": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "topfixed": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "rightfixed": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "bottomfixed": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                // opacity and rotation are the only Float-typed properties.
                case "opacity": return new FuncSTO(propName, Type.Float, propName, Type.Widget);
                case "rotation": return new FuncSTO(propName, Type.Float, propName, Type.Widget);
                case "visibleitemcount": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "itemcount": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "datacount": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "pagecount": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
                case "pageindex": return new FuncSTO(propName, Type.Int, propName, Type.Widget);
            }
            // Any other name gives an ErrorSTO carrying the lowercased name.
            return new ErrorSTO(propName, Type.Error, "unknown property");
        }
    }
}
