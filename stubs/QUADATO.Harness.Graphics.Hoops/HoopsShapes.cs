// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using System;
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Samples curved primitives (circles, arcs, ellipses, spheres, cylinders) into polylines.
    /// </summary>
    public static class HoopsShapes
    {
        /// <summary>Number of points of a full circle.</summary>
        public const int CircleSteps = 48;

        /// <summary>
        /// Points center + cos(t)*major + sin(t)*minor for t running from start to end (radians).
        /// </summary>
        public static Point3[] Ellipse(Point3 center, Vector3 major, Vector3 minor, double start, double end)
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(end - start) / (2 * Math.PI) * CircleSteps) + 1);
            Point3[] pts = new Point3[n];
            for (int i = 0; i < n; i++)
            {
                double t = start + (end - start) * i / (n - 1);
                pts[i] = center + major * (float)Math.Cos(t) + minor * (float)Math.Sin(t);
            }
            return pts;
        }

        /// <summary>Two unit vectors perpendicular to the normal and to each other.</summary>
        public static void Basis(Vector3 normal, out Vector3 u, out Vector3 v)
        {
            Vector3 n = normal.ToNormalized();
            if (n.IsZero() || !n.IsValid())
            {
                n = Vector3.UnitZ;
            }
            Vector3 helper = Math.Abs(n.x) < 0.9f ? Vector3.UnitX : Vector3.UnitY;
            u = (helper - n * n.DotProduct(helper)).ToNormalized();
            v = n.CrossProduct(u).ToNormalized();
        }

        /// <summary>Full circle around the center in the plane of the normal.</summary>
        public static Point3[] Circle(Point3 center, float radius, Vector3 normal)
        {
            Basis(normal, out Vector3 u, out Vector3 v);
            return Ellipse(center, u * radius, v * radius, 0, 2 * Math.PI);
        }

        /// <summary>
        /// Circle through three points: its center, radius and normal; false when the points are collinear.
        /// </summary>
        public static bool CircleThrough(Point3 p1, Point3 p2, Point3 p3, out Point3 center, out float radius, out Vector3 normal)
        {
            Vector3 a = new Vector3(p1, p2);
            Vector3 b = new Vector3(p1, p3);
            Vector3 n = a.CrossProduct(b);
            float nn = n.LengthSquared;
            center = p1;
            radius = 0f;
            normal = Vector3.UnitZ;
            if (nn < 1e-12f)
            {
                return false;
            }
            // Circumcenter relative to p1.
            Vector3 c = (b.CrossProduct(n) * a.LengthSquared + n.CrossProduct(a) * b.LengthSquared) * (0.5f / nn);
            center = p1 + c;
            radius = c.Length;
            normal = n.ToNormalized();
            return true;
        }

        /// <summary>
        /// Arc from p1 through p2 to p3; the full circle through them when <paramref name="full"/> is set.
        /// Collinear points give the polyline through them.
        /// </summary>
        public static Point3[] ArcThrough(Point3 p1, Point3 p2, Point3 p3, bool full)
        {
            if (!CircleThrough(p1, p2, p3, out Point3 c, out float r, out Vector3 n))
            {
                return new[] { p1, p2, p3 };
            }
            Vector3 u = new Vector3(c, p1).ToNormalized();
            Vector3 v = n.CrossProduct(u).ToNormalized();
            if (full)
            {
                return Ellipse(c, u * r, v * r, 0, 2 * Math.PI);
            }
            // The arc runs counter-clockwise about n from p1 to p3, passing p2 on its way.
            double a3 = AngleOf(c, p3, u, v);
            return Ellipse(c, u * r, v * r, 0, a3);
        }

        /// <summary>Angle (0..2pi) of point p around c in the basis (u, v).</summary>
        private static double AngleOf(Point3 c, Point3 p, Vector3 u, Vector3 v)
        {
            Vector3 d = new Vector3(c, p);
            double a = Math.Atan2(d.DotProduct(v), d.DotProduct(u));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        /// <summary>Outlines of a sphere: its three great circles about the axes.</summary>
        public static List<Point3[]> Sphere(Point3 center, float radius)
        {
            return new List<Point3[]>
            {
                Circle(center, radius, Vector3.UnitZ),
                Circle(center, radius, Vector3.UnitY),
                Circle(center, radius, Vector3.UnitX)
            };
        }

        /// <summary>Outlines of a cone or cylinder: the end circles and four side lines.</summary>
        public static List<Point3[]> Frustum(Point3 p1, Point3 p2, float r1, float r2)
        {
            Vector3 axis = new Vector3(p1, p2);
            Basis(axis, out Vector3 u, out Vector3 v);
            List<Point3[]> lines = new List<Point3[]>();
            if (r1 > 0f)
            {
                lines.Add(Ellipse(p1, u * r1, v * r1, 0, 2 * Math.PI));
            }
            if (r2 > 0f)
            {
                lines.Add(Ellipse(p2, u * r2, v * r2, 0, 2 * Math.PI));
            }
            foreach (Vector3 d in new[] { u, v, u * -1f, v * -1f })
            {
                lines.Add(new[] { p1 + d * r1, p2 + d * r2 });
            }
            return lines;
        }

        /// <summary>The twelve edges of the axis-aligned box between two corners.</summary>
        public static List<Point3[]> BoxEdges(Point3 a, Point3 b)
        {
            Point3[] c = new Point3[8];
            for (int i = 0; i < 8; i++)
            {
                c[i] = new Point3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, (i & 4) == 0 ? a.z : b.z);
            }
            return new List<Point3[]>
            {
                new[] { c[0], c[1], c[3], c[2], c[0] },
                new[] { c[4], c[5], c[7], c[6], c[4] },
                new[] { c[0], c[4] },
                new[] { c[1], c[5] },
                new[] { c[2], c[6] },
                new[] { c[3], c[7] }
            };
        }

        /// <summary>Lines of a grid of count1 by count2 cells spanned by a and b from the origin.</summary>
        public static List<Point3[]> RectangularGrid(Point3 origin, Vector3 a, Vector3 b, int count1, int count2)
        {
            List<Point3[]> lines = new List<Point3[]>();
            for (int i = 0; i <= count1; i++)
            {
                lines.Add(new[] { origin + a * i, origin + a * i + b * count2 });
            }
            for (int j = 0; j <= count2; j++)
            {
                lines.Add(new[] { origin + b * j, origin + b * j + a * count1 });
            }
            return lines;
        }

        /// <summary>
        /// Lines of a radial grid about the normal: count1 circles at multiples of the length of a, and count2 rays
        /// from the origin, the first along a.
        /// </summary>
        public static List<Point3[]> RadialGrid(Point3 origin, Vector3 a, Vector3 normal, int count1, int count2)
        {
            List<Point3[]> lines = new List<Point3[]>();
            for (int i = 1; i <= count1; i++)
            {
                lines.Add(Circle(origin, a.Length * i, normal));
            }
            for (int j = 0; j < count2; j++)
            {
                Matrix4 rot = Matrix4.FromRotation((float)(2 * Math.PI * j / Math.Max(1, count2)), normal);
                lines.Add(new[] { origin, origin + rot * a * count1 });
            }
            return lines;
        }

        /// <summary>The closed edge loops of the faces of a shell face list (count, indices, ...).</summary>
        public static List<Point3[]> ShellEdges(Point3[] points, int[] faces)
        {
            List<Point3[]> lines = new List<Point3[]>();
            int i = 0;
            while (faces != null && i < faces.Length)
            {
                int n = Math.Abs(faces[i]);
                if (n == 0 || i + n >= faces.Length)
                {
                    break;
                }
                Point3[] loop = new Point3[n + 1];
                for (int k = 0; k < n; k++)
                {
                    loop[k] = points[faces[i + 1 + k]];
                }
                loop[n] = loop[0];
                lines.Add(loop);
                i += n + 1;
            }
            return lines;
        }
    }
}
