/*
 * A polynomial stored as coefficients in ascending powers, where index i holds the coefficient of
 * x^i and Degree is always one less than the array length. Arithmetic returns new Polynomial
 * instances and leaves the operands untouched. Trailing zero coefficients are never trimmed, so
 * Degree can exceed the true degree after Plus or Minus; IsZero tests all coefficients with a
 * tolerance.
 */
using System.Linq;
using System.Text;

namespace Quaratia.MathLib
{
    public class Polynomial
    {
        public int Degree { get; }
        public double[] CoEfficients { get; }

        /// <summary>
        /// The array is stored by reference, not copied, so later changes by the caller show up in
        /// the polynomial. An empty array gives Degree -1.
        /// </summary>
        public Polynomial(double[] coEff)
        {
            Degree = coEff.Length - 1;
            CoEfficients = coEff;
        }

        /// <summary>
        /// Horner's scheme, working from the highest power down. For [1, 2, 3] at x = 2, the result
        /// runs 3, then 3·2 + 2 = 8, then 8·2 + 1 = 17. An empty polynomial evaluates to 0.
        /// </summary>
        public double EvaluateAt(double x)
        {
            double result = 0;
            for (int i = Degree; i >= 0; i--)
            {
                result = (result * x);
                result += CoEfficients[i];
            }

            return result;
        }

        public Polynomial Derivative()
        {
            // A constant has Degree 0, so its derivative has no coefficients and Degree -1, as has
            // the derivative of that.
            var newCoeff = new double[Math.Max(Degree, 0)];
            for (int i = Degree; i >= 1; i--)
            {
                newCoeff[i - 1] = CoEfficients[i] * i;
            }

            return new Polynomial(newCoeff);
        }

        /// <summary>
        /// Convolution of the two coefficient arrays, where the guard skips index pairs outside
        /// either array. For example, (1 + x)(1 - x): [1, 1] times [1, -1] gives [1, 0, -1].
        /// </summary>
        public Polynomial Multiply(Polynomial other)
        {
            int degree = Degree + other.Degree;
            var result = new double[degree + 1];
            for (int k = 0; k <= degree; k++)
            {
                for (int j = 0; j <= k; j++)
                {
                    if (j <= Degree && k - j <= other.Degree)
                    {
                        result[k] += CoEfficients[j] * other.CoEfficients[k - j];
                    }
                }
            }

            return new Polynomial(result);
        }

        /// <summary>
        /// Every coefficient is followed by a comma, so [1, 2] prints as "Polynomial:[1,2,]".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Polynomial:[");
            foreach (var x in CoEfficients)
            {
                sb.Append(x);
                sb.Append(",");
            }

            sb.Append("]");
            return sb.ToString();
        }

        public Polynomial Plus(double x)
        {
            if (CoEfficients.Length == 0)
            {
                return new Polynomial(new double[] {x});
            }

            // The array is cloned so that adding to the constant term does not change this
            // polynomial's shared array.
            var result = (double[]) CoEfficients.Clone();
            result[0] += x;
            return new Polynomial(result);
        }

        public Polynomial Minus(double x)
        {
            return Plus(-x);
        }

        /// <summary>
        /// The result has the longer operand's length, with missing higher terms treated as zero.
        /// </summary>
        public Polynomial Plus(Polynomial other)
        {
            var result = new double[(CoEfficients.Length > other.CoEfficients.Length)
                ? CoEfficients.Length
                : other.CoEfficients.Length];

            for (int i = 0; i < CoEfficients.Length; i++)
            {
                result[i] = CoEfficients[i];
            }

            for (int i = 0; i < other.CoEfficients.Length; i++)
            {
                result[i] += other.CoEfficients[i];
            }

            return new Polynomial(result);
        }

        /// <summary>
        /// Same layout as Plus, subtracting other's coefficients term by term.
        /// </summary>
        public Polynomial Minus(Polynomial other)
        {
            var result = new double[(CoEfficients.Length > other.CoEfficients.Length)
                ? CoEfficients.Length
                : other.CoEfficients.Length];

            for (int i = 0; i < CoEfficients.Length; i++)
            {
                result[i] = CoEfficients[i];
            }

            for (int i = 0; i < other.CoEfficients.Length; i++)
            {
                result[i] -= other.CoEfficients[i];
            }

            return new Polynomial(result);
        }

        public Polynomial Multiply(double r)
        {
            return new Polynomial(CoEfficients.Select(x => x * r).ToArray());
        }

        public static double Square(double x)
        {
            return x * x;
        }

        public static double Cube(double x)
        {
            return x * x * x;
        }

        public bool IsZero()
        {
            return CoEfficients.All(coeff => coeff.DeltaEqualsZero());
        }
    }
}
