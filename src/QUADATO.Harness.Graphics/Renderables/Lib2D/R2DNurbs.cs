/*
 * Holds a NURBS curve made of a degree, local control points, weights, knots and a start/end
 * parameter range, and draws it through GraphicsLibrary. The property setters enforce basic
 * consistency: degree above 0, one weight per control point, control point count plus degree plus
 * one knots, and start below end. When the point count changes, they regenerate weights and knots.
 * Create passes all fields through NurbsCurveHoops.AssureValid and writes the normalized values
 * back before drawing, so the stored data can differ from what was set. Points and FlipPoints
 * convert between world and local space with the transform matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [SerializedClass("r2_nurbs")]
    public class R2DNurbs : BaseTransform2DVHSyncRenderable
    {
        #region Fields
        /// <summary>
        /// Curve degree; Create may replace it with the normalized value from AssureValid.
        /// </summary>
        [SerializedAttribute("deg")] protected int _degree;
        /// <summary>
        /// Control points in local coordinates; Points exposes them transformed.
        /// </summary>
        [SerializedAttribute("cps")] protected Point3List _controlPoints;
        [SerializedAttribute("we")]  protected RealList _weights;
        [SerializedAttribute("kn")]  protected RealList _knots;
        [SerializedAttribute("sp")]  protected float _startParam;
        [SerializedAttribute("ep")]  protected float _endParam;
        #endregion

        #region Properties

        public int Degree
        {
            get => _degree;
            set
            {
                // Zero or negative values are ignored. The knot vector is rebuilt for the new
                // degree because its length depends on it; this requires _controlPoints to be set.
                if (value > 0)
                {
                    _knots = new RealList(Interpolation.ComputeKnots(value, _controlPoints.Count));
                    _degree = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public Point3List Points
        {
            // Returns a transformed copy, so editing the result does not change the curve.
            get => _controlPoints.ToTransformed(_pTransform.Matrix);
            set
            {
                if (value is not null)
                {
                    // A new point count invalidates the old weights and knots, so both are
                    // regenerated. With an unchanged count the existing weights and knots are
                    // kept.
                    if (value.Count != _controlPoints.Count)
                    {
                        _weights = new RealList(MathUtils.GenerateSequence(1, 1, value.Count));
                        _knots = new RealList(Interpolation.ComputeKnots(_degree, value.Count));
                    }
                    _controlPoints = value.ToTransformed(_pTransform.Matrix.Inverse());
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        /// <summary>
        /// Untransformed local points, cloned so callers cannot modify the stored list.
        /// </summary>
        public Point3List PointsRaw => _controlPoints.Clone();

        public RealList Weights
        {
            // Returns a copy; the setter, by contrast, stores the given list itself.
            get => new (_weights);
            set
            {
                if (value is not null && value.Count == _controlPoints.Count)
                {
                    _weights = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public RealList Knots
        {
            get => new(_knots);
            set
            {
                // Follows the NURBS knot count rule. For example, 4 control points of degree 3
                // need 4 + 3 + 1 = 8 knots; any other count is ignored.
                if (value is not null && value.Count == _controlPoints.Count + _degree + 1)
                {
                    _knots = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }
        public float StartParametrization
        {
            get => _startParam;
            set
            {
                // The range must stay non-empty. To move both ends past the current end, set
                // EndParametrization first; otherwise this setter rejects the new start.
                if(value < _endParam)
                {
                    _startParam = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }
        public float EndParametrization
        {
            get => _endParam;
            set
            {
                if(value > _startParam)
                {
                    _endParam = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        #endregion

        #region Implementation

        public override Box BoundingBox
        {
            get
            {
                // The local bounding box is mapped through the net transform to world space.
                var transformMatrix = this.GetNetTransform(false);
                var box = BoundingBoxLocal;
                return transformMatrix * box;
            }
        }

        /// <summary>
        /// The DBG_ properties expose the raw fields as read-only entries in the property editor.
        /// </summary>
        [EditableAttribute(Name = "Degree", Category = "pgcAdvanced", LRSable = false, ReadOnly=true)]
        public int DBG_Degree => _degree;
        [EditableAttribute(Name = "ControlPoints", Category = "pgcAdvanced", LRSable = false, ReadOnly = true, Editor = "QUADATO.Harness.Primitives.Editors.ListEditors.Point3ListEditor, QUADATO.Harness.Primitives")]
        public IEnumerable<Point3> DBG_ControlPoints => _controlPoints;
        [EditableAttribute(Name = "Knots", Category = "pgcAdvanced", LRSable = false, ReadOnly = true, Editor = "QUADATO.Harness.Primitives.Editors.ListEditors.ListEditorBase, QUADATO.Harness.Primitives")]
        public IEnumerable<float> DBG_Knots => _knots;
        [EditableAttribute(Name = "Weights", Category = "pgcAdvanced", LRSable = false, ReadOnly = true, Editor = "QUADATO.Harness.Primitives.Editors.ListEditors.ListEditorBase, QUADATO.Harness.Primitives")]
        public IEnumerable<float> DBG_Weights => _weights;
        [EditableAttribute(Name = "Start", Category = "pgcAdvanced", LRSable = false, ReadOnly = true)]
        public float DBG_Start => _startParam;
        [EditableAttribute(Name = "End", Category = "pgcAdvanced", LRSable = false, ReadOnly = true)]
        public float DBG_End => _endParam;
        #endregion

        #region Constructors
        public R2DNurbs()
        {
            _ContentType = GRAPH_TYPE.LINE;
        }
        public R2DNurbs(int degree, IEnumerable<Point3> controlPoints, IEnumerable<float> weights,
            IEnumerable<float> knots, float startParam, float endParam, bool register) : this()
        {
            _degree = degree;
            // Null sequences become empty lists, so the fields are never null after this
            // constructor.
            _controlPoints = new Point3List(controlPoints.EmptyIfNull());
            _weights = new RealList(weights.EmptyIfNull());
            _knots = new RealList(knots.EmptyIfNull());
            _startParam = startParam;
            _endParam = endParam;
            if (register)
            {
                Register();
            }
        }
        public R2DNurbs(NurbsCurveHoops parameters, bool register) : this(parameters.Degree, parameters.ControlPoints, parameters.Weights, parameters.Knots, parameters.StartParametrization, parameters.EndParametrization, register)
        {
        }
        public R2DNurbs(int degree, IEnumerable<Point3> controlPoints, IEnumerable<float> weights,
            IEnumerable<float> knots, float startParam, float endParam, float width, LPattern pattern, FlexColor color, bool register) : this(degree, controlPoints, weights, knots, startParam, endParam, register)
        {
            // Style values are assigned after the chained constructor has run, including its
            // optional Register call.
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }
        public R2DNurbs(NurbsCurveHoops parameters, float width, LPattern pattern, FlexColor color, bool register) : this(parameters.Degree, parameters.ControlPoints, parameters.Weights, parameters.Knots, parameters.StartParametrization, parameters.EndParametrization, width, pattern, color, register)
        {
        }
        #endregion
        #region Methods

        protected override void Create()
        {
            // Nothing is drawn without control points; this also keeps _controlPoints[0] below
            // from failing.
            if (_controlPoints.IsNullOrEmpty()) return;
            base.Create();
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern);
            // Normalization results are copied back into the fields, so later reads and
            // serialization see the corrected curve.
            var norm = NurbsCurveHoops.AssureValid(_degree, _controlPoints, _weights, _knots, _startParam, _endParam);
            _degree = norm.Degree;
            _controlPoints = new Point3List(norm.ControlPoints);
            _weights = new RealList(norm.Weights);
            _knots = new RealList(norm.Knots);
            _startParam = norm.StartParametrization;
            _endParam = norm.EndParametrization;
            GraphicsLibrary.Instance.InsertNurbsCurve(norm.Degree, norm.ControlPoints.ToArray(), norm.Weights.ToArray(), norm.Knots.ToArray(), norm.StartParametrization, norm.EndParametrization);
            // The construction frame is anchored at the first local control point.
            Construction.Init(Matrix4.FromTranslation(_controlPoints[0]));
        }
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            if (_controlPoints != null)
            {
                var points = _controlPoints.ToArray();
                // The flip center is a world point, so it is mapped into local space to match the
                // stored points. The array is flipped in place, then wrapped in a new list.
                FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);
                _controlPoints = new(points);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        #endregion
    }
}
