using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Lists
{
    /// <summary>
    /// Collects the points of a polyline, leaving out a point equal to the last one collected
    /// (so there are no zero-length segments).
    /// </summary>
    public class Point3ListUnique : IEnumerable<Point3>
    {
        /// <summary>Tolerance for equal points.</summary>
        public const float Eps = 1e-6f;

        private readonly Point3List _points = new Point3List();

        /// <summary>Adds the point unless it equals the last point.</summary>
        public void Add(Point3 point)
        {
            if (_points.Count > 0 && _points[_points.Count - 1].EqualsWithEps(point, Eps))
            {
                return;
            }
            _points.Add(point);
        }

        /// <summary>Adds the points, each unless it equals the point before it.</summary>
        public void AddRange(IEnumerable<Point3> points)
        {
            foreach (Point3 p in points)
            {
                Add(p);
            }
        }

        /// <summary>The collected points as a new list.</summary>
        public List<Point3> GetList()
        {
            return new List<Point3>(_points);
        }

        /// <inheritdoc/>
        public IEnumerator<Point3> GetEnumerator()
        {
            return _points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
