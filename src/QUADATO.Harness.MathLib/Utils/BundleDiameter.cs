using System;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Geometry of bundles (bent tubes) along a polyline.
    /// </summary>
    public static class BundleDiameter
    {
        /// <summary>
        /// Bend radius at <paramref name="cur"/>: the radius of the circle through the three consecutive points;
        /// <see cref="float.MaxValue"/> when they lie on a straight line.
        /// </summary>
        public static float BendRadius(Point3 prev, Point3 cur, Point3 next)
        {
            Vector3 a = new Vector3(cur, prev);
            Vector3 b = new Vector3(cur, next);
            Vector3 c = new Vector3(prev, next);
            float cross = a.CrossProduct(b).Length;
            if (cross <= 1e-12f)
            {
                return float.MaxValue;
            }
            return a.Length * b.Length * c.Length / (2f * cross);
        }
    }
}
