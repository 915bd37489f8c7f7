using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// The data of a NURBS curve: degree, control points, weights and knot vector
    /// (control point count + degree + 1 knots).
    /// </summary>
    [Serializable]
    public class NurbsCurveParameters
    {
        /// <summary>Polynomial degree.</summary>
        public int PolynomialDegree { get; set; }

        /// <summary>Control points.</summary>
        public List<Point3> ControlPoints { get; set; }

        /// <summary>Weight of each control point.</summary>
        public List<float> Weights { get; set; }

        /// <summary>Knot vector.</summary>
        public List<float> Knots { get; set; }

        /// <summary>Creates an empty curve.</summary>
        public NurbsCurveParameters()
        {
            ControlPoints = new List<Point3>();
            Weights = new List<float>();
            Knots = new List<float>();
        }

        /// <summary>Creates a curve from its data.</summary>
        public NurbsCurveParameters(int degree, IEnumerable<Point3> controlPoints, IEnumerable<float> weights, IEnumerable<float> knots)
        {
            PolynomialDegree = degree;
            ControlPoints = new List<Point3>(controlPoints);
            Weights = new List<float>(weights);
            Knots = new List<float>(knots);
        }

        /// <summary>
        /// Appends another curve of the same degree after this one. When the end of this curve is not
        /// the start of the other, a straight piece joins them.
        /// </summary>
        public void Concatenate(NurbsCurveParameters other)
        {
            if (other == null || other.ControlPoints.Count == 0)
            {
                return;
            }
            if (ControlPoints.Count == 0)
            {
                PolynomialDegree = other.PolynomialDegree;
                ControlPoints = new List<Point3>(other.ControlPoints);
                Weights = new List<float>(other.Weights);
                Knots = new List<float>(other.Knots);
                return;
            }
            Point3 last = ControlPoints[ControlPoints.Count - 1];
            if (last.Distance(other.ControlPoints[0]) > 1e-6f)
            {
                Append(new NurbsLine(last, other.ControlPoints[0], PolynomialDegree).CurveParameters);
            }
            Append(other);
        }

        /// <summary>Joins a curve that starts where this one ends.</summary>
        private void Append(NurbsCurveParameters other)
        {
            float end = Knots[Knots.Count - 1];
            float start = other.Knots[0];
            float scale = Weights[Weights.Count - 1] / (other.Weights[0] == 0f ? 1f : other.Weights[0]);

            Knots.RemoveAt(Knots.Count - 1);
            Knots.AddRange(other.Knots.Skip(PolynomialDegree + 1).Select(k => k - start + end));
            ControlPoints.AddRange(other.ControlPoints.Skip(1));
            Weights.AddRange(other.Weights.Skip(1).Select(w => w * scale));
        }

        /// <summary>
        /// Rational quadratic curve of the elliptical arc
        /// center + cos(t) major + sin(t) minor, t from startAngle over sweep (radians).
        /// </summary>
        internal static NurbsCurveParameters FromEllipticalArc(Point3 center, Vector3 major, Vector3 minor, float startAngle, float sweep)
        {
            int segments = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-6));
            double step = sweep / segments;
            float w = (float)Math.Cos(step / 2);
            var res = new NurbsCurveParameters { PolynomialDegree = 2 };

            Func<double, Point3> at = t => center + major * (float)Math.Cos(t) + minor * (float)Math.Sin(t);

            res.Knots.AddRange(new[] { 0f, 0f, 0f });
            for (int i = 0; i < segments; i++)
            {
                double t0 = startAngle + i * step;
                double tm = t0 + step / 2;
                if (i == 0)
                {
                    res.ControlPoints.Add(at(t0));
                    res.Weights.Add(1f);
                }
                // middle control point: intersection of the end tangents
                Point3 mid = center + (major * (float)Math.Cos(tm) + minor * (float)Math.Sin(tm)) * (1f / w);
                res.ControlPoints.Add(mid);
                res.Weights.Add(w);
                res.ControlPoints.Add(at(t0 + step));
                res.Weights.Add(1f);
                float k = (float)(i + 1) / segments;
                if (i < segments - 1)
                {
                    res.Knots.Add(k);
                    res.Knots.Add(k);
                }
            }
            res.Knots.AddRange(new[] { 1f, 1f, 1f });
            return res;
        }
    }
}
