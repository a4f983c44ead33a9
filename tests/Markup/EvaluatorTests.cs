/*
 * Tests the string-function parser on expressions written in [[...]] markers. Evaluator.generate
 * turns markers into pieces of a script string, Evaluator.eval builds a typed STO tree, and
 * Evaluator.refactor renames variables inside markers; MyParser supplies the function and property
 * catalogue and the symbol table. generate and refactor take the scope as an argument, whereas
 * Eval installs SCOPE through MyParser.TrapSymbolTable around each single evaluation. Variable and
 * Scope are minimal fakes of IVariable and IScope that answer name lookups from a dictionary.
 */
using Quaratia.Linq;
using Quaratia.Linq.Collections;
using Quaratia.StringFunctionsParser;

namespace Tests.Markup;

/// <summary>
/// The parser keeps its symbol table in static state, so every test of it lives in this class.
/// </summary>
public class EvaluatorTests
{
    /// <summary>
    /// Reports an error only when built with hasError set to true.
    /// </summary>
    private class Variable(bool hasError = false) : IVariable
    {
        public bool HasError() => hasError;
    }

    private class Scope : IScope
    {
        private readonly Dictionary<string, IVariable> _Variables = new();

        public Scope(params string[] names)
        {
            foreach (string name in names)
                _Variables[name] = new Variable();
        }

        /// <summary>
        /// Replaces any variable of the same name and returns the same scope, so calls can be
        /// chained.
        /// </summary>
        public Scope With(string name, IVariable variable)
        {
            _Variables[name] = variable;
            return this;
        }

        /// <summary>
        /// An unknown name gives null, which is how undefined variables reach the parser.
        /// </summary>
        public IVariable GetVarByName(string name) => _Variables.GetValueOrDefault(name);
    }

    /// <summary>
    /// Shared by all tests and never changed; the test needing a faulty variable builds its own
    /// Scope.
    /// </summary>
    private static readonly Scope SCOPE = new("name", "a", "b", "x", "d", "s");

    private static STO Eval(string expression)
    {
        // The trap stays active while eval runs and is disposed after it returns.
        using (MyParser.TrapSymbolTable(SCOPE))
            return Evaluator.eval(expression);
    }

    [Fact]
    public void GenerateSplicesEachMarkerIntoTheScriptString()
    {
        // Each marker becomes "' + (expression) + '", closing the surrounding quoted text, adding
        // the expression in parentheses and reopening it.
        Assert.Equal("Hello ' + (name) + '!", Evaluator.generate("Hello [[name]]!", SCOPE));
        Assert.Equal("' + (a + 1) + '", Evaluator.generate("[[a + 1]]", SCOPE));
        Assert.Equal("' + ((a + b) * 2) + '", Evaluator.generate("[[(a + b) * 2]]", SCOPE));
        Assert.Equal("' + (GetNum(x).toFixed(2)) + '", Evaluator.generate("[[x.toFixed(2)]]", SCOPE));
        Assert.Equal("' + (item.index) + '", Evaluator.generate("[[item.index]]", SCOPE));
        // Single-quoted strings come out double-quoted, the \n escape stays written as
        // backslash-n, and TRUE becomes true.
        Assert.Equal("' + (s == \"yes\") + '", Evaluator.generate("[[s == 'yes']]", SCOPE));
        Assert.Equal("' + (s.replace(\"a\\n\", \"b\")) + '", Evaluator.generate(@"[[s.replace(""a\n"", ""b"")]]", SCOPE));
        Assert.Equal("' + (a == true) + '", Evaluator.generate("[[a == TRUE]]", SCOPE));
    }

    [Fact]
    public void GenerateKeepsMarkersThatDoNotEvaluateAsWritten()
    {
        // A marker with an undefined variable, a syntax error or an unknown argument is left
        // exactly as written, along with the text around it.
        Assert.Equal("[[undefinedVar]]", Evaluator.generate("[[undefinedVar]]", SCOPE));
        Assert.Equal("[[(undefinedVar)]]", Evaluator.generate("[[(undefinedVar)]]", SCOPE));
        Assert.Equal("x [[(undefinedVar) + 1]]", Evaluator.generate("x [[(undefinedVar) + 1]]", SCOPE));
        Assert.Equal("[[a +]]", Evaluator.generate("[[a +]]", SCOPE));
        Assert.Equal("[[s.substring(ghost)]]", Evaluator.generate("[[s.substring(ghost)]]", SCOPE));
    }

    [Fact]
    public void EvalChecksAnExpressionIntoATypedNode()
    {
        var call = Assert.IsType<FCallSTO>(Eval("x.toFixed(2)"));
        Assert.Equal(Quaratia.StringFunctionsParser.Type.String, call.Type);
        Assert.Equal(Quaratia.StringFunctionsParser.Type.Float, call.ThisSTO.DesiredType);

        Assert.Equal(Quaratia.StringFunctionsParser.Type.Int, Assert.IsType<PropCallSTO>(Eval("item.index")).Type);
        Assert.Equal(Quaratia.StringFunctionsParser.Type.Float, Assert.IsType<LiteralSTO>(Eval("1.5")).Type);
        Assert.IsType<ErrorSTO>(Eval("a +"));
        // The error node names the identifier that failed, here the unknown argument ghost.
        Assert.Equal("ghost", Assert.IsType<ErrorSTO>(Eval("s.substring(ghost)")).Name);
    }

