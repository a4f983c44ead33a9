/*
 * Tests Polynomial arithmetic, the Quadratic, Cubic and NDegree root finders and the Complex
 * types. Coefficients run from the constant term upward, so Poly(2, -3, 1) is x² - 3x + 2. A
 * solver is built from a polynomial and run with Solve, or with SetBounds then SolveNewton; the
 * roots are then read from SolutionList. Roots sorts the roots and rounds them to six places so
 * that floating results compare as one string.
 */
using Quaratia.Linq;
using Quaratia.MathLib;

namespace Tests.MathLib;

public class EquationTests
{
    private static string Roots(IEnumerable<double> roots) => roots.OrderBy(x => x).Select(x => Math.Round(x, 6)).ListString();

    private static Polynomial Poly(params double[] coefficients) => new Polynomial(coefficients);

    [Fact]
    public void PolynomialsAndSolversFindRealRoots()
    {
        var p = Poly(2, -3, 1);
        // p(3) = 9 - 9 + 2 = 2, and the derivative 2x - 3 has coefficients -3, 2.
        Assert.Equal(2, p.EvaluateAt(3));
        Assert.Equal(new[] { -3.0, 2 }, p.Derivative().CoEfficients);
        // A constant's derivative has no coefficients at all, and differentiating that again stays
        // empty.
        Assert.Empty(Poly(7).Derivative().Derivative().CoEfficients);
        // (x² - 3x + 2)(x + 1) = x³ - 2x² - x + 2.
        Assert.Equal(new[] { 2.0, -1, -2, 1 }, p.Multiply(Poly(1, 1)).CoEfficients);
        // Adding 1 gives x² - 3x + 3, and subtracting x gives x² - 4x + 3.
        Assert.Equal(new[] { 3.0, -4, 1 }, p.Plus(1).Minus(Poly(0, 1)).CoEfficients);

        var quadratic = new Quadratic(p);
        quadratic.Solve();
        Assert.Equal("[1, 2]", Roots(quadratic.SolutionList));

        // (x - 1)(x - 2)(x - 3).
        var cubic = new Cubic(Poly(-6, 11, -6, 1));
        cubic.Solve();
        Assert.Equal("[1, 2, 3]", Roots(cubic.SolutionList));

        // (x - 1)(x - 2)(x - 3)(x - 4), searched in [0, 5], which holds all four roots.
        var quartic = new NDegree(Poly(24, -50, 35, -10, 1));
        quartic.SetBounds(0, 5);
        quartic.SolveNewton();
        Assert.Equal("[1, 2, 3, 4]", Roots(quartic.SolutionList));
    }

    [Fact]
    public void QuadraticGivesADoubleRootOnceAndHandlesTheOtherCases()
    {
        var twice = new Quadratic(Poly(1, -2, 1));
        twice.Solve();
        // (x - 1)² gives its root once, and since that root has even multiplicity OddSolutionList
        // stays empty.
        Assert.Equal("[1]", Roots(twice.SolutionList));
        Assert.Empty(twice.OddSolutionList);

        // A zero x² coefficient leaves 2x + 4, with root -2.
        var linear = new Quadratic(Poly(4, 2, 0));
        linear.Solve();
        Assert.Equal("[-2]", Roots(linear.SolutionList));

        // x² + 1 has no real roots, and the constant 5 below has none either.
        var none = new Quadratic(Poly(1, 0, 1));
        none.Solve();
        Assert.Empty(none.SolutionList);

        var constant = new Quadratic(Poly(5, 0, 0));
        constant.Solve();
        Assert.Empty(constant.SolutionList);
    }

    [Fact]
    public void CubicHandlesRepeatedAndSingleRealRoots()
    {
        // (x - 1)²(x - 2): both roots are listed, but only 2, of odd multiplicity, is in
        // OddSolutionList; the triple root of (x - 1)³ below is.
        var repeated = new Cubic(Poly(-2, 5, -4, 1));
        repeated.Solve();
        Assert.Equal("[1, 2]", Roots(repeated.SolutionList));
        Assert.Equal("[2]", Roots(repeated.OddSolutionList));

        var triple = new Cubic(Poly(-1, 3, -3, 1));
        triple.Solve();
        Assert.Equal("[1]", Roots(triple.OddSolutionList));

        // x³ - 1 has only one real root.
        var single = new Cubic(Poly(-1, 0, 0, 1));
        single.Solve();
        Assert.Equal("[1]", Roots(single.SolutionList));
    }

    [Fact]
    public void NDegreeReportsOnlyRootsWithinItsBounds()
    {
        var middle = new NDegree(Poly(24, -50, 35, -10, 1));
        // Bounds of 1.5 to 3.5 exclude the roots 1 and 4.
        middle.SetBounds(1.5, 3.5);
        middle.SolveNewton();
        Assert.Equal("[2, 3]", Roots(middle.SolutionList));

        // x² - 2 on [0, 3] yields only +√2, checked to six decimal places.
        var irrational = new NDegree(Poly(-2, 0, 1));
        irrational.SetBounds(0, 3);
        irrational.SolveNewton();
        Assert.Equal(Math.Sqrt(2), Assert.Single(irrational.SolutionList), 6);
    }

    [Fact]
    public void NDegreeSearchesBelowAFlatFirstRoot()
    {
        // (x - 0.84)(x - 1)³ on [0, 2]: the root at 0.84 is still found below the triple root at
        // 1, where the slope is zero.
        var belowTriple = new NDegree(Poly(-0.84, 1).Multiply(Poly(-1, 3, -3, 1)));
        belowTriple.SetBounds(0, 2);
        belowTriple.SolveNewton();
        Assert.Contains(0.84, belowTriple.SolutionList.Select(x => Math.Round(x, 6)));
    }

    [Fact]
    public void ComplexNumbersMultiplyAndConvertToPolarForm()
    {
        // (1 + 2i)(3 + 4i) = 3 + 10i + 8i² = -5 + 10i; adding 9 + 2i gives 4 + 12i, its conjugate
        // 4 - 12i, doubled 8 - 24i.
        var product = new Complex(1, 2).Multiply(new Complex(3, 4));
        Assert.Equal((-5.0, 10.0), (product.Real, product.Imaginary));
        var sum = product.Plus(new Complex(9, 2)).Conjugate().Multiply(2);
        Assert.Equal((8.0, -24.0), (sum.Real, sum.Imaginary));

        // 2i has modulus 2 and argument π/2.
        var polar = new ComplexPolar(new Complex(0, 2));
        Assert.Equal(2, polar.Modulus, 9);
        Assert.Equal(Math.PI / 2, polar.Argument, 9);
        Assert.Equal(2, polar.ToCartesian().Imaginary, 9);

        // Of the cube roots of -8, roots[1] is -2 and roots[0] has imaginary part √3.
        var roots = new Complex(-8, 0).CubeRoot();
        Assert.Equal(-2, roots[1].Real, 9);
        Assert.Equal(Math.Sqrt(3), roots[0].Imaginary, 9);
    }
}
