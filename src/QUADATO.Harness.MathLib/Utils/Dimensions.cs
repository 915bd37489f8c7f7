using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Layout of linear dimensions (see <see cref="MathUtils.ComputeDimensionCoordinates"/>).
    /// </summary>
    public static class Dimensions
    {
        /// <summary>
        /// Lays out a linear dimension between p1 and p2 whose dimension line passes through tpos:
        /// start of the dimension line, text alignment and rotation, signed lengths of the two
        /// extension lines and their direction.
        /// </summary>
        public static void ComputeDimensionCoordinates(Point3 p1, Point3 p2, Point3 tpos, DimOrientation orient,
            ref Point3 leaderStart, ref TxtHLocation hloc, ref TxtVLocation vloc, ref float textRotation, Vector3 scaleRatio,
            ref float extension1, ref float extension2, ref float extensionAngle)
        {
            MathUtils.ComputeDimensionCoordinates(p1, p2, tpos, orient, ref leaderStart, ref hloc, ref vloc, ref textRotation,
                scaleRatio, out extension1, out extension2, out extensionAngle);
        }

        /// <summary>
        /// The lines (point pairs) of a linear dimension between p1 and p2 whose dimension line passes
        /// through tpos: the two extension lines, the dimension line and the two arrow heads. Also gives
        /// the text alignment and rotation.
        /// </summary>
        public static Point3List ComputeDimensionCoordinates(Point3 p1, Point3 p2, Point3 tpos, Vector3 scaleRatio, DimOrientation orient,
            ref TxtHLocation hloc, ref TxtVLocation vloc, ref float textRotation)
        {
            Point3 leaderStart = Point3.Invalid;
            MathUtils.ComputeDimensionCoordinates(p1, p2, tpos, orient, ref leaderStart, ref hloc, ref vloc, ref textRotation,
                scaleRatio, out float ext1, out float ext2, out float extAngle);
            MathUtils.ComputeDimensionCoordinates_CorrectOuterText(p1, p2, tpos, leaderStart, Vector3.Zero, orient, ext1, ext2, extAngle,
                scaleRatio, out Point3 dim1, out Point3 dim2, out Point3 leaderEnd,
                out Point3 base11, out Point3 base12, out Point3 base21, out Point3 base22);
            return new Point3List(new[]
            {
                p1, leaderStart,
                p2, leaderEnd,
                dim1, dim2,
                leaderStart, base11,
                leaderStart, base12,
                leaderEnd, base21,
                leaderEnd, base22
            });
        }
    }
}
