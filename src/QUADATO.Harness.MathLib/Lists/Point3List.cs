using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Lists
{
    /// <summary>
    /// A list of 3D points (a polyline or polygon).
    /// </summary>
    public class Point3List : List<Point3>
    {
        /// <summary>Creates an empty list.</summary>
        public Point3List()
        {
        }

        /// <summary>Creates an empty list with the given capacity.</summary>
        public Point3List(int capacity)
            : base(capacity)
        {
        }

        /// <summary>Creates a list holding the given points.</summary>
        public Point3List(IEnumerable<Point3> items)
            : base(items)
        {
        }

        /// <summary>Creates a list holding one point.</summary>
        public Point3List(Point3 point)
        {
            Add(point);
        }

        /// <summary>Reverses the order of the points in place and returns the list itself.</summary>
        public new Point3List Reverse()
        {
            base.Reverse();
            return this;
        }

        /// <summary>A copy of the list.</summary>
        public Point3List Clone()
        {
            return new Point3List(this);
        }

        /// <summary>The XY parts of the points as a new <see cref="Point2List"/>.</summary>
        public Point2List ToPoint2List()
        {
            Point2List r = new Point2List(Count);
            foreach (Point3 p in this)
            {
                r.Add(p.ToPoint2());
            }
            return r;
        }

        /// <summary>The centroid (mean) of the points; <see cref="Point3.Invalid"/> for an empty list.</summary>
        public Point3 Average()
        {
            if (Count == 0)
            {
                return Point3.Invalid;
            }
            double x = 0, y = 0, z = 0;
            foreach (Point3 p in this)
            {
                x += p.x;
                y += p.y;
                z += p.z;
            }
            return new Point3(x / Count, y / Count, z / Count);
        }

        /// <summary>A new list with every point transformed by <paramref name="m"/>.</summary>
        public Point3List ToTransformed(Matrix4 m)
        {
            Point3List r = new Point3List(Count);
            foreach (Point3 p in this)
            {
                r.Add(m * p);
            }
            return r;
        }

        /// <summary>Length of the polyline through the points.</summary>
        public static float ComputeLength(IEnumerable<Point3> points)
        {
            float length = 0f;
            bool first = true;
            Point3 prev = Point3.Zero;
            foreach (Point3 p in points ?? new Point3[0])
            {
                if (!first)
                {
                    length += prev.Distance(p);
                }
                prev = p;
                first = false;
            }
            return length;
        }

        /// <summary>Length of the polyline through the points of this list.</summary>
        public float ComputeLength()
        {
            return ComputeLength((IEnumerable<Point3>)this);
        }

        /// <summary>Length of the polyline through the positions of the points.</summary>
        public static float ComputeLength<T>(IEnumerable<T> points) where T : IPoint3
        {
            List<Point3> coords = new List<Point3>();
            foreach (T p in points ?? new T[0])
            {
                coords.Add(p.Coordinates);
            }
            return ComputeLength(coords);
        }
    }
}
