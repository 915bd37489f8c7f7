using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.MathLib.Interpolation.Flat
{
    /// <summary>
    /// Computes the cross-sections of a flat cable: through its control points (folds) and along
    /// the segments between them (cubic Hermite curves of the point positions, directions and taus,
    /// sampled so that the direction turns by at most the break angle between two samples).
    /// </summary>
    public class InterpolatorBase
    {
        /// <summary>Break angle of the simple interpolator (15 degrees).</summary>
        public const float DefaultBreakAngle = (float)(Math.PI / 12);

        /// <summary>A coarse interpolator for quick queries.</summary>
        public static readonly InterpolatorBase SimpleInterpolator = new InterpolatorBase(DefaultBreakAngle);

        /// <summary>Creates an interpolator with the given break angle (radians).</summary>
        public InterpolatorBase(float breakAngle)
        {
            BreakAngle = breakAngle > 1e-4f ? breakAngle : DefaultBreakAngle;
        }

        /// <summary>Largest turn of the direction between two samples (radians).</summary>
        public float BreakAngle { get; private set; }

        /// <summary>The cross-sections of the incoming side of a point (empty for none).</summary>
        public IEnumerable<FlatPoint> GetPointTrajectoryIn(FlatControlPoint pt)
        {
            if (pt == null)
            {
                yield break;
            }
            yield return new FlatPoint(pt.Coordinates, pt.OrientationIn, pt.Width, pt.Height);
        }

        /// <summary>
        /// The cross-sections from the center of a point to its outgoing side (empty for none).
        /// A single fold lays the outgoing part onto the incoming one (one thickness higher or
        /// lower); a double fold goes over one thickness and back.
        /// </summary>
        public IEnumerable<FlatPoint> GetPointTrajectoryOut(FlatControlPoint pt)
        {
            if (pt == null)
            {
                yield break;
            }
            Vector3 up = pt.OrientationIn.Normal.ToNormalized() * (pt.FoldInfo.BendUp ? pt.Height : -pt.Height);
            if (pt.IsSingleFolded)
            {
                yield return new FlatPoint(pt.Coordinates + up, pt.OrientationOut, pt.Width, pt.Height);
            }
            else if (pt.IsDoubleFolded)
            {
                Vector3Pair mid = OrientedPoint.BlendOrientation(pt.OrientationIn, pt.OrientationOut, 0.5f);
                yield return new FlatPoint(pt.Coordinates + up, mid, pt.Width, pt.Height);
                yield return new FlatPoint(pt.Coordinates, pt.OrientationOut, pt.Width, pt.Height);
            }
            else
            {
                yield return new FlatPoint(pt.Coordinates, pt.OrientationOut, pt.Width, pt.Height);
            }
        }

        /// <summary>
        /// The cross-sections of the segment from p1 (its outgoing side) to p2 (its incoming side),
        /// both ends included. prev and next help when a point has no usable direction.
        /// </summary>
        public IEnumerable<FlatPoint> GetSegmentTrajectory(FlatControlPoint prev, FlatControlPoint p1, FlatControlPoint p2, FlatControlPoint next)
        {
            if (p1 == null || p2 == null)
            {
                return Enumerable.Empty<FlatPoint>();
            }
            FlatPoint start = GetPointTrajectoryOut(p1).Last();
            FlatPoint end = GetPointTrajectoryIn(p2).First();
            Point3 a = start.Coordinates;
            Point3 b = end.Coordinates;
            Vector3 chord = new Vector3(a, b);
            float chordLen = chord.Length;
            if (chordLen < 1e-9f)
            {
                return new[] { start, end };
            }

            Vector3 d0 = UsableDirection(start.Orientation.Direction, prev != null ? new Vector3(prev.Coordinates, b) : chord);
            Vector3 d1 = UsableDirection(end.Orientation.Direction, next != null ? new Vector3(a, next.Coordinates) : chord);
            Vector3 m0 = d0 * (p1.TauOut > 0f ? p1.TauOut : chordLen);
            Vector3 m1 = d1 * (p2.TauIn > 0f ? p2.TauIn : chordLen);

            float turn = Angle(d0, chord) + Angle(chord, d1);
            int count = Math.Max(1, Math.Min(256, (int)Math.Ceiling(turn / BreakAngle)));

            var res = new List<FlatPoint>(count + 1) { start };
            for (int i = 1; i < count; i++)
            {
                float t = (float)i / count;
                float t2 = t * t;
                float t3 = t2 * t;
                Point3 p = a * (2 * t3 - 3 * t2 + 1) + m0.ToPoint3() * (t3 - 2 * t2 + t)
                         + b * (-2 * t3 + 3 * t2) + m1.ToPoint3() * (t3 - t2);
                Vector3 tangent = (chord * (6 * t - 6 * t2) + m0 * (3 * t2 - 4 * t + 1) + m1 * (3 * t2 - 2 * t)).ToNormalized();
                Vector3 normal = start.Orientation.Normal * (1 - t) + end.Orientation.Normal * t;
                var o = new Vector3Pair(tangent, OrientedPoint.Orthogonalize(normal, tangent));
                res.Add(new FlatPoint(p, o, start.Width + (end.Width - start.Width) * t, start.Height + (end.Height - start.Height) * t));
            }
            res.Add(end);
            return res;
        }

        /// <summary>
        /// All cross-sections along a branch. Plain flat points are the cross-sections already;
        /// control points are interpolated (split points as seen from the branch), and the result
        /// of each segment is kept in its start point together with its length.
        /// </summary>
        public IEnumerable<FlatPoint> GetTrajectory(BranchPointsBase branchPoints)
        {
            List<FlatPoint> pts = branchPoints.ToList();
            if (pts.Count == 0 || !pts.All(p => p is FlatControlPoint))
            {
                return pts;
            }
            string branch = branchPoints.BranchInfo?.ID;
            List<FlatControlPoint> cps = pts.Cast<FlatControlPoint>()
                .Select(p => p.IsSplitPoint && branch != null ? p.SplitInfo.GetBranchPoint(branch) : p)
                .ToList();

            var res = new List<FlatPoint>();
            for (int i = 0; i < cps.Count; i++)
            {
                FlatControlPoint p = cps[i];
                AddDistinct(res, GetPointTrajectoryIn(p));
                if (i == cps.Count - 1)
                {
                    break;
                }
                AddDistinct(res, GetPointTrajectoryOut(p));
                AddDistinct(res, GetSegment(i > 0 ? cps[i - 1] : null, p, cps[i + 1], i + 2 < cps.Count ? cps[i + 2] : null));
            }
            return res;
        }

        /// <summary>The (cached) segment from p1 to p2; computing it also sets the length of p1.</summary>
        protected List<FlatPoint> GetSegment(FlatControlPoint prev, FlatControlPoint p1, FlatControlPoint p2, FlatControlPoint next)
        {
            List<FlatPoint> seg = p1.Interpolated;
            if (seg == null)
            {
                seg = GetSegmentTrajectory(prev, p1, p2, next).ToList();
                p1.Interpolated = seg;
                p1.Length = 0.5d * p1.GetPointLenght() + Point3List.ComputeLength(seg) + 0.5d * p2.GetPointLenght();
            }
            return seg;
        }

        private static void AddDistinct(List<FlatPoint> list, IEnumerable<FlatPoint> points)
        {
            foreach (FlatPoint p in points)
            {
                if (list.Count == 0 || list[list.Count - 1].Coordinates.Distance(p.Coordinates) > 1e-6f)
                {
                    list.Add(p);
                }
            }
        }

        private static Vector3 UsableDirection(Vector3 d, Vector3 fallback)
        {
            if (d.IsValid() && d.Length > 1e-9f)
            {
                return d.ToNormalized();
            }
            return fallback.ToNormalized();
        }

        private static float Angle(Vector3 a, Vector3 b)
        {
            float la = a.Length;
            float lb = b.Length;
            if (la < 1e-9f || lb < 1e-9f)
            {
                return 0f;
            }
            double cos = a.DotProduct(b) / (la * lb);
            return (float)Math.Acos(Math.Max(-1d, Math.Min(1d, cos)));
        }
    }
}
