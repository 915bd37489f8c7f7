/*
 * Models a circular arc held in two equivalent forms at once: three points on the curve, and a
 * center with a radius and start, middle and end angles in radians. Setters and grips that move a
 * point call RecomputeFromPoints to fit the circle again. Setters for the center, radius or angles
 * call RecomputeToPoints to place the points again. Stored values are in the local frame: public
 * getters apply _pTransform.Matrix and setters apply its inverse. Create draws from the center,
 * radius and angles, while key and grip points are laid out relative to the origin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

using System.ComponentModel;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Lib3D;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    [Serializable]
    [SerializedClass("r2_circulararc")]
    [UvcClass("r2_circulararc")]
    public class R2DCircularArc: BaseTransform2DVHSyncRenderable, ICircularRenderable {

        #region Fields

        // Start Point
        [SerializedAttribute("sp")] protected Point3 _startpoint;

        // Middle Point
        [SerializedAttribute("mp")] protected Point3 _middlepoint;

        // End Point
        [SerializedAttribute("ep")] protected Point3 _endpoint;

        // Center of circle
        [SerializedAttribute("centr")]  protected Point3 _center;

        /// <summary>
        /// Set by RecomputeFromPoints as the distance from _center to the middle point.
        /// </summary>
        [SerializedAttribute("rad")]  protected float _radius;

        /// <summary>
        /// Angles are measured from the x axis around _center, and the arc runs from _startangle
        /// through _middleangle to _endangle. Equal start and end angles with a different middle
        /// angle mean a full circle, as read by Angle_VH and Create.
        /// </summary>
        [SerializedAttribute("sa")]  protected float _startangle;

        /// <summary>
        /// The parameterless constructor sets this to NaN, so AfterDeserialize can tell that no
        /// value was read.
        /// </summary>
        [SerializedAttribute("ma")]  protected float _middleangle;

        [SerializedAttribute("ea")]  protected float _endangle;

        [SerializedAttribute("centru")] protected Unit2List _center_U;

        [SerializedAttribute("radu")]  protected UNIT _radius_U;

        [SerializedAttribute("angleu")] protected UNIT _angle_U;

        [SerializedAttribute("spu")] protected Unit2List _startPoint_U;

        [SerializedAttribute("mpu")] protected Unit2List _middlePoint_U;

        [SerializedAttribute("epu")] protected Unit2List _endPoint_U;
        #endregion

        #region Editable Values

        /// <summary>
        /// Keeps the center and the angles and moves all three points onto the new circle.
        /// </summary>
        [Editable(Name = "pgnRadius", Description = "pgdRadius", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.NonZero)]
        [ForceRefresh]
        public ValueHolder Radius_VH {
            get { return this.ToValueHolder(_radius, _radius_U); }
            set {
                _radius = FromValueHolder(value, ref _radius_U);
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [Editable(Name = "pgnAngle", Description = "pgdAngle", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.ANGLE)]
        public ValueHolder Angle_VH {
            // Returns end minus start, wrapped to a full turn. When start and end coincide but the
            // middle angle differs, the arc is closed and 2π is returned instead of 0. For
            // example, start 1, end 1 and middle 1+π give 2π.
            get {
                if(MathUtils.Abs(_endangle - _startangle) > 1e-05f ||
                   MathUtils.Abs(_middleangle - _startangle) < 1e-05f) {
                    return this.ToValueHolder(AngleUtils.AngleWrapTo2Pi(_endangle - _startangle), _angle_U);
                }
                else {
                    return this.ToValueHolder((float)Math.PI * 2, _angle_U);
                }
            }
            // The start angle stays fixed and the end angle moves. The middle angle is placed
            // halfway along the new arc so that later fits keep the intended direction.
            set {
                float tmp = FromValueHolder(value, ref _angle_U);
                _endangle = AngleUtils.AngleWrapTo2Pi(_startangle + tmp);
                float quarcCircle = tmp / (float)(Math.PI * 2);
                // For zero or a non-whole number of turns, the middle angle is the mean of start
                // and end, plus π when the arc crosses angle zero. For example, start 3π/2 and
                // angle π give end π/2, and the mean π plus π yields 2π, halfway along the arc
                // through zero.
                if(MathUtils.Abs(quarcCircle) <= 1e-05f ||
                    MathUtils.Abs(quarcCircle - MathUtils.Round(quarcCircle)) >= 1e-05f) {
                    _middleangle = (_startangle + _endangle) / 2 +
                        (_startangle > _endangle ? (float)Math.PI : 0);
                }
                else {
                    // For a whole number of turns the wrapped end angle lands on the start, so the
                    // middle angle is put opposite the start, and the getter then reports 2π.
                    _middleangle = _startangle + (float)Math.PI;
                }
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Shown in world space. Writes go through ModifyPointUI with the Center grip, the same
        /// path as dragging that grip.
        /// </summary>
        public ValueHolderList Center_VH {
            get { return this.ToValueHolderList(this._pTransform.Matrix * this._center, _center_U); }
            set {
                this.ModifyPointUI(Grip2DOption.Center, FromValueHolderList(value, _center_U));
            }
        }

        /// <summary>
        /// Each point setter uses the grip option that ModifyPoint maps to the same point: Point
        /// for start, Point3 for middle and Point2 for end.
        /// </summary>
        [Editable(Name = "pgnStartPoint", Description = "pgdStartPoint", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.NonZero)]
        [ForceRefresh]
        public ValueHolderList StartPoint_VH {
            get { return this.ToValueHolderList(this._pTransform.Matrix * this._startpoint, _startPoint_U); }
            set {
                this.ModifyPointUI(Grip2DOption.Point, FromValueHolderList(value, _startPoint_U));
            }
        }

        [Editable(Name = "pgnMiddlePoint", Description = "pgdMiddlePoint", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.NonZero)]
        [ForceRefresh]
        public ValueHolderList MiddlePoint_VH {
            get { return this.ToValueHolderList(this._pTransform.Matrix * this._middlepoint, _middlePoint_U); }
            set {
                this.ModifyPointUI(Grip2DOption.Point3, FromValueHolderList(value, _middlePoint_U));
            }
        }

        [Editable(Name = "pgnEndPoint", Description = "pgdEndPoint", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.NonZero)]
        [ForceRefresh]
        public ValueHolderList EndPoint_VH {
            get { return this.ToValueHolderList(this._pTransform.Matrix * this._endpoint, _endPoint_U); }
            set {
                this.ModifyPointUI(Grip2DOption.Point2, FromValueHolderList(value, _endPoint_U));
            }
        }

        #endregion

        /// <summary>
        /// Appends three entries to the base list: the local center, the radius packed in X, and
        /// the start, middle and end angles packed in X, Y and Z.
        /// </summary>
        public override Point3List ControlPoints {
            get { 
                var list = base.ControlPoints;
                list.Add(_center);
                list.Add(new Point3(_radius, 0, 0));
                list.Add(new Point3(_startangle, _middleangle, _endangle));
                return list;
            }
            // Only a list of exactly six entries is accepted, with the arc data read from
            // positions 3 to 5. A null list or any other count is ignored. Points and grips are
            // then rebuilt from the restored center, radius and angles.
            set {
                var cAr = value;
                if(cAr != null && cAr.Count == 6) {
                    base.ControlPoints = value;
                    _center = cAr[3];
                    _radius = cAr[4].X;
                    _startangle = cAr[5].X;
                    _middleangle = cAr[5].Y;
                    _endangle = cAr[5].Z;
                    this._TryUpdate(RenderableUpdateType.Geometry);
                    this.RecomputeToPoints();
                    this.UpdateGripPoints();
                }
            }
        }

        #region Protrerties

        /// <summary>
        /// The point properties convert between world and local coordinates, then derive the
        /// center, radius and angles again from all three local points.
        /// </summary>
        public Point3 StartPoint {
            get { return this._pTransform.Matrix * _startpoint; }
            set {
                _startpoint = _pTransform.Matrix.Inverse() * value;
                this.RecomputeFromPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 MiddlePoint {
            get { return this._pTransform.Matrix * _middlepoint; }
            set {
                _middlepoint = _pTransform.Matrix.Inverse() * value;
                this.RecomputeFromPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 EndPoint {
            get { return this._pTransform.Matrix * _endpoint; }
            set {
                _endpoint = _pTransform.Matrix.Inverse() * value;
                this.RecomputeFromPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Positition
        /// </summary>
        public Point3 Center {
            // Moving the center keeps the radius and angles, so the whole arc shifts.
            get { return this._pTransform.Matrix * _center; }
            set {
                _center = _pTransform.Matrix.Inverse() * value;
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 CenterRaw { get { return this._center; } }


        /// <summary>
        /// Radius of the arc.
        /// </summary>
        public float Radius {
            get { return _radius; }
            set {
                _radius = value;
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Angle values are stored as given; only the three points are rebuilt from them.
        /// </summary>
        public float StartAngle {
            get { return _startangle; }
            set {
                _startangle = value;
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float MiddleAngle
        {
            get { return _middleangle; }
            set
            {
                _middleangle = value;
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float EndAngle {
            get { return _endangle; }
            set {
                _endangle = value;
                this.RecomputeToPoints();
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The NaN middle angle marks that angle as unset. Units fall back to the current settings
        /// only while they are still NONE.
        /// </summary>
        public R2DCircularArc() : base() {
            this._middleangle = float.NaN;
            if(_radius_U == UNIT.NONE) _radius_U = (UNIT)Settings.GetUnits().Length;
            if(_angle_U == UNIT.NONE) _angle_U = (UNIT)Settings.GetUnits().Angle;
            this._ContentType = GRAPH_TYPE.LINE;
        }

        /// <summary>
        /// Center, radius and angles are derived by RecomputeFromPoints, which may swap start and
        /// end so that the middle point stays on the arc. Register runs only when register is true.
        /// </summary>
        public R2DCircularArc(Point3 startPt, Point3 middlePt, Point3 endPt, bool register) {
            _startpoint = startPt;
            _middlepoint = middlePt;
            _endpoint = endPt;
            RecomputeFromPoints();
            this._center_U = new Unit2List();
            _radius_U = (UNIT)Settings.GetUnits().Length;
            _angle_U = (UNIT)Settings.GetUnits().Angle;
            this._startPoint_U = new Unit2List();
            this._middlePoint_U = new Unit2List();
            this._endPoint_U = new Unit2List();
            this._ContentType = GRAPH_TYPE.LINE;
            if(register) Register();
        }

        /// <summary>
        /// Places the three points from the given center, radius and angles.
        /// </summary>
        public R2DCircularArc(Point3 center, float radius, float startAngle, float middleAngle, float endAngle, bool register) {
            _center = center;
            _radius = radius;
            _startangle = startAngle;
            _middleangle = middleAngle;
            _endangle = endAngle;
            RecomputeToPoints();
            this._center_U = new Unit2List();
            _radius_U = (UNIT)Settings.GetUnits().Length;
            _angle_U = (UNIT)Settings.GetUnits().Angle;
            this._startPoint_U = new Unit2List();
            this._middlePoint_U = new Unit2List();
            this._endPoint_U = new Unit2List();
            this._ContentType = GRAPH_TYPE.LINE;
            if(register) Register();
        }

        /// <summary>
        /// The style fields are written after the chained constructor has run, so after Register
        /// when register is true.
        /// </summary>
        public R2DCircularArc(Point3 startPt, Point3 middlePt, Point3 endPt, float width, LPattern pattern, FlexColor color, bool register) : this(startPt, middlePt, endPt, register) {
            this._Width = width;
            this._Pattern = pattern;
            this._Color = color;
         }

        public R2DCircularArc(Point3 center, float radius, float startAngle, float middleAngle, float endAngle, float width, 
            LPattern pattern, FlexColor color, bool register) : this(center, radius, startAngle, middleAngle, endAngle, register) {
            this._Width = width;
            this._Pattern = pattern;
            this._Color = color;
        }

        #endregion

        protected GripsInfo Get_GripPoints() {
            return this._GripPoints;
        }

        #region Calculations

        /// <summary>
        /// Only the points change here; the center, radius and angles are read and left as they
        /// are.
        /// </summary>
        private void RecomputeToPoints() {
            _startpoint = Math2D.GetRelativePoint(_center, _radius, _startangle);
            _middlepoint = Math2D.GetRelativePoint(_center, _radius, _middleangle);
            _endpoint = Math2D.GetRelativePoint(_center, _radius, _endangle);
        }

        private void RecomputeFromPoints() {
            // The circle through all three points; invalid when the points are collinear or
            // coincide.
            var center = Math2D.GetCenterFrom3Points(_startpoint, _middlepoint, _endpoint);
            if(center.IsValid()) {
                _center = center;
            }
            else {
                // Fallback that picks a pair of distinct points. A later match replaces an earlier
                // one, so middle/end wins over middle/start, which wins over start/end. If all
                // three points coincide, _center keeps its previous value.
                Point3 p1 = Point3.Invalid;
                Point3 p2 = Point3.Invalid;
                if((_startpoint - _endpoint).ToVector3().Length > 1e-05f) {
                    p1 = _startpoint;
                    p2 = _endpoint;
                }
                if((_middlepoint - _startpoint).ToVector3().Length > 1e-05f) {
                    p1 = _middlepoint;
                    p2 = _startpoint;
                }
                if((_middlepoint - _endpoint).ToVector3().Length > 1e-05f) {
                    p1 = _middlepoint;
                    p2 = _endpoint;
                }
                if(p1.IsValid() && p2.IsValid()) {
                    _center = Math2D.GetCenterPoint(p1, p2);
                }
            }
            if(_center.IsValid()) {
                _radius = (_middlepoint - _center).ToVector3().Length;
                _startangle = Math2D.GetAngleFromXAxis(_center, _startpoint);
                _middleangle = Math2D.GetAngleFromXAxis(_center, _middlepoint);
                _endangle = Math2D.GetAngleFromXAxis(_center, _endpoint);
                // If going from start to middle and then from middle to end turns more than a full
                // circle, the middle point does not lie between them in that direction, so start
                // and end are swapped. For example, start 0, middle 3π/2 and end π/2 give 3π/2 + π
                // > 2π. After the swap, π/2 to 3π/2 to 0 gives π + π/2.
                if(AngleUtils.AngleOfSectorIn2PI(_startangle, _middleangle) + AngleUtils.AngleOfSectorIn2PI(_middleangle, _endangle) > (float)(Math.PI * 2)) {
                    var swap = _endangle;
                    _endangle = _startangle;
                    _startangle = swap;
                }
            }
        }

        #endregion

        protected override void Create() {
            if(!this._center.IsValid()) return;
            base.Create();

            // PT and TZ are the ends of equal x and y radius vectors for InsertEllipticalArc. When
            // they are collinear with the center, as with a zero radius, nothing is drawn after
            // base.Create.
            var PT = new Point3(_center.X + _radius, _center.Y, 0);
            var TZ = new Point3(_center.X, _center.Y + _radius, 0);
            if(Math2D.AreCollinear(_center, PT, TZ)) return;
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.None, LCap.None);

            // A middle angle equal to the start angle is treated as an empty arc.
            if(MathUtils.Abs(_startangle - _middleangle) < 1e-05f) return;
            // Angles are passed as fractions of a turn: start π/2 and end π give 0.25 and 0.5.
            // Equal start and end angles draw the whole circle from 0 to 1.
            if(MathUtils.Abs(_startangle - _endangle) > 1e-05f) {
                GraphicsLibrary.Instance.InsertEllipticalArc(_center, PT, TZ, _startangle / (float)(Math.PI * 2), _endangle / (float)(Math.PI * 2));
            }
            else {
                GraphicsLibrary.Instance.InsertEllipticalArc(_center, PT, TZ, 0.0f, 1.0f);
            }
            this.Construction.Init(Matrix4.FromTranslation(_center));
            return;
        }

        /// <summary>
        /// Point3.Zero stands for the center, followed by the start and end points relative to it.
        /// </summary>
        protected override void CreateKeyPoints() {
            base.CreateKeyPoints();
            _KeyPoints.Add(Point3.Zero);
            _KeyPoints.Add(Math2D.GetRelativePoint(Point3.Zero, _radius, _startangle));
            _KeyPoints.Add(Math2D.GetRelativePoint(Point3.Zero, _radius, _endangle));
        }

        /// <summary>
        /// Drops every key point equal to Point3.Zero. This removes the center and any other point
        /// at the origin, such as the ends of a zero-radius arc.
        /// </summary>
        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e) {
            return _KeyPoints.Where(kP => kP != Point3.Zero).ToList();
        }

        /// <summary>
        /// Grip options match the cases in ModifyPoint: Center, then Point for start, Point3 for
        /// middle and Point2 for end.
        /// </summary>
        protected override void CreateGripPoints() {
            base.CreateGripPoints();
            _GripPoints.Add(Point3.Zero, Grip2DOption.Center);
            _GripPoints.Add(Math2D.GetRelativePoint(Point3.Zero, _radius, _startangle), Grip2DOption.Point);
            _GripPoints.Add(Math2D.GetRelativePoint(Point3.Zero, _radius, _middleangle), Grip2DOption.Point3);
            _GripPoints.Add(Math2D.GetRelativePoint(Point3.Zero, _radius, _endangle), Grip2DOption.Point2);
            this.UpdateGripPoints();
        }

        /// <summary>
        /// Folds the current transform into the local center and points, then fits the circle again
        /// before the base class runs.
        /// </summary>
        public override void RepositionPoints() {
            _center = _pTransform.Matrix * _center;
            _startpoint = _pTransform.Matrix * _startpoint;
            _middlepoint = _pTransform.Matrix * _middlepoint;
            _endpoint = _pTransform.Matrix * _endpoint;
            this.RecomputeFromPoints();
            base.RepositionPoints();
        }

        /// <summary>
        /// A Center grip shifts the arc without changing its shape. A point grip fits the circle
        /// again through the moved point and the other two.
        /// </summary>
        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation) {
            switch(RGrip.Options) {
                case Grip2DOption.Center:
                this._center = WLocation;
                this.RecomputeToPoints();
                break;
                case Grip2DOption.Point:
                this._startpoint = WLocation;
                this.RecomputeFromPoints();
                break;
                case Grip2DOption.Point3:
                this._middlepoint = WLocation;
                this.RecomputeFromPoints();
                break;
                case Grip2DOption.Point2:
                this._endpoint = WLocation;
                this.RecomputeFromPoints();
                break;
                // Ignores WLocation and only rebuilds the points from the current radius.
                case Grip2DOption.Radius:
                    this.RecomputeToPoints();
                break;
            }
            base.ModifyPoint(RGrip, WLocation);
        }

        /// <summary>
        /// The world-space flip center is taken into the local frame before the four points are
        /// flipped in place. The angles are then derived again, and the swap in RecomputeFromPoints
        /// reorders start and end if the mirror reversed them.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center) {
            var array = new[] { _center, _startpoint, _middlepoint, _endpoint };
            this.FlipPoints(flip, _pTransform.Matrix.Inverse() * center, array);
            (_center, _startpoint, _middlepoint, _endpoint) = (array[0], array[1], array[2], array[3]);
            this.RecomputeFromPoints();
            this._TryUpdate(RenderableUpdateType.Geometry);
            return;
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // A NaN here means no middle angle was read, so it is taken from the stored middle
            // point around the center.
            if (float.IsNaN(_middleangle))
                _middleangle = Math2D.GetAngleFromXAxis(_center, _middlepoint);
        }
    }
}
