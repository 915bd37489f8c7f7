/*
 * Stores a NURBS curve as degree, control points, weights, knots and a start and end value, and
 * passes them to several consumers. Only Create normalizes the data: it may drop a repeated
 * closing control point and replace weights or knots that do not fit the point count. ToGeometry
 * and ToRenderable pass the stored lists through unchanged. FlipPoints and TransformBy edit only
 * the control points.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable, SerializedClass("e_ncurve")]
    public class EntNurbsCurve : BaseEntity
    {
        [Serialized("degr")]
        private int _degree;
        [Serialized("sa")]
        private float _startA;
        [Serialized("ea")]
        private float _endA;
        [Serialized("w")]
        private RealList _weights;
        [Serialized("kn")]
        private RealList _knots;
        [Serialized("cps")]
        private Point3List _cpoints;

        public EntNurbsCurve() => _type = EntityType.NurbsCurve;
        /// <summary>
        /// The start and end values are fixed at 0 and 1 for this path.
        /// </summary>
        public EntNurbsCurve(NurbsCurveParameters ncParams) : this(ncParams.PolynomialDegree, ncParams.ControlPoints,
            ncParams.Weights, ncParams.Knots, 0, 1) { }

        public EntNurbsCurve(int Degree, IEnumerable<Point3> ControlPoints,
              IEnumerable<float> Weights,
              IEnumerable<float> Knots, float StartAngle, float EndAngle) : this()
        {

            _degree = Degree;
            _cpoints = new Point3List(ControlPoints);
            // Null weights or knots are stored as empty lists, so the later null checks apply only
            // to objects built by the default constructor.
            if (Weights != null)
                _weights = new RealList(Weights);
            else _weights = new RealList();
            if (Knots != null)
                _knots = new RealList(Knots);
            else _knots = new RealList();
            _startA = StartAngle;
            _endA = EndAngle;
        }

        /// <summary>
        /// Inserts the NURBS curve into the graphics library, dropping a duplicated closing control point
        /// and generating default weights and knots where the stored ones don't fit.
        /// </summary>
        public override void Create()
        {
            float[] w = null;
            float[] k = null;
            // Works on a clone, so removing a point never changes the stored control points.
            var cp = _cpoints.Clone();
            if (cp.Count > 2)
            {
                // Drops the last point only when it matches both the first point and the point
                // before it within tolerance; for example, [A, B, A, A] becomes [A, B, A]. At most
                // one point is removed.
                if (cp[0].EqualsWithEps(cp.Last()))
                {
                    if (cp.Last().EqualsWithEps(cp[cp.Count - 2]))
                    {
                        cp.RemoveAt(cp.Count - 1);
                    }
                }
            }
            // Weights are checked against the count after any removal; on a mismatch a sequence of
            // cp.Count values is generated.
            if (_weights != null && _weights.Count == cp.Count) w = _weights.ToArray();
            else w = MathUtils.GenerateSequence(1f, 1f, cp.Count);
            if (_knots != null)
            {
                // A valid knot vector has cp.Count + degree + 1 entries; for example, degree 3
                // with 4 points needs 8 knots. A wrong length, or a first knot above 0, causes
                // knots to be computed from the degree and point count.
                if (_knots.Count != cp.Count + _degree + 1 || _knots[0] > 0)
                {
                    k = Interpolation.ComputeKnots(_degree, cp.Count).ToArray();
                }
                else
                {
                    k = _knots.ToArray();
                }
            }
            // When _knots is null, k stays null and is passed as null.
            GraphicsLibrary.Instance.InsertNurbsCurve(this._degree, cp.ToArray(), w, k, this._startA, this._endA);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            var p = _cpoints.ToArray();
            Utils.FlipPoints(flip, center, p);
            _cpoints = new Point3List(p);
        }

        public override Point3List CreateKeyPoints() => new Point3List(_cpoints);

        public override void TransformBy(Matrix4 m) => _cpoints = _cpoints.ToTransformed(m);
        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd)
        {
            float lw = GetLineWeight(rnd);
            // Uses the stored weights and knots as they are, without the adjustments made in
            // Create.
            return new NurbsCurveGeometryZoomable(_degree, _cpoints, _weights, _knots, _startA, _endA, lw);
        }

        public override Common.IRenderable ToRenderable() => new R2DNurbs(this._degree, this._cpoints.ToArray(), this._weights.ToArray(),
            this._knots.ToArray(), this._startA, this._endA, true);
    }
}
