/*
 * Solves a quadratic from its three coefficients: the linear case when a is near zero, no root for
 * a negative discriminant, a double root when the discriminant is within 1e-6 of zero, and
 * otherwise two roots.
 */
using System;

namespace Quaratia.MathLib;

public class Quadratic : Solver
{
    public Quadratic(Polynomial f) : base(f)
    {
        _a = f.CoEfficients[2];
        _b = f.CoEfficients[1];
        _c = f.CoEfficients[0];
    }

    public void Solve()
    {
        if (Solved) return;
        // Degenerate linear case; with b zero as well the polynomial is a constant and has no
        // root to add.
        if (_a.DeltaEqualsZero())
        {
            if (!_b.DeltaEqualsZero()) AddSolution(-_c/_b);
            Solved = true;
            return;
        }
        var discriminant = _b*_b - 4.0*_a*_c;
        if (discriminant < 0)
        {
            Solved = true;
            return;
        }

        double sqrt;
        if (discriminant.DeltaEquals(0.0, 1e-6))
        {
            AddSolution(-1.0 * _b / (2.0 * _a), 2);
            Solved = true;
            return;
        }
        else
            sqrt = Math.Sqrt(discriminant);
        
        // For x² - 3x + 2 the discriminant is 1, giving (3 - 1)/2 = 1 and then (3 + 1)/2 = 2.
        AddSolution((-1.0 * _b - sqrt)/(2.0*_a));
        AddSolution((-1.0 * _b + sqrt)/(2.0*_a));
        Solved = true;
    }
}
