using System;
using System.Globalization;
using System.IO;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A plane A·x + B·y + C·z + D = 0, kept with a unit normal (A, B, C).
    /// </summary>
    public struct Plane : IEquatable<Plane>
    {
        private Vector3 _normal;
        private float _d;

        /// <summary>The XY plane (normal +Z through the origin).</summary>
        public static readonly Plane PlaneXY = new Plane(Vector3.UnitZ, 0f);
        /// <summary>A plane that stands for "no plane".</summary>
        public static readonly Plane Invalid = new Plane(Vector3.Invalid, float.NaN);

        /// <summary>Creates the plane normal · p + d = 0.</summary>
        public Plane(Vector3 normal, float d)
        {
            float len = normal.Length;
            if (len > 0f && !float.IsNaN(len))
            {
                _normal = normal / len;
                _d = d / len;
            }
            else
            {
                _normal = normal;
                _d = d;
            }
        }

        /// <summary>Creates the plane through <paramref name="point"/> with normal <paramref name="normal"/>.</summary>
        public Plane(Point3 point, Vector3 normal)
        {
            _normal = normal.ToNormalized();
            _d = -_normal.DotProduct(point.ToVector3());
        }

        /// <summary>Creates the plane through three points (normal by the right-hand rule a, b, c).</summary>
        public Plane(Point3 a, Point3 b, Point3 c)
            : this(a, new Vector3(a, b).CrossProduct(new Vector3(a, c)))
        {
        }

        /// <summary>Copies a plane.</summary>
        public Plane(Plane p)
        {
            _normal = p._normal;
            _d = p._d;
        }

        /// <summary>The unit normal.</summary>
        public Vector3 Normal
        {
            get { return _normal; }
        }

        /// <summary>Coefficient A (x of the normal).</summary>
        public float A
        {
            get { return _normal.x; }
        }

        /// <summary>Coefficient B (y of the normal).</summary>
        public float B
        {
            get { return _normal.y; }
        }

        /// <summary>Coefficient C (z of the normal).</summary>
        public float C
        {
            get { return _normal.z; }
        }

        /// <summary>Coefficient D: minus the signed distance of the plane from the origin along the normal.</summary>
        public float D
        {
            get { return _d; }
        }

        /// <summary>The point of the plane nearest to the origin.</summary>
        public Point3 Point
        {
            get { return (_normal * -_d).ToPoint3(); }
        }

        /// <summary>Signed distance of a point from the plane (positive on the normal's side).</summary>
        public float GetDistance(Point3 p)
        {
            return _normal.DotProduct(p.ToVector3()) + _d;
        }

        /// <summary>Orthogonal projection of a point onto the plane.</summary>
        public Point3 Project(Point3 p)
        {
            return p - GetDistance(p) * _normal;
        }

        /// <summary>
        /// Intersection of the line through <paramref name="ray"/> with the plane;
        /// <see cref="Point3.Invalid"/> when they are parallel.
        /// </summary>
        public Point3 Intersect(Ray ray)
        {
            float denom = _normal.DotProduct(ray.Direction);
            if (Math.Abs(denom) < 1e-12f)
            {
                return Point3.Invalid;
            }
            float t = -GetDistance(ray.Origin) / denom;
            return ray.GetPoint(t);
        }

        /// <summary>Writes normal and D.</summary>
        public void ToBinary(BinaryWriter w)
        {
            _normal.ToBinary(w);
            w.Write(_d);
        }

        /// <summary>Reads a plane written by <see cref="ToBinary"/>.</summary>
        public static Plane FromBinary(BinaryReader r)
        {
            Vector3 n = Vector3.FromBinary(r);
            float d = r.ReadSingle();
            return new Plane(n, d);
        }

        /// <summary>The plane transformed by <paramref name="m"/>.</summary>
        public static Plane operator *(Matrix4 m, Plane p)
        {
            // normals transform by the inverse transpose
            Vector3 n = m.Inverse().Transposed().TransformVector(p._normal);
            return new Plane(m * p.Point, n);
        }

        /// <summary>Exact equality.</summary>
        public static bool operator ==(Plane a, Plane b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Plane a, Plane b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc/>
        public bool Equals(Plane other)
        {
            return _normal.Equals(other._normal) && _d.Equals(other._d);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Plane && Equals((Plane)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                return (_normal.GetHashCode() * 397) ^ _d.GetHashCode();
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}x + {1}y + {2}z + {3} = 0", A, B, C, _d);
        }
    }
}
