/*
 * Draws a 2D circle and keeps two equivalent descriptions of it in sync, both in local space
 * before _pTransform is applied: three points on the rim, and a center with a radius. Writing any
 * rim point fits a new center and radius through all three. Writing the center or radius rebuilds
 * the rim points east, north and west of the center. The public point properties map world
 * coordinates through the matrix or its inverse and then request a geometry update. Two grips
 * drive edits: one moves the center and one sets the radius.
 */
#region Using Directives

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

using System;

#endregion

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [QUADATO.Harness.Common.Persistence.SerializedClass("r2_circle")]
    [UvcClass("r2_circle")]
    public class R2DCircle : BaseTransform2DFilledRenderable, ICircularRenderable
    {
        /// <summary>
        /// Rim points in local space. When they are rebuilt from center and radius, they are
        /// center+(r,0), center+(0,r) and center-(r,0).
        /// </summary>
        [QUADATO.Harness.Common.Persistence.Serialized("pa")] protected Point3 _pointa;
        [QUADATO.Harness.Common.Persistence.Serialized("pb")] protected Point3 _pointb;
        [QUADATO.Harness.Common.Persistence.Serialized("pc")] protected Point3 _pointc;
        [QUADATO.Harness.Common.Persistence.Serialized("centr")] protected Point3 _center;
        [QUADATO.Harness.Common.Persistence.Serialized("rad")] protected float _radius;
        /// <summary>
        /// Display units used when the center and radius are exposed through value holders.
        /// </summary>
        [QUADATO.Harness.Common.Persistence.Serialized("centru")] protected BaseTransform2DVHSyncRenderable.Unit2List _Center_U;
        [QUADATO.Harness.Common.Persistence.Serialized("radu")] protected UNIT _Radius_U;

        public R2DCircle()
        {
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
        }

        /// <summary>
        /// Fits the circle through a, b and c. If the fitted center is invalid, the radius becomes
        /// 0 and Create draws nothing.
        /// </summary>
        public R2DCircle(Point3 a, Point3 b, Point3 c, bool register)
        {
            _pointa = a;
            _pointb = b;
            _pointc = c;
            RecomputeFromPoints();
            _Center_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _Radius_U = (UNIT)QUADATO.Harness.Core.Settings.Settings.GetUnits().Length;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;

            if (register)
                Register();
        }

        public R2DCircle(Point3 center, float radius, bool register)
        {
            _center = center;
            _radius = radius;
            RecomputeToPoints();
            _Center_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _Radius_U = (UNIT)QUADATO.Harness.Core.Settings.Settings.GetUnits().Length;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;

            if (register)
                Register();
        }

        /// <summary>
        /// Chains to the geometry constructor, so registration, when requested, happens before
        /// width, pattern and color are assigned.
        /// </summary>
        public R2DCircle(Point3 a, Point3 b, Point3 c, float width, LPattern pattern, FlexColor color, bool register) : this(a, b, c, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        public R2DCircle(Point3 center, float radius, float width, LPattern pattern, FlexColor color, bool register) : this(center, radius, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        public ValueHolderList Center_VH
        {
            // The getter reports the world-space center. The setter goes through ModifyPointUI
            // with the center-grip option, so it follows the same path as dragging that grip.
            get => ToValueHolderList(_pTransform.Matrix * _center, _Center_U);
            set => ModifyPointUI(Grip2DOption.Execute1Option, FromValueHolderList(value, _Center_U));
        }

        [Editable(Name = "pgnRadius", Description = "pgdRadius", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH_2D, Options = EditableOptions.NON_NEGATIVE), ForceRefresh]
        public ValueHolder Radius_VH
        {
            get => ToValueHolder(_radius, _Radius_U);
            // Turns the new radius into a world point on the local X axis and feeds it to the
            // radius grip. For example, center (2,3) and radius 5 give local (7,3,0) before the
            // transform. FromValueHolder receives _Radius_U by ref.
            set => ModifyPointUI(Grip2DOption.Execute3Option, _pTransform.Matrix * new Point3(_center.X + FromValueHolder(value, ref _Radius_U), _center.Y, 0));
        }

        public override Point3List ControlPoints
        {
            get
            {
                // Appends the center and the radius (stored in X) after the base entries.
                Point3List list = base.ControlPoints;

                list.Add(_center);
                list.Add(new Point3(_radius, 0, 0));

                return list;
            }
            set
            {
                Point3List list = value;

                // Only a list of exactly 5 entries is accepted. Indices 3 and 4 hold center and
                // radius, so the base contributes the first 3. Any other count is ignored
                // silently.
                if (list != null && list.Count == 5)
                {
                    base.ControlPoints = value;

                    _center = list[3];
                    _radius = list[4].X;

                    RecomputeToPoints();

                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        public Point3 PointA
        {
            // Stored locally, reported in world space. The setter inverts the matrix, then refits
            // the circle through all three rim points.
            get => _pTransform.Matrix * _pointa;
            set
            {
                _pointa = _pTransform.Matrix.Inverse() * value;
                RecomputeFromPoints();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 PointB
        {
            get => _pTransform.Matrix * _pointb;
            set
            {
                _pointb = _pTransform.Matrix.Inverse() * value;
                RecomputeFromPoints();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 PointC
        {
            get => _pTransform.Matrix * _pointc;
            set
            {
                _pointc = _pTransform.Matrix.Inverse() * value;
                RecomputeFromPoints();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 Center
        {
            get => _pTransform.Matrix * _center;
            set
            {
                _center = _pTransform.Matrix.Inverse() * value;
                RecomputeToPoints();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Local center, without the transform.
        /// </summary>
        public Point3 CenterRaw => _center;

        /// <summary>
        /// Local radius. Unlike Center, it is neither scaled by nor inverted through the transform.
        /// </summary>
        public float Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                RecomputeToPoints();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        protected override void Create()
        {
            // Skips drawing entirely when the center is invalid, for example after a failed
            // three-point fit.
            if (_center.IsValid())
            {
                base.Create();

                // Axis points at 0 and 90 degrees. Because both lie at distance radius, the
                // elliptical arc comes out circular. The collinearity check rejects a degenerate
                // frame.
                Point3 a = new Point3(_center.X + _radius, _center.Y, 0.0f);
                Point3 b = new Point3(_center.X, _center.Y + _radius, 0.0f);

                if (!Math2D.AreCollinear(_center, a, b))
                {
                    SetLineWidth();

                    // The filled face is inserted before the outline, and only when fill is
                    // enabled.
                    if (_Fill.Enable)
                        GraphicsLibrary.Instance.InsertCircle(_center, _radius);

                    GraphicsLibrary.Instance.InsertEllipticalArc(_center, a, b, 0, 1);
                    GraphicsLibrary.Instance.SetLinePattern(_Pattern);

                    // Anchors the construction frame at the local center.
                    Construction.Init(Matrix4.FromTranslation((Vector3)_center));
                }
            }
        }

        protected override void UpdateParameters()
        {
            base.UpdateParameters();

            // Face style is applied only when fill is enabled, matching the conditional face
            // insertion in Create.
            if (_Fill.Enable)
                GraphicsLibrary.Instance.SetFaceStyle(_Fill.Pattern, _Fill.BackgroundColor, _Fill.FillColor);
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            // Key point at the local origin.
            _KeyPoints.Add(Point3.Zero);
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();

            // Execute1Option maps to the center case in ModifyPoint and Execute3Option to the
            // radius case, so the order and options here must match that switch.
            _GripPoints.Add(Point3.Zero, Grip2DOption.Execute1Option);
            _GripPoints.Add(new Point3(_radius, 0.0f, 0.0f), Grip2DOption.Execute3Option);

            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Bakes the transform into the geometry. The radius is scaled by the X scale factor
            // only, and the rim points are rebuilt before the base resets.
            _center = _pTransform.Matrix * _center;
            _radius = _pTransform.Matrix.Scale.X * _radius;

            RecomputeToPoints();
            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            Grip2DOption Opt = RGrip.Options;

            switch (Opt)
            {
                case Grip2DOption.Execute1Option:
                {
                    _center = WLocation;
                    RecomputeToPoints();
                    break;
                }
                case Grip2DOption.Execute3Option:
                {
                    // New radius is the distance from the center to the dragged location. For
                    // example, center (0,0) and location (3,4) give 5.
                    float Radius = (WLocation - _center).ToVector3().Length;

                    // A drag onto the center returns early, before the base call, leaving the
                    // circle unchanged.
                    if (Radius < 1e-05f)
                        return;

                    _radius = Radius;
                    RecomputeToPoints();
                    break;
                }
            }

            base.ModifyPoint(RGrip, WLocation);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // Only the center is mirrored. Reflection keeps the radius, and the rim points are
            // rebuilt afterwards. The flip center is converted to local space first.
            Point3[] WorkControlPoints = { _center };

            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, WorkControlPoints);
            _center = WorkControlPoints[0];

            RecomputeToPoints();
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        public override bool ShowProperty(string name)
        {
            return (base.ShowProperty(name));
        }

        private void RecomputeToPoints()
        {
            // Only X and Y are written, so each rim point's Z keeps its previous value.
            _pointa.X = _center.X + _radius;
            _pointa.Y = _center.Y;

            _pointb.X = _center.X;
            _pointb.Y = _center.Y + _radius;

            _pointc.X = _center.X - _radius;
            _pointc.Y = _center.Y;
        }

        private void RecomputeFromPoints()
        {
            // Circumcenter of the three rim points. The radius is measured from point A, and an
            // invalid center yields radius 0.
            _center = Math2D.GetCenterFrom3Points(_pointa, _pointb, _pointc);

            if (_center.IsValid())
                _radius = (_pointa - _center).ToVector3().Length;
            else
                _radius = 0.0F;
        }
    }
}
