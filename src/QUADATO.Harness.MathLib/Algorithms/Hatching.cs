/*
 * Hatches a polygonal region in the XY plane by building the region's outline with some edges bent
 * into arcs, then cutting that outline with evenly spaced parallel lines. GenerateLinePoints keeps
 * only the bend circles that belong to a rounded end and passes them to BuildRing. BuildRing turns
 * each edge that lies on one of those circles into a run of arc points. Each hatch line is
 * intersected with every ring edge, and the hits are paired into segments. The result is a flat
 * list in which each consecutive pair of points is one hatch segment.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.MathLib.Algorithms
{
    /// <summary>
    /// Hatching of a planar (XY) region by parallel lines.
    /// </summary>
    public static class Hatching
    {
        /// <summary>
        /// When the region would need more lines than this, an empty list is returned rather than a
        /// partial hatch.
        /// </summary>
        private const int MaxLines = 100000;

        /// <summary>
        /// Lines (as point pairs) at the given angle (radians, from the X axis) and spacing,
        /// shifted by offset, clipped to the region. The region is the ring of regionPoints;
        /// at a rounded start (the first two bend circles) or end (the last two), a ring edge whose
        /// both points lie on such a circle (center and radius from bendCenters/bendRadii) follows
        /// the circle instead of the straight line.
        /// </summary>
        public static Point3List GenerateLinePoints(Point3List regionPoints, Point3List bendCenters, List<float> bendRadii,
            float angle, float spacing, bool straightStart, bool straightEnd, bool sameStartCenter, bool sameEndCenter,
            float offset = 0f)
        {
            var res = new Point3List();
            // Spacing that is zero, negative or NaN fails the negated test, so it also yields an
            // empty result.
            if (regionPoints == null || regionPoints.Count < 3 || !(spacing > 0f))
            {
                return res;
            }

            var circles = new List<Tuple<Point3, float>>();
            for (int i = 0; bendCenters != null && bendRadii != null && i < bendCenters.Count && i < bendRadii.Count; i++)
            {
                // Circles 0 and 1 belong to the start and the rest to the end; a straight side
                // drops its circles.
                bool active = i < 2 ? !straightStart : !straightEnd;
                if (active && bendRadii[i] > 0f && bendCenters[i].IsValid())
                {
                    circles.Add(Tuple.Create(bendCenters[i], bendRadii[i]));
                }
            }

            List<Point3> ring = BuildRing(regionPoints, circles);

            double ca = Math.Cos(angle);
            double sa = Math.Sin(angle);
            // d: line direction, n: line normal
            Func<Point3, double> alongN = p => -sa * p.x + ca * p.y;
            Func<Point3, double> alongD = p => ca * p.x + sa * p.y;

            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (Point3 p in ring)
            {
                double v = alongN(p);
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }

            // For example, min 0.3, max 2.9, offset 0 and spacing 1 give first 1 and last 2, so
            // lines run at c = 1 and c = 2.
            long first = (long)Math.Ceiling((min - offset) / spacing);
            long last = (long)Math.Floor((max - offset) / spacing);
            if (last - first > MaxLines)
            {
                return res;
            }

            var hits = new List<Tuple<double, Point3>>();
            for (long k = first; k <= last; k++)
            {
                double c = offset + k * (double)spacing;
                hits.Clear();
                for (int i = 0; i < ring.Count; i++)
                {
                    Point3 a = ring[i];
                    Point3 b = ring[(i + 1) % ring.Count];
                    double da = alongN(a) - c;
                    double db = alongN(b) - c;
                    // The half-open sign test counts a vertex lying exactly on the line as
                    // non-negative, so the line crosses there only once.
                    if ((da < 0) == (db < 0))
                    {
                        continue;
                    }
                    // This is the fraction from a to b where the distance reaches zero; da -1 and
                    // db 3 give t 0.25.
                    float t = (float)(da / (da - db));
                    Point3 hit = a + (b - a) * t;
                    hits.Add(Tuple.Create(alongD(hit), hit));
                }
                // After sorting along the line direction, hits 0-1, 2-3 and so on enclose the
                // inside spans; an unpaired last hit is dropped.
                hits.Sort((x, y) => x.Item1.CompareTo(y.Item1));
                for (int i = 0; i + 1 < hits.Count; i += 2)
                {
                    res.Add(hits[i].Item2);
                    res.Add(hits[i + 1].Item2);
                }
            }
            return res;
        }

        /// <summary>The region ring with edges on bend circles replaced by arc points.</summary>
        private static List<Point3> BuildRing(Point3List points, List<Tuple<Point3, float>> circles)
        {
            var ring = new List<Point3>();
            for (int i = 0; i < points.Count; i++)
            {
                Point3 a = points[i];
                Point3 b = points[(i + 1) % points.Count];
                ring.Add(a);
                foreach (var circle in circles)
                {
                    Point3 c = circle.Item1;
                    float r = circle.Item2;
                    // The tolerance grows with the radius but is never below 1e-4.
                    float eps = Math.Max(1e-4f, r * 1e-3f);
                    if (Math.Abs(c.Distance(a) - r) > eps || Math.Abs(c.Distance(b) - r) > eps || a.Distance(b) < eps)
                    {
                        continue;
                    }
                    double a0 = Math.Atan2(a.y - c.y, a.x - c.x);
                    double a1 = Math.Atan2(b.y - c.y, b.x - c.x);
                    // Wrapping into [-pi, pi] makes the arc go the shorter way round between the
                    // two edge points.
                    double sweep = a1 - a0;
                    while (sweep > Math.PI)
                    {
                        sweep -= 2 * Math.PI;
                    }
                    while (sweep < -Math.PI)
                    {
                        sweep += 2 * Math.PI;
                    }
                    // Each step spans at most 7.5 degrees, with at least two steps; a 90 degree
                    // sweep gives 12 steps and 11 added points, with z interpolated linearly.
                    int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 24)));
                    for (int k = 1; k < n; k++)
                    {
                        double t = a0 + sweep * k / n;
                        float z = a.z + (b.z - a.z) * k / n;
                        ring.Add(new Point3((float)(c.x + r * Math.Cos(t)), (float)(c.y + r * Math.Sin(t)), z));
                    }
                    // Only the first circle that matches an edge is used.
                    break;
                }
            }
            return ring;
        }
    }
}
