/*
 * Immutable complex number in Cartesian form with sum, product, scaling, conjugate and the three
 * cube roots; CubeRoot goes through ComplexPolar and back, and Cubic uses it to build its roots.
 */
using System;
using System.Collections.Generic;

namespace Quaratia.MathLib;

public class Complex
{
    private const double TWO_PI_OVER_THREE = 2.0*Math.PI/3.0;
    public readonly double Real;
    public readonly double Imaginary;

    public Complex(double real, double imaginary)
    {
        Real = real;
        Imaginary = imaginary;
    }

    public Complex Plus(Complex other)
    {
        return new Complex(Real + other.Real, Imaginary + other.Imaginary);
    }

    public Complex Multiply(Complex other)
    {
        // (a + bi)(c + di) = (ac - bd) + (ad + bc)i, since i² = -1.
        return new Complex(Real* other.Real - Imaginary* other.Imaginary, Real* other.Imaginary + Imaginary* other.Real);
    }

    public Complex Conjugate()
    {
        return new Complex(Real, -Imaginary);
    }

    public Complex Multiply(double factor)
    {
        return new Complex(Real* factor, Imaginary* factor);
    }

    /// <summary>
    /// Returns all three cube roots: the modulus to the power one third, at the argument divided by
    /// three and at that angle turned by plus and minus 2π/3. For 8 + 0i the modulus is 8 and the
    /// argument 0, giving 2 and -1 ± 1.732i.
    /// </summary>
    public List<Complex> CubeRoot()
    {
        var polar = new ComplexPolar(this);
        var modulusOfCubeRoot = Math.Pow(polar.Modulus, Cubic.ONETHIRD);
        return new List<Complex>
        {
            new ComplexPolar(modulusOfCubeRoot, polar.Argument/3.0).ToCartesian(),
            new ComplexPolar(modulusOfCubeRoot, polar.Argument/3.0 + TWO_PI_OVER_THREE).ToCartesian(),
            new ComplexPolar(modulusOfCubeRoot, polar.Argument/3.0 - TWO_PI_OVER_THREE).ToCartesian()
        };
    }

    public override string ToString()
    {
        // A negative imaginary part is printed with a minus sign and its absolute value, so 1 - 2i
        // reads "1 - 2 i" rather than "1 + -2 i".
        if (Imaginary >= 0.0) return GetType().Name + ":(" + Real + " + " + Imaginary + " i )";
        return GetType().Name + ":(" + Real + " - " + -Imaginary + " i )";
    }
}
