using System;
using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.DataHolders
{
    /// <summary>
    /// Elliptical arc: center, the ends of the major and minor axes, and start/end given as
    /// fractions (0..1) of the parameter turn (point(t) = Center + cos(t) MajorOffset + sin(t) MinorOffset).
    /// </summary>
    [Serializable]
    public class ElArcVals : ArcVals
    {
        /// <summary>End point of the major axis.</summary>
        public Point3 Major;
        /// <summary>End point of the minor axis.</summary>
        public Point3 Minor;

        /// <summary>Major axis vector from the center.</summary>
        public Vector3 MajorOffset
        {
            get { return new Vector3(Center, Major); }
        }

        /// <summary>Minor axis vector from the center.</summary>
        public Vector3 MinorOffset
        {
            get { return new Vector3(Center, Minor); }
        }

        /// <summary>Transforms center and axis points; the parametrisation is kept.</summary>
        public override void TransformBy(Matrix4 m)
        {
            Center = m * Center;
            Major = m * Major;
            Minor = m * Minor;
            Radius *= (m * Vector3.UnitX).Length;
        }

        /// <summary>Mirrors the arc around the vertical line through the given point.</summary>
        public override void FlipPointsHorizontal(Point3 center)
        {
            Center = new Point3(2 * center.x - Center.x, Center.y, Center.z);
            Major = new Point3(2 * center.x - Major.x, Major.y, Major.z);
            Minor = new Point3(2 * center.x - Minor.x, Minor.y, Minor.z);
        }

        /// <summary>Mirrors the arc around the horizontal line through the given point.</summary>
        public override void FlipPointsVertical(Point3 center)
        {
            Center = new Point3(Center.x, 2 * center.y - Center.y, Center.z);
            Major = new Point3(Major.x, 2 * center.y - Major.y, Major.z);
            Minor = new Point3(Minor.x, 2 * center.y - Minor.y, Minor.z);
        }

        /// <summary>The arc as rational quadratic NURBS curve.</summary>
        public override IEnumerable<NurbsCurveParameters> ToNURBSParams()
        {
            yield return NurbsCurveParameters.FromEllipticalArc(Center, MajorOffset, MinorOffset,
                Start * 2 * (float)Math.PI, SweepOf(Start, End) * 2 * (float)Math.PI);
        }
    }
}
