/*
 * The shared base for polynomial root finders. It holds the polynomial, the roots that subclasses
 * record through AddSolution together with their multiplicity, and optional bounds. Results are
 * exposed as lazy LINQ queries, so each enumeration reflects the current list and bounds.
 * SetBounds can therefore come before or after solving.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quaratia.MathLib
{
    public abstract class Solver
    {
        protected double _Lower;
        protected double _Upper;
        protected readonly Polynomial _poly;
        protected List<Solution> _SolutionList;

        public bool Solved;

        /// <summary>
        /// Bounds are inclusive here, and a NaN bound means no limit on that side.
        /// </summary>
        public IEnumerable<double> SolutionList
        {
            get
            {
                var lowerbounded = double.IsNaN(_Lower)
                    ? _SolutionList
                    : _SolutionList.Where(x => x.Value >= _Lower);

                var upperbounded = double.IsNaN(_Upper)
                    ? lowerbounded
                    : lowerbounded.Where(x => x.Value <= _Upper);

                return upperbounded.Select(x => x.Value);
            }
        }

        /// <summary>
        /// Unlike SolutionList, the bounds here are strict, and only roots of odd multiplicity are
        /// kept.
        /// </summary>
        public IEnumerable<double> OddSolutionList
        {
            get
            {
                var lowerbounded = double.IsNaN(_Lower)
                    ? _SolutionList
                    : _SolutionList.Where(x => x.Value > _Lower);

                var upperbounded = double.IsNaN(_Upper)
                    ? lowerbounded
                    : lowerbounded.Where(x => x.Value < _Upper);

                return upperbounded.Where(x => x.OddMultiplicity).Select(x => x.Value);
            }
        }

        protected double _a = double.NaN, _b = double.NaN, _c = double.NaN, _d = double.NaN;

        /// <summary>
        /// Both bounds start as NaN, so nothing is filtered until SetBounds is called.
        /// </summary>
        protected Solver(Polynomial f)
        {
            _Lower = double.NaN;
            _Upper = double.NaN;

            Solved = false;
            _SolutionList = new List<Solution>();
            _poly = f;
        }

        protected class Solution
        {
            public double Value;
            internal int Multiplicity;
            public bool OddMultiplicity;

            public double Lower;
            public double Higher;
        }

        /// <summary>
        /// A root of multiplicity 3 is flagged odd, while a root of multiplicity 2 is not.
        /// </summary>
        protected virtual void AddSolution(double solution, int multiplicity = 1)
        {
            var odd = multiplicity%2 == 1;
            var sol = new Solution
            {
                Value = solution,
                Multiplicity = multiplicity,
                OddMultiplicity = odd
            };

            _SolutionList.Add(sol);
        }

        /// <summary>
        /// The endpoints may come in either order; for example, x = 2 between 5 and 1 is true, and
        /// equality at either end also counts.
        /// </summary>
        public static bool IsBetweenEquality(double x, double oneEnd, double theOtherEnd)
        {
            double lower, upper;
            MathAdditions.AssignMinMax(oneEnd, theOtherEnd, out lower, out upper);
            return x >= lower && x <= upper;
        }

        public void SetBounds(double lower, double upper)
        {
            _Lower = lower;
            _Upper = upper;
        }
    }
}
