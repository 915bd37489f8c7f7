/*
 * Stores an open polyline's vertices in local space, and its Points, Points_VH and ControlPoints
 * properties translate them through the transform matrix. Points_VH edits and grip drags both
 * rewrite single vertices; the last dragged index becomes the default row of the editor list.
 * Create emits one polyline from the stored vertices without closing it, and key and grip points
 * are offsets from the first vertex.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using System.ComponentModel;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Polyline object
    /// </summary>
    [Serializable()]
    [QUADATO.Harness.Common.Uvp.UvcClass("r2_polyline")]
    [SerializedClass("r2_polyline")]
    public class R2DPolyline : BaseTransform2DVHSyncRenderable
    {

        #region Data

        #region Private Data

        /// <summary>
        /// Last vertex moved by a keypoint grip; not serialized, so it resets to 0 after loading.
        /// </summary>
        [NonSerialized]
        private int _currentInd;

        #endregion

        /// <summary>
        /// Local-space vertices; world vertex i equals _pTransform.Matrix * _points[i].
        /// </summary>
        [SerializedAttribute("pts")]
        protected Point3List _points;
        /// <summary>
        /// One unit entry per vertex, recreated whenever Points is assigned.
        /// </summary>
        [SerializedAttribute("ptsu")]
        protected Unit2ListList _Points_U;

        #endregion

        #region Public properties

        /// <summary>
        /// Points
        /// </summary>
        [Editable(Name = "pgnPoints", Options = EditableOptions.Copyable,
            Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.Point2ListEditor",
            Description = "pgdPoints", Category = "pgcAdvanced"), ForceRefresh()]
        public ValueHolderListList Points_VH
        {
            get
            {
                // Defaults the editor to the last dragged vertex, or row 0 if that index is out of
                // range.
                var _pts = new ValueHolderListList(_currentInd);
                _pts.AddRange(ToListOfValueHolderLists(_points.ToTransformed(_pTransform.Matrix), _Points_U));
                return _pts;
            }
            set
            {
                var _pts = FromListOfValueHolderLists(value, _Points_U);
                for (int i = 0; i < _pts.Count; i++)
                {
                    var p = new Point3(_pts[i]);
                    // Unchanged rows and rows past the vertex count are skipped, so only moved
                    // existing vertices trigger ModifyPointUI.
                    if (i < _points.Count && !(p.EqualsWithEps(_pTransform.Matrix * _points[i])))
                    {
                        ModifyPointUI(Grip2DOption.KEYPOINT, i, p);
                    }
                }
            }
        }

        public override Point3List ControlPoints
        {
            get
            {
                var pts = base.ControlPoints;
                pts.AddRange(_points.Clone());
                return pts;
            }
            set
            {
                // The first three entries belong to the base class, so a list is accepted only
                // with exactly vertex count plus three entries.
                if (value != null && _points.Count == (value.Count - 3))
                {
                    base.ControlPoints = value;
                    // Cloned so that stripping the base entries does not touch the caller's list.
                    _points = value.Clone();
                    _points.RemoveRange(0, 3);

                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        /// <summary>
        /// Points
        /// </summary>
        public Point3List Points
        {
            get { return _points.ToTransformed(_pTransform.Matrix); }
            set
            {
                // The inverse matrix stores world input in local space, so reading Points returns
                // the same coordinates.
                _points = value.ToTransformed(_pTransform.Matrix.Inverse());
                _Points_U = CreateUnitList(value.Count);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// _points is left null, and Create draws nothing until points are set.
        /// </summary>
        public R2DPolyline()
        {
            _currentInd = 0;
            // Line content only, unlike the polygon, which also has faces.
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DPolyline(Point3List Pts, bool register)
        {
            _currentInd = 0;
            _points = Pts;
            _Points_U = CreateUnitList(Pts.Count);
            _ContentType = GRAPH_TYPE.LINE;
            if (register) { Register(); }
        }

        public R2DPolyline(Point3List Pts, float Width, LPattern Pattern, FlexColor Color, bool register)
            : this(Pts, register)
        {
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }

        #endregion

        #region Methods

        protected override void Create()
        {
            if (_points != null && _points.Count > 0)
            {
                base.Create();

                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.CAP_BUTT, LCap.CAP_BUTT);
                // Unlike the polygon, the first vertex is not appended, so the line stays open.
                GraphicsLibrary.Instance.InsertPolyline(_points.ToArray());
                // The construction frame is anchored at the first vertex.
                Construction.Init(MathLib.Matrix4.FromTranslation(_points[0]));
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            if (_points.Count > 0)
            {
                foreach (var p in _points)
                {
                    // Relative to the first vertex: (1,1),(4,5) become (0,0),(3,4).
                    _KeyPoints.Add(p - _points[0]);
                }
            }
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            if (_points.Count > 0)
            {
                foreach (var p in _points)
                {
                    // KEYPOINT grips map one-to-one onto vertex indices for ModifyPoint.
                    _GripPoints.Add(p - _points[0], Grip2DOption.KEYPOINT);
                }
            }
            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            for (int i = 0; i < _points.Count; i++)
            {
                // Applies the current transform to each stored vertex before the base step.
                _points[i] = _pTransform.Matrix * _points[i];
            }
            base.RepositionPoints();
        }

        /// <summary>
        /// Modify coordinates of the point with an index
        /// </summary>
        /// <param name="RGrip">grip point to modify</param>
        /// <param name="WLocation">new position</param>
        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Out-of-range grip indices are ignored, and the base call is skipped as well.
            if (RGrip.RndrGripIndex <= (_points.Count - 1))
            {
                if (RGrip.Options == Grip2DOption.KEYPOINT)
                {
                    _points[RGrip.RndrGripIndex] = WLocation;
                    _currentInd = RGrip.RndrGripIndex;
                }
                base.ModifyPoint(RGrip, WLocation);
            }
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            var _pts = _points.ToArray();
            // The world-space center is mapped into local space before flipping the local
            // vertices.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, _pts);
            _points = new Point3List(_pts);
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        #endregion
    }
}
