/*
 * Finds the real roots of a cubic from its four coefficients with the closed-form cube-root
 * formula. Solve first computes two discriminant terms; a near-zero combined discriminant gives
 * repeated roots directly. Otherwise it takes the cube roots of two complex values and combines
 * them with the cube roots of unity. Candidates that are nearly real are turned into roots,
 * rounded to six places and merged, and kept only if EvaluateAt is within 0.01 of zero before
 * AddSolution stores them. Solved makes later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaratia.MathLib;

public class Cubic : Solver
{
    public const double ONETHIRD = 1.0/3.0;
    private static readonly double _ThreeRoot = Math.Sqrt(3);
    private static readonly Complex CUBE_ROOT_UNITY_1 = new Complex(-.5, _ThreeRoot/2);
    private static readonly Complex CUBE_ROOT_UNITY_2 = new Complex(-.5, -_ThreeRoot/2);

    public Cubic(Polynomial f) : base(f)
    {
        // CoEfficients is indexed by power, so index 3 is the x³ coefficient and the list needs at
        // least four entries.
        _a = f.CoEfficients[3];
        _b = f.CoEfficients[2];
        _c = f.CoEfficients[1];
        _d = f.CoEfficients[0];
    }

    public void Solve()
    {
        if (Solved) return;
        var delta0 = Polynomial.Square(_b) - 3.0 * _a * _c;
        var delta1 = 2.0 * Polynomial.Cube(_b) - 9.0 * _a * _b * _c + 27.0 * Polynomial.Square(_a) * _d;
        var temp = new List<double>();

        var t = Polynomial.Square(delta1) - 4.0 * Polynomial.Cube(delta0);

        if (t.DeltaEquals(0.0, 1e-6))
        {
            // Triple root: for x³ - 3x² + 3x - 1, delta0 = 9 - 9 = 0 and delta1 = -54 + 81 - 27 =
            // 0, so the root is 3/3 = 1 with multiplicity 3.
            if (delta0.DeltaEquals(0.0, 1e-6))
                AddSolution((-1.0 * _b) / (3.0 * _a), 3);
            else
            {
                AddSolution((9.0 * _a * _d - _b * _c) / (2.0 * delta0), 2);
                AddSolution((4.0 * _a * _b * _c - 9.0 * Polynomial.Square(_a) * _d - Polynomial.Cube(_b))/(_a*delta0));
            }
            Solved = true;
            return;
        }


        List<Complex> CubeRootOfCSubPlus;
        List<Complex> CubeRootOfCSubMinus;

        if (t < 0)
        {

            var temp2 = delta0.DeltaEquals(0.0, 1e-6) ? delta1/2.0 : Math.Sqrt(-t)/2.0;
            var cubedPlus = new Complex(delta1/2.0, temp2);
            CubeRootOfCSubPlus = cubedPlus.CubeRoot();
            var cubedMinus = new Complex(delta1 / 2.0, -temp2);
            CubeRootOfCSubMinus = cubedMinus.CubeRoot();
        }
        else
        {
            var cubedPlus = new Complex((delta1 + Math.Sqrt(t)) / 2.0, 0);
            CubeRootOfCSubPlus = cubedPlus.CubeRoot();
            var cubedMinus = new Complex((delta1 - Math.Sqrt(t)) / 2.0, 0);
            CubeRootOfCSubMinus = cubedMinus.CubeRoot();
        }


        // Each of the three cube roots of one value is paired with each of the other's, and each
        // pair gives three candidates through the unity roots. Only candidates with a near-zero
        // imaginary part map to a real x = -(b + sum)/(3a), so duplicates are expected here.
        foreach (var complexPlus in CubeRootOfCSubPlus)
            foreach (var complexMinus in CubeRootOfCSubMinus)
            {
                var plusPlusMinus = complexMinus.Plus(complexPlus);
                var plusMultipliedMinus = complexPlus.Multiply(CUBE_ROOT_UNITY_1)
                    .Plus(CUBE_ROOT_UNITY_2.Multiply(complexMinus));
                var multipliedPlusPlus = complexPlus.Multiply(CUBE_ROOT_UNITY_2)
                    .Plus(CUBE_ROOT_UNITY_1.Multiply(complexMinus));

                if (plusPlusMinus.Imaginary.DeltaEquals(0.0, 1e-6))
                    temp.Add((plusPlusMinus.Real + _b)/(-3.0*_a));
                if (plusMultipliedMinus.Imaginary.DeltaEquals(0.0, 1e-6))
                    temp.Add((plusMultipliedMinus.Real + _b)/(-3.0*_a));
                if (multipliedPlusPlus.Imaginary.DeltaEquals(0.0, 1e-6))
                    temp.Add((multipliedPlusPlus.Real + _b)/(-3.0*_a));
            }

        // group to not overwrite duplicates and roundup to prevent mucho small diffs
        // filter to make sure its close to a solution
        temp = temp.GroupBy(z => Math.Round(z, 6, MidpointRounding.AwayFromZero)).Select(y => y.Key)
            .Where(x => _poly.EvaluateAt(x).DeltaEquals(0.0, .01)).ToList();

        foreach (var temper in temp) AddSolution(temper);
        Solved = true;
    }
}
