using System;
using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Geometry in 3D space. Angles are in radians.
    /// </summary>
    public static class Math3D
    {
        /// <summary>Tolerance used for comparing points and vectors.</summary>
        public const float Epsilon = 1e-5f;

        /// <summary>Distance of two points.</summary>
        public static float Distance(Point3 a, Point3 b)
        {
            return a.Distance(b);
        }

        /// <summary>Distance of two points in double precision.</summary>
        public static double DistanceD(Point3 a, Point3 b)
        {
            // Casting before subtracting keeps precision for large, close coordinates.
            double dx = (double)b.x - a.x, dy = (double)b.y - a.y, dz = (double)b.z - a.z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>Squared distance of two points.</summary>
        public static float DistanceSquared(Point3 a, Point3 b)
        {
            return a.DistanceSquared(b);
        }

        /// <summary>True when two points coincide within <see cref="Epsilon"/>.</summary>
        public static bool PointEqual(Point3 a, Point3 b)
        {
            // This tests per axis, not by Euclidean distance, so equal points may be up to
            // √3·Epsilon apart, and the test is not transitive.
            return Math.Abs(a.x - b.x) <= Epsilon && Math.Abs(a.y - b.y) <= Epsilon && Math.Abs(a.z - b.z) <= Epsilon;
        }

        /// <summary>True when two vectors coincide within <see cref="Epsilon"/>.</summary>
        public static bool VectorEqual(Vector3 a, Vector3 b)
        {
            return Math.Abs(a.x - b.x) <= Epsilon && Math.Abs(a.y - b.y) <= Epsilon && Math.Abs(a.z - b.z) <= Epsilon;
        }

        /// <summary>True when two vectors point in opposite directions.</summary>
        public static bool VectorsOpposite(Vector3 a, Vector3 b)
        {
            Vector3 na = a.ToNormalized(), nb = b.ToNormalized();
            // A zero-length input has no direction and never counts as opposite.
            if (na.IsZero() || nb.IsZero())
            {
                return false;
            }
            // The unit vectors are compared per axis, which allows roughly 1e-5 rad of deviation.
            return VectorEqual(na, -nb);
        }

        /// <summary>Point at distance <paramref name="dist"/> from <paramref name="p"/> in direction <paramref name="dir"/>.</summary>
        public static Point3 GetRelativePoint(Point3 p, Vector3 dir, float dist)
        {
            return p + dir.ToNormalized() * dist;
        }

        /// <summary>The point of <paramref name="points"/> nearest to <paramref name="p"/>; <see cref="Point3.Invalid"/> for no points.</summary>
        public static Point3 GetNearestPoint(Point3 p, IEnumerable<Point3> points)
        {
            Point3 best = Point3.Invalid;
            // The strict < keeps the first of equally near points, and squared distances avoid
            // square roots.
            float bestDist = float.MaxValue;
            foreach (Point3 q in points)
            {
                float d = p.DistanceSquared(q);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = q;
                }
            }
            return best;
        }

        /// <summary>Distance of <paramref name="p"/> from the line through <paramref name="a"/> and <paramref name="b"/>.</summary>
        public static float GetPointToLineDistance(Point3 p, Point3 a, Point3 b)
        {
            Vector3 ab = new Vector3(a, b);
            float len = ab.Length;
            if (len < Epsilon)
            {
                return p.Distance(a);
            }
            // |ab × ap| is the parallelogram area, and dividing by the base gives the height.
            // Example: a=(0,0,0), b=(2,0,0), p=(1,3,0) gives 6/2 = 3.
            return ab.CrossProduct(new Vector3(a, p)).Length / len;
        }

        /// <summary>True when <paramref name="p"/> is not farther than <paramref name="tolerance"/> from the segment <paramref name="a"/>-<paramref name="b"/>.</summary>
        public static bool PointOnLineSegment(Point3 a, Point3 b, Point3 p, float tolerance)
        {
            Vector3 ab = new Vector3(a, b);
            float len2 = ab.LengthSquared;
            // Clamping t to [0,1] measures to the segment, not the line. A zero-length segment
            // measures to a.
            float t = len2 > 0f ? Math.Max(0f, Math.Min(1f, ab.DotProduct(new Vector3(a, p)) / len2)) : 0f;
            return p.Distance(a + ab * t) <= tolerance;
        }

        /// <summary>
        /// Oriented angle in (-π, π] from <paramref name="a"/> to <paramref name="b"/>, seen against <paramref name="normal"/>
        /// (positive when turning counter-clockwise about the normal).
        /// </summary>
        public static float GetAngle(Vector3 a, Vector3 b, Vector3 normal)
        {
            float angle = a.GetAngle(b);
            // The sign comes from the cross product's side of normal, so only the direction of
            // normal matters. Parallel or opposite vectors get no sign, so opposite vectors give
            // +π.
            return a.CrossProduct(b).DotProduct(normal) < 0f ? -angle : angle;
        }

        /// <summary>Angle in [0, π] between <paramref name="a"/> and <paramref name="b"/>.</summary>
        public static float GetAngleFrom2Vectors(Vector3 a, Vector3 b)
        {
            return a.GetAngle(b);
        }

        /// <summary>
        /// Angle in [0, π] between <paramref name="a"/> and <paramref name="b"/>; <paramref name="axis"/> receives the unit
        /// axis of the rotation from a to b, or <paramref name="defaultAxis"/> when they are parallel.
        /// </summary>
        public static float GetAngleAndAxis(Vector3 a, Vector3 b, ref Vector3 axis, Vector3 defaultAxis)
        {
            Vector3 cross = a.CrossProduct(b);
            // |a×b| = |a||b|·sinθ, hence the scaled tolerance. Opposite vectors, where the angle
            // is π, also get defaultAxis.
            axis = cross.Length > Epsilon * Math.Max(1f, a.Length * b.Length) ? cross.ToNormalized() : defaultAxis;
            return a.GetAngle(b);
        }

        /// <summary>
        /// Points where the line through <paramref name="a"/> and <paramref name="b"/> meets the circle (sphere) with centre
        /// <paramref name="center"/> and radius <paramref name="radius"/>: none, one or two points, nearest to a first.
        /// </summary>
        public static Point3[] IntersectLineAndCircle(Point3 a, Point3 b, Point3 center, float radius)
        {
            Vector3 d = new Vector3(a, b);
            Vector3 f = new Vector3(center, a);
            // This solves |a + t·d − center|² = r² as qa·t² + qb·t + qc = 0. When a equals b there
            // is no line, so the result is empty.
            float qa = d.DotProduct(d);
            if (qa < Epsilon * Epsilon)
            {
                return new Point3[0];
            }
            float qb = 2f * f.DotProduct(d);
            float qc = f.DotProduct(f) - radius * radius;
            float disc = qb * qb - 4f * qa * qc;
            if (disc < 0f)
            {
                return new Point3[0];
            }
            // Only an exact zero counts as tangent. A near-tangent line returns two almost-equal
            // points.
            if (disc == 0f)
            {
                return new[] { a + d * (-qb / (2f * qa)) };
            }
            float s = (float)Math.Sqrt(disc);
            float t1 = (-qb - s) / (2f * qa), t2 = (-qb + s) / (2f * qa);
            // Ordering by |t| orders by distance from a, since t scales d. t is not limited, so
            // the points may lie beyond a or b. Example: a=(-2,0,0), b=(2,0,0) with the unit
            // circle at the origin gives t 0.25 and 0.75, i.e. (-1,0,0) then (1,0,0).
            return Math.Abs(t1) <= Math.Abs(t2) ? new[] { a + d * t1, a + d * t2 } : new[] { a + d * t2, a + d * t1 };
        }

        /// <summary>
        /// Intersection of the line through <paramref name="a1"/>, <paramref name="a2"/> and the line through <paramref name="b1"/>, <paramref name="b2"/>:
        /// the midpoint of their closest points; <see cref="Point3.Invalid"/> when they are parallel.
        /// </summary>
        public static Point3 IntersectTwoLines(Point3 a1, Point3 a2, Point3 b1, Point3 b2)
        {
            Vector3 u = new Vector3(a1, a2), v = new Vector3(b1, b2), w = new Vector3(b1, a1);
            float a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w);
            float den = a * c - b * b;
            // den equals |u×v|², which is zero for parallel lines, and the tolerance is relative
            // to a·c.
            if (Math.Abs(den) <= 1e-9f * Math.Max(1f, a * c))
            {
                return Point3.Invalid;
            }
            // s and t place the closest points on each line. For skew lines the midpoint lies on
            // neither line.
            float s = (b * e - c * d) / den;
            float t = (a * e - b * d) / den;
            Point3 pa = a1 + u * s, pb = b1 + v * t;
            return (pa + pb) / 2f;
        }

        /// <summary>True when <paramref name="p"/> is not farther than <paramref name="eps"/> from <paramref name="plane"/>.</summary>
        public static bool IsPointInPlane(Plane plane, Point3 p, float eps)
        {
            return Math.Abs(plane.GetDistance(p)) <= eps;
        }

        /// <summary>
        /// True when <paramref name="p"/> lies in the triangle a, b, c: not farther than <paramref name="planeEps"/> from its plane,
        /// and inside its edges with tolerance <paramref name="eps"/> (in barycentric units).
        /// </summary>
        public static bool IsPointInTriangle(Point3 a, Point3 b, Point3 c, Point3 p, float eps, float planeEps)
        {
            Vector3 v0 = new Vector3(a, b), v1 = new Vector3(a, c), v2 = new Vector3(a, p);
            Vector3 n = v0.CrossProduct(v1);
            float nLen = n.Length;
            if (nLen < Epsilon * Epsilon)
            {
                return false;
            }
            // n·v2 / |n| is the distance of p from the triangle's plane.
            if (Math.Abs(n.DotProduct(v2)) / nLen > planeEps)
            {
                return false;
            }
            float d00 = v0.DotProduct(v0), d01 = v0.DotProduct(v1), d11 = v1.DotProduct(v1);
            float d20 = v2.DotProduct(v0), d21 = v2.DotProduct(v1);
            float den = d00 * d11 - d01 * d01;
            // These are barycentric weights: v for b, w for c, u for a. eps is measured in these
            // weights, so its reach in distance grows with the triangle size.
            float v = (d11 * d20 - d01 * d21) / den;
            float w = (d00 * d21 - d01 * d20) / den;
            float u = 1f - v - w;
            return u >= -eps && v >= -eps && w >= -eps;
        }

        /// <summary>True when <paramref name="test"/> lies beyond <paramref name="point"/> in the direction of <paramref name="ray"/>.</summary>
        public static bool IsPointOnRayBeyondPoint(Ray ray, Point3 point, Point3 test)
        {
            // Only the part along the direction counts; sideways offset is ignored. Scaling by the
            // length compares a distance with Epsilon.
            return ray.Direction.DotProduct(new Vector3(point, test)) > Epsilon * ray.Direction.Length;
        }

        /// <summary>Orthogonal projection of <paramref name="p"/> onto <paramref name="plane"/>.</summary>
        public static Point3 ProjectPointToPlane(Point3 p, Plane plane)
        {
            return plane.Project(p);
        }

        /// <summary>Orthogonal projection of <paramref name="p"/> onto the line of <paramref name="ray"/>.</summary>
        public static Point3 ProjectPointToRay(Point3 p, Ray ray)
        {
            Vector3 d = ray.Direction;
            float len2 = d.LengthSquared;
            if (len2 == 0f)
            {
                return ray.Origin;
            }
            // Direction need not be a unit vector. The result is not limited to the forward side
            // of the origin.
            return ray.Origin + d * (d.DotProduct(new Vector3(ray.Origin, p)) / len2);
        }

        /// <summary>The part of <paramref name="v"/> that lies in the plane with normal <paramref name="normal"/>.</summary>
        public static Vector3 ProjectVectorToPlane(Vector3 v, Vector3 normal)
        {
            Vector3 n = normal.ToNormalized();
            // Normalizing first stops the length of normal from scaling the removed part.
            return v - n * v.DotProduct(n);
        }

        /// <summary>The point divided by the sum of the absolute values of its coordinates.</summary>
        public static Point3 NormalizeManhattan(Point3 p)
        {
            float sum = Math.Abs(p.x) + Math.Abs(p.y) + Math.Abs(p.z);
            // Example: (1,-2,1) has sum 4 and gives (0.25,-0.5,0.25). The origin is returned
            // unchanged.
            return sum > 0f ? p / sum : p;
        }

        /// <summary>Radius of a circle of radius <paramref name="radius"/> after transforming by <paramref name="m"/> (mean scale).</summary>
        public static float ComputeTransformedRadius(float radius, Matrix4 m)
        {
            Vector3 s = m.Scale;
            // This averages the per-axis scale. Example: scale (1,2,3) and radius 2 give 4.
            return radius * (s.x + s.y + s.z) / 3f;
        }
    }
}
