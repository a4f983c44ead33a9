/*
 * Finds the real roots of a polynomial of any degree between _Lower and _Upper by sampling and
 * refining numerically. HitMeOneTime samples f at ten points, and ScourSolutions turns near-zero
 * samples and sign changes into roots by interpolation, bisection and a secant-style Newton step.
 * SolveNewton then calls FillInGaps until a pass adds no root. FillInGaps uses the slope at each
 * root to predict sign changes in the gaps between roots and searches those gaps with clones
 * bounded to them. Each root is stored with the span around it where f stays near zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaratia.MathLib;

public class NDegree : Solver
{
    private readonly Func<double, double> _Evaluate;
    private readonly Func<double, double> _EvaluateDerivative;
    private bool _IsZero;
    private readonly double _Granularity;
    /// <summary>
    /// Newton cycles through these eleven entries with i % 11, so the step cap changes from one
    /// iteration to the next; the modulus must match the entry count.
    /// </summary>
    private readonly double[] _Factors = { .95, 1.02, 1.04, .97, .98, .99, 1.01, 1, 1.05, 1.03, 1.02 };

    public NDegree(Polynomial f, double granularity = .00001) : base(f)
    {
        _Evaluate = f.EvaluateAt;
        var derivative = f.Derivative();
        _EvaluateDerivative = derivative.EvaluateAt;
        _IsZero = f.IsZero();
        _Granularity = granularity;
    }

    /// <summary>
    /// FindSomeMoreSolutions uses this copy, which shares the delegates, zero flag and granularity,
    /// so a sub-interval search builds no new derivative while its bounds and roots belong to the
    /// new instance.
    /// </summary>
    private NDegree(NDegree og) : base(og._poly)
    {
        _Evaluate = og._Evaluate;
        _EvaluateDerivative = og._EvaluateDerivative;
        _IsZero = og._IsZero;
        _Granularity = og._Granularity;
    }

    /// <summary>
    /// Widens the root into the span where f stays within DeltaEquals of zero. It steps up and then
    /// down with NudgeUp until a call makes no progress, then pads each end by one granularity;
    /// FillInGaps searches only outside these padded ends.
    /// </summary>
    protected override void AddSolution(double solution, int multiplicity = 1)
    {
        var isOddMultiplicty = multiplicity%2 == 1;
        double higher;
        var check = true;
        higher = solution;
        while (check) higher = NudgeUp(higher, true, out check);

        double lower;
        check = true;
        lower = solution;
        while (check) lower = NudgeUp(lower, false, out check);

        var soln = new Solution
        {
            Value = solution,
            Multiplicity = multiplicity,
            OddMultiplicity = isOddMultiplicty,
            Lower = lower - _Granularity,
            Higher = higher + _Granularity
        };

        _SolutionList.Add(soln);
    }

    /// <summary>
    /// Steps away from intitial by granularity times 1, 10, 100 and so on while f at the step and
    /// at half the step stays near zero. It returns the last accepted offset, or the bound once
    /// that is reached. With granularity 1e-5 and f zero up to 3e-4 above the start, steps 1e-5 and
    /// 1e-4 pass and 1e-3 fails, so it returns start + 1e-4 with changed true.
    /// </summary>
    private double NudgeUp(double intitial, bool upwards, out bool changed)
    {
        double change;
        double bound;

        if (upwards)
        {
            change = _Granularity;
            bound = _Upper;
        }
        else
        {
            change = -_Granularity;
            bound = _Lower;
        }

        var prev = 0.0;
        changed = false;

        while (true)
        {
            var fofNudge = _Evaluate(intitial + change);
            var fofChangeHalved = _Evaluate(intitial + change * 0.5);

            if (!fofNudge.DeltaEquals(0.0) || !fofChangeHalved.DeltaEquals(0.0)) return intitial + prev;
            if ((intitial + change < bound) ^ upwards) return bound;

            prev = change;
            change *= 10;
            changed = true;
        }
    }

    public void SolveNewton()
    {
        HitMeOneTime();
        _SolutionList = _SolutionList.OrderBy(x => x.Value).ToList();
        var lower = _Lower;
        var upper = _Upper;


        // The loop ends on the first pass that adds no root, and is skipped when the samples found
        // f zero everywhere.
        var berWithMe = !_IsZero;
        while (berWithMe && !_IsZero) berWithMe = FillInGaps(lower, upper);

        _Lower = lower;
        _Upper = upper;
    }

    /// <summary>
    /// Looks for sign changes that the stored roots leave unexplained. The sign of f' at a root
    /// tells which sign f has just below and just above it, and a gap whose two ends differ in sign
    /// is searched. The roots must be sorted by Value, as SolveNewton leaves them, and the result
    /// tells SolveNewton whether the count grew.
    /// </summary>
    private bool FillInGaps(double lowerParam, double upperParam)
    {
        var count = _SolutionList.Count;
        if (count == 0)
        {
            if ((upperParam > (lowerParam + _Granularity * 3)) && (
                    (_Evaluate(lowerParam) > 0.0) ^ (_Evaluate(upperParam) > 0.0)))
                FindSomeMoreSolutions(lowerParam, upperParam);
        }
        else
        {
            var soln = _SolutionList.First();
            var derivative = _EvaluateDerivative(soln.Value);
            if (lowerParam < soln.Lower)
            {
                var upper = soln.Lower;
                var bob = derivative > 0.0;
                // At a flat root the slope gives no side, so the sign of f at the interval edge is
                // used instead; bob means f is negative there, as just below a rising root.
                if (derivative.DeltaEquals(0.0)) bob = _Evaluate(upper) < 0.0;

                // A rising root has f negative just below it, so f positive at lowerParam means a
                // crossing in between; the same holds for a falling root with f negative there.
                if (bob == _Evaluate(lowerParam) > 0.0) FindSomeMoreSolutions(lowerParam, upper);
            }

            // ToList takes a snapshot because FindSomeMoreSolutions appends to _SolutionList while
            // this loop runs, and enumerating the live list would throw.
            foreach (var x in _SolutionList.Skip(1).ToList())
            {
                var verdadera = x.Value;
                var derivativeofCur = _EvaluateDerivative(verdadera);
                if (verdadera > soln.Higher)
                {
                    var lower = soln.Higher;
                    var upper = x.Lower;
                    var lowerIsAPos = derivative > 0.0;
                    var upperIsAPos = derivativeofCur > 0.0;
                    if (derivative.DeltaEquals(0.0)) lowerIsAPos = _Evaluate(lower) > 0.0;
                    // Here upperIsAPos means f is negative just below the upper root, while
                    // lowerIsAPos means f is positive just above the lower one, so equal flags
                    // mean the two ends of the gap differ in sign.
                    if (derivativeofCur.DeltaEquals(0.0)) upperIsAPos = _Evaluate(upper) < 0.0;

                    if (lowerIsAPos == upperIsAPos) FindSomeMoreSolutions(lower, upper);
                }

                soln = x;
                derivative = derivativeofCur;
            }

            if (upperParam > soln.Higher)
            {
                var lower = soln.Higher;
                var lowerIsAPos = derivative > 0.0;
                if (derivative.DeltaEquals(0.0)) lowerIsAPos = _Evaluate(lower) > 0.0;

                if (lowerIsAPos == _Evaluate(upperParam) < 0.0) FindSomeMoreSolutions(lower, upperParam);
            }

        }

        _SolutionList = _SolutionList.OrderBy(x => x.Value).ToList();
        return _SolutionList.Count > count;
    }

    /// <summary>
    /// The clone's bounds are pulled in by one granularity on each side and only roots inside them
    /// are kept, so the padded spans of the neighbouring roots are not found again.
    /// </summary>
    private void FindSomeMoreSolutions(double lowerParam, double upperParam)
    {
        var clone = new NDegree(this);
        clone.SetBounds(lowerParam + _Granularity, upperParam - _Granularity);
        clone.HitMeOneTime();
        _SolutionList.AddRange(clone._SolutionList.Where(soln => 
            soln.Value >= clone._Lower && soln.Value <= clone._Upper));
    }

    /// <summary>
    /// Coarse pass in which ten samples find roots where f changes sign. The two-step window around
    /// any sample that is closer to zero than both neighbours, on the same sign, is rescanned,
    /// since two close roots or a touching root can hide there. Each end step gets a five-point
    /// rescan when f heads toward zero at that end. If f at _Lower and all ten samples are near
    /// zero, the polynomial is flagged as zero.
    /// </summary>
    private void HitMeOneTime()
    {
        const int coarsness = 10;
        ScourSolutions(coarsness, _Lower, _Upper, out var lowerVal, out var junk);

        var epharisms = (_Upper - _Lower)/coarsness;

        // Look in between
        for (var x = 0; x < coarsness - 1; x++)
        {
            double y;
            if (x == 0) y = lowerVal;
            else y = junk[x - 1];

            if ((junk[x] > 0 && junk[x] < Math.Min(y, junk[x + 1])
                 || junk[x] < 0 && junk[x] > Math.Max(y, junk[x + 1])))
            {
                var lower = _Lower + epharisms*x;
                var upper = _Lower + epharisms*(x + 2);
                ScourSolutions(coarsness, lower, upper, out var dump, out var shUp);
            }
        }

        // Look lower
        if (lowerVal > 0 && lowerVal < junk[0] || lowerVal < 0 && lowerVal > junk[0])
            ScourSolutions(5, _Lower, _Lower + epharisms, out var dump1, out var shUp1);

        // Look upper
        if (junk[coarsness - 1] > 0 && junk[coarsness - 1] < junk[coarsness - 2]
            || junk[coarsness - 1] < 0 && junk[coarsness - 1] > junk[coarsness - 2])
            ScourSolutions(5, _Upper - epharisms, _Upper, out var dump2, out var shUp2);

        // nothing found so it is probably zero
        if (!lowerVal.DeltaEqualsZero()) return;
        foreach (var x in junk)
            if (!x.DeltaEqualsZero()) return;

        _IsZero = true;
    }

    /// <summary>
    /// Samples f and f' at intervals points from one step above lower up to upper, so 10 intervals
    /// on [0, 1] give 0.1, 0.2, ..., 1.0, and lower itself is tested only as valueAtLower. A
    /// near-zero sample is a root. A sign change between samples is refined, but only when the
    /// previous value is not near zero, so a root already added is not counted again.
    /// </summary>
    private void ScourSolutions(int intervals, double lower, double upper, out double valueAtLower, out double[] values)
    {
        valueAtLower = _Evaluate(lower);
        var params1 = new double[intervals];
        values = new double[intervals];
        var derivatives = new double[intervals];
        for (var y = 0; y < intervals; y++)
        {
            params1[y] = lower + ((upper - lower)*((y + 1.0)/intervals));
            values[y] = _Evaluate(params1[y]);
            derivatives[y] = _EvaluateDerivative(params1[y]);
        }


        if (valueAtLower.DeltaEquals(0.0)) AddSolution(lower);

        var prevParam = lower;
        var prevEval = valueAtLower;
        var prevDerivative = _EvaluateDerivative(lower);

        for (var x = 0; x < intervals; x++)
        {
            var param = params1[x];
            var f = values[x];
            var derivative = derivatives[x];

            //SolutionOf found
            if (f.DeltaEquals(0.0))
            {
                AddSolution(param);
            }
            else if (!prevEval.DeltaEquals(0.0) && prevEval >= 0 ^ values[x] >= 0)
            {
                var tParam = (params1[x] + prevParam)/2.0;
                var tEval = _Evaluate(tParam);

                if (param - tParam < _Granularity)
                {
                    if (tEval >= 0 ^ f >= 0)
                        AddSolution(LinearInterpolation(tParam, param, tEval, f));
                    else
                        AddSolution(LinearInterpolation(prevParam, tParam, prevEval, tEval));
                }
                else
                {
                    double pow;
                    var lpow = prevParam;
                    var upow = params1[x];
                    var vLo = prevEval;
                    var vUp = values[x];
                    var tDerivative = _EvaluateDerivative(tParam);

                    // A change in slope sign, or a midpoint value above or below both end values,
                    // means the step may hold a turning point, so it is resampled before Newton is
                    // given the bracket.
                    if ((prevDerivative >= 0 ^ derivative >= 0)
                        || (prevDerivative >= 0 ^ tDerivative >= 0)
                        || (vLo > tEval) == (vUp > tEval))
                    {
                        var indices = new double[intervals];
                        var extrema = new List<int>();
                        var changes = new List<int>();
                        var splitDiff = (upow - lpow)/intervals;
                        var temp = lpow + splitDiff;
                        for (var y = 0; y < intervals; y++)
                        {
                            indices[y] = _Evaluate(temp);
                            temp += splitDiff;
                        }

                        var prevEb = vLo;
                        for (var i = 0; i < intervals; i++)
                        {
                            var cur = indices[i];
                            if (prevEb >= 0 ^ cur >= 0) changes.Add(i);
                            if (i + 1 < intervals && cur < prevEb == cur < indices[i + 1]) extrema.Add(i);

                            prevEb = cur;
                        }

                        if (changes.Count > 2)
                        {
                            ScourSolutions(intervals, lpow, upow, out var dummy, out var dummy2);
                            prevDerivative = derivative;
                            prevEval = f;
                            prevParam = param;
                            continue;
                        }

                        // Takes the first extremum that moves from vLo toward the other sign and
                        // has a sign change since the previous extremum. The bracket is narrowed
                        // to run from that previous extremum, or lpow, to this one, with tParam at
                        // their midpoint. Without such an extremum, the stretch after the last one
                        // is used if it still holds a sign change.
                        if (extrema.Any())
                        {
                            var flippy = vLo < 0;
                            var extremeVal = vLo;
                            var prevExtremaIndex = -1;
                            var made = false;
                            foreach (var x22 in extrema)
                            {
                                var indexVal = indices[x22];
                                if (flippy != indexVal > extremeVal ||
                                    !changes.Any(changeIndex => prevExtremaIndex < changeIndex && !(x22 < changeIndex)))
                                {
                                    prevExtremaIndex = x22;
                                    continue;
                                }

                                tParam = lpow + splitDiff*(1.0 + (prevExtremaIndex + x22)/2.0);
                                tEval = _Evaluate(tParam);
                                upow = lpow + splitDiff*(1 + x22);
                                vUp = indices[x22];
                                if (prevExtremaIndex >= 0)
                                {
                                    lpow += splitDiff*(1 + prevExtremaIndex);
                                    vLo = indices[prevExtremaIndex];
                                }

                                made = true;
                                break;
                            }

                            if (!made && flippy == vUp > extremeVal &&
                                changes.Any(changeIndex => prevExtremaIndex < changeIndex))
                            {
                                tParam = lpow + (splitDiff*(1 + prevExtremaIndex + intervals) / 2.0);
                                tEval = _Evaluate(tParam);
                                upow = lpow + splitDiff*intervals;
                                vUp = indices[intervals - 1];
                                if (prevExtremaIndex >= 0)
                                {
                                    lpow += splitDiff*(1 + prevExtremaIndex);
                                    vLo = indices[prevExtremaIndex];
                                }
                            }
                        }
                        else
                        {
                            // With no extremum, one bisection step keeps the half whose ends
                            // differ in sign and evaluates its midpoint.
                            if (vLo >= 0 ^ tEval >= 0)
                            {
                                upow = tParam;
                                vUp = tEval;
                                tParam = (lpow + tParam)/2.0;
                            }
                            else
                            {
                                lpow = tParam;
                                vLo = tEval;
                                tParam = (upow + tParam)/2.0;
                            }

                            tEval = _Evaluate(tParam);
                        }
                    }


                    // Newton starts from the bracket end whose sign differs from f at tParam, and
                    // its result is kept only if it is a number inside the original step widened
                    // by one granularity.
                    if (tEval >= 0 ^ vLo >= 0)
                        pow = Newton(lpow, tParam, vLo, tEval);
                    else
                        pow = Newton(upow, tParam, vUp, tEval);

                    if (!pow.IsNan() && pow > prevParam - _Granularity && pow < params1[x] + _Granularity)
                        AddSolution(pow.Trap(_Lower, _Upper));
                }
            }

            prevDerivative = derivative;
            prevEval = f;
            prevParam = param;
        }

        if (values[intervals - 1].DeltaEquals(0.0) && !_SolutionList.Any(x => x.Value.DeltaEquals(params1[intervals - 1])))
            AddSolution(params1[intervals - 1]);
    }

    private double LinearInterpolation(double param1, double param2, double value1, double value2)
    {
        // Zero of the line through both points: for (0, -1) and (2, 1) it gives 0 - 2·(-1)/2 = 1.
        return param1 - (param2 - param1)*value1/(value2 - value1);
    }

    /// <summary>
    /// Secant iteration in which the slope comes from the last two points and each step goes
    /// through Trap with half the starting width times a _Factors entry. For f(x) = x - 3 from (0,
    /// -3) and (4, 1), the step 1 is inside 2·0.95 and gives 3; the next step is 0, so 3 is
    /// returned. After more than 500 iterations it gives NaN.
    /// </summary>
    private double Newton(double prevParam, double param, double prevEval, double eval)
    {
        var i = 0;
        var maxStep = Math.Abs(param - prevParam)/2.0;

        while (true)
        {
            var slope = (prevEval - eval) / (prevParam - param);
            var change = eval / slope;
            const double lowMult = -1;
            const double highMult = 1;

            var millipedePowerOfDeath = maxStep * _Factors[i % 11];

            change = change.Trap(lowMult * millipedePowerOfDeath, highMult * millipedePowerOfDeath);

            var t = param - change;

            if (Math.Abs(change) < _Granularity) return t;
            if (i > 500) return Double.NaN;

            var eMaster = _Evaluate(t);

            if (t.IsNan() || eMaster.IsNan()) return t;

            prevParam = param;
            param = t;
            prevEval = eval;
            eval = eMaster;
            i++;
        }
    }
}
