using System;
using System.Globalization;
using System.IO;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A point in 3D space (single precision).
    /// </summary>
    public struct Point3 : IEquatable<Point3>, IPoint3
    {
        /// <summary>X coordinate.</summary>
        public float x;
        /// <summary>Y coordinate.</summary>
        public float y;
        /// <summary>Z coordinate.</summary>
        public float z;

        /// <summary>The origin.</summary>
        public static readonly Point3 Zero = new Point3(0f, 0f, 0f);
        /// <summary>A point that stands for "no point" (all coordinates NaN).</summary>
        public static readonly Point3 Invalid = new Point3(float.NaN, float.NaN, float.NaN);
        /// <summary>The point (1, 0, 0).</summary>
        public static readonly Point3 UnitX = new Point3(1f, 0f, 0f);
        /// <summary>The point (0, 1, 0).</summary>
        public static readonly Point3 UnitY = new Point3(0f, 1f, 0f);
        /// <summary>The point (0, 0, 1).</summary>
        public static readonly Point3 UnitZ = new Point3(0f, 0f, 1f);

        /// <summary>Creates a point from its coordinates.</summary>
        public Point3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>Creates a point in the XY plane.</summary>
        public Point3(float x, float y)
            : this(x, y, 0f)
        {
        }

        /// <summary>Creates a point from double coordinates.</summary>
        public Point3(double x, double y, double z)
            : this((float)x, (float)y, (float)z)
        {
        }

        /// <summary>Copies a point.</summary>
        public Point3(Point3 p)
            : this(p.x, p.y, p.z)
        {
        }

        /// <summary>X coordinate.</summary>
        public float X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>Y coordinate.</summary>
        public float Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>Z coordinate.</summary>
        public float Z
        {
            get { return z; }
            set { z = value; }
        }

        /// <summary>The point itself (as <see cref="IPoint3"/>).</summary>
        public Point3 Coordinates
        {
            get { return this; }
        }

        /// <summary>The point at distance <paramref name="dist"/> from this one towards <paramref name="throughPt"/>.</summary>
        public IPoint3 ComputeRelative(IPoint3 throughPt, float dist)
        {
            return GetRelativePoint(new Vector3(this, throughPt.Coordinates), dist);
        }

        /// <summary>True when all coordinates are finite numbers.</summary>
        public bool IsValid()
        {
            return !float.IsNaN(x) && !float.IsNaN(y) && !float.IsNaN(z) && !float.IsInfinity(x) && !float.IsInfinity(y) && !float.IsInfinity(z);
        }

        /// <summary>True when all coordinates are exactly zero.</summary>
        public bool IsZero()
        {
            return x == 0f && y == 0f && z == 0f;
        }

        /// <summary>True when the points coincide within <paramref name="eps"/> in each coordinate.</summary>
        public bool EqualsWithEps(Point3 other, float eps = 1e-5f)
        {
            return Math.Abs(x - other.x) <= eps && Math.Abs(y - other.y) <= eps && Math.Abs(z - other.z) <= eps;
        }

        /// <summary>Sets all three coordinates.</summary>
        public void Set(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>A copy of the point with another z.</summary>
        public Point3 WithZ(float z)
        {
            return new Point3(x, y, z);
        }

        /// <summary>Componentwise maximum.</summary>
        public Point3 Max(Point3 p)
        {
            return new Point3(Math.Max(x, p.x), Math.Max(y, p.y), Math.Max(z, p.z));
        }

        /// <summary>Componentwise minimum.</summary>
        public Point3 Min(Point3 p)
        {
            return new Point3(Math.Min(x, p.x), Math.Min(y, p.y), Math.Min(z, p.z));
        }

        /// <summary>Point at distance <paramref name="dist"/> from this one in direction <paramref name="dir"/>.</summary>
        public Point3 GetRelativePoint(Vector3 dir, float dist)
        {
            return this + dir.ToNormalized() * dist;
        }

        /// <summary>Point at distance <paramref name="dist"/> from this one in the XY direction <paramref name="angle"/> (radians).</summary>
        public Point3 GetRelativePoint(float dist, float angle)
        {
            return new Point3(x + dist * (float)Math.Cos(angle), y + dist * (float)Math.Sin(angle), z);
        }

        /// <summary>Angle in [0, 2π) of the XY direction from this point to <paramref name="to"/>.</summary>
        public float GetAngleFromXAxis(Point3 to)
        {
            double a = Math.Atan2(to.y - y, to.x - x);
            if (a < 0)
            {
                a += 2 * Math.PI;
            }
            return (float)a;
        }

        /// <summary>Distance from the origin.</summary>
        public float Length
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>Distance to another point.</summary>
        public float Distance(Point3 p)
        {
            return (float)Math.Sqrt(DistanceSquared(p));
        }

        /// <summary>Squared distance to another point.</summary>
        public float DistanceSquared(Point3 p)
        {
            float dx = p.x - x, dy = p.y - y, dz = p.z - z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Position vector of the point.</summary>
        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        /// <summary>The point projected onto the XY plane.</summary>
        public Point2 ToPoint2()
        {
            return new Point2(x, y);
        }

        /// <summary>Writes the three coordinates.</summary>
        public void ToBinary(BinaryWriter w)
        {
            w.Write(x);
            w.Write(y);
            w.Write(z);
        }

        /// <summary>Reads a point written by <see cref="ToBinary"/>.</summary>
        public static Point3 FromBinary(BinaryReader r)
        {
            float px = r.ReadSingle();
            float py = r.ReadSingle();
            float pz = r.ReadSingle();
            return new Point3(px, py, pz);
        }

        /// <summary>Componentwise sum.</summary>
        public static Point3 operator +(Point3 a, Point3 b)
        {
            return new Point3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        /// <summary>Componentwise difference.</summary>
        public static Point3 operator -(Point3 a, Point3 b)
        {
            return new Point3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>Moves a point by a vector.</summary>
        public static Point3 operator +(Point3 a, Vector3 v)
        {
            return new Point3(a.x + v.x, a.y + v.y, a.z + v.z);
        }

        /// <summary>Moves a point by a vector.</summary>
        public static Point3 operator +(Vector3 v, Point3 a)
        {
            return new Point3(a.x + v.x, a.y + v.y, a.z + v.z);
        }

        /// <summary>Moves a point back by a vector.</summary>
        public static Point3 operator -(Point3 a, Vector3 v)
        {
            return new Point3(a.x - v.x, a.y - v.y, a.z - v.z);
        }

        /// <summary>Negates all coordinates.</summary>
        public static Point3 operator -(Point3 a)
        {
            return new Point3(-a.x, -a.y, -a.z);
        }

        /// <summary>Scales the coordinates.</summary>
        public static Point3 operator *(Point3 a, float f)
        {
            return new Point3(a.x * f, a.y * f, a.z * f);
        }

        /// <summary>Scales the coordinates.</summary>
        public static Point3 operator *(float f, Point3 a)
        {
            return new Point3(a.x * f, a.y * f, a.z * f);
        }

        /// <summary>Divides the coordinates.</summary>
        public static Point3 operator /(Point3 a, float f)
        {
            return new Point3(a.x / f, a.y / f, a.z / f);
        }

        /// <summary>Exact equality (two invalid points are equal).</summary>
        public static bool operator ==(Point3 a, Point3 b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Point3 a, Point3 b)
        {
            return !a.Equals(b);
        }

        /// <summary>True when the point equals the end of the position vector.</summary>
        public static bool operator ==(Point3 a, Vector3 b)
        {
            return a.x.Equals(b.x) && a.y.Equals(b.y) && a.z.Equals(b.z);
        }

        /// <summary>Negation of ==.</summary>
        public static bool operator !=(Point3 a, Vector3 b)
        {
            return !(a == b);
        }

        /// <summary>A 2D point is the 3D point with z = 0.</summary>
        public static implicit operator Point3(Point2 p)
        {
            return new Point3(p.x, p.y, 0f);
        }

        /// <summary>Converts a vector to a point.</summary>
        public static implicit operator Point3(Vector3 v)
        {
            return new Point3(v.x, v.y, v.z);
        }

        /// <summary>Converts a point to its position vector.</summary>
        public static implicit operator Vector3(Point3 p)
        {
            return new Vector3(p.x, p.y, p.z);
        }

        /// <inheritdoc/>
        public bool Equals(Point3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Point3 && Equals((Point3)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                int h = x.GetHashCode();
                h = (h * 397) ^ y.GetHashCode();
                return (h * 397) ^ z.GetHashCode();
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}; {1}; {2})", x, y, z);
        }
    }
}
