/*
 * Turns the expression text inside double-bracket markers into STO values and rewrites the text
 * around it. eval lexes and parses one expression string into a Tokens.expr tree, and evalExpr
 * walks that tree bottom-up, handing each node to MyParser. generate and refactor both run
 * EXPR_REGEX.Replace over a whole string and evaluate group 1 of each match. Each opens a scope on
 * MyParser before the replacement and closes it afterwards, and refactor also installs a
 * Refactorer for that span. Parse and evaluation failures come back as an ErrorSTO instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Text.Lexing;
using System.Text.RegularExpressions;
using Quaratia.StringFunctionsParser;
using Markup;

public static partial class Evaluator{
    /// <summary>
    /// Dispatches on the union case of the node. Compound cases first evaluate their operand
    /// subtrees recursively, left before right, then combine the resulting STOs through MyParser,
    /// so the tree is evaluated post-order.
    /// </summary>
    public static STO evalExpr(Tokens.expr expr)
    {
        if (expr.IsVal)
        {
            var idUnpack = (Tokens.expr.Val) expr;
            var strToken = idUnpack.Item1;
            var pos = idUnpack.Item2;
            // Identifiers carry their source position, but only the absolute character offset
            // pos_cnum is passed on.
            return MyParser.ID(strToken, pos.pos_cnum);
        }
        else if (expr.IsItem)
        {
            var itemUnpack = (Tokens.expr.Item) expr;
            var strToken = itemUnpack.Item1;
            var pos = itemUnpack.Item2;
            // Item and TargetItem share MyParser.Item and differ only in the last flag, which is
            // false here and true for TargetItem.
            return MyParser.Item(strToken, pos.pos_cnum, false);
        }
        else if (expr.IsTargetItem)
        {
            var itemUnpack = (Tokens.expr.TargetItem) expr;
            var strToken = itemUnpack.Item1;
            var pos = itemUnpack.Item2;
            return MyParser.Item(strToken, pos.pos_cnum, true);
        }
        else if (expr.IsInt)
        {
            var intUnpack = (Tokens.expr.Int) expr;
            var numToken = intUnpack.Item;
            // Integer literals are widened to double but keep the Int type tag, so 7 becomes
            // LiteralSTO(Int, 7.0).
            return new LiteralSTO(Quaratia.StringFunctionsParser.Type.Int, (double)numToken);
        }
        else if(expr.IsFloat)
        {
            var floatUnpack = (Tokens.expr.Float) expr;
            var numToken = floatUnpack.Item;
            return new LiteralSTO(Quaratia.StringFunctionsParser.Type.Float, numToken);
        }
        else if (expr.IsBoolean)
        {
            var boolUnpack = (Tokens.expr.Boolean) expr;
            var boolToken = boolUnpack.Item;
            return new LiteralSTO(Quaratia.StringFunctionsParser.Type.Boolean, boolToken);
        }
        else if (expr.IsString)
        {
            var strUnpack = (Tokens.expr.String) expr;
            var strToken = strUnpack.Item;
            return MyParser.String(strToken);
        }
        else if (expr.IsParen)
        {
            var exprUnpack = (Tokens.expr.Paren) expr;
            var exprToken = exprUnpack.Item;
            return MyParser.Paren(evalExpr(exprToken));
        }
        else if (expr.IsPositive)
        {
            var exprUnpack = (Tokens.expr.Positive) expr;
            var exprToken = exprUnpack.Item;
            return MyParser.UnaryOperation(evalExpr(exprToken), UnaryOperator.POSITIVE);
        }
        else if (expr.IsNegative)
        {
            var exprUnpack = (Tokens.expr.Negative) expr;
            var exprToken = exprUnpack.Item;
            return MyParser.UnaryOperation(evalExpr(exprToken), UnaryOperator.NEGATIVE);
        }
        else if (expr.IsNot)
        {
            var exprUnpack = (Tokens.expr.Not) expr;
            var exprToken = exprUnpack.Item;
            return MyParser.UnaryOperation(evalExpr(exprToken), UnaryOperator.NOT);
        }
        else if (expr.IsPlus)
        {
            var exprUnpack = (Tokens.expr.Plus) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            // Every binary case has this shape: left subtree, right subtree, then the operator.
            // For Plus(1, Times(2, 3)) the Times node is fully evaluated as the right operand
            // before ADDITION is applied.
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.ADDITION);
        }
        else if (expr.IsMinus)
        {
            var exprUnpack = (Tokens.expr.Minus) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.SUBTRACTION);
        }
        else if (expr.IsTimes)
        {
            var exprUnpack = (Tokens.expr.Times) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.MULTIPLICATION);
        }
        else if (expr.IsDivide)
        {
            var exprUnpack = (Tokens.expr.Divide) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.DIVISION);
        }
        else if (expr.IsModulo)
        {
            var exprUnpack = (Tokens.expr.Modulo) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.MODULUS);
        }
        else if (expr.IsEqual)
        {
            var exprUnpack = (Tokens.expr.Equal) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.EQUAL);
        }
        else if (expr.IsNotEqual)
        {
            var exprUnpack = (Tokens.expr.NotEqual) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.NOT_EQUAL);
        }
        else if (expr.IsLessThan)
        {
            var exprUnpack = (Tokens.expr.LessThan) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.LESS_THAN);
        }
        else if (expr.IsLessThanEqual)
        {
            var exprUnpack = (Tokens.expr.LessThanEqual) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.LESS_THAN_EQUAL);
        }
        else if (expr.IsGreaterThan)
        {
            var exprUnpack = (Tokens.expr.GreaterThan) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.GREATER_THAN);
        }
        else if (expr.IsGreaterThanEqual)
        {
            var exprUnpack = (Tokens.expr.GreaterThanEqual) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.GREATER_THAN_EQUAL);
        }
        else if (expr.IsAnd)
        {
            var exprUnpack = (Tokens.expr.And) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.AND);
        }
        else if (expr.IsOr)
        {
            var exprUnpack = (Tokens.expr.Or) expr;
            var expr1Token = exprUnpack.Item1;
            var expr2Token = exprUnpack.Item2;
            return MyParser.BinaryOperation(evalExpr(expr1Token), evalExpr(expr2Token), BinaryOperator.OR);
        }
        else if (expr.IsFuncCall)
        {
            var exprUnpack = (Tokens.expr.FuncCall) expr;
            // Item1 is the receiver and Item2 the function name. C# left-to-right argument order
            // evaluates the receiver, then resolves the name with GetFunc, then evaluates the
            // arguments.
            var funcName = exprUnpack.Item2;
            var exprToken = exprUnpack.Item1;
            var exprListToken = exprUnpack.Item3;
            return MyParser.FuncCall(evalExpr(exprToken), MyParser.GetFunc(funcName), parseListHelper(exprListToken));
        }
        else if (expr.IsPropCall)
        {
            var exprUnpack = (Tokens.expr.PropCall) expr;
            var propName = exprUnpack.Item2;
            var exprToken = exprUnpack.Item1;
            // Property access evaluates the receiver, then resolves the name through GetProp, and
            // takes no arguments.
            return MyParser.PropCall(evalExpr(exprToken), MyParser.GetProp(propName));
        }
        else
        {
            // A union case with no branch above throws here; when reached through eval, the
            // exception becomes an ErrorSTO.
            throw new ArgumentOutOfRangeException("expr");
        }
    }

    /// <summary>
    /// Evaluates each expression of the list in order.
    /// </summary>
    public static FSharpList<STO> evalExprList(FSharpList<Tokens.expr> exprList)
    {
        return ListModule.Map(FuncConvert.FromFunc<Tokens.expr, STO>(evalExpr), exprList);
    }

    /// <summary>
    /// Evaluates the F# list and copies the results, in the same order, into the mutable List that
    /// MyParser.FuncCall takes. An empty list yields an empty List, not null.
    /// </summary>
    public static List<Quaratia.StringFunctionsParser.STO> parseListHelper(FSharpList<Tokens.expr> exprList)
    {
        var newList = evalExprList(exprList);
        var myNewList = new List<Quaratia.StringFunctionsParser.STO>();
        ListModule.Iterate(FuncConvert.ToFSharpFunc<Quaratia.StringFunctionsParser.STO>(sto => myNewList.Add(sto)), newList);
        return myNewList;
    }

    public static STO eval(string str)
    {
        try
        {
            var lexbuf = LexBuffer<char>.FromChars(str.ToCharArray());
            // Runs the parse tables from start index 0 and pulls each token from the lexer started
            // in state 0. The parser returns an untyped object, which must be cast to Tokens.expr.
            var ast = Parser.tables().Interpret<char>(FuncConvert.ToFSharpFunc(new Converter<LexBuffer<char>, Parser.token>(buf => Lexer._fslex_token(0, buf))), lexbuf, 0);
            return evalExpr((Tokens.expr)ast);
        }
        catch (Exception e)
        {
            // Every exception from lexing, parsing, number conversion or evaluation, including a
            // null str failing on ToCharArray, is turned into an ErrorSTO, so callers receive a
            // value instead of an exception.
            return ErrorSTO.GetOverallErrorSTO(e);
        }
    }

    public static System.Text.RegularExpressions.Regex EXPR_REGEX
    {
        get
        {
            // generate and refactor both use this pattern; group 1 holds the text between the
            // brackets.
            return MarkerPatterns.BracketLinkPattern;
        }
    }

    public static string generateMatch(System.Text.RegularExpressions.Match m)
    {
        STO sto = eval(m.Groups[1].ToString());
        if (sto is ErrorSTO)
        {
            // A marker whose contents fail to parse or evaluate is left exactly as written,
            // brackets included.
            return m.ToString();
        }
        else if(sto.ToString() != null)
        {
            // The value is spliced into a single-quoted string. For "Hi [[x]]!" where the STO
            // prints as v, the result is "Hi ' + (v) + '!": the literal is closed, the value
            // added, and the literal reopened.
            return "' + (" + sto.ToString() + ") + '";
        }
        else
        {
            // A null rendering still closes and reopens the literal, with nothing added in
            // between.
            return "' + '";
        }
    }

    public static string generate(string str, IScope scope)
    {
        // Replace calls generateMatch for each match while it runs, so the scope must be open
        // before the call and is closed only after every marker has been evaluated.
        MyParser.AddScope(scope);
        var generated = EXPR_REGEX.Replace(str, m => generateMatch(m));
        MyParser.CloseScope();

        return generated;
    }
    
    public static string refactorMatch(System.Text.RegularExpressions.Match m)
    {
        
        // Clearing first keeps instances collected by the previous match out of this one.
        MyParser.ClearRefactorerInstances();
        var evalString = m.Groups[1].ToString();
        // Evaluated only for its effect on MyParser. The result, even an ErrorSTO, is discarded,
        // and Refactor is still called.
        eval(evalString);
        // Each marker is rewritten in place and rewrapped in double brackets, so the output keeps
        // the marker syntax.
        return "[[" + MyParser.Refactor(evalString) + "]]";
    }
    
    public static string refactor(string str, IScope scope, Refactorer refactorer)
    {
        // The refactorer is set before the scope opens and reset to null after it closes, which
        // brackets the whole replacement.
        MyParser.SetRefactorer(refactorer);
        MyParser.AddScope(scope);
        var refactored = EXPR_REGEX.Replace(str, m => refactorMatch(m));
        MyParser.CloseScope();
        MyParser.SetRefactorer(null);
        return refactored;
    }
}
