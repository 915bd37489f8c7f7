/*
 * Serializable 2D line segment stored as two local end points plus a unit list for each, with an
 * inherited transform matrix mapping local to world. StartPoint and EndPoint convert through the
 * matrix and its inverse, while the Raw properties and the serialized fields stay local. Create
 * draws the segment and places the construction origin at its midpoint, and the key and grip
 * points are offsets from that midpoint. Grip moves arrive through ModifyPoint, where the grip's
 * option picks which end changes; RepositionPoints folds the current matrix into the stored ends.
 */
using System;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable()]
    [SerializedClass("r2_line")]
    [UvcClass("r2_line")]
    public class R2DLine : BaseTransform2DVHSyncRenderable
    {
        [Serialized("sp")]
        protected Point3 _startpoint;

        [Serialized("ep")]
        protected Point3 _endpoint;

        /// <summary>
        /// Unit and format data used when each end is shown in, or read back from, the property
        /// grid.
        /// </summary>
        [Serialized("su")]
        protected Unit2List _StartPoint_U;

        [Serialized("eu")]
        protected Unit2List _EndPoint_U;

        [Editable(Category = "pgcAdvanced", Description = "pgdStartPoint", Name = "pgnStartPoint", Options = EditableOptions.ReadOnly, UnitClass = UNIT_CLASS.Line2)]
        [ForceRefresh()]
        public ValueHolderList StartPoint_VH
        {
            // Shows the world position: the local start is multiplied by the transform before
            // conversion with its unit list. Writing routes the value through ModifyPointUI as a
            // Leftmost grip move instead of assigning the field.
            get { return ToValueHolderList(_pTransform.Matrix * _startpoint, _StartPoint_U); }
            set { ModifyPointUI(Grip2DOption.Leftmost, FromValueHolderList(value, _StartPoint_U)); }
        }

        [Editable(Category = "pgcAdvanced", Description = "pgdEndPoint", Name = "pgnEndPoint", Options = EditableOptions.ReadOnly, UnitClass = UNIT_CLASS.Line2)]
        [ForceRefresh()]
        public ValueHolderList EndPoint_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _endpoint, _EndPoint_U); }
            // Same as StartPoint_VH, but for the end point, as a Rightmost grip move.
            set { ModifyPointUI(Grip2DOption.Rightmost, FromValueHolderList(value, _EndPoint_U)); }
        }

        /// <summary>
        /// Value of the start point untransformed (relative). I.e. local point.
        /// </summary>
        public Point3 StartPointRaw { get { return _startpoint; } }

        /// <summary>
        /// Value of the endponit untransformed (relative). I.e. local point.
        /// </summary>
        public Point3 EndPointRaw { get { return _endpoint; } }

        public override Point3List ControlPoints
        {
            get
            {
                // The two local ends are appended after the base entries, so the start is at index
                // 3 and the end at index 4, as the setter expects.
                var ps = base.ControlPoints;

                ps.Add(_startpoint);
                ps.Add(_endpoint);

                return ps;
            }
            set
            {
                var gPoints = value;
                // Lists that are null or do not hold exactly five points are ignored without any
                // change.
                if (gPoints != null && gPoints.Count == 5)
                {
                    base.ControlPoints = value;
                    _startpoint = gPoints[3];
                    _endpoint = gPoints[4];

                    // After the fields change, geometry is redrawn and the grip markers are
                    // brought in line with the new ends.
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }
        public Point3 StartPoint
        {
            get { return _pTransform.Matrix * _startpoint; }
            // The world value is taken back to local space with the inverse matrix; e.g. if the
            // matrix only translates by (10,0,0), setting StartPoint to (12,3,0) stores (2,3,0).
            set { _startpoint = _pTransform.Matrix.Inverse() * value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        public Point3 EndPoint
        {
            get { return _pTransform.Matrix * _endpoint; }
            set { _endpoint = _pTransform.Matrix.Inverse() * value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        public R2DLine()
        {
            // For deserialization only

            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DLine(Point3 A, Point3 B, bool register)
        {
            _startpoint = A;
            _endpoint = B;
            _StartPoint_U = new Unit2List();
            _EndPoint_U = new Unit2List();

            _ContentType = GRAPH_TYPE.LINE;

            // With register false the line is fully built, but Register is not called.
            if (register)
            {
                Register();
            }
        }
        public R2DLine(Point3 A, Point3 B, float Width, LPattern Pattern, FlexColor Color, bool register)
            : this(A, B, register)
        {
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern);
            GraphicsLibrary.Instance.InsertLine(_startpoint, _endpoint);

            // Init construction

            Construction.Init(Matrix4.FromTranslation((Vector3)((_startpoint + _endpoint) / 2)));
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            // Key points are half-vectors from the midpoint: for start (0,0) and end (4,2) they
            // are (-2,-1) and (2,1), which added to the midpoint (2,1) give back the two ends.
            _KeyPoints.Add((_startpoint - _endpoint) / 2);

            _KeyPoints.Add((_endpoint - _startpoint) / 2);
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();

            // Grip points use the same midpoint offsets, tagged Leftmost for the start and
            // Rightmost for the end, the two options ModifyPoint distinguishes.
            _GripPoints.Add((_startpoint - _endpoint) / 2, Grip2DOption.Leftmost);

            _GripPoints.Add((_endpoint - _startpoint) / 2, Grip2DOption.Rightmost);

            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Both ends are multiplied by the matrix as it stands before base.RepositionPoints
            // runs, turning them into world coordinates.
            _startpoint = _pTransform.Matrix * _startpoint;
            _endpoint = _pTransform.Matrix * _endpoint;

            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Only Leftmost and Rightmost grips change a stored end, and the location is stored
            // exactly as passed; other options reach the base with both ends untouched.
            switch (RGrip.Options)
            {
                case Grip2DOption.Leftmost: _startpoint = WLocation; break;
                case Grip2DOption.Rightmost: _endpoint = WLocation; break;
            }

            base.ModifyPoint(RGrip, WLocation);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] raw = { _startpoint, _endpoint };
            // The flip center arrives in world space and is mapped to local space to match the raw
            // points, which FlipPoints rewrites inside the array before they are copied back.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, raw);
            _startpoint = raw[0];
            _endpoint = raw[1];

            _TryUpdate(RenderableUpdateType.Geometry);
        }
    }
}
