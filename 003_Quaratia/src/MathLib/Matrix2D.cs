/*
 * A 2x3 affine matrix value type made of a 2x2 linear part (M11, M12, M21, M22) and a translation
 * (Tx, Ty). It has factories for identity, rotation and translation, along with multiplication,
 * tolerant equality and inversion. Inverse calls Determinant and passes the result to Degenerate,
 * which returns the all-NaN Invalid matrix when inversion is refused.
 */
using System;

namespace Quaratia.MathLib
{
    public struct Matrix2D
    {
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double Tx { get; set; }
        public double Ty { get; set; }

        public static readonly Matrix2D Invalid = new Matrix2D()
        {
            M11 = double.NaN,
            M12 = double.NaN,
            M21 = double.NaN,
            M22 = double.NaN,
            Tx = double.NaN,
            Ty = double.NaN
        };

        /// <summary>
        /// A new value is built on each access. Default struct fields are zero, so only the
        /// diagonal needs setting.
        /// </summary>
        public static Matrix2D Identity
        {
            get
            {
                return new Matrix2D()
                {
                    M11 = 1,
                    M22 = 1
                };
            }
        }

        #region Constructors

        public override string ToString()
        {
            return string.Format("M11 {0} M12 {1} M21 {2} M22 {3} Tx {4} Ty {5}", M11, M12, M21, M22, Tx, Ty);
        }

        /// <summary>
        /// True for Invalid, and for any matrix in which a NaN or an infinity has appeared.
        /// </summary>
        public bool IsInvalid()
        {
            return M11.IsNanOrInfinity() || M12.IsNanOrInfinity() || M21.IsNanOrInfinity() || M22.IsNanOrInfinity() || Tx.IsNanOrInfinity() || Ty.IsNanOrInfinity();
        }

        public bool IsIdentity()
        {
            return M11.DeltaEqualsOne() && M12.DeltaEqualsZero() && M21.DeltaEqualsZero() && M22.DeltaEqualsOne() && Tx.DeltaEqualsZero() && Ty.DeltaEqualsZero();
        }

        public Matrix2D(double m11, double m12, double m21, double m22, double tx = 0, double ty = 0)
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            Tx = tx;
            Ty = ty;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// theta is in radians because it goes straight to Math.Cos and Math.Sin.
        /// </summary>
        public static Matrix2D Rotation(double theta)
        {
            double cos = Math.Cos(theta);
            double sin = Math.Sin(theta);

            return new Matrix2D
            {
                M11 = cos,
                M22 = cos,
                M12 = -sin,
                M21 = sin
            };

        }

        /// <summary>
        /// Each of the six elements must match within the default 1E-05.
        /// </summary>
        public bool Equals(Matrix2D other)
        {
            return M11.DeltaEquals(other.M11) && M21.DeltaEquals(other.M21) &&
                   M12.DeltaEquals(other.M12) && M22.DeltaEquals(other.M22) &&
                   Tx.DeltaEquals(other.Tx) && Ty.DeltaEquals(other.Ty);
        }

        public static Matrix2D Translation(double tx, double ty)
        {
            return new Matrix2D
            {
                M11 = 1,
                M22 = 1,
                Tx = tx,
                Ty = ty
            };
        }

        #endregion

        /// <summary>
        /// Standard affine product this·other. In the reading where a point maps to (M11·x + M12·y
        /// + Tx, M21·x + M22·y + Ty), the product applies other first and then this. The
        /// translation picks up this's linear part applied to other's translation, plus this's own
        /// translation.
        /// </summary>
        public Matrix2D Multiply(Matrix2D other)
        {
            return new Matrix2D
            {
                M11 = (M12 * other.M21) + (M11 * other.M11),
                M12 = (M12 * other.M22) + (M11 * other.M12),
                Tx = (M12 * other.Ty) + (M11 * other.Tx + Tx),
                M21 = (M22 * other.M21) + (M21 * other.M11),
                M22 = (M22 * other.M22) + (M21 * other.M12),
                Ty = (M22 * other.Ty) + (M21 * other.Tx + Ty)
            };
        }

        public static Matrix2D operator *(Matrix2D first, Matrix2D second)
        {
            return first.Multiply(second);
        }

        /// <summary>
        /// The translation part is -A⁻¹·t, written out. The initializer reads this matrix's
        /// original fields, so the order of the assignments does not matter.
        /// </summary>
        public Matrix2D Inverse()
        {
            double det = Determinant();
            if (Degenerate(det))
            {
                return Invalid;
            }

            return new Matrix2D
            {
                M11 = M22 / det,
                M12 = -M12 / det,
                Tx = (Ty * M12 - Tx * M22) / det,

                M21 = -M21 / det,
                M22 = M11 / det,
                Ty = (Tx * M21 - Ty * M11) / det
            };
        }

        public double Determinant()
        {
            return (M11 * M22 - M12 * M21);
        }

        /// <summary>
        /// NaN acts as "not supplied", in which case the determinant is computed here. The
        /// threshold scales with the squared element sizes. For identity, the threshold is 2/100000
        /// = 2E-05 against a determinant of 1, so it is not degenerate. For a uniform 0.001 scale,
        /// the threshold is 2E-11 and the determinant is 1E-06, so it still is not degenerate.
        /// </summary>
        public bool Degenerate(double determinant = double.NaN)
        {
            if (determinant.IsNan())
            {
                determinant = Determinant();
            }

            // Hack to catch zoom factors
            double threshold = (M11 * M11 + M22 * M22 + M12 * M12 + M21 * M21) / 100000;
            return determinant.DeltaEqualsZero(threshold) && (determinant < 0.01);
        }
    }
}
