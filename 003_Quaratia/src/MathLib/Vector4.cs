/*
 * Four-component vector used to apply and compose 4x5 colour matrices, in which each row holds
 * four weights and a fifth offset. Rows of the left matrix are read into vectors, columns are
 * assembled from the right matrix, and the dot-product operator yields each entry. Multiply
 * therefore gives M·v plus the offsets, and ColorMatrixCompound returns the matrix that applies
 * right first and then left.
 */
namespace Quaratia.MathLib;

public struct Vector4
{
    public readonly double CoOrd1;
    public readonly double CoOrd2;
    public readonly double CoOrd3;
    public readonly double CoOrd4;

    /// <summary>
    /// For j below 4, entry (i, j) is row i of left dotted with column j of right. Column 5 is
    /// left's offset plus left's row dotted with right's offsets, since left(right·v + r) + l =
    /// (left·right)·v + left·r + l. Both matrices need four rows of at least five entries.
    /// </summary>
    public static double[][] ColorMatrixCompound(double[][] left, double[][] right)
    {
        var topRowLeft = new Vector4(left[0]);
        var bottomRowLeft = new Vector4(left[1]);
        var botBotLeft = new Vector4(left[2]);
        var lastRowLeft = new Vector4(left[3]);

        var firstColmnRight = new Vector4(right[0][0], right[1][0], right[2][0], right[3][0]);
        var secondColmnRight = new Vector4(right[0][1], right[1][1], right[2][1], right[3][1]);
        var thirdColmnRight = new Vector4(right[0][2], right[1][2], right[2][2], right[3][2]);
        var fourthColmnRight = new Vector4(right[0][3], right[1][3], right[2][3], right[3][3]);
        var fifthColmnRight = new Vector4(right[0][4], right[1][4], right[2][4], right[3][4]);

        return new[]
        {

            new[] {topRowLeft*firstColmnRight, topRowLeft*secondColmnRight, topRowLeft*thirdColmnRight,
                topRowLeft*fourthColmnRight, left[0][4]+topRowLeft*fifthColmnRight},

            new[] {bottomRowLeft*firstColmnRight, bottomRowLeft*secondColmnRight, bottomRowLeft*thirdColmnRight,
                bottomRowLeft*fourthColmnRight, left[1][4]+bottomRowLeft*fifthColmnRight},

            new[] {botBotLeft*firstColmnRight, botBotLeft*secondColmnRight, botBotLeft*thirdColmnRight,
                botBotLeft*fourthColmnRight, left[2][4]+botBotLeft*fifthColmnRight},

            new[] {lastRowLeft*firstColmnRight, lastRowLeft*secondColmnRight, lastRowLeft*thirdColmnRight,
                lastRowLeft*fourthColmnRight, left[3][4]+lastRowLeft*fifthColmnRight}
        };
    }

    /// <summary>
    /// Applies a 4x5 colour matrix, in the layout of ColorMatrixCompound: column 5 is added as the
    /// offset.
    /// </summary>
    public static Vector4 Multiply(double[][] matrix, Vector4 vector)
    {

        var top = new Vector4(matrix[0]);
        var second = new Vector4(matrix[1]);
        var third = new Vector4(matrix[2]);
        var fourth = new Vector4(matrix[3]);

        return new Vector4(top*vector + matrix[0][4], second*vector + matrix[1][4],
            third*vector + matrix[2][4], fourth*vector + matrix[3][4]);
    }

    /// <summary>
    /// Returns new arrays on each call, so callers may change the result; the zero fifth column
    /// means no offset.
    /// </summary>
    public double[][] IdentityColorMatrix()
    {
        return new[]
        {
            new double[] {1, 0, 0, 0, 0},
            new double[] {0, 1, 0, 0, 0},
            new double[] {0, 0, 1, 0, 0},
            new double[] {0, 0, 0, 1, 0}
        };
    }

    public Vector4(double number1, double number2, double number3, double number4)
    {
        CoOrd1 = number1;
        CoOrd2 = number2;
        CoOrd3 = number3;
        CoOrd4 = number4;
    }

    /// <summary>
    /// Reads only the first four entries, which lets a five-entry colour matrix row serve as its
    /// weights.
    /// </summary>
    private Vector4(double[] array)
    {
        CoOrd1 = array[0];
        CoOrd2 = array[1];
        CoOrd3 = array[2];
        CoOrd4 = array[3];
    }

    /// <summary>
    /// Dot product rather than a component-wise product: (1, 2, 3, 4) * (1, 0, 0, 1) = 5.
    /// </summary>
    public static double operator*(Vector4 vector1, Vector4 vector2)
    {
        return vector1.CoOrd1*vector2.CoOrd1 + vector1.CoOrd2*vector2.CoOrd2 +
               vector1.CoOrd3*vector2.CoOrd3 + vector1.CoOrd4*vector2.CoOrd4;
    }

    public static Vector4 operator +(Vector4 vector1, Vector4 vector2)
    {
        return new Vector4(vector1.CoOrd1 + vector2.CoOrd1, vector1.CoOrd2 + vector2.CoOrd2,
            vector1.CoOrd3 + vector2.CoOrd3, vector1.CoOrd4 + vector2.CoOrd4);
    }

    public static Vector4 operator*(double coefficient, Vector4 vector)
    {
        return new Vector4(coefficient*vector.CoOrd1, coefficient*vector.CoOrd2, coefficient*vector.CoOrd3,
            coefficient*vector.CoOrd4);
    }
}
