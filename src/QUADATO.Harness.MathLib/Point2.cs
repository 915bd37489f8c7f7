using System;
using System.Globalization;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A point in the plane (single precision).
    /// </summary>
    public struct Point2 : IEquatable<Point2>
    {
        /// <summary>X coordinate.</summary>
        public float x;
        /// <summary>Y coordinate.</summary>
        public float y;

        /// <summary>The origin.</summary>
        public static readonly Point2 Zero = new Point2(0f, 0f);
        /// <summary>A point that stands for "no point" (coordinates NaN).</summary>
        public static readonly Point2 Invalid = new Point2(float.NaN, float.NaN);

        /// <summary>Creates a point from its coordinates.</summary>
        public Point2(float x, float y)
        {
            this.x = x;
            this.y = y;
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

        /// <summary>True when both coordinates are finite numbers.</summary>
        public bool IsValid()
        {
            return !float.IsNaN(x) && !float.IsNaN(y) && !float.IsInfinity(x) && !float.IsInfinity(y);
        }

        /// <summary>True when the point is not valid.</summary>
        public bool IsInvalid()
        {
            return !IsValid();
        }

        /// <summary>Distance from the origin.</summary>
        public float Length
        {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        /// <summary>Distance to another point.</summary>
        public float Distance(Point2 p)
        {
            float dx = p.x - x, dy = p.y - y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>The point in the XY plane of 3D space.</summary>
        public Point3 ToPoint3()
        {
            return new Point3(x, y, 0f);
        }

        /// <summary>Position vector of the point.</summary>
        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        /// <summary>Position vector of the point in 3D space.</summary>
        public Vector3 ToVector3()
        {
            return new Vector3(x, y, 0f);
        }

        /// <summary>Componentwise sum.</summary>
        public static Point2 operator +(Point2 a, Point2 b)
        {
            return new Point2(a.x + b.x, a.y + b.y);
        }

        /// <summary>Componentwise difference.</summary>
        public static Point2 operator -(Point2 a, Point2 b)
        {
            return new Point2(a.x - b.x, a.y - b.y);
        }

        /// <summary>Moves a point by a vector.</summary>
        public static Point2 operator +(Point2 a, Vector2 v)
        {
            return new Point2(a.x + v.x, a.y + v.y);
        }

        /// <summary>Moves a point back by a vector.</summary>
        public static Point2 operator -(Point2 a, Vector2 v)
        {
            return new Point2(a.x - v.x, a.y - v.y);
        }

        /// <summary>Negates the coordinates.</summary>
        public static Point2 operator -(Point2 a)
        {
            return new Point2(-a.x, -a.y);
        }

        /// <summary>Scales the coordinates.</summary>
        public static Point2 operator *(Point2 a, float f)
        {
            return new Point2(a.x * f, a.y * f);
        }

        /// <summary>Scales the coordinates.</summary>
        public static Point2 operator *(float f, Point2 a)
        {
            return new Point2(a.x * f, a.y * f);
        }

        /// <summary>Divides the coordinates.</summary>
        public static Point2 operator /(Point2 a, float f)
        {
            return new Point2(a.x / f, a.y / f);
        }

        /// <summary>Exact equality (two invalid points are equal).</summary>
        public static bool operator ==(Point2 a, Point2 b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Point2 a, Point2 b)
        {
            return !a.Equals(b);
        }

        /// <summary>Converts a vector to a point.</summary>
        public static explicit operator Point2(Vector2 v)
        {
            return new Point2(v.x, v.y);
        }

        /// <inheritdoc/>
        public bool Equals(Point2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Point2 && Equals((Point2)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                return (x.GetHashCode() * 397) ^ y.GetHashCode();
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}; {1})", x, y);
        }
    }
}
