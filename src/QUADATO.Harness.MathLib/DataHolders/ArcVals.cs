using System;
using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.DataHolders
{
    /// <summary>
    /// Circular arc in the XY plane: center, radius, and start/end given as fractions
    /// of a full turn (0..1) measured counter-clockwise from the X axis.
    /// </summary>
    [Serializable]
    public class ArcVals
    {
        /// <summary>Center of the arc.</summary>
        public Point3 Center;
        /// <summary>Radius of the arc.</summary>
        public float Radius;
        /// <summary>Start as fraction of a full turn.</summary>
        public float Start;
        /// <summary>End as fraction of a full turn.</summary>
        public float End = 1f;

        /// <summary>Transforms the arc (center, radius by the scale along X, angles by the rotation around Z).</summary>
        public virtual void TransformBy(Matrix4 m)
        {
            Vector3 xAxis = m * Vector3.UnitX;
            Center = m * Center;
            Radius *= xAxis.Length;
            float turn = (float)(Math.Atan2(xAxis.y, xAxis.x) / (2 * Math.PI));
            SetRange(Start + turn, SweepOf(Start, End));
        }

        /// <summary>Mirrors the arc around the vertical line through the given point.</summary>
        public virtual void FlipPointsHorizontal(Point3 center)
        {
            Center = new Point3(2 * center.x - Center.x, Center.y, Center.z);
            SetRange(0.5f - End, SweepOf(Start, End));
        }

        /// <summary>Mirrors the arc around the horizontal line through the given point.</summary>
        public virtual void FlipPointsVertical(Point3 center)
        {
            Center = new Point3(Center.x, 2 * center.y - Center.y, Center.z);
            SetRange(1f - End, SweepOf(Start, End));
        }

        /// <summary>The arc as rational quadratic NURBS curve.</summary>
        public virtual IEnumerable<NurbsCurveParameters> ToNURBSParams()
        {
            yield return NurbsCurveParameters.FromEllipticalArc(Center, Vector3.UnitX * Radius, Vector3.UnitY * Radius,
                Start * 2 * (float)Math.PI, SweepOf(Start, End) * 2 * (float)Math.PI);
        }

        /// <summary>Counter-clockwise sweep from start to end as fraction of a turn (a full turn when equal).</summary>
        protected static float SweepOf(float start, float end)
        {
            float sweep = end - start;
            while (sweep <= 0f)
            {
                sweep += 1f;
            }
            return sweep;
        }

        /// <summary>Sets the start (brought into [0, 1)) and the end after the given sweep (a full turn ends at 1).</summary>
        protected void SetRange(float start, float sweep)
        {
            start %= 1f;
            if (start < 0f)
            {
                start += 1f;
            }
            Start = start;
            End = start + sweep;
            if (End > 1f + 1e-6f)
            {
                End -= 1f;
            }
        }
    }
}
