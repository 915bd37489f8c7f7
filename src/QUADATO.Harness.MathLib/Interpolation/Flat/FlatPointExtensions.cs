using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Extension methods for sequences of flat points.
    /// </summary>
    public static class FlatPointExtensions
    {
        /// <summary>The points transformed by a matrix (null entries stay null).</summary>
        public static IEnumerable<FlatPoint> Transform(this IEnumerable<FlatPoint> points, Matrix4 m)
        {
            return (points ?? Enumerable.Empty<FlatPoint>()).Select(p => m * p);
        }
    }
}
