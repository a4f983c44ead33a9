/*
 * Holds a complex number as modulus and argument, built from a Complex with Math.Sqrt and
 * Math.Atan2 or given directly, and turns it back into Cartesian form with cosine and sine.
 */
using System;

namespace Quaratia.MathLib;

public class ComplexPolar
{
    public readonly double Modulus;
    public readonly double Argument;

    public ComplexPolar(Complex c)
    {
        Modulus = Math.Sqrt(Polynomial.Square(c.Real) + Polynomial.Square(c.Imaginary));
        Argument = Math.Atan2(c.Imaginary, c.Real);
    }

    public ComplexPolar(double modulus, double argument)
    {
        Modulus = modulus;
        Argument = argument;
    }

    public Complex ToCartesian()
    {
        return new Complex(Modulus* Math.Cos(Argument), Modulus* Math.Sin(Argument));
    }
}
