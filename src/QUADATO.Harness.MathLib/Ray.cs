using System;
using System.Globalization;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A half-line given by an origin and a direction.
    /// </summary>
    public struct Ray
    {
        /// <summary>A ray that stands for "no ray".</summary>
        public static readonly Ray Invalid = new Ray(Point3.Invalid, Vector3.Invalid);

        /// <summary>Creates a ray from its origin and direction.</summary>
        public Ray(Point3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction;
        }

        /// <summary>Creates the ray that starts at <paramref name="from"/> and passes through <paramref name="through"/>.</summary>
        public Ray(Point3 from, Point3 through)
            : this(from, new Vector3(from, through))
        {
        }

        /// <summary>The starting point.</summary>
        public Point3 Origin { get; set; }

        /// <summary>The direction (not necessarily of unit length).</summary>
        public Vector3 Direction { get; set; }

        /// <summary>True when origin and direction are valid and the direction is not null.</summary>
        public bool IsValid()
        {
            return Origin.IsValid() && Direction.IsValid() && !Direction.IsZero();
        }

        /// <summary>The point at parameter <paramref name="t"/>: Origin + t * Direction.</summary>
        public Point3 GetPoint(float t)
        {
            return Origin + t * Direction;
        }

        /// <summary>
        /// Closest approach of the lines of this ray and <paramref name="other"/>: the result starts at the nearest point
        /// on this ray's line and leads to the nearest point on the other's; <paramref name="t"/> receives the parameter
        /// of that point on <paramref name="other"/>. Parallel rays give <see cref="Invalid"/> and t = NaN.
        /// </summary>
        public Ray Intersects(Ray other, ref float t)
        {
            Vector3 u = Direction, v = other.Direction, w = new Vector3(other.Origin, Origin);
            float a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w);
            float den = a * c - b * b;
            if (Math.Abs(den) <= 1e-12f * Math.Max(1f, a * c))
            {
                t = float.NaN;
                return Invalid;
            }
            float s = (b * e - c * d) / den;
            t = (a * e - b * d) / den;
            Point3 onThis = GetPoint(s);
            return new Ray(onThis, new Vector3(onThis, other.GetPoint(t)));
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} -> {1}", Origin, Direction);
        }
    }
}
