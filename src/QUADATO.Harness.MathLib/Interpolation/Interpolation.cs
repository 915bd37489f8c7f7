using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib.Interpolation
{
    /// <summary>
    /// Curve interpolation: Catmull-Rom pieces, polycylinder segments (Catmull-Rom or rounded
    /// corners) and NURBS knot vectors.
    /// </summary>
    public static class Interpolation
    {
        /// <summary>Point of the Catmull-Rom curve between p1 (t = 0) and p2 (t = 1).</summary>
        public static Point3 InterpolateCatmullRom(Point3 p0, Point3 p1, Point3 p2, Point3 p3, float t)
        {
            return Hermite(p1, p2, (p2 - p0) * 0.5f, (p3 - p1) * 0.5f, t);
        }

        /// <summary>
        /// count points (both ends included) of the cardinal spline between p1 and p2 whose
        /// tangents are tension times the chord of the neighbours (0.5 is plain Catmull-Rom).
        /// </summary>
        public static Point3[] InterpolateCatmullRomEnh(Point3 p0, Point3 p1, Point3 p2, Point3 p3, int count, float tension)
        {
            count = Math.Max(2, count);
            Point3 m1 = (p2 - p0) * tension;
            Point3 m2 = (p3 - p1) * tension;
            var res = new Point3[count];
            for (int i = 0; i < count; i++)
            {
                res[i] = Hermite(p1, p2, m1, m2, (float)i / (count - 1));
            }
            res[0] = p1;
            res[count - 1] = p2;
            return res;
        }

        /// <summary>Number of points for the curve between p1 and p2: one more for each break angle the direction turns by.</summary>
        public static int GetPointsPerSegment(Point3 p0, Point3 p1, Point3 p2, Point3 p3, float breakAngle)
        {
            float turn = Angle(new Vector3(p0, p1), new Vector3(p1, p2)) + Angle(new Vector3(p1, p2), new Vector3(p2, p3));
            return PointsFor(turn, breakAngle);
        }

        /// <summary>Number of points for a curve around p1: one more for each break angle the direction turns by.</summary>
        public static int GetPointsPerSegment(Point3 p0, Point3 p1, Point3 p2, float breakAngle)
        {
            return PointsFor(Angle(new Vector3(p0, p1), new Vector3(p1, p2)), breakAngle);
        }

        /// <summary>
        /// Makes the virtual neighbours usable: a neighbour lying on its segment end is moved to
        /// the mirror image of the other end, so the end directions are defined.
        /// </summary>
        public static void TrimPoints_Legacy(ref PolycylinderPoint p0, ref PolycylinderControlPoint p1, ref PolycylinderControlPoint p2, ref PolycylinderPoint p3)
        {
            Point3 a1 = p1;
            Point3 a2 = p2;
            if (p0 == null || ((Point3)p0).Distance(a1) < 1e-6f)
            {
                p0 = new PolycylinderPoint(a1 * 2f - a2);
            }
            if (p3 == null || ((Point3)p3).Distance(a2) < 1e-6f)
            {
                p3 = new PolycylinderPoint(a2 * 2f - a1);
            }
        }

        /// <summary>
        /// Points of the polycylinder segment from p1 to p2 (ends included; a rounded corner at p1
        /// makes it start at the arc start, one at p2 end at its arc start). Directions turn by at
        /// most the break angle between two points.
        /// </summary>
        public static Point3[] InterpolatePolycylinderSegmentLegacy(PolycylinderPoint p0, PolycylinderControlPoint p1, PolycylinderControlPoint p2, PolycylinderPoint p3, float breakAngle, bool forceMiddlePoint)
        {
            TrimPoints_Legacy(ref p0, ref p1, ref p2, ref p3);
            var seg = new InterpolationSegmentLogic(p0, p1, p2, p3, forceMiddlePoint);
            var res = new List<Point3>();
            if (seg.InterpolateCatmullRomOnePiece)
            {
                Point3[] p = seg.PointsOnePiece;
                int n = GetPointsPerSegment(p[0], p[1], p[2], p[3], breakAngle);
                if (forceMiddlePoint && n % 2 == 0)
                {
                    n++;
                }
                return InterpolateCatmullRomEnh(p[0], p[1], p[2], p[3], n, 0.5f);
            }
            if (seg.FirstPartIsCatmull)
            {
                Point3[] p = seg.PointsFirstPart;
                res.AddRange(InterpolateCatmullRomEnh(p[0], p[1], p[2], p[3], GetPointsPerSegment(p[0], p[1], p[2], breakAngle), 0.5f));
            }
            else
            {
                res.AddRange(seg.FirstPartRoundedCornerParameters.GetArcPoints(breakAngle));
            }
            if (seg.SecondPartIsCatmull)
            {
                Point3[] p = seg.PointsSecondPart;
                res.AddRange(InterpolateCatmullRomEnh(p[0], p[1], p[2], p[3], GetPointsPerSegment(p[1], p[2], p[3], breakAngle), 0.5f).Skip(1));
            }
            else
            {
                res.AddRange(seg.SecondPartRoundedCornerParameters.GetArcPoints(breakAngle).Skip(1));
            }
            return res.ToArray();
        }

        /// <summary>Clamped uniform knot vector (0..1) of a NURBS curve of the given degree and control point count.</summary>
        public static IEnumerable<float> ComputeKnots(int degree, int controlPointCount)
        {
            int p = Math.Max(1, degree);
            int n = controlPointCount;
            int inner = n - p - 1;
            var knots = new List<float>(n + p + 1);
            for (int i = 0; i <= p; i++)
            {
                knots.Add(0f);
            }
            for (int i = 1; i <= inner; i++)
            {
                knots.Add((float)i / (inner + 1));
            }
            for (int i = 0; i <= p; i++)
            {
                knots.Add(1f);
            }
            return knots;
        }

        /// <summary>The points as polycylinder points.</summary>
        public static List<PolycylinderPoint> ToPolycylinderPoints(this IEnumerable<Point3> points)
        {
            return points == null ? new List<PolycylinderPoint>() : points.Select(p => new PolycylinderPoint(p)).ToList();
        }

        private static Point3 Hermite(Point3 a, Point3 b, Point3 ma, Point3 mb, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return a * (2 * t3 - 3 * t2 + 1) + ma * (t3 - 2 * t2 + t) + b * (-2 * t3 + 3 * t2) + mb * (t3 - t2);
        }

        private static int PointsFor(float turn, float breakAngle)
        {
            if (breakAngle <= 1e-4f)
            {
                breakAngle = 1e-4f;
            }
            return Math.Max(2, Math.Min(512, (int)Math.Ceiling(turn / breakAngle) + 1));
        }

        private static float Angle(Vector3 a, Vector3 b)
        {
            float la = a.Length;
            float lb = b.Length;
            if (la < 1e-9f || lb < 1e-9f)
            {
                return 0f;
            }
            return (float)Math.Acos(Math.Max(-1d, Math.Min(1d, a.DotProduct(b) / (la * lb))));
        }
    }
}
