// Stand-in for the outside document library's C1.Document.Util geometry helper: applying a 3x2 affine matrix to a point.
using System.Drawing;
using System.Numerics;

namespace C1.Document.Util
{
    public static class MatrixExtensions
    {
        /// <summary>The point transformed by the matrix (x' = x*M11 + y*M21 + M31, y' = x*M12 + y*M22 + M32).</summary>
        public static PointF Transform(this Matrix3x2 matrix, PointF point)
        {
            Vector2 v = Vector2.Transform(new Vector2(point.X, point.Y), matrix);
            return new PointF(v.X, v.Y);
        }
    }
}
