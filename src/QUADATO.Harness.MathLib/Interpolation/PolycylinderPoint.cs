using System;

namespace QUADATO.Harness.MathLib.Interpolation
{
    /// <summary>
    /// A control point of a polycylinder with the length of the path from it to the next point.
    /// </summary>
    [Serializable]
    public class PolycylinderPoint : IPoint3
    {
        /// <summary>Creates a point at the origin.</summary>
        public PolycylinderPoint()
        {
        }

        /// <summary>Creates a point at the given position.</summary>
        public PolycylinderPoint(Point3 position)
        {
            Position = position;
        }

        /// <summary>Position.</summary>
        public Point3 Position { get; set; }

        /// <summary>Length of the path from this point to the next one.</summary>
        public double Length { get; set; }

        /// <summary>Position (as <see cref="IPoint3"/>).</summary>
        public Point3 Coordinates
        {
            get { return Position; }
        }

        /// <summary>A point at distance dist from this one towards throughPt.</summary>
        public IPoint3 ComputeRelative(IPoint3 throughPt, float dist)
        {
            Vector3 dir = new Vector3(Position, throughPt.Coordinates).ToNormalized();
            // The new point keeps the default Length of zero.
            return new PolycylinderPoint(Position + dir * dist);
        }

        /// <summary>The position of the point.</summary>
        public static implicit operator Point3(PolycylinderPoint p)
        {
            // A null point converts to Point3.Invalid instead of throwing.
            return p == null ? Point3.Invalid : p.Position;
        }

        /// <summary>A new point at the position.</summary>
        public static implicit operator PolycylinderPoint(Point3 p)
        {
            // Converting a point to Point3 and back loses its Length, which starts again at zero.
            return new PolycylinderPoint(p);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Position.ToString();
        }
    }
}
