using System;
using QUADATO.Harness.MathLib.DataHolders;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Geometry in the XY plane. 3D points and vectors are used with their x and y only;
    /// results keep the z of the first point where it makes sense.
    /// Angles are in radians, counter-clockwise from the X axis.
    /// </summary>
    public static class Math2D
    {
        private const float Eps = 1e-6f;
        private const float TwoPi = (float)(2 * Math.PI);
        private const int ArcPointsPerCircle = 64;

        /// <summary>Wraps an angle into [0, 2π).</summary>
        private static float Wrap(float a)
        {
            // The C# % keeps the sign of the dividend, so a negative input stays negative and
            // needs the correction below.
            a %= TwoPi;
            if (a < 0f)
            {
                a += TwoPi;
            }
            // Adding 2π to a tiny negative value, such as -1e-8, can round to exactly TwoPi in
            // float. Mapping that to 0 keeps the range half-open.
            return a >= TwoPi ? 0f : a;
        }

        private static float Cross(float ax, float ay, float bx, float by)
        {
            // This is the z of the 3D cross product; it is positive when b lies counter-clockwise
            // from a.
            return ax * by - ay * bx;
        }

        /// <summary>Angle in [0, 2π) of the direction from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public static float GetAngleFromXAxis(Point3 from, Point3 to)
        {
            return Wrap((float)Math.Atan2(to.y - from.y, to.x - from.x));
        }

        /// <summary>Angle in [0, 2π) of the direction from <paramref name="from"/> to the point at the end of position vector <paramref name="to"/>.</summary>
        public static float GetAngleFromXAxis(Point3 from, Vector3 to)
        {
            return GetAngleFromXAxis(from, to.ToPoint3());
        }

        /// <summary>Oriented angle in [0, 2π) at vertex <paramref name="vertex"/>, from the direction to <paramref name="a"/> to the direction to <paramref name="b"/>.</summary>
        public static float GetAngleFrom3Points(Point3 vertex, Point3 a, Point3 b)
        {
            // The difference of two values in [0, 2π) lies in (-2π, 2π). Example: a at 6.11 and b
            // at 0.17 give -5.94, wrapped to about 0.35.
            return Wrap(GetAngleFromXAxis(vertex, b) - GetAngleFromXAxis(vertex, a));
        }

        /// <summary>Oriented angle in [0, 2π) from <paramref name="a"/> to <paramref name="b"/> (double precision).</summary>
        public static double GetAngleFrom2VectorsD(Vector3 a, Vector3 b)
        {
            // Both Atan2 results lie in [-π, π], so for finite input each loop runs at most once.
            double angle = Math.Atan2(b.y, b.x) - Math.Atan2(a.y, a.x);
            while (angle < 0)
            {
                angle += 2 * Math.PI;
            }
            while (angle >= 2 * Math.PI)
            {
                angle -= 2 * Math.PI;
            }
            return angle;
        }

        /// <summary>Angle of the bisector of the (smaller) angle between the directions <paramref name="angle1"/> and <paramref name="angle2"/>.</summary>
        public static float GetAngleAcuteAxis(float angle1, float angle2)
        {
            // Adding the two unit vectors points along the bisector even across the 0/2π seam. For
            // angles 0.1 and 6.2 the sum points near 0, while the plain average 3.15 points the
            // opposite way.
            float x = (float)(Math.Cos(angle1) + Math.Cos(angle2));
            float y = (float)(Math.Sin(angle1) + Math.Sin(angle2));
            // For opposite directions the sum is only rounding noise, and Atan2 of noise is
            // arbitrary. Of the two perpendiculars, the one at angle1 + π/2 is chosen.
            if (Math.Abs(x) < Eps && Math.Abs(y) < Eps)
            {
                // opposite directions: the bisector is perpendicular to both
                return Wrap(angle1 + MathUtils.HalfPI);
            }
            return Wrap((float)Math.Atan2(y, x));
        }

        /// <summary>Unit vector in direction <paramref name="angle"/>.</summary>
        public static Vector3 GetVectorFromAngle(float angle)
        {
            return new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f);
        }

        /// <summary>Unit normal (turned 90° counter-clockwise) of the direction <paramref name="angle"/>.</summary>
        public static Vector3 GetNormalVector(float angle)
        {
            return GetVectorFromAngle(angle + MathUtils.HalfPI);
        }

        /// <summary>Unit normal of <paramref name="v"/> (turned 90° counter-clockwise in XY).</summary>
        public static Vector3 GetNormalVector(Vector3 v)
        {
            return new Vector3(-v.y, v.x, 0f).ToNormalized();
        }

        /// <summary>Vector of length <paramref name="size"/> in the direction from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public static Vector3 GetVectorFromTwoPointsAndSize(Point3 from, Point3 to, float size)
        {
            return new Vector3(to.x - from.x, to.y - from.y, 0f).ToNormalized() * size;
        }

        /// <summary>Unit vector along the bisector of <paramref name="a"/> and <paramref name="b"/>; NaN when they are opposite.</summary>
        public static Vector3 GetVectorsAxisVector(Vector3 a, Vector3 b)
        {
            // Each input is normalized first so the longer one cannot dominate. (4,0) and (0,1)
            // added raw give (4,1), which is off the 45° bisector.
            Vector3 sum = new Vector3(a.x, a.y, 0f).ToNormalized() + new Vector3(b.x, b.y, 0f).ToNormalized();
            float len = sum.Length;
            if (len < Eps)
            {
                // Opposite inputs sum to almost zero, so there is no direction to divide out.
                return Vector3.Invalid;
            }
            return sum / len;
        }

        /// <summary>Point at distance <paramref name="dist"/> from <paramref name="p"/> in direction <paramref name="angle"/>.</summary>
        public static Point3 GetRelativePoint(Point3 p, float dist, float angle)
        {
            return new Point3(p.x + dist * (float)Math.Cos(angle), p.y + dist * (float)Math.Sin(angle), p.z);
        }

        /// <summary>Point at distance <paramref name="dist"/> from <paramref name="p"/> in direction (<paramref name="dx"/>, <paramref name="dy"/>).</summary>
        public static Point3 GetRelativePoint(Point3 p, float dx, float dy, float dist)
        {
            float len = (float)Math.Sqrt(dx * dx + dy * dy);
            // A zero direction has no angle, so this returns Invalid instead of dividing by zero.
            // A negative dist moves backwards.
            if (len < Eps)
            {
                return Point3.Invalid;
            }
            return new Point3(p.x + dx / len * dist, p.y + dy / len * dist, p.z);
        }

        /// <summary>Point at distance <paramref name="dist"/> from <paramref name="p"/> in direction <paramref name="dir"/>.</summary>
        public static Point3 GetRelativePoint(Point3 p, Vector3 dir, float dist)
        {
            return GetRelativePoint(p, dir.x, dir.y, dist);
        }

        /// <summary>Point at distance <paramref name="dist"/> from <paramref name="p"/> towards <paramref name="towards"/>.</summary>
        public static Point3 GetRelativePoint(Point3 p, Point3 towards, float dist)
        {
            return GetRelativePoint(p, towards.x - p.x, towards.y - p.y, dist);
        }

        /// <summary><paramref name="p"/> moved by <paramref name="offset"/>.</summary>
        public static Point3 GetRelativePoint(Point3 p, Vector3 offset)
        {
            return p + offset;
        }

        /// <summary><paramref name="p"/> moved by <paramref name="offset"/>.</summary>
        public static Point2 GetRelativePoint(Point2 p, Vector2 offset)
        {
            return p + offset;
        }

        /// <summary>Point at distance <paramref name="dist"/> from <paramref name="p"/> in direction <paramref name="dir"/>.</summary>
        public static Point2 GetRelativePoint(Point2 p, Vector2 dir, float dist)
        {
            return p + dir.ToNormalized() * dist;
        }

        /// <summary>Midpoint of two points.</summary>
        public static Point3 GetCenterPoint(Point3 a, Point3 b)
        {
            // Unlike the distance methods, this averages z as well.
            return new Point3((a.x + b.x) / 2f, (a.y + b.y) / 2f, (a.z + b.z) / 2f);
        }

        /// <summary>Midpoint of two points.</summary>
        public static Point2 GetCenterPoint(Point2 a, Point2 b)
        {
            return new Point2((a.x + b.x) / 2f, (a.y + b.y) / 2f);
        }

        /// <summary>Midpoint of two points.</summary>
        public static Point3 GetPointBetween(Point3 a, Point3 b)
        {
            return GetCenterPoint(a, b);
        }

        /// <summary>Distance of two points in XY.</summary>
        public static float GetPointPointDistance(Point3 a, Point3 b)
        {
            return (float)Math.Sqrt(GetPointPointDistanceSquared(a, b));
        }

        /// <summary>Distance of two points.</summary>
        public static float GetPointPointDistance(Point2 a, Point2 b)
        {
            return a.Distance(b);
        }

        /// <summary>Distance of a point (its x, y) and a 2D point.</summary>
        public static float GetPointPointDistance(Point3 a, Point2 b)
        {
            return a.ToPoint2().Distance(b);
        }

        /// <summary>Squared distance of two points in XY.</summary>
        public static float GetPointPointDistanceSquared(Point3 a, Point3 b)
        {
            float dx = b.x - a.x, dy = b.y - a.y;
            return dx * dx + dy * dy;
        }

        /// <summary>Orthogonal projection of <paramref name="p"/> onto the line through <paramref name="a"/> and <paramref name="b"/>.</summary>
        public static Point3 GetPointProjectionOntoLine(Point2 p, Point2 a, Point2 b)
        {
            float dx = b.x - a.x, dy = b.y - a.y;
            float len2 = dx * dx + dy * dy;
            // The squared length is compared with the squared tolerance, so this means a length
            // below 1e-6. A degenerate line projects onto a.
            if (len2 < Eps * Eps)
            {
                return new Point3(a.x, a.y, 0f);
            }
            // t is the position along a→b and is not clamped, so the result may lie outside the
            // segment. Example: a=(0,0), b=(2,0), p=(3,5) gives t=1.5 and the point (3,0).
            float t = ((p.x - a.x) * dx + (p.y - a.y) * dy) / len2;
            return new Point3(a.x + t * dx, a.y + t * dy, 0f);
        }

        /// <summary>True when the three points lie on one line (within a small tolerance).</summary>
        public static bool AreCollinear(Point3 a, Point3 b, Point3 c)
        {
            float abx = b.x - a.x, aby = b.y - a.y, acx = c.x - a.x, acy = c.y - a.y;
            // |cross| = |ab|·|ac|·sinθ, so for long vectors this tests the sine against 1e-5. The
            // floor of 1 makes it an absolute test for short ones. Example: ab=(100,0),
            // ac=(200,0.1) gives cross 10 and limit about 0.2, so the points count as collinear.
            float scale = Math.Max(1f, (float)(Math.Sqrt(abx * abx + aby * aby) * Math.Sqrt(acx * acx + acy * acy)));
            return Math.Abs(Cross(abx, aby, acx, acy)) <= 1e-5f * scale;
        }

        /// <summary>Turn of a, b, c: 1 counter-clockwise, -1 clockwise, 0 collinear.</summary>
        public static int Orientation(Point3 a, Point3 b, Point3 c)
        {
            // Testing collinearity first makes near-zero crosses return 0 instead of a sign taken
            // from rounding noise.
            if (AreCollinear(a, b, c))
            {
                return 0;
            }
            return Cross(b.x - a.x, b.y - a.y, c.x - a.x, c.y - a.y) > 0f ? 1 : -1;
        }

        /// <summary>True when <paramref name="p"/> lies on the segment from <paramref name="a"/> to <paramref name="b"/> (within a small tolerance).</summary>
        public static bool IsPointOnLineSegment(Point3 p, Point3 a, Point3 b)
        {
            if (!AreCollinear(a, b, p))
            {
                return false;
            }
            // p is already known to lie on the line, so a bounding-box test is enough. The slack
            // grows with the segment length.
            float tol = 1e-5f * Math.Max(1f, GetPointPointDistance(a, b));
            return p.x >= Math.Min(a.x, b.x) - tol && p.x <= Math.Max(a.x, b.x) + tol
                && p.y >= Math.Min(a.y, b.y) - tol && p.y <= Math.Max(a.y, b.y) + tol;
        }

        /// <summary>
        /// Intersection of the line through <paramref name="p1"/> with normal <paramref name="n1"/> and the line through
        /// <paramref name="p2"/> with normal <paramref name="n2"/> (in XY); <see cref="Point3.Invalid"/> when they are parallel.
        /// </summary>
        public static Point3 GetCrossLinesPoint(Point3 p1, Vector3 n1, Point3 p2, Vector3 n2)
        {
            // Turning each normal by 90° gives the direction of its line.
            return CrossLines(p1, new Vector3(-n1.y, n1.x, 0f), p2, new Vector3(-n2.y, n2.x, 0f));
        }

        /// <summary>Crossing of the segments a1-a2 and b1-b2; <see cref="Point3.Invalid"/> when they do not cross.</summary>
        public static Point3 GetCrossLinesPoint(Point3 a1, Point3 a2, Point3 b1, Point3 b2)
        {
            return GetCrossSectionsPoint(a1, a2, b1, b2);
        }

        /// <summary>Intersection of the line through <paramref name="a1"/>, <paramref name="a2"/> and the line through <paramref name="b1"/>, <paramref name="b2"/>.</summary>
        public static Point3 GetLineLineIntersection(Point3 a1, Point3 a2, Point3 b1, Point3 b2)
        {
            return CrossLines(a1, new Vector3(a1, a2), b1, new Vector3(b1, b2));
        }

        /// <summary>Intersection of the segments a1-a2 and b1-b2; <see cref="Point3.Invalid"/> when they do not cross.</summary>
        public static Point3 GetCrossSectionsPoint(Point3 a1, Point3 a2, Point3 b1, Point3 b2)
        {
            Vector3 va = new Vector3(a1, a2), vb = new Vector3(b1, b2);
            float t, u;
            // t is the position along a1-a2 and u the position along b1-b2. Parallel segments,
            // including overlapping collinear ones, give Invalid.
            if (!LineParam(a1, va, b1, vb, out t) || !LineParam(b1, vb, a1, va, out u))
            {
                return Point3.Invalid;
            }
            // The Eps slack lets segments that only touch at an endpoint count as crossing.
            if (t < -Eps || t > 1f + Eps || u < -Eps || u > 1f + Eps)
            {
                return Point3.Invalid;
            }
            return new Point3(a1.x + t * va.x, a1.y + t * va.y, a1.z + t * va.z);
        }

        /// <summary>
        /// Intersection of the segment <paramref name="a1"/>-<paramref name="a2"/> with the line through <paramref name="p"/>
        /// perpendicular to <paramref name="v"/>; <see cref="Point3.Invalid"/> when there is none.
        /// </summary>
        public static Point3 GetCrossSectionsPoint(Point3 a1, Point3 a2, Point3 p, Vector3 v)
        {
            Vector3 va = new Vector3(a1, a2);
            // n is v turned by 90°, so the line through p is perpendicular to v.
            Vector3 n = new Vector3(-v.y, v.x, 0f);
            float t;
            if (!LineParam(a1, va, p, n, out t) || t < -Eps || t > 1f + Eps)
            {
                return Point3.Invalid;
            }
            return new Point3(a1.x + t * va.x, a1.y + t * va.y, a1.z + t * va.z);
        }

        /// <summary>Centre of the circle through three points; <see cref="Point3.Invalid"/> when they are collinear.</summary>
        public static Point3 GetCenterFrom3Points(Point3 a, Point3 b, Point3 c)
        {
            float bx = b.x - a.x, by = b.y - a.y, cx = c.x - a.x, cy = c.y - a.y;
            // d is four times the signed triangle area. It is tested against a fixed Eps, not one
            // scaled by the point spread.
            float d = 2f * Cross(bx, by, cx, cy);
            if (Math.Abs(d) < Eps)
            {
                return Point3.Invalid;
            }
            float b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            // This gives the circumcentre relative to a. Example: a=(0,0), b=(2,0), c=(0,2) gives
            // d=8, ux=uy=1, so the centre is (1,1).
            float ux = (cy * b2 - by * c2) / d;
            float uy = (bx * c2 - cx * b2) / d;
            return new Point3(a.x + ux, a.y + uy, a.z);
        }

        /// <summary>
        /// Points of the arc around <paramref name="center"/> from <paramref name="startAngle"/> to <paramref name="endAngle"/>,
        /// both ends included, with about <paramref name="ptsPerWholeCircle"/> points for a full circle.
        /// </summary>
        public static Point3[] GenerateArcPoints(Point3 center, float radius, float startAngle, float endAngle, int ptsPerWholeCircle)
        {
            // Example: a sweep of π at 64 points per circle gives 32 segments and 33 points. If
            // endAngle < startAngle the points run clockwise. A zero sweep still gives one segment
            // with two equal points.
            int n = (int)Math.Ceiling(Math.Abs(endAngle - startAngle) / TwoPi * Math.Max(ptsPerWholeCircle, 1));
            return ArcPoints(center, radius, startAngle, endAngle, Math.Max(n, 1));
        }

        /// <summary>
        /// Points of the arc around <paramref name="center"/> from <paramref name="startAngle"/> to <paramref name="endAngle"/>,
        /// both ends included, with segments not longer than <paramref name="segmentLength"/>.
        /// </summary>
        public static Point3[] GenerateArcPoints(Point3 center, float radius, float startAngle, float endAngle, float segmentLength)
        {
            float arc = Math.Abs(endAngle - startAngle) * Math.Abs(radius);
            // segmentLength ≤ 0 gives a single chord. Example: radius 2 with a sweep of π/2 gives
            // an arc of about 3.14, so segmentLength 1 gives 4 segments.
            int n = segmentLength > 0f ? (int)Math.Ceiling(arc / segmentLength) : 1;
            return ArcPoints(center, radius, startAngle, endAngle, Math.Max(n, 1));
        }

        /// <summary>
        /// <paramref name="segments"/> + 1 points of the elliptical arc center + major·cos(t) + minor·sin(t),
        /// t from <paramref name="startAngle"/> to <paramref name="endAngle"/>.
        /// </summary>
        public static Point3[] GenerateEllipticalArcPoints3D(Point3 center, Vector3 minor, Vector3 major, float startAngle, float endAngle, int segments)
        {
            // Guards against division by zero and a negative array size for segments ≤ 0.
            segments = Math.Max(segments, 1);
            Point3[] pts = new Point3[segments + 1];
            for (int i = 0; i <= segments; i++)
            {
                float t = startAngle + (endAngle - startAngle) * i / segments;
                // At t=0 the point is center + major. major and minor are used as given, without
                // being made perpendicular.
                pts[i] = center + major * (float)Math.Cos(t) + minor * (float)Math.Sin(t);
            }
            return pts;
        }

        /// <summary>Points of the circular arc <paramref name="arc"/> (64 points for a full circle).</summary>
        public static Point3[] GenerateArcPoints(ArcVals arc)
        {
            // ArcVals Start and End are fractions of a turn. Sweep always goes counter-clockwise,
            // so equal values draw a full circle.
            float start = arc.Start * TwoPi;
            return GenerateArcPoints(arc.Center, arc.Radius, start, start + Sweep(arc.Start, arc.End) * TwoPi, ArcPointsPerCircle);
        }

        /// <summary>Points of the elliptical arc <paramref name="arc"/> (64 points for a full turn).</summary>
        public static Point3[] GenerateEllipticalArcPoints(ElArcVals arc)
        {
            float sweep = Sweep(arc.Start, arc.End);
            // The sweep is in turns; a quarter turn (0.25) gives 16 segments.
            int n = Math.Max(1, (int)Math.Ceiling(sweep * ArcPointsPerCircle));
            float start = arc.Start * TwoPi;
            return GenerateEllipticalArcPoints3D(arc.Center, arc.MinorOffset, arc.MajorOffset, start, start + sweep * TwoPi, n);
        }

        /// <summary>Counter-clockwise sweep from start to end as fraction of a turn (a full turn when equal).</summary>
        private static float Sweep(float start, float end)
        {
            float sweep = end - start;
            // An end below start wraps forward; start 0.75 and end 0.25 give 0.5.
            while (sweep <= 0f)
            {
                sweep += 1f;
            }
            return sweep;
        }

        private static Point3[] ArcPoints(Point3 center, float radius, float startAngle, float endAngle, int segments)
        {
            Point3[] pts = new Point3[segments + 1];
            for (int i = 0; i <= segments; i++)
            {
                float a = startAngle + (endAngle - startAngle) * i / segments;
                pts[i] = GetRelativePoint(center, radius, a);
            }
            return pts;
        }

        /// <summary>Intersection of the line p1 + t·v1 with the line p2 + s·v2 (in XY); <see cref="Point3.Invalid"/> when parallel.</summary>
        private static Point3 CrossLines(Point3 p1, Vector3 v1, Point3 p2, Vector3 v2)
        {
            float t;
            if (!LineParam(p1, v1, p2, v2, out t))
            {
                return Point3.Invalid;
            }
            return new Point3(p1.x + t * v1.x, p1.y + t * v1.y, p1.z + t * v1.z);
        }

        /// <summary>Parameter t of the crossing of line p1 + t·v1 with line p2 + s·v2 (in XY); false when parallel.</summary>
        private static bool LineParam(Point3 p1, Vector3 v1, Point3 p2, Vector3 v2, out float t)
        {
            // d is |v1||v2|·sin of the angle between the lines, so dividing by scale tests that
            // sine against 1e-7 whatever the lengths. A zero-length direction gives scale 0 and
            // counts as parallel.
            float d = Cross(v1.x, v1.y, v2.x, v2.y);
            float scale = (float)(Math.Sqrt(v1.x * v1.x + v1.y * v1.y) * Math.Sqrt(v2.x * v2.x + v2.y * v2.y));
            if (scale == 0f || Math.Abs(d) <= 1e-7f * scale)
            {
                t = float.NaN;
                return false;
            }
            t = Cross(p2.x - p1.x, p2.y - p1.y, v2.x, v2.y) / d;
            return true;
        }
    }
}
