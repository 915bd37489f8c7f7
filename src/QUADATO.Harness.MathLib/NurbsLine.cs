using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A straight line segment written as a NURBS curve of a given degree.
    /// </summary>
    public class NurbsLine
    {
        /// <summary>Creates the line from p1 to p2 with the given degree (at least 1).</summary>
        public NurbsLine(Point3 p1, Point3 p2, int degree)
        {
            int p = Math.Max(1, degree);
            var points = new List<Point3>();
            for (int i = 0; i <= p; i++)
            {
                float t = (float)i / p;
                points.Add(p1 + (p2 - p1) * t);
            }
            CurveParameters = new NurbsCurveParameters(p, points,
                Enumerable.Repeat(1f, p + 1),
                Enumerable.Repeat(0f, p + 1).Concat(Enumerable.Repeat(1f, p + 1)));
        }

        /// <summary>The NURBS data of the line.</summary>
        public NurbsCurveParameters CurveParameters { get; private set; }
    }
}
