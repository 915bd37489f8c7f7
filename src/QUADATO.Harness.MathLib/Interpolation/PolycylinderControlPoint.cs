using System;

namespace QUADATO.Harness.MathLib.Interpolation
{
    /// <summary>
    /// A control point of an interpolated polycylinder: either the path runs through it
    /// (Intersect) or its corner is rounded with the bend radius. The interpolated points of
    /// the segment starting here are cached in <see cref="InterpolatedPoints"/>.
    /// </summary>
    [Serializable]
    public class PolycylinderControlPoint : PolycylinderPoint
    {
        /// <summary>Creates a point at the origin.</summary>
        public PolycylinderControlPoint()
        {
            Intersect = true;
            BendRadius = -1f;
        }

        /// <summary>Creates a control point.</summary>
        public PolycylinderControlPoint(Point3 position, bool intersect, float bendRadius)
            : base(position)
        {
            Intersect = intersect;
            BendRadius = bendRadius;
            RealRadius = bendRadius;
        }

        /// <summary>True when the path runs through the point (no rounded corner).</summary>
        public bool Intersect { get; set; }

        /// <summary>Requested bend radius of the corner (negative: none).</summary>
        public float BendRadius { get; set; }

        /// <summary>Bend radius actually used (smaller when the neighbouring segments are too short).</summary>
        public float RealRadius { get; set; }

        /// <summary>True when the corner at this point is rounded.</summary>
        public bool IsRounded
        {
            get { return !Intersect && BendRadius > 0f; }
        }

        /// <summary>Interpolated points of the segment starting here (null until computed).</summary>
        [field: NonSerialized]
        public Point3[] InterpolatedPoints { get; set; }
    }
}
