using System;

namespace QUADATO.Harness.MathLib.Interpolation
{
    /// <summary>
    /// A rounded corner: the arc tangent to both lines meeting at a corner point.
    /// </summary>
    public class RoundedCornersSegmentParameters
    {
        /// <summary>
        /// Computes the arc of the given radius at the corner between the lines prev-corner and
        /// corner-next. The radius shrinks when the tangent points would leave the middle of the lines.
        /// </summary>
        public RoundedCornersSegmentParameters(Point3 prev, Point3 corner, Point3 next, float radius)
        {
            Vector3 u = new Vector3(corner, prev);
            Vector3 v = new Vector3(corner, next);
            float lu = u.Length;
            float lv = v.Length;
            Corner = corner;
            if (lu < 1e-9f || lv < 1e-9f || radius <= 0f)
            {
                SetDegenerated(corner);
                return;
            }
            u = u * (1f / lu);
            v = v * (1f / lv);
            AngleRadians = (float)Math.Acos(Math.Max(-1f, Math.Min(1f, u.DotProduct(v))));
            float half = AngleRadians / 2f;
            if (half < 1e-6f || Math.PI - AngleRadians < 1e-6)
            {
                SetDegenerated(corner);
                return;
            }
            float tan = (float)Math.Tan(half);
            float dist = radius / tan;
            float maxDist = 0.5f * Math.Min(lu, lv);
            if (dist > maxDist)
            {
                dist = maxDist;
            }
            Radius = dist * tan;
            ArcStart = corner + u * dist;
            ArcEnd = corner + v * dist;
            Vector3 bisector = (u + v).ToNormalized();
            Center = corner + bisector * (Radius / (float)Math.Sin(half));
        }

        /// <summary>The corner point.</summary>
        public Point3 Corner { get; private set; }

        /// <summary>Start of the arc (on the incoming line).</summary>
        public Point3 ArcStart { get; private set; }

        /// <summary>End of the arc (on the outgoing line).</summary>
        public Point3 ArcEnd { get; private set; }

        /// <summary>Center of the arc.</summary>
        public Point3 Center { get; private set; }

        /// <summary>Radius actually used.</summary>
        public float Radius { get; private set; }

        /// <summary>Angle between the two lines at the corner (radians).</summary>
        public float AngleRadians { get; private set; }

        /// <summary>True when there is an arc (not a straight or degenerated corner).</summary>
        public bool HasArc
        {
            get { return Radius > 0f; }
        }

        /// <summary>Points along the arc from ArcStart to ArcEnd, at most breakAngle apart (radians).</summary>
        public Point3[] GetArcPoints(float breakAngle)
        {
            if (!HasArc)
            {
                return new[] { ArcStart, ArcEnd };
            }
            Vector3 a = new Vector3(Center, ArcStart);
            Vector3 b = new Vector3(Center, ArcEnd);
            float sweep = (float)Math.PI - AngleRadians;
            int n = Math.Max(1, (int)Math.Ceiling(sweep / Math.Max(breakAngle, 1e-3f)));
            var res = new Point3[n + 1];
            double sin = Math.Sin(sweep);
            for (int i = 0; i <= n; i++)
            {
                double t = (double)i / n;
                // spherical interpolation of the radius vectors
                float wa = (float)(Math.Sin((1 - t) * sweep) / sin);
                float wb = (float)(Math.Sin(t * sweep) / sin);
                res[i] = Center + a * wa + b * wb;
            }
            res[0] = ArcStart;
            res[n] = ArcEnd;
            return res;
        }

        private void SetDegenerated(Point3 corner)
        {
            ArcStart = corner;
            ArcEnd = corner;
            Center = corner;
            Radius = 0f;
        }
    }
}
