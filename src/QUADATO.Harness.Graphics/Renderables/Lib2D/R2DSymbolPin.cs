/*
 * Draws a 2D symbol pin as a cross marker at its center, plus a round or square outline spanned by
 * two half-axis vectors from that center. Center and axes are kept in absolute coordinates. Edits
 * to position, rotation, scale, grips and size first push any pending transform into them through
 * MakeCoordinatesAbsolute and then reset the transform, so it is never applied twice. On the first
 * Create the axes are still zero, so they are built from the size and passed through the transform
 * the constructor set up. Control points carry the center, axes and size so the geometry can
 * round-trip as one point list.
 */
using System;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using Settings = QUADATO.Harness.Core.Settings.Settings;

 
namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    [Serializable]
    [SerializedClass("r2_pinplaceholder")]
    public class R2DSymbolPin : BaseTransform2DVHSyncRenderable {
        /// <summary>
        /// Corner designations as (vertical, horizontal) pairs, ordered around the square so that
        /// each pair and the next are adjacent corners.
        /// </summary>
        static readonly int[] DesignationCouples = new int[] { -1, -1, -1, 1, 1, 1, 1, -1 };
        [NonSerialized]
        private const int ObligatoryControlPointCount = 3;
        [NonSerialized]
        private const int AdditionalControlPointCount = 4;
        /// <summary>
        /// Full pin size; each half-axis starts at half of it, and UniformScale divides by that
        /// half-length.
        /// </summary>
        [Serialized("size")]
        protected float _Size;

        [Serialized("sizeu")]
        protected UNIT _SizeUnit;

        [Serialized("pinid")]
        protected string _PinId;

        [Serialized("shape")]
        protected Pin2DShape _Shape;

        [Serialized("center")]
        protected Point3 _center;

        [Serialized("major")]
        protected Vector3 _majorAxis;

        [Serialized("minor")]
        protected Vector3 _minorAxis;

        public R2DSymbolPin() {
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.MARKER;
            this.AddRemovedField("center", typeof(Point3));
            this.AddRemovedField("centeru", typeof(Unit2List));
            this.AddRemovedField("angle", typeof(float));
            this.AddRemovedField("angleu", typeof(UNIT));
        }

        /// <summary>
        /// Stores translation (center X/Y in length units), rotation (in angle units) and scale in
        /// the base holders, and builds the matrix before the optional registration; center and
        /// axes stay zero until Create.
        /// </summary>
        public R2DSymbolPin(string pinId, Point3 center, float size, float angle, float scale, bool register, Pin2DShape shape = Pin2DShape.Round) : this() {
            _PinId = pinId;
            _Shape = shape;
            _SizeUnit = (UNIT)LibrarySettings.Instance.PinSize.UNIT;
            _Size = size;
            _Sc = new ValueHolder(scale);
            _Rt = new ValueHolder(angle) { UNIT = Settings.GetUnits().Angle };
            _Tr = new ValueHolderList() { new ValueHolder(center.X) { UNIT = Settings.GetUnits().Length }, new ValueHolder(center.Y) { UNIT = Settings.GetUnits().Length } };
            SynchronizeToMatrix();
            if (register) {
                Register();
            }
        }

        /// <summary>
        /// Passes the numeric values to the other constructor, then replaces the default units it
        /// set with each holder's own unit.
        /// </summary>
        public R2DSymbolPin(string pinId, ValueHolderList center, ValueHolder size, ValueHolder angle, ValueHolder scale, bool register, Pin2DShape shape = Pin2DShape.Round) : this(pinId, new Point3((float)center[0].NumVal, (float)center[1].NumVal, 0), (float)size.NumVal, (float)angle.NumVal, (float)scale.NumVal, register, shape) {
            _SizeUnit = (UNIT)size.UNIT;
            _Sc.UNIT = scale.UNIT;
            _Rt.UNIT = angle.UNIT;
            _Tr[0].UNIT = center[0].UNIT;
            _Tr[1].UNIT = center[1].UNIT;
        }

        /// <summary>
        /// Counts toward the bounding box only while visible.
        /// </summary>
        public override bool UseForBoundingBox { get { return Visible; } }

        /// <summary>
        /// The setter scales both axes by the new size over the old, e.g. size 2 set to 4 turns a
        /// major axis (1,0,0) into (2,0,0). Negative input is taken as its absolute value, and
        /// invalid or near-zero sizes are ignored.
        /// </summary>
        [Editable(Name = "pgnSize", Description = "pgdSize", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.SIZE)]
        public ValueHolder Size { get { return ToValueHolder(_Size, _SizeUnit); } set { float nSize = Math.Abs(FromValueHolder(value, ref _SizeUnit)); if (!nSize.IsValid() || nSize.IsCloseToZero()) return; Matrix4 mat = Matrix4.FromScale(nSize / _Size * Vector3.Ones); _majorAxis = mat.TransformVector(_majorAxis); _minorAxis = mat.TransformVector(_minorAxis); _Size = nSize; _TryUpdate(RenderableUpdateType.Geometry); } }

        [Editable(Name = "pgn2DPinShape", Description = "pgd2DPinShape", Category = "pgcAppearance")]
        public Pin2DShape Shape { get { return _Shape; } set { _Shape = value; _TryUpdate(RenderableUpdateType.Geometry); } }
        public string PinId { get { return _PinId; } set { _PinId = value; } }

        /// <summary>
        /// Transformed major-axis length over the half-size, e.g. size 4 with a major axis of
        /// length 6 gives 6 / 2 = 3. An untouched pin gives 1, and zero axes or a zero size also
        /// fall back to 1.
        /// </summary>
        private float UniformScale {
            get {
                if (_majorAxis.AllCloseToZero() || _minorAxis.AllCloseToZero() || _Size.IsCloseToZero()) return 1;
                return _pTransform.Matrix.TransformVector(_majorAxis).Length / (0.5f * _Size);
            }
        }
        private float Angle { get { return (_pTransform.Matrix * (Matrix4)RotationMatrix()).Rotation.Z; } }

        /// <summary>
        /// X runs along the major axis, Y is Z cross X, and Z points up; e.g. a major axis along +Y
        /// gives Y along -X. A zero axis yields identity.
        /// </summary>
        private Matrix3 RotationMatrix() {
            if (_majorAxis.AllCloseToZero()) return Matrix3.Identity;
            Vector3 vX = _majorAxis.ToNormalized();
            Vector3 vZ = Vector3.UnitZ;
            var vY = vZ.CrossProduct(_majorAxis.ToNormalized());
            return new Matrix3(vX, vY, Vector3.UnitZ);
        }

        /// <summary>
        /// Each designation is reduced to its sign, so 3 acts as 1 and 0 drops that axis. The
        /// result is center + h*major + v*minor, so (0,1) is the major-axis tip and (1,0) the
        /// minor-axis tip.
        /// </summary>
        private Point3 ComputeDefinitionPoint(int verticalDesignation, int horizontalDesignation) {
            if (horizontalDesignation != 0) horizontalDesignation /= Math.Abs(horizontalDesignation);
            if (verticalDesignation != 0) verticalDesignation /= Math.Abs(verticalDesignation);
            return _center + horizontalDesignation * _majorAxis + verticalDesignation * _minorAxis;
        }

        /// <summary>
        /// The center is transformed as a point and the axes as vectors, without translation;
        /// callers reset the transform afterwards.
        /// </summary>
        private void MakeCoordinatesAbsolute() {
            _center = _pTransform.Matrix * _center;
            _majorAxis = _pTransform.Matrix.TransformVector(_majorAxis);
            _minorAxis = _pTransform.Matrix.TransformVector(_minorAxis);
        }

        private void CreateRoundShape() {
            GraphicsLibrary.Instance.InsertEllipticalArc(_center, ComputeDefinitionPoint(0, 1), ComputeDefinitionPoint(1, 0), 0, 1);
        }

        private void CreateSquareShape() {
            // Draws an edge from each corner pair to the next. At i = 6 the modulo picks indices 8
            // % 8 = 0 and 1, so the last edge returns to the first corner and closes the square.
            for (int i = 0; i < DesignationCouples.Length; i += 2) {
                GraphicsLibrary.Instance.InsertLine(ComputeDefinitionPoint(DesignationCouples[i % DesignationCouples.Length], DesignationCouples[(i + 1) % DesignationCouples.Length]), ComputeDefinitionPoint(DesignationCouples[(i + 2) % DesignationCouples.Length], DesignationCouples[(i + 3) % DesignationCouples.Length]));
            }
        }

        [Editable(Name = "pgnTranslation2", Description = "pgdTranslation2", Category = "pgcPosition", UnitClass = UNIT_CLASS.SIZE)]
        public override ValueHolderList Translation_VH { get { return new ValueHolderList() { new ValueHolder(Origin.X, _Tr[0].UNIT), new ValueHolder(Origin.Y, _Tr[1].UNIT) }; } set { if (!_pTransform.Matrix.IsIdentity()) _pTransform.Reset(); Vector3 vTranslate = new Vector3((float)(value[0].NumVal - Origin.X), (float)(value[1].NumVal - Origin.Y), 0); _center += _pTransform.Matrix.Inverse() * vTranslate; MakeCoordinatesAbsolute(); MoveGripPoints(); _pTransform.Reset(); _TryUpdate(RenderableUpdateType.Geometry); } }
        [Editable(Name = "pgnRotation2", Description = "pgdRotation2", Category = "pgcPosition", UnitClass = UNIT_CLASS.ANGLE)]
        public override ValueHolder Rotation_VH { get { return new ValueHolder(Angle); } set { var matrix = Matrix4.FromRotation((float)(value.NumVal - Angle) * Vector3.UnitZ); _majorAxis = matrix.TransformVector(_majorAxis); _minorAxis = matrix.TransformVector(_minorAxis); MakeCoordinatesAbsolute(); MoveGripPoints(); _pTransform.Reset(); _TryUpdate(RenderableUpdateType.Geometry); } }
        [Editable(Name = "pgnScale2", Description = "pgdScale2", Category = "pgcPosition", UnitClass = UNIT_CLASS.SCALE), ForceRefresh]
        public override ValueHolder Scale_VH { get { return new ValueHolder(UniformScale); } set { if (value.NumVal < 1e-5f) return; var matrix = Matrix4.FromScale((float)(value.NumVal / UniformScale) * Vector3.Ones); _majorAxis = matrix.TransformVector(_majorAxis); _minorAxis = matrix.TransformVector(_minorAxis); MakeCoordinatesAbsolute(); MoveGripPoints(); _pTransform.Reset(); _TryUpdate(RenderableUpdateType.Geometry); } }

        [Editable(Name = "pgnName", Description = "pgdName", Category = "pgcGeneral", ReadOnly = true)]
        public override string Name { get { return base.Name; } set { base.Name = value; } }

        public override Point3 Origin { get { return _pTransform.Matrix * _center; } }
        public Point3 Center { get { return _center; } }

        public override Point3 NetOrigin => (Point3)base.Translation;
        /// <summary>
        /// Reading returns the world origin as a vector; writing goes to the base translation.
        /// </summary>
        public override Vector3 Translation { get => (Vector3)Origin; set => base.Translation = value; }

        public override void GenerateName() { }

        [Editable(Name = "pgnColor", Description = "pgdColor", Category = "pgcAppearance", ReadOnly = true)]
        public override MathLib.Styling.FlexColor Color { get { return base.Color; } set { base.Color = value; } }
        /// <summary>
        /// After the base points come center, major axis, minor axis, and a point holding the size
        /// in X.
        /// </summary>
        public override Point3List ControlPoints {
            get {
                var lsPoints = base.ControlPoints;
                lsPoints.Add(_center);
                lsPoints.Add((Point3)_majorAxis);
                lsPoints.Add((Point3)_minorAxis);
                lsPoints.Add(new Point3(_Size, 0, 0));
                return lsPoints;
            }
            set {
                var lsPoints = value;
                // Only exactly seven points (3 + 4) are accepted, with the pin values at indices 3
                // to 6; a list of any other length is ignored.
                if (lsPoints != null && lsPoints.Count == 3 + 4) {
                    base.ControlPoints = value;
                    _center = lsPoints[3];
                    _majorAxis = (Vector3)lsPoints[4];
                    _minorAxis = (Vector3)lsPoints[5];
                    _Size = lsPoints[6].X;
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        protected override void Create() {
            // Nothing is drawn unless origin, rotation, scale and size are valid and the size is
            // positive.
            if (Origin.IsValid() && _Rt.NumVal.IsValid() && _Sc.NumVal.IsValid() && _Size.IsValid() && _Size > 0) {
                base.Create();
                // On first draw the axes become half the size along X and Y around a zero center.
                // They are then pushed through the constructor's transform, so placement ends up
                // in the stored geometry and the transform is reset.
                if (_majorAxis.AllCloseToZero() || _minorAxis.AllCloseToZero()) {
                    _majorAxis = 0.5f * _Size * Vector3.UnitX;
                    _minorAxis = 0.5f * _Size * Vector3.UnitY;
                    _center = Point3.Zero;
                    MakeCoordinatesAbsolute();
                    _pTransform.Reset();
                }
                var sc = GraphicsLibrary.Instance;
                sc.SetLineWidth(_Width);
                sc.SetLinePattern(_Pattern, MathLib.Styling.LCap.FLAT, MathLib.Styling.LCap.FLAT);
                sc.InsertMarker(_center);
                sc.SetMarkerSize(LibrarySettings.Instance.ConnectPointSize);
                sc.SetMarkerSymbol(MSymbol.CROSS);
                // Shapes other than Round and Square get only the center marker.
                switch (_Shape) {
                    case Pin2DShape.Round: CreateRoundShape(); break;
                    case Pin2DShape.Square: CreateSquareShape(); break;
                }
            }
        }

        protected override void CreateKeyPoints() {
            base.CreateKeyPoints();
            // Snap points are the center, plus the four corners for a square pin.
            _KeyPoints.Add(_center);
            if (_Shape == Pin2DShape.Square) {
                for (int i = 0; i < DesignationCouples.Length; i += 2) {
                    _KeyPoints.Add(ComputeDefinitionPoint(DesignationCouples[i], DesignationCouples[i + 1]));
                }
            }
        }

        protected override void CreateGripPoints() {
            base.CreateGripPoints();
            // The single center grip is the one ModifyPoint uses to move the whole pin.
            _GripPoints.Add(_center, Grip2DOption.SELECT);
            UpdateGripPoints();
        }

        public override void RepositionPoints() {
            MakeCoordinatesAbsolute();
            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint rGrip, Point3 wLocation) {
            // Translates by the offset from the current origin to the drop point, then bakes and
            // resets the transform. The base handler still runs for every grip.
            if (rGrip.Options == Grip2DOption.SELECT) {
                Vector3 vTranslation = (Vector3)(wLocation - Origin);
                _pTransform.TranslateBy(vTranslation);
                MoveGripPoints();
                MakeCoordinatesAbsolute();
                _pTransform.Reset();
            }
            base.ModifyPoint(rGrip, wLocation);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center) {
            // Center and axis tips are taken to world space and flipped in place by the base
            // overload. They are then mapped back through the inverse transform, with the axes
            // rebuilt as tip minus center; the transform itself is kept.
            var vDesignatedPoints = new Point3[] { _pTransform.Matrix * _center, _pTransform.Matrix * (_center + _majorAxis), _pTransform.Matrix * (_center + _minorAxis) };
            FlipPoints(flip, center, vDesignatedPoints);
            _center = _pTransform.Matrix.Inverse() * vDesignatedPoints[0];
            _majorAxis = (_pTransform.Matrix.Inverse() * vDesignatedPoints[1] - _center).ToVector3();
            _minorAxis = (_pTransform.Matrix.Inverse() * vDesignatedPoints[2] - _center).ToVector3();
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        protected override void SetDisabledActions() {
            // Pins cannot be deleted or cut, copied and pasted.
            _disabledActions = RenderableActionType.Delete | RenderableActionType.CutCopyPaste;
        }
    }
}
