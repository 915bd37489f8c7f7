using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Lists
{
    /// <summary>
    /// A list of 2D points.
    /// </summary>
    public class Point2List : List<Point2>
    {
        /// <summary>Creates an empty list.</summary>
        public Point2List()
        {
        }

        /// <summary>Creates an empty list with the given capacity.</summary>
        public Point2List(int capacity)
            : base(capacity)
        {
        }

        /// <summary>Creates a list holding the given items.</summary>
        public Point2List(IEnumerable<Point2> items)
            : base(items)
        {
        }
    }
}
