/*
 * Checks the math library: affine 2D and color matrices, number base and hex conversion, numeric
 * helpers, ranges given as start and length, and a page heap that keeps free pages as merged
 * ranges. Each fact builds its own objects, so no state is shared between them.
 */
using Quaratia.Core.Utils;
using Quaratia.IO;
using Quaratia.Linq;
using Quaratia.MathLib;
using Range = Quaratia.Core.Utils.Range;

namespace Tests.MathLib;

public class NumberTests
{
    [Fact]
    public void MatricesComposeAndInvert()
    {
        // A translation times a quarter turn keeps determinant 1, so the inverse exists and
        // multiplying by it gives the identity.
        var both = Matrix2D.Translation(3, 4) * Matrix2D.Rotation(Math.PI / 2);
        Assert.True(both.Equals(new Matrix2D(0, -1, 1, 0, 3, 4)), both.ToString());
        Assert.Equal(1, both.Determinant(), 9);
        Assert.True(both.Inverse().Equals(new Matrix2D(0, 1, -1, 0, -4, 3)), both.Inverse().ToString());
        Assert.True((both * both.Inverse()).IsIdentity());

        var scaleAndShift = new[]
        {
            new double[] { 2, 0, 0, 0, 0.1 },
            new double[] { 0, 2, 0, 0, 0 },
            new double[] { 0, 0, 2, 0, 0 },
            new double[] { 0, 0, 0, 1, 0 }
        };
        var shift = new Vector4().IdentityColorMatrix();
        shift[1][4] = 0.5;
        // The shift's 0.5 offset on row 1 comes out doubled to 1.0, while row 0 keeps its own 0.1.
        var compound = Vector4.ColorMatrixCompound(scaleAndShift, shift);
        Assert.Equal(new[] { 0, 2, 0, 0, 1.0 }, compound[1]);
        Assert.Equal(new[] { 2, 0, 0, 0, 0.1 }, compound[0]);
        // Dot product: (1, 2, 3, 4)·(2, 2, 2, 1) = 2 + 4 + 6 + 4 = 16.
        Assert.Equal(16, new Vector4(1, 2, 3, 4) * (2 * new Vector4(1, 1, 1, 0.5)));
        // The fifth column adds a constant, so row 0 gives 2 × 1 + 0.1 = 2.1.
        var moved = Vector4.Multiply(scaleAndShift, new Vector4(1, 1, 1, 1));
        Assert.Equal(2.1, moved.CoOrd1, 9);
        Assert.Equal(1, moved.CoOrd4);
    }

    [Fact]
    public void SingularMatrixHasNoInverse()
    {
        // Determinant 1 × 4 − 2 × 2 = 0.
        var flat = new Matrix2D(1, 2, 2, 4, 5, 6);
        Assert.True(flat.Degenerate());
        Assert.True(flat.Inverse().IsInvalid());
        Assert.False(Matrix2D.Identity.Degenerate());
    }

    [Fact]
    public void NumbersConvertBetweenBasesAndHex()
    {
        Assert.Equal("FF", BaseN.FromULong(255, 16));
        Assert.Equal(71, BaseN.ToLong("1Z", 36));
        Assert.Equal("0", BaseN.FromInt(0, 2));
        // 88 = 1 × 62 + 26; with this ordering digit 1 is 'b' and digit 26 is 'A'.
        Assert.Equal("bA", BaseN.FromULong(62 + 26, 62, BaseN.Ordering.LowerUpperNumbers));
        Assert.Equal(88, BaseN.ToLong("bA", 62, BaseN.Ordering.LowerUpperNumbers));
        Assert.Equal(new byte[] { 0x1F, 0xA0 }, Hex.GetBytes("1fA0"));
        Assert.Throws<ArgumentException>(() => Hex.GetBytes("zz"));
    }

    [Fact]
    public void MathHelpersRangesAndPageHeapsWork()
    {
        Assert.Equal(330, (-30.0).ModPos(360));
        Assert.Equal(2.5, 7.0.Trap(0, 2.5));
        Assert.True(450.0.IsDegrees90());
        Assert.True(1.000001.DeltaEqualsOne());
        Assert.Equal(3, 2.5.RoundAway());
        Assert.Equal(10, MathAdditions.CeilingToNearestMultiple(7, 5));
        Assert.Equal(16, 12.0.PointsToPixels());
        Assert.Equal("[3, 2, 1]", MathAdditions.Range(3, 1).ListString());

        // Start 2 and length 3 give End 5, which is exclusive, so (10, 5) misses (0, 10).
        Range range = (2, 3);
        Assert.Equal(5, range.End);
        Assert.Equal(new Range(4, 3), range + 2);
        Assert.True(new Range(0, 10).Intersects((8, 5)));
        Assert.False(new Range(0, 10).Intersects((10, 5)));
        Assert.True(new Range(4, 2).Intersects((0, 10)));

        var heap = new PageHeap();
        heap.Add(5);
        heap.Add(6);
        heap.Add(3);
        // Pages 5 and 6 merge into (5, 2); GetFreePage hands out the lowest page first.
        Assert.Equal(new Range[] { (5, 2), (3, 1) }, heap.RangesArray);
        Assert.Equal(3, heap.First);
        Assert.Equal(3, heap.GetFreePage());
        Assert.Equal(5, heap.GetFreePage());
        Assert.Equal(new Range[] { (6, 1) }, heap.RangesArray);
    }

    [Fact]
    public void PageHeapKeepsRangesDescendingAndMergesNeighbours()
    {
        var heap = new PageHeap();
        heap.AddRange(new Range[] { (10, 1), (5, 1), (1, 1), (3, 1), (6, 2), (8, 1), (20, 2) });
        // Pages 5 to 8 merge into (5, 4); 10, 3 and 1 stay apart since 9, 4 and 2 are missing.
        Assert.Equal(new Range[] { (20, 2), (10, 1), (5, 4), (3, 1), (1, 1) }, heap.RangesArray);

        heap.Add((5, 1));
        heap.Add((20, 1));
        heap.Add((1, 1));
        // Re-adding free pages changes nothing, but ranges reaching past a free run throw, leaving
        // five ranges.
        Assert.Throws<ArgumentOutOfRangeException>(() => heap.Add((5, 9)));
        Assert.Throws<ArgumentOutOfRangeException>(() => heap.Add((20, 3)));
        Assert.Equal(5, heap.Count());
    }
}