    [Fact]
    public void RefactorRenamesVariablesInsideMarkers()
    {
        var refactorer = new Refactorer();
        refactorer.AddItemToRefactor("a", "alpha");
        // Only text inside markers is renamed, and spacing inside a marker is kept.
        Assert.Equal("[[alpha + 1]] and [[ alpha*alpha ]]", Evaluator.refactor("[[a + 1]] and [[ a*a ]]", SCOPE, refactorer));

        // Renames accumulate, so a is still renamed to alpha in the second call.
        refactorer.AddItemToRefactor("item.foo", "item.bar");
        Assert.Equal("[[item.bar + alpha]]", Evaluator.refactor("[[item.foo + a]]", SCOPE, refactorer));
    }

    [Fact]
    public void TrappedTableRecordsReferencedVariablesAndStopsAtOneWithAnError()
    {
        var set = new AxSet<IVariable>();
        STO result;
        using (MyParser.TrapSymbolTable(new Scope("a").With("bad", new Variable(hasError: true))))
        {
            // Called without a scope while a trap is active, TrapSymbolTable returns null.
            Assert.Null(MyParser.TrapSymbolTable());
            MyParser.SetVariableSet(set);
            result = Evaluator.eval("a + bad");
        }

        Assert.Equal("bad", Assert.IsType<ErrorSTO>(result).Name);
        // Both a and bad are recorded in the set, even though evaluation stops at bad with an
        // error.
        Assert.Equal(2, set.Count);
    }

    [Fact]
    public void CatalogueFindsFunctionsAndPropertiesWhateverTheirCase()
    {
        // Lookup ignores case: TOFIXED finds toFixed, with its String result type and Float
        // required receiver type.
        var func = Assert.IsType<FuncSTO>(MyParser.GetFunc("TOFIXED"));
        Assert.Equal(("toFixed", Quaratia.StringFunctionsParser.Type.String, Quaratia.StringFunctionsParser.Type.Float), (func.Name, func.Type, func.RequiredType));
        var prop = Assert.IsType<FuncSTO>(MyParser.GetProp("Length"));
        Assert.Equal(("length", Quaratia.StringFunctionsParser.Type.Int), (prop.Name, prop.Type));

        Assert.Equal("unknown function", Assert.IsType<ErrorSTO>(MyParser.GetFunc("nope")).Value);
        Assert.Equal("unknown property", Assert.IsType<ErrorSTO>(MyParser.GetProp("nope")).Value);
        // Through eval, an unknown method gives an error node named after the method.
        Assert.Equal("nope", Assert.IsType<ErrorSTO>(Eval("x.nope(1)")).Name);
    }

    [Fact]
    public void OperatorsBindByPrecedenceAndAssociateLeft()
    {
        // Multiplication binds tighter, so the addition is the root with b * 2 on its right.
        var sum = Assert.IsType<BinaryOperationSTO>(Eval("a + b * 2"));
        Assert.Same(BinaryOperator.ADDITION, sum.Op);
        Assert.Same(BinaryOperator.MULTIPLICATION, Assert.IsType<BinaryOperationSTO>(sum.RightSTO).Op);

        // Operators of equal precedence group to the left, as (a - b) - d.
        var difference = Assert.IsType<BinaryOperationSTO>(Eval("a - b - d"));
        Assert.Same(BinaryOperator.SUBTRACTION, Assert.IsType<BinaryOperationSTO>(difference.LeftSTO).Op);

        // OR binds loosest, and Value keeps the source text of the whole expression.
        var or = Assert.IsType<BinaryOperationSTO>(Eval("a || b && d == x < 1 + -a"));
        Assert.Same(BinaryOperator.OR, or.Op);
        Assert.Equal(Quaratia.StringFunctionsParser.Type.Boolean, or.Type);
        Assert.Equal("a || b && d == x < 1 + -a", or.Value);

        var product = Assert.IsType<BinaryOperationSTO>(Eval("(a + b) * 2"));
        // Parentheses stay in the tree as a ParenSTO node.
        Assert.IsType<ParenSTO>(product.LeftSTO);
    }

    [Fact]
    public void CallsTakeSeveralArgumentsAndChain()
    {
        var call = Assert.IsType<FCallSTO>(Eval("s.substring(1, a + 2)"));
        Assert.Equal(2, call.Args.Count());
        // ToString rebuilds the call, putting ", " between arguments.
        Assert.Equal("s.substring(1, a + 2)", call.ToString());

        Assert.Equal("s.trim().length", Assert.IsType<PropCallSTO>(Eval("s.trim().length")).ToString());
    }

    [Fact]
    public void StringLiteralsDropTheirQuotesAndDecodeEscapes()
    {
        Assert.Equal("a\nA\"b", Assert.IsType<LiteralSTO>(Eval(@"""a\n\u0041\""b""")).LiteralValue);
        Assert.Equal("it's", Assert.IsType<LiteralSTO>(Eval(@"'it\'s'")).LiteralValue);
        // Curly quotes work as string delimiters and can be escaped inside the string.
        Assert.Equal("“q”", Assert.IsType<LiteralSTO>(Eval(@"“\“q\””")).LiteralValue);
    }

    [Fact]
    public void LexingFaultsComeBackAsErrors()
    {
        // The 11-digit literal exceeds int.MaxValue, # is not a valid character and 'open never
        // closes; each yields an ErrorSTO.
        Assert.IsType<ErrorSTO>(Eval("99999999999"));
        Assert.IsType<ErrorSTO>(Eval("a # b"));
        Assert.IsType<ErrorSTO>(Eval("'open"));
        Assert.Equal(true, Assert.IsType<LiteralSTO>(Eval("TRUE")).LiteralValue);
    }
}
