using System;
using System.Globalization;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A vector in the plane (single precision).
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        /// <summary>Creates the vector that leads from <paramref name="from"/> to <paramref name="to"/> (XY only).</summary>
        public Vector2(Point3 from, Point3 to)
            : this(to.x - from.x, to.y - from.y)
        {
        }

        /// <summary>The XY part of a 3D vector.</summary>
        public Vector2(Vector3 v)
            : this(v.x, v.y)
        {
        }

        /// <summary>X component.</summary>
        public float x;
        /// <summary>Y component.</summary>
        public float y;
        /// <summary>A vector that stands for "no vector" (components NaN).</summary>
        public static readonly Vector2 Invalid = new Vector2(float.NaN, float.NaN);
        /// <summary>A vector whose direction is not known (same as <see cref="Invalid"/>).</summary>
        public static readonly Vector2 Undefined = Invalid;
        /// <summary>The X axis.</summary>
        public static readonly Vector2 UnitX = new Vector2(1f, 0f);
        /// <summary>The Y axis.</summary>
        public static readonly Vector2 UnitY = new Vector2(0f, 1f);
        /// <summary>The negative X axis.</summary>
        public static readonly Vector2 NegativeUnitX = new Vector2(-1f, 0f);
        /// <summary>The negative Y axis.</summary>
        public static readonly Vector2 NegativeUnitY = new Vector2(0f, -1f);

        /// <summary>Creates a vector from its components.</summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>Creates the vector that leads from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public Vector2(Point2 from, Point2 to)
            : this(to.x - from.x, to.y - from.y)
        {
        }

        /// <summary>X component.</summary>
        public float X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>Y component.</summary>
        public float Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>Euclidean length.</summary>
        public float Length
        {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        /// <summary>Squared length.</summary>
        public float LengthSquared
        {
            get { return x * x + y * y; }
        }

        /// <summary>Scales the vector to unit length in place (a null vector stays null).</summary>
        public void Normalize()
        {
            float len = Length;
            if (len > 0f)
            {
                x /= len;
                y /= len;
            }
        }

        /// <summary>The vector scaled to unit length.</summary>
        public Vector2 ToNormalized()
        {
            Vector2 v = this;
            v.Normalize();
            return v;
        }

        /// <summary>Dot product.</summary>
        public float DotProduct(Vector2 v)
        {
            return x * v.x + y * v.y;
        }

        /// <summary>The vector turned by <paramref name="angle"/> radians counter-clockwise.</summary>
        public Vector2 GetRotated(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Vector2((float)(x * c - y * s), (float)(x * s + y * c));
        }

        /// <summary>Oriented angle in (-π, π] from this vector to <paramref name="other"/>.</summary>
        public float GetMinimalAngleTo(Vector2 other)
        {
            return (float)Math.Atan2(x * other.y - y * other.x, x * other.x + y * other.y);
        }

        /// <summary>True when the vectors are parallel (same or opposite direction).</summary>
        public bool IsParallelWith(Vector2 other)
        {
            float cross = x * other.y - y * other.x;
            return Math.Abs(cross) <= 1e-6f * Math.Max(1f, Length * other.Length);
        }

        /// <summary>The vector turned 90° counter-clockwise.</summary>
        public Vector2 Perpendicular()
        {
            return new Vector2(-y, x);
        }

        /// <summary>The opposite vector.</summary>
        public Vector2 ToOpposite()
        {
            return new Vector2(-x, -y);
        }

        /// <summary>The point at the end of this position vector, in the XY plane.</summary>
        public Point3 ToPoint3()
        {
            return new Point3(x, y, 0f);
        }

        /// <summary>The vector in the XY plane of 3D space.</summary>
        public Vector3 ToVector3()
        {
            return new Vector3(x, y, 0f);
        }

        /// <summary>Sum of two vectors.</summary>
        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        /// <summary>Difference of two vectors.</summary>
        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        /// <summary>Opposite vector.</summary>
        public static Vector2 operator -(Vector2 a)
        {
            return new Vector2(-a.x, -a.y);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector2 operator *(Vector2 a, float f)
        {
            return new Vector2(a.x * f, a.y * f);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector2 operator *(float f, Vector2 a)
        {
            return new Vector2(a.x * f, a.y * f);
        }

        /// <summary>Divides a vector.</summary>
        public static Vector2 operator /(Vector2 a, float f)
        {
            return new Vector2(a.x / f, a.y / f);
        }

        /// <summary>Exact equality.</summary>
        public static bool operator ==(Vector2 a, Vector2 b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc/>
        public bool Equals(Vector2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Vector2 && Equals((Vector2)obj);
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
            return string.Format(CultureInfo.InvariantCulture, "[{0}; {1}]", x, y);
        }
    }
}
