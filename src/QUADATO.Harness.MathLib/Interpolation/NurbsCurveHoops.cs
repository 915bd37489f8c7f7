using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib.Interpolation
{
    /// <summary>
    /// NURBS curve data in the form the renderer accepts: degree below the control point count,
    /// one weight per control point, a non-decreasing knot vector from 0 to 1 of
    /// count + degree + 1 knots, and a start/end parametrisation within 0..1.
    /// </summary>
    public class NurbsCurveHoops
    {
        /// <summary>Creates curve data as given.</summary>
        public NurbsCurveHoops(int degree, Point3[] controlPoints, float[] weights, float[] knots, float startParametrization, float endParametrization)
        {
            Degree = degree;
            ControlPoints = controlPoints;
            Weights = weights;
            Knots = knots;
            StartParametrization = startParametrization;
            EndParametrization = endParametrization;
        }

        /// <summary>Polynomial degree.</summary>
        public int Degree { get; private set; }

        /// <summary>Control points.</summary>
        public Point3[] ControlPoints { get; private set; }

        /// <summary>Weights.</summary>
        public float[] Weights { get; private set; }

        /// <summary>Knot vector.</summary>
        public float[] Knots { get; private set; }

        /// <summary>Start of the drawn part (0..1).</summary>
        public float StartParametrization { get; private set; }

        /// <summary>End of the drawn part (0..1).</summary>
        public float EndParametrization { get; private set; }

        /// <summary>
        /// Makes curve data valid: lowers the degree to fit the control points, replaces unfitting
        /// weights by ones and an unfitting knot vector by a clamped uniform one, scales the knots
        /// to 0..1 and keeps the parametrisation within 0..1 (the whole curve when it is empty).
        /// </summary>
        public static NurbsCurveHoops AssureValid(int degree, IEnumerable<Point3> controlPoints, IEnumerable<float> weights, IEnumerable<float> knots, float startParametrization, float endParametrization)
        {
            Point3[] cps = (controlPoints ?? Enumerable.Empty<Point3>()).ToArray();
            int n = cps.Length;
            int p = Math.Max(1, Math.Min(degree, n - 1));

            float[] w = (weights ?? Enumerable.Empty<float>()).ToArray();
            if (w.Length != n || w.Any(x => x <= 0f || float.IsNaN(x)))
            {
                w = Enumerable.Repeat(1f, n).ToArray();
            }

            float[] k = (knots ?? Enumerable.Empty<float>()).ToArray();
            bool knotsOk = k.Length == n + p + 1 && n > p;
            for (int i = 1; knotsOk && i < k.Length; i++)
            {
                knotsOk = k[i] >= k[i - 1];
            }
            if (knotsOk && k[k.Length - 1] - k[0] <= 0f)
            {
                knotsOk = false;
            }
            if (!knotsOk)
            {
                k = Interpolation.ComputeKnots(p, n).ToArray();
            }
            else
            {
                float first = k[0];
                float span = k[k.Length - 1] - first;
                k = k.Select(x => (x - first) / span).ToArray();
            }

            float s = Clamp01(startParametrization);
            float e = Clamp01(endParametrization);
            if (e <= s)
            {
                s = 0f;
                e = 1f;
            }
            return new NurbsCurveHoops(p, cps, w, k, s, e);
        }

        private static float Clamp01(float f)
        {
            return float.IsNaN(f) ? 0f : Math.Max(0f, Math.Min(1f, f));
        }
    }
}
