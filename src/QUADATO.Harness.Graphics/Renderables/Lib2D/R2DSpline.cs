/*
 * Serializable 2D curve through a list of local control points, drawn as a Catmull-Rom polyline
 * sampled at a fixed number of points per span. Points and Points_VH expose the control points in
 * world space through the transform matrix. ControlPoints, the key points and the grip points all
 * work on the local list. Grip moves come in through ModifyPoint, which rewrites the point at the
 * grip's index and records that index. Points_VH then passes that index to the ValueHolderListList
 * it builds. Create draws nothing when fewer than two points are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable()]
    [SerializedClass("r2_curve")]
    [UvcClass("r2_curve")]
    public class R2DSpline : BaseTransform2DVHSyncRenderable
    {
        [Serialized("pts")]
        protected Point3List _points;

        /// <summary>
        /// Contains information of units and formats for point list
        /// </summary>
        [Serialized("ulist")]
        protected Unit2ListList _Points_U;

        /// <summary>
        /// Index of the control point last moved by a Control grip; it is not serialized and starts
        /// at 0 in both constructors.
        /// </summary>
        [NonSerialized()]
        private int _currentInd;

        [Editable(Category = "pgcAdvanced", Description = "pgdPoints", Name = "pgnPoints", Options = EditableOptions.ReadOnly,
            Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.Point2ListEditor")]
        [ForceRefresh()]
        public ValueHolderListList Points_VH
        {
            get
            {
                // The list is created with the current index, then filled with the world-space
                // points and their unit data.
                ValueHolderListList r = new ValueHolderListList(_currentInd);
                r.AddRange(ToListOfValueHolderLists((_points.ToTransformed(_pTransform.Matrix)), _Points_U));
                return r;
            }
            set
            {
                var ppoints = FromListOfValueHolderLists(value, _Points_U);
                for (int i = 0; i < ppoints.Count; i++)
                {
                    var np = new Point3(ppoints[i]);
                    // Only incoming points that already have an index in the list and differ,
                    // within tolerance, from the current world position are applied, each as a
                    // separate Control grip move; points past the current count are ignored.
                    if (i < _points.Count && !(np).EqualsWithEps(_pTransform.Matrix * _points[i]))
                    {
                        ModifyPointUI(Grip2DOption.Control, i, np);
                    }
                }
            }
        }

        public override Point3List ControlPoints
        {
            get
            {
                var ps = base.ControlPoints;
                // A clone of the local points follows the three base entries, so the stored list
                // is never handed out by reference.
                ps.AddRange(_points.Clone());
                return ps;
            }
            set
            {
                // The count must equal the current point count plus three, so this setter can move
                // points but never add or remove them; any other list is ignored.
                if (value != null && _points.Count == value.Count - 3)
                {
                    base.ControlPoints = value;

                    // The whole list is cloned and its three leading base entries removed, leaving
                    // only the spline's own points.
                    _points = value.Clone();
                    _points.RemoveRange(0, 3);

                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }
        public Point3List Points
        {
            get { return _points.ToTransformed(_pTransform.Matrix); }
            // Setting Points converts the world list to local space and replaces the unit data
            // with a fresh list sized to the new count.
            set { _points = value.ToTransformed(_pTransform.Matrix.Inverse()); _Points_U = CreateUnitList(value.Count); _TryUpdate(RenderableUpdateType.Geometry); }
        }

        /// <summary>
        /// Each span between two control points contributes this many samples, taken from the
        /// span's start up to but not including its end.
        /// </summary>
        protected int _pps = 10; // number of points per span

        public R2DSpline()
        {
            _currentInd = 0;
            _ContentType = GRAPH_TYPE.LINE;

            InitializeRemovedFields();
        }

        public R2DSpline(Point3List controlPoints, bool register)
        {
            _currentInd = 0;
            _points = controlPoints;
            _Points_U = CreateUnitList(ControlPoints.Count);

            _ContentType = GRAPH_TYPE.LINE;

            if (register)
            {
                Register();
            }

            InitializeRemovedFields();
        }

        public R2DSpline(Point3List controlPoints, float width, LPattern pattern, FlexColor color, bool register)
            : this(controlPoints, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        /// <summary>
        /// Calls AddRemovedField for an int named pps; the default and main constructors both run
        /// it.
        /// </summary>
        private void InitializeRemovedFields()
        {
            this.AddRemovedField("pps", typeof(int));
        }

        protected override void Create()
        {
            // Fewer than two points draw nothing, and base.Create is not called either.
            if (_points != null && _points.Count > 1)
            {
                List<Point3> prePoints = new List<Point3>();
                // The first point is doubled so the first span has a neighbour before its start.
                prePoints.Add(_points[0]);
                List<Point3> finalPoints = new List<Point3>();
                prePoints.AddRange(_points);

                // The last point is doubled for the same reason, unless the last two points
                // already lie within 0.00001 of each other, in which case that pair serves as the
                // end.
                if (Math3D.Distance(_points[_points.Count - 1], _points[_points.Count - 2]) > .00001f)
                {
                    prePoints.Add(_points[_points.Count - 1]);
                }

                // Example with three distinct points p0, p1, p2: prePoints is p0,p0,p1,p2,p2 and i
                // runs over 1 and 2. That gives spans p0 to p1 and p1 to p2, sampled at t = 0, 0.1
                // ... 0.9. Appending p2 after the loop makes 21 polyline points.
                for (int i = 1; i < prePoints.Count - 2; i++)
                {
                    for (int j = 0; j < _pps; j++)
                    {
                        finalPoints.Add(Interpolation.InterpolateCatmullRom(prePoints[i - 1], prePoints[i], prePoints[i + 1], prePoints[i + 2], (float)j / (float)_pps));
                    }
                }
                // The loop never reaches t = 1, so the actual last point is appended to end the
                // curve on it.
                finalPoints.Add(_points[_points.Count - 1]);


                base.Create();

                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern);
                GraphicsLibrary.Instance.InsertPolyline(finalPoints.ToArray());

                // Init construction
                Construction.Init(Matrix4.FromTranslation((Vector3)_points[0]));
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            if (_points.Count > 0)
            {
                foreach (Point3 pt in _points)
                {
                    // Each key point is stored relative to the first point, e.g. points (1,1) and
                    // (3,2) give offsets (0,0) and (2,1).
                    _KeyPoints.Add(pt - _points[0]);
                }
            }

        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            if (_points.Count > 0)
            {
                foreach (Point3 pt in _points)
                {
                    // Grip points use the same offsets, all tagged Control, the only option
                    // ModifyPoint writes back into the list.
                    _GripPoints.Add(pt - _points[0], Grip2DOption.Control);
                }
            }
            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            for (int i = 0; i < _points.Count; i++)
            {
                // Every point is multiplied by the current matrix before the base runs.
                _points[i] = _pTransform.Matrix * _points[i];
            }

            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Grips whose index is past the last point are ignored completely, including the base
            // call. A Control grip stores the location at its index and makes that index current.
            if (RGrip.RndrGripIndex <= _points.Count - 1)
            {
                if (RGrip.Options == Grip2DOption.Control)
                {
                    _points[RGrip.RndrGripIndex] = WLocation;
                    _currentInd = RGrip.RndrGripIndex;
                }
                base.ModifyPoint(RGrip, WLocation);
            }
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // The points are flipped in a copied array around the local flip center, then the list
            // is rebuilt from that array.
            Point3[] raw = _points.ToArray();
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, raw);
            _points = new Point3List(raw);

            _TryUpdate(RenderableUpdateType.Geometry);
        }
    }
}
