using System;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// A point with an orientation (direction of the path and normal of the flat side).
    /// </summary>
    [Serializable]
    public class OrientedPoint : IVector3Pair
    {
        /// <summary>Position.</summary>
        protected Point3 _coordinates;
        /// <summary>Orientation.</summary>
        protected Vector3Pair _orientation;

        /// <summary>Creates a point at the origin.</summary>
        public OrientedPoint()
        {
        }

        /// <summary>Creates an oriented point.</summary>
        public OrientedPoint(Point3 coordinates, Vector3Pair orientation)
        {
            _coordinates = coordinates;
            _orientation = orientation;
        }

        /// <summary>A point that stands for "no point".</summary>
        public static OrientedPoint Invalid
        {
            get { return new OrientedPoint(Point3.Invalid, new Vector3Pair(Vector3.Invalid, Vector3.Invalid)); }
        }

        /// <summary>Position.</summary>
        public virtual Point3 Coordinates
        {
            get { return _coordinates; }
            set { _coordinates = value; }
        }

        /// <summary>Orientation (direction and normal).</summary>
        public virtual Vector3Pair Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        /// <summary>True when the position is defined.</summary>
        public bool IsValid()
        {
            return _coordinates.IsValid();
        }

        /// <summary>A point at distance dist from this one towards throughPt, with this orientation.</summary>
        public virtual IPoint3 ComputeRelative(IPoint3 throughPt, float dist)
        {
            Vector3 dir = new Vector3(Coordinates, throughPt.Coordinates).ToNormalized();
            return new OrientedPoint(Coordinates + dir * dist, Orientation);
        }

        /// <summary>
        /// The point at distance dist from a towards b, with the orientation blended between both;
        /// t receives the relative position (0 at a, 1 at b).
        /// </summary>
        public static OrientedPoint InterpolateOP(OrientedPoint a, OrientedPoint b, float dist, ref float t)
        {
            float len = a.Coordinates.Distance(b.Coordinates);
            t = len > 0f ? Math.Max(0f, Math.Min(1f, dist / len)) : 0f;
            Point3 c = a.Coordinates + (b.Coordinates - a.Coordinates) * t;
            return new OrientedPoint(c, BlendOrientation(a.Orientation, b.Orientation, t));
        }

        /// <summary>Blends two orientations; the normal is kept perpendicular to the direction.</summary>
        internal static Vector3Pair BlendOrientation(Vector3Pair a, Vector3Pair b, float t)
        {
            Vector3 dir = (a.Direction * (1 - t) + b.Direction * t);
            if (dir.Length < 1e-9f)
            {
                dir = t < 0.5f ? a.Direction : b.Direction;
            }
            dir = dir.ToNormalized();
            Vector3 normal = a.Normal * (1 - t) + b.Normal * t;
            if (normal.Length < 1e-9f)
            {
                normal = t < 0.5f ? a.Normal : b.Normal;
            }
            return new Vector3Pair(dir, Orthogonalize(normal, dir));
        }

        /// <summary>The part of v perpendicular to dir (normalised); any perpendicular when v is parallel.</summary>
        internal static Vector3 Orthogonalize(Vector3 v, Vector3 dir)
        {
            Vector3 n = v - dir * v.DotProduct(dir);
            if (n.Length < 1e-6f)
            {
                n = dir.CrossProduct(Math.Abs(dir.z) < 0.9f ? Vector3.UnitZ : Vector3.UnitX);
                n = n.CrossProduct(dir);
            }
            return n.ToNormalized();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Coordinates + " " + Orientation;
        }
    }
}
