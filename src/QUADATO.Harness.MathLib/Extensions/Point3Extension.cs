using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.MathLib.Extensions
{
    /// <summary>
    /// Helpers for sequences of points.
    /// </summary>
    public static class Point3Extension
    {
        /// <summary>The points as a new <see cref="Point3List"/>.</summary>
        public static Point3List ToPoint3List(this IEnumerable<Point3> points)
        {
            return new Point3List(points ?? Enumerable.Empty<Point3>());
        }

        /// <summary>The XY parts of the points as a new <see cref="Point2List"/>.</summary>
        public static Point2List ToPoint2List(this IEnumerable<Point3> points)
        {
            return new Point2List((points ?? Enumerable.Empty<Point3>()).Select(p => p.ToPoint2()));
        }
    }
}
