using System;
using System.Collections.Generic;
using System.Globalization;

namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// Axis-aligned bounding box given by its minimal and maximal corner.
    /// An invalid (empty) box grows to the first point or box added to it.
    /// </summary>
    [Serializable]
    public struct Box
    {
        /// <summary>Minimal corner.</summary>
        public Point3 min;
        /// <summary>Maximal corner.</summary>
        public Point3 max;

        /// <summary>Creates the box spanned by two corners (in any order).</summary>
        public Box(Point3 p1, Point3 p2)
        {
            min = new Point3(Math.Min(p1.x, p2.x), Math.Min(p1.y, p2.y), Math.Min(p1.z, p2.z));
            max = new Point3(Math.Max(p1.x, p2.x), Math.Max(p1.y, p2.y), Math.Max(p1.z, p2.z));
        }

        /// <summary>An empty box: adding anything to it gives the bounds of what was added.</summary>
        public static Box Invalid
        {
            get
            {
                Box b;
                b.min = new Point3(float.MaxValue, float.MaxValue, float.MaxValue);
                b.max = new Point3(-float.MaxValue, -float.MaxValue, -float.MaxValue);
                return b;
            }
        }

        /// <summary>The box made of the origin only.</summary>
        public static Box Zero
        {
            get { return new Box(Point3.Zero, Point3.Zero); }
        }

        /// <summary>Size along X.</summary>
        public float Width
        {
            get { return IsValid() ? max.x - min.x : 0f; }
        }

        /// <summary>Size along Y.</summary>
        public float Height
        {
            get { return IsValid() ? max.y - min.y : 0f; }
        }

        /// <summary>Center of the box.</summary>
        public Point3 Center
        {
            get { return IsValid() ? (min + max) * 0.5f : Point3.Invalid; }
        }

        /// <summary>True when the box holds at least one point.</summary>
        public bool IsValid()
        {
            return min.x <= max.x && min.y <= max.y && min.z <= max.z
                && !float.IsNaN(min.x) && !float.IsNaN(max.x);
        }

        /// <summary>Grows the box so that it holds the point.</summary>
        public void Add(Point3 p)
        {
            if (!p.IsValid())
            {
                return;
            }
            min = new Point3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
            max = new Point3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
        }

        /// <summary>Grows the box so that it holds the point given as position vector.</summary>
        public void Add(Vector3 v)
        {
            Add(new Point3(v.x, v.y, v.z));
        }

        /// <summary>Grows the box so that it holds another box (invalid boxes are ignored).</summary>
        public void Add(Box b)
        {
            if (!b.IsValid())
            {
                return;
            }
            Add(b.min);
            Add(b.max);
        }

        /// <summary>Moves the box.</summary>
        public void Translate(Vector3 v)
        {
            if (!IsValid())
            {
                return;
            }
            min = min + v;
            max = max + v;
        }

        /// <summary>Moves the box by a point taken as offset.</summary>
        public void Translate(Point3 p)
        {
            Translate(p.ToVector3());
        }

        /// <summary>The eight corners of the box.</summary>
        public Point3[] GetCorners()
        {
            return new[]
            {
                new Point3(min.x, min.y, min.z), new Point3(max.x, min.y, min.z),
                new Point3(max.x, max.y, min.z), new Point3(min.x, max.y, min.z),
                new Point3(min.x, min.y, max.z), new Point3(max.x, min.y, max.z),
                new Point3(max.x, max.y, max.z), new Point3(min.x, max.y, max.z)
            };
        }

        /// <summary>The eight corners of the box as point list.</summary>
        public Lists.Point3List ToPointList()
        {
            return new Lists.Point3List(GetCorners());
        }

        /// <summary>The box holding all the given boxes.</summary>
        public static Box SumBoxes(IEnumerable<Box> boxes)
        {
            Box sum = Invalid;
            if (boxes != null)
            {
                foreach (Box b in boxes)
                {
                    sum.Add(b);
                }
            }
            return sum;
        }

        /// <summary>The axis-aligned box of the transformed corners.</summary>
        public static Box operator *(Matrix4 m, Box b)
        {
            if (!b.IsValid())
            {
                return b;
            }
            Box res = Invalid;
            foreach (Point3 c in b.GetCorners())
            {
                res.Add(m * c);
            }
            return res;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Box[{0} - {1}]", min, max);
        }
    }
}
