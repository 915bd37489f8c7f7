using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Lists
{
    /// <summary>
    /// A list of point lists (several polylines).
    /// </summary>
    public class Point3ListList : List<Point3List>
    {
        /// <summary>Creates an empty list.</summary>
        public Point3ListList()
        {
        }

        /// <summary>Creates an empty list with the given capacity.</summary>
        public Point3ListList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>Creates a list holding the given point lists.</summary>
        public Point3ListList(IEnumerable<Point3List> items)
            : base(items)
        {
        }

        /// <summary>A new list of lists with every point transformed by <paramref name="m"/>.</summary>
        public Point3ListList Transform(Matrix4 m)
        {
            Point3ListList r = new Point3ListList(Count);
            foreach (Point3List list in this)
            {
                r.Add(list == null ? null : list.ToTransformed(m));
            }
            return r;
        }
    }
}
