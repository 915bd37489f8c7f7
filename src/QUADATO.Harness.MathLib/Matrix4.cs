using System;
using System.Globalization;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A 4x4 transformation matrix. Points and vectors are column vectors: <c>p' = M * p</c>,
    /// so <c>A * B</c> applies B first, then A. The translation lies in the last column.
    /// </summary>
    public struct Matrix4 : IEquatable<Matrix4>
    {
        private float _m00, _m01, _m02, _m03;
        private float _m10, _m11, _m12, _m13;
        private float _m20, _m21, _m22, _m23;
        private float _m30, _m31, _m32, _m33;

        /// <summary>The identity matrix.</summary>
        public static readonly Matrix4 Identity = new Matrix4(
            1f, 0f, 0f, 0f,
            0f, 1f, 0f, 0f,
            0f, 0f, 1f, 0f,
            0f, 0f, 0f, 1f);

        /// <summary>A matrix that stands for "no transformation" (all elements NaN).</summary>
        public static readonly Matrix4 Invalid = new Matrix4(
            float.NaN, float.NaN, float.NaN, float.NaN,
            float.NaN, float.NaN, float.NaN, float.NaN,
            float.NaN, float.NaN, float.NaN, float.NaN,
            float.NaN, float.NaN, float.NaN, float.NaN);

        /// <summary>Creates a matrix from its elements, row by row.</summary>
        public Matrix4(
            float m00, float m01, float m02, float m03,
            float m10, float m11, float m12, float m13,
            float m20, float m21, float m22, float m23,
            float m30, float m31, float m32, float m33)
        {
            _m00 = m00; _m01 = m01; _m02 = m02; _m03 = m03;
            _m10 = m10; _m11 = m11; _m12 = m12; _m13 = m13;
            _m20 = m20; _m21 = m21; _m22 = m22; _m23 = m23;
            _m30 = m30; _m31 = m31; _m32 = m32; _m33 = m33;
        }

        /// <summary>Element at row <paramref name="row"/>, column <paramref name="col"/>.</summary>
        public float this[int row, int col]
        {
            get
            {
                switch (row * 4 + col)
                {
                    case 0: return _m00;
                    case 1: return _m01;
                    case 2: return _m02;
                    case 3: return _m03;
                    case 4: return _m10;
                    case 5: return _m11;
                    case 6: return _m12;
                    case 7: return _m13;
                    case 8: return _m20;
                    case 9: return _m21;
                    case 10: return _m22;
                    case 11: return _m23;
                    case 12: return _m30;
                    case 13: return _m31;
                    case 14: return _m32;
                    case 15: return _m33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (row * 4 + col)
                {
                    case 0: _m00 = value; break;
                    case 1: _m01 = value; break;
                    case 2: _m02 = value; break;
                    case 3: _m03 = value; break;
                    case 4: _m10 = value; break;
                    case 5: _m11 = value; break;
                    case 6: _m12 = value; break;
                    case 7: _m13 = value; break;
                    case 8: _m20 = value; break;
                    case 9: _m21 = value; break;
                    case 10: _m22 = value; break;
                    case 11: _m23 = value; break;
                    case 12: _m30 = value; break;
                    case 13: _m31 = value; break;
                    case 14: _m32 = value; break;
                    case 15: _m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>True when no element is NaN or infinite.</summary>
        public bool IsValid()
        {
            for (int i = 0; i < 16; i++)
            {
                float v = this[i / 4, i % 4];
                if (float.IsNaN(v) || float.IsInfinity(v))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>True when the matrix is exactly the identity.</summary>
        public bool IsIdentity()
        {
            return Equals(Identity);
        }

        /// <summary>The translation part (last column).</summary>
        public Vector3 Translation
        {
            get { return new Vector3(_m03, _m13, _m23); }
            set
            {
                _m03 = value.x;
                _m13 = value.y;
                _m23 = value.z;
            }
        }

        /// <summary>The scale factors along the axes (lengths of the first three columns).</summary>
        public Vector3 Scale
        {
            get
            {
                return new Vector3(
                    (float)Math.Sqrt(_m00 * _m00 + _m10 * _m10 + _m20 * _m20),
                    (float)Math.Sqrt(_m01 * _m01 + _m11 * _m11 + _m21 * _m21),
                    (float)Math.Sqrt(_m02 * _m02 + _m12 * _m12 + _m22 * _m22));
            }
        }

        /// <summary>
        /// The rotation part as Euler angles in radians (rotation about Z, then Y, then X;
        /// see <see cref="FromRotation(Vector3)"/>), with the scale removed.
        /// </summary>
        public Vector3 Rotation
        {
            get
            {
                Vector3 s = Scale;
                float sx = s.x == 0f ? 1f : s.x;
                float sy = s.y == 0f ? 1f : s.y;
                float sz = s.z == 0f ? 1f : s.z;
                float r00 = _m00 / sx;
                float r11 = _m11 / sy, r21 = _m21 / sy, r01 = _m01 / sy;
                float r22 = _m22 / sz, r12 = _m12 / sz, r02 = _m02 / sz;
                r02 = Math.Max(-1f, Math.Min(1f, r02));
                float ry = (float)Math.Asin(r02);
                float rx, rz;
                if (Math.Abs(r02) < 0.99999f)
                {
                    rx = (float)Math.Atan2(-r12, r22);
                    rz = (float)Math.Atan2(-r01, r00);
                }
                else
                {
                    // gimbal lock: put the whole rotation about Z into X
                    rz = 0f;
                    rx = (float)Math.Atan2(r21, r11);
                }
                return new Vector3(rx, ry, rz);
            }
        }

        /// <summary>The rotation part alone: the upper 3x3 block with the scale removed, no translation.</summary>
        public Matrix4 ToRotationMatrix()
        {
            Vector3 s = Scale;
            float sx = s.x == 0f ? 1f : s.x;
            float sy = s.y == 0f ? 1f : s.y;
            float sz = s.z == 0f ? 1f : s.z;
            return new Matrix4(
                _m00 / sx, _m01 / sy, _m02 / sz, 0f,
                _m10 / sx, _m11 / sy, _m12 / sz, 0f,
                _m20 / sx, _m21 / sy, _m22 / sz, 0f,
                0f, 0f, 0f, 1f);
        }

        /// <summary>The translation part alone, as a matrix that moves by <see cref="Translation"/>.</summary>
        public Matrix4 ToTranslationMatrix()
        {
            return FromTranslation(Translation);
        }

        /// <summary>Matrix that moves by <paramref name="t"/>.</summary>
        public static Matrix4 FromTranslation(Vector3 t)
        {
            Matrix4 m = Identity;
            m._m03 = t.x;
            m._m13 = t.y;
            m._m23 = t.z;
            return m;
        }

        /// <summary>Matrix that moves the origin to <paramref name="p"/>.</summary>
        public static Matrix4 FromTranslation(Point3 p)
        {
            return FromTranslation(p.ToVector3());
        }

        /// <summary>Matrix that scales along the axes.</summary>
        public static Matrix4 FromScale(Vector3 s)
        {
            Matrix4 m = Identity;
            m._m00 = s.x;
            m._m11 = s.y;
            m._m22 = s.z;
            return m;
        }

        /// <summary>
        /// Rotation from Euler angles in radians: about Z by r.z, then about Y by r.y, then about X by r.x.
        /// </summary>
        public static Matrix4 FromRotation(Vector3 r)
        {
            float ca = (float)Math.Cos(r.x), sa = (float)Math.Sin(r.x);
            float cb = (float)Math.Cos(r.y), sb = (float)Math.Sin(r.y);
            float cc = (float)Math.Cos(r.z), sc = (float)Math.Sin(r.z);
            return new Matrix4(
                cb * cc, -cb * sc, sb, 0f,
                ca * sc + sa * sb * cc, ca * cc - sa * sb * sc, -sa * cb, 0f,
                sa * sc - ca * sb * cc, sa * cc + ca * sb * sc, ca * cb, 0f,
                0f, 0f, 0f, 1f);
        }

        /// <summary>Rotation by <paramref name="angle"/> radians about <paramref name="axis"/> (right-hand rule).</summary>
        public static Matrix4 FromRotation(float angle, Vector3 axis)
        {
            Vector3 a = axis.ToNormalized();
            if (a.IsZero())
            {
                return Identity;
            }
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1f - c;
            return new Matrix4(
                t * a.x * a.x + c, t * a.x * a.y - s * a.z, t * a.x * a.z + s * a.y, 0f,
                t * a.x * a.y + s * a.z, t * a.y * a.y + c, t * a.y * a.z - s * a.x, 0f,
                t * a.x * a.z - s * a.y, t * a.y * a.z + s * a.x, t * a.z * a.z + c, 0f,
                0f, 0f, 0f, 1f);
        }

        /// <summary>The shortest rotation that turns direction <paramref name="from"/> into direction <paramref name="to"/>.</summary>
        public static Matrix4 FromRotation(Vector3 from, Vector3 to)
        {
            Vector3 f = from.ToNormalized();
            Vector3 t = to.ToNormalized();
            if (f.IsZero() || t.IsZero())
            {
                return Identity;
            }
            Vector3 axis = f.CrossProduct(t);
            float dot = Math.Max(-1f, Math.Min(1f, f.DotProduct(t)));
            if (axis.Length < 1e-6f)
            {
                if (dot > 0f)
                {
                    return Identity;
                }
                // opposite directions: half turn about any axis perpendicular to "from"
                Vector3 other = Math.Abs(f.x) < 0.9f ? Vector3.UnitX : Vector3.UnitY;
                return FromRotation((float)Math.PI, f.CrossProduct(other));
            }
            return FromRotation((float)Math.Acos(dot), axis);
        }

        /// <summary>
        /// The rotation that turns the frame given by (<paramref name="fromA"/>, <paramref name="fromB"/>)
        /// into the frame given by (<paramref name="toA"/>, <paramref name="toB"/>): fromA goes exactly onto toA,
        /// and the plane of fromA, fromB onto the plane of toA, toB.
        /// </summary>
        public static Matrix4 FromRotation(Vector3 fromA, Vector3 fromB, Vector3 toA, Vector3 toB)
        {
            Matrix4 f = Frame(fromA, fromB);
            Matrix4 t = Frame(toA, toB);
            // f is orthonormal, so its inverse is its transpose
            return t * f.Transposed();
        }

        /// <summary>The rotation that turns orientation <paramref name="from"/> into orientation <paramref name="to"/>.</summary>
        public static Matrix4 FromRotation(Vector3Pair from, Vector3Pair to)
        {
            return FromRotation(from.Direction, from.Normal, to.Direction, to.Normal);
        }

        /// <summary>Translation * rotation (Euler angles) * scale.</summary>
        public static Matrix4 FromTransform(Vector3 translation, Vector3 rotation, Vector3 scale)
        {
            return FromTranslation(translation) * FromRotation(rotation) * FromScale(scale);
        }

        /// <summary>Orthonormal frame whose columns are a, (a x b) x a and a x b.</summary>
        private static Matrix4 Frame(Vector3 a, Vector3 b)
        {
            Vector3 e1 = a.ToNormalized();
            Vector3 e3 = a.CrossProduct(b).ToNormalized();
            Vector3 e2 = e3.CrossProduct(e1);
            return new Matrix4(
                e1.x, e2.x, e3.x, 0f,
                e1.y, e2.y, e3.y, 0f,
                e1.z, e2.z, e3.z, 0f,
                0f, 0f, 0f, 1f);
        }

        /// <summary>The transposed matrix.</summary>
        public Matrix4 Transposed()
        {
            return new Matrix4(
                _m00, _m10, _m20, _m30,
                _m01, _m11, _m21, _m31,
                _m02, _m12, _m22, _m32,
                _m03, _m13, _m23, _m33);
        }

        /// <summary>Determinant.</summary>
        public float Determinant()
        {
            float s0 = _m00 * _m11 - _m10 * _m01;
            float s1 = _m00 * _m12 - _m10 * _m02;
            float s2 = _m00 * _m13 - _m10 * _m03;
            float s3 = _m01 * _m12 - _m11 * _m02;
            float s4 = _m01 * _m13 - _m11 * _m03;
            float s5 = _m02 * _m13 - _m12 * _m03;
            float c5 = _m22 * _m33 - _m32 * _m23;
            float c4 = _m21 * _m33 - _m31 * _m23;
            float c3 = _m21 * _m32 - _m31 * _m22;
            float c2 = _m20 * _m33 - _m30 * _m23;
            float c1 = _m20 * _m32 - _m30 * _m22;
            float c0 = _m20 * _m31 - _m30 * _m21;
            return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
        }

        /// <summary>The inverse matrix; <see cref="Invalid"/> when the matrix is singular.</summary>
        public Matrix4 Inverse()
        {
            float s0 = _m00 * _m11 - _m10 * _m01;
            float s1 = _m00 * _m12 - _m10 * _m02;
            float s2 = _m00 * _m13 - _m10 * _m03;
            float s3 = _m01 * _m12 - _m11 * _m02;
            float s4 = _m01 * _m13 - _m11 * _m03;
            float s5 = _m02 * _m13 - _m12 * _m03;
            float c5 = _m22 * _m33 - _m32 * _m23;
            float c4 = _m21 * _m33 - _m31 * _m23;
            float c3 = _m21 * _m32 - _m31 * _m22;
            float c2 = _m20 * _m33 - _m30 * _m23;
            float c1 = _m20 * _m32 - _m30 * _m22;
            float c0 = _m20 * _m31 - _m30 * _m21;
            float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            if (det == 0f || float.IsNaN(det))
            {
                return Invalid;
            }
            float d = 1f / det;
            return new Matrix4(
                (_m11 * c5 - _m12 * c4 + _m13 * c3) * d,
                (-_m01 * c5 + _m02 * c4 - _m03 * c3) * d,
                (_m31 * s5 - _m32 * s4 + _m33 * s3) * d,
                (-_m21 * s5 + _m22 * s4 - _m23 * s3) * d,
                (-_m10 * c5 + _m12 * c2 - _m13 * c1) * d,
                (_m00 * c5 - _m02 * c2 + _m03 * c1) * d,
                (-_m30 * s5 + _m32 * s2 - _m33 * s1) * d,
                (_m20 * s5 - _m22 * s2 + _m23 * s1) * d,
                (_m10 * c4 - _m11 * c2 + _m13 * c0) * d,
                (-_m00 * c4 + _m01 * c2 - _m03 * c0) * d,
                (_m30 * s4 - _m31 * s2 + _m33 * s0) * d,
                (-_m20 * s4 + _m21 * s2 - _m23 * s0) * d,
                (-_m10 * c3 + _m11 * c1 - _m12 * c0) * d,
                (_m00 * c3 - _m01 * c1 + _m02 * c0) * d,
                (-_m30 * s3 + _m31 * s1 - _m32 * s0) * d,
                (_m20 * s3 - _m21 * s1 + _m22 * s0) * d);
        }

        /// <summary>Transforms a vector (rotation and scale only, no translation).</summary>
        public Vector3 TransformVector(Vector3 v)
        {
            return new Vector3(
                _m00 * v.x + _m01 * v.y + _m02 * v.z,
                _m10 * v.x + _m11 * v.y + _m12 * v.z,
                _m20 * v.x + _m21 * v.y + _m22 * v.z);
        }

        /// <summary>Transforms a point (with translation and perspective divide).</summary>
        public Point3 TransformPoint(Point3 p)
        {
            float x = _m00 * p.x + _m01 * p.y + _m02 * p.z + _m03;
            float y = _m10 * p.x + _m11 * p.y + _m12 * p.z + _m13;
            float z = _m20 * p.x + _m21 * p.y + _m22 * p.z + _m23;
            float w = _m30 * p.x + _m31 * p.y + _m32 * p.z + _m33;
            if (w != 1f && w != 0f)
            {
                return new Point3(x / w, y / w, z / w);
            }
            return new Point3(x, y, z);
        }

        /// <summary>Matrix product: applies <paramref name="b"/> first, then <paramref name="a"/>.</summary>
        public static Matrix4 operator *(Matrix4 a, Matrix4 b)
        {
            Matrix4 r = new Matrix4();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            }
            return r;
        }

        /// <summary>Transforms a point.</summary>
        public static Point3 operator *(Matrix4 m, Point3 p)
        {
            return m.TransformPoint(p);
        }

        /// <summary>Transforms a vector (no translation).</summary>
        public static Vector3 operator *(Matrix4 m, Vector3 v)
        {
            return m.TransformVector(v);
        }

        /// <summary>Transforms both vectors of an orientation.</summary>
        public static Vector3Pair operator *(Matrix4 m, Vector3Pair v)
        {
            return new Vector3Pair(m.TransformVector(v.Direction), m.TransformVector(v.Normal));
        }

        /// <summary>Transforms an array of points into a new array.</summary>
        public static Point3[] operator *(Matrix4 m, Point3[] points)
        {
            if (points == null)
            {
                return null;
            }
            Point3[] r = new Point3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                r[i] = m.TransformPoint(points[i]);
            }
            return r;
        }

        /// <summary>Transforms a list of points into a new list.</summary>
        public static Point3List operator *(Matrix4 m, Point3List points)
        {
            if (points == null)
            {
                return null;
            }
            Point3List r = new Point3List(points.Count);
            foreach (Point3 p in points)
            {
                r.Add(m.TransformPoint(p));
            }
            return r;
        }

        /// <summary>Exact equality.</summary>
        public static bool operator ==(Matrix4 a, Matrix4 b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Matrix4 a, Matrix4 b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc/>
        public bool Equals(Matrix4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i / 4, i % 4].Equals(other[i / 4, i % 4]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Matrix4 && Equals((Matrix4)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                int h = 17;
                for (int i = 0; i < 16; i++)
                {
                    h = h * 31 + this[i / 4, i % 4].GetHashCode();
                }
                return h;
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "[{0} {1} {2} {3}; {4} {5} {6} {7}; {8} {9} {10} {11}; {12} {13} {14} {15}]",
                _m00, _m01, _m02, _m03, _m10, _m11, _m12, _m13, _m20, _m21, _m22, _m23, _m30, _m31, _m32, _m33);
        }
    }
}
