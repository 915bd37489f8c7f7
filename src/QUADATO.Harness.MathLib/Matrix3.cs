using System;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A 3x3 linear transformation (rotation / scale) of 3D vectors; 2D points are taken as (x, y, 0).
    /// </summary>
    public struct Matrix3
    {
        private float _m00, _m01, _m02;
        private float _m10, _m11, _m12;
        private float _m20, _m21, _m22;

        /// <summary>The identity matrix.</summary>
        public static readonly Matrix3 Identity = new Matrix3(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ);

        /// <summary>Creates a matrix from its three columns (the images of the X, Y and Z axes).</summary>
        public Matrix3(Vector3 col0, Vector3 col1, Vector3 col2)
        {
            _m00 = col0.x; _m01 = col1.x; _m02 = col2.x;
            _m10 = col0.y; _m11 = col1.y; _m12 = col2.y;
            _m20 = col0.z; _m21 = col1.z; _m22 = col2.z;
        }

        /// <summary>Rotation by <paramref name="angle"/> radians about the Z axis (counter-clockwise in XY).</summary>
        public static Matrix3 FromRotation(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix3(new Vector3(c, s, 0f), new Vector3(-s, c, 0f), Vector3.UnitZ);
        }

        /// <summary>Transforms a vector.</summary>
        public static Vector3 operator *(Matrix3 m, Vector3 v)
        {
            return new Vector3(
                m._m00 * v.x + m._m01 * v.y + m._m02 * v.z,
                m._m10 * v.x + m._m11 * v.y + m._m12 * v.z,
                m._m20 * v.x + m._m21 * v.y + m._m22 * v.z);
        }

        /// <summary>Transforms a point (about the origin).</summary>
        public static Point3 operator *(Matrix3 m, Point3 p)
        {
            return (m * p.ToVector3()).ToPoint3();
        }

        /// <summary>Transforms a 2D point (about the origin, in the XY plane).</summary>
        public static Point2 operator *(Matrix3 m, Point2 p)
        {
            return new Point2(m._m00 * p.x + m._m01 * p.y, m._m10 * p.x + m._m11 * p.y);
        }

        /// <summary>Matrix product: applies <paramref name="b"/> first, then <paramref name="a"/>.</summary>
        public static Matrix3 operator *(Matrix3 a, Matrix3 b)
        {
            return new Matrix3(a * b.Column(0), a * b.Column(1), a * b.Column(2));
        }

        /// <summary>The 4x4 matrix with this linear part and no translation.</summary>
        public static explicit operator Matrix4(Matrix3 m)
        {
            return new Matrix4(
                m._m00, m._m01, m._m02, 0f,
                m._m10, m._m11, m._m12, 0f,
                m._m20, m._m21, m._m22, 0f,
                0f, 0f, 0f, 1f);
        }

        private Vector3 Column(int i)
        {
            switch (i)
            {
                case 0: return new Vector3(_m00, _m10, _m20);
                case 1: return new Vector3(_m01, _m11, _m21);
                default: return new Vector3(_m02, _m12, _m22);
            }
        }
    }
}
