using System;
using System.Globalization;
using System.IO;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A vector in 3D space (single precision).
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        /// <summary>X component.</summary>
        public float x;
        /// <summary>Y component.</summary>
        public float y;
        /// <summary>Z component.</summary>
        public float z;

        /// <summary>The null vector.</summary>
        public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);
        /// <summary>The vector (1, 1, 1).</summary>
        public static readonly Vector3 Ones = new Vector3(1f, 1f, 1f);
        /// <summary>A vector that stands for "no vector" (all components NaN).</summary>
        public static readonly Vector3 Invalid = new Vector3(float.NaN, float.NaN, float.NaN);
        /// <summary>The X axis.</summary>
        public static readonly Vector3 UnitX = new Vector3(1f, 0f, 0f);
        /// <summary>The Y axis.</summary>
        public static readonly Vector3 UnitY = new Vector3(0f, 1f, 0f);
        /// <summary>The Z axis.</summary>
        public static readonly Vector3 UnitZ = new Vector3(0f, 0f, 1f);
        /// <summary>The negative X axis.</summary>
        public static readonly Vector3 NegativeUnitX = new Vector3(-1f, 0f, 0f);
        /// <summary>The negative Y axis.</summary>
        public static readonly Vector3 NegativeUnitY = new Vector3(0f, -1f, 0f);
        /// <summary>The negative Z axis.</summary>
        public static readonly Vector3 NegativeUnitZ = new Vector3(0f, 0f, -1f);

        /// <summary>Creates a vector from its components.</summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>Creates the vector (s, s, s).</summary>
        public Vector3(float s)
            : this(s, s, s)
        {
        }

        /// <summary>Creates the vector that leads from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public Vector3(Point3 from, Point3 to)
            : this(to.x - from.x, to.y - from.y, to.z - from.z)
        {
        }

        /// <summary>Copies a vector.</summary>
        public Vector3(Vector3 v)
            : this(v.x, v.y, v.z)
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

        /// <summary>Z component.</summary>
        public float Z
        {
            get { return z; }
            set { z = value; }
        }

        /// <summary>True when all components are finite numbers.</summary>
        public bool IsValid()
        {
            return !float.IsNaN(x) && !float.IsNaN(y) && !float.IsNaN(z) && !float.IsInfinity(x) && !float.IsInfinity(y) && !float.IsInfinity(z);
        }

        /// <summary>True when the vector is the null vector.</summary>
        public bool IsZero()
        {
            return x == 0f && y == 0f && z == 0f;
        }

        /// <summary>True when any component is NaN.</summary>
        public bool IsNaN()
        {
            return float.IsNaN(x) || float.IsNaN(y) || float.IsNaN(z);
        }

        /// <summary>True when all components are closer to zero than <paramref name="eps"/>.</summary>
        public bool AllCloseToZero(float eps = 1e-6f)
        {
            return Math.Abs(x) < eps && Math.Abs(y) < eps && Math.Abs(z) < eps;
        }

        /// <summary>Euclidean length.</summary>
        public float Length
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>Squared length.</summary>
        public float LengthSquared
        {
            get { return x * x + y * y + z * z; }
        }

        /// <summary>Scales the vector to unit length in place (a null vector stays null).</summary>
        public void Normalize()
        {
            float len = Length;
            if (len > 0f)
            {
                x /= len;
                y /= len;
                z /= len;
            }
        }

        /// <summary>The vector scaled to unit length (a null vector stays null).</summary>
        public Vector3 ToNormalized()
        {
            Vector3 v = this;
            v.Normalize();
            return v;
        }

        /// <summary>Dot product.</summary>
        public float DotProduct(Vector3 v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        /// <summary>Cross product.</summary>
        public Vector3 CrossProduct(Vector3 v)
        {
            return new Vector3(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        /// <summary>Dot product of two vectors.</summary>
        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.DotProduct(b);
        }

        /// <summary>Cross product of two vectors.</summary>
        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return a.CrossProduct(b);
        }

        /// <summary>Angle (radians, 0..PI) between this vector and another.</summary>
        public float GetAngle(Vector3 v)
        {
            float lens = Length * v.Length;
            if (lens == 0f)
            {
                return 0f;
            }
            float c = DotProduct(v) / lens;
            c = Math.Max(-1f, Math.Min(1f, c));
            return (float)Math.Acos(c);
        }

        /// <summary>
        /// Scales the vector in place to length <paramref name="length"/> and returns it
        /// (a null vector stays null).
        /// </summary>
        public Vector3 ScaleTo(float length)
        {
            Normalize();
            x *= length;
            y *= length;
            z *= length;
            return this;
        }

        /// <summary>The vector turned 90° counter-clockwise in the XY plane (z dropped).</summary>
        public Vector3 GetUpright2DV()
        {
            return new Vector3(-y, x, 0f);
        }

        /// <summary>The vector turned by <paramref name="angle"/> radians counter-clockwise about the Z axis.</summary>
        public Vector3 Rotate2D(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Vector3((float)(x * c - y * s), (float)(x * s + y * c), z);
        }

        /// <summary>Oriented angle in (-π, π] in the XY plane from this vector to <paramref name="other"/>.</summary>
        public float OrientedAngleToOtherVector(Vector3 other)
        {
            return (float)Math.Atan2(x * other.y - y * other.x, x * other.x + y * other.y);
        }

        /// <summary>The vector transformed by <paramref name="m"/> (no translation).</summary>
        public Vector3 GetTransformed(Matrix4 m)
        {
            return m.TransformVector(this);
        }

        /// <summary>Writes the three components (as <see cref="ToBinary"/>).</summary>
        public void Serialize(BinaryWriter w)
        {
            ToBinary(w);
        }

        /// <summary>The point at the end of this position vector.</summary>
        public Point3 ToPoint3()
        {
            return new Point3(x, y, z);
        }

        /// <summary>The vector projected onto the XY plane.</summary>
        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        /// <summary>Writes the three components.</summary>
        public void ToBinary(BinaryWriter w)
        {
            w.Write(x);
            w.Write(y);
            w.Write(z);
        }

        /// <summary>Reads a vector written by <see cref="ToBinary"/>.</summary>
        public static Vector3 FromBinary(BinaryReader r)
        {
            float vx = r.ReadSingle();
            float vy = r.ReadSingle();
            float vz = r.ReadSingle();
            return new Vector3(vx, vy, vz);
        }

        /// <summary>Sum of two vectors.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        /// <summary>Difference of two vectors.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>Opposite vector.</summary>
        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector3 operator *(Vector3 a, float f)
        {
            return new Vector3(a.x * f, a.y * f, a.z * f);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector3 operator *(float f, Vector3 a)
        {
            return new Vector3(a.x * f, a.y * f, a.z * f);
        }

        /// <summary>Componentwise product.</summary>
        public static Vector3 operator *(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>Componentwise remainder (e.g. to wrap angles).</summary>
        public static Vector3 operator %(Vector3 a, float f)
        {
            return new Vector3(a.x % f, a.y % f, a.z % f);
        }

        /// <summary>The vector (s, s, s).</summary>
        public static explicit operator Vector3(float s)
        {
            return new Vector3(s, s, s);
        }

        /// <summary>Divides a vector.</summary>
        public static Vector3 operator /(Vector3 a, float f)
        {
            return new Vector3(a.x / f, a.y / f, a.z / f);
        }

        /// <summary>Exact equality (two invalid vectors are equal).</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc/>
        public bool Equals(Vector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Vector3 && Equals((Vector3)obj);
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
            return string.Format(CultureInfo.InvariantCulture, "[{0}; {1}; {2}]", x, y, z);
        }
    }
}
