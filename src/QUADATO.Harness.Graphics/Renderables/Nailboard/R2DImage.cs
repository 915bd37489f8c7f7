/*
 * Holds a quadrilateral image frame as four corner points in local coordinates, with an optional
 * border and an optional locked aspect ratio. The corners live in this object and are copied to a
 * single ImageBackground2D child by PropagatePositions after every edit, so the child always draws
 * the same quad. World-space accessors multiply by _pTransform.Matrix on read and by its inverse
 * on write. Grip drags go through ModifyPoint, which moves one corner, rebuilds its two neighbours
 * from the fixed opposite corner and rolls back if any two corners would coincide. Width and
 * height edits first bake the transform into the corners with RepositionPoints and then rebuild
 * the quad from the left-top corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.IO;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [SerializedClass("r2_img")]
    public class R2DImage : BaseTransform2DVHSyncRenderable
    {
        # region fields

        /// <summary>
        /// Corner fields are stored in local coordinates; every public accessor maps them through
        /// _pTransform.Matrix to world space.
        /// </summary>
        [Serialized("ltp")]
        protected Point3 _leftTop;

        [Serialized("rtp")]
        protected Point3 _rightTop;

        [Serialized("rbp")]
        protected Point3 _rightBottom;

        [Serialized("lbp")]
        protected Point3 _leftBottom;

        /// <summary>
        /// Per-corner unit lists used to convert the matching *_VH point values to and from the UI.
        /// </summary>
        [Serialized("ltu")]
        protected Unit2List _leftTop_U;

        [Serialized("rtu")]
        protected Unit2List _rightTop_U;

        [Serialized("rbu")]
        protected Unit2List _rightBottom_U;

        [Serialized("lbu")]
        protected Unit2List _leftBottom_U;

        [Serialized("iwu")]
        protected UNIT _iwidth_U;

        [Serialized("ihu")]
        protected UNIT _iheight_U;

        [Serialized("usebrd")]
        protected bool _useBorder = false;

        [Serialized("aratio")]
        protected bool _useARatio = false;

        /// <summary>
        /// Cached width/height ratio of the child image; NaN or a value of zero or less means it is
        /// not known yet, and GetAspectRatio then asks the image again.
        /// </summary>
        [NonSerialized]
        private float _aratio;


        # endregion fields


        # region properties

        /// <summary>
        /// Extends the base list with the four corners plus a flag point (UnitX when the aspect
        /// ratio is locked, Zero otherwise), so a copy of the list can restore both shape and lock.
        /// </summary>
        public override Point3List ControlPoints
        {
            get
            {
                var cp = base.ControlPoints;

                cp.Add(_leftTop);
                cp.Add(_rightTop);
                cp.Add(_rightBottom);
                cp.Add(_leftBottom);
                cp.Add(_useARatio ? Point3.UnitX : Point3.Zero);

                return cp;
            }
            set
            {
                var cp = value;

                // A list of any other length is ignored; the corners are read from indices 3 to 6,
                // so the layout relies on the base list contributing the first three entries.
                if ((cp != null) && (cp.Count == 8))
                {
                    base.ControlPoints = value;

                    _leftTop = cp[3];
                    _rightTop = cp[4];
                    _rightBottom = cp[5];
                    _leftBottom = cp[6];
                    // Any nonzero X restores the lock, matching the UnitX/Zero encoding written by
                    // the getter.
                    _useARatio = cp[7].X != 0.0f;

                    PropagatePositions();
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }


        public bool UseBorder
        {
            get
            {
                return _useBorder;
            }
            set
            {
                _useBorder = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public bool UseAspectRatio
        {
            get
            {
                return _useARatio;
            }
            set
            {
                _useARatio = value;
                // Turning the lock on reshapes the quad at once; turning it off keeps the current
                // shape.
                if (value)
                {
                    ResizeByAspectRatio();
                }
                _TryUpdate(RenderableUpdateType.Geometry);
                UpdateGripPoints();
            }
        }


        public Point3 LeftTop
        {
            get
            {
                return _pTransform.Matrix * _leftTop;
            }
            set
            {
                // The world point is mapped back to local space before storing; the child image
                // gets it directly, with no aspect-ratio or coincidence checks as ModifyPoint
                // applies.
                _leftTop = _pTransform.Matrix.Inverse() * value;
                
                var img = GetImage();
                if(img != null)
                {
                    img.LeftTop = _leftTop;
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 RightTop
        {
            get
            {
                return _pTransform.Matrix * _rightTop;
            }
            set
            {
                _rightTop = _pTransform.Matrix.Inverse() * value;

                var img = GetImage();
                if (img != null)
                {
                    img.RightTop = _rightTop;
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 RightBottom
        {
            get
            {
                return _pTransform.Matrix * _rightBottom;
            }
            set
            {
                _rightBottom = _pTransform.Matrix.Inverse() * value;

                var img = GetImage();
                if (img != null)
                {
                    img.RightBottom = _rightBottom;
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 LeftBottom
        {
            get
            {
                return _pTransform.Matrix * _leftBottom;
            }
            set
            {
                _leftBottom = _pTransform.Matrix.Inverse() * value;

                var img = GetImage();
                if (img != null)
                {
                    img.LeftBottom = _leftBottom;
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        # endregion properties


        # region value holders

        public ValueHolder ImageWidth_VH
        {
            get
            {
                // Reported width is the local length of the top edge, without the transform's
                // scale applied.
                float width = (_rightTop - _leftTop).ToVector3().Length;

                return ToValueHolder(width, _iwidth_U);
            }
            set
            {
                float width = FromValueHolder(value, ref _iwidth_U);

                // The other dimension is fixed before RepositionPoints bakes the transform in,
                // because that call changes the corner coordinates. With the lock on, width 200
                // and ratio 2 give height 100; otherwise the current local left edge is scaled by
                // Scale.X.
                float height;
                if (_useARatio)
                {
                    height = width / GetAspectRatio();
                }
                else
                {
                    height = (_leftBottom - _leftTop).ToVector3().Length * Scale.X;
                }

                RepositionPoints();
                // Rebuilds the quad from the left-top corner along the current edge directions
                // with the new sizes.
                RecomputeApexBySize(width, height);

                PropagatePositions();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public ValueHolder ImageHeight_VH
        {
            get
            {
                float height = (_rightBottom - _rightTop).ToVector3().Length;

                return ToValueHolder(height, _iheight_U);
            }
            set
            {
                float height = FromValueHolder(value, ref _iheight_U);

                float width;
                if (_useARatio)
                {
                    // With the lock on, height 50 and ratio 1.5 give width 75.
                    width = height * GetAspectRatio();
                }
                else
                {
                    width = (_rightTop - _leftTop).ToVector3().Length * Scale.X;
                }

                RepositionPoints();
                RecomputeApexBySize(width, height);

                PropagatePositions();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public ValueHolderList LeftTop_VH
        {
            get
            {
                return ToValueHolderList(_pTransform.Matrix * _leftTop, _leftTop_U);
            }
            set
            {
                // The point edit goes through ModifyPointUI with the corner's grip option, so UI
                // entry follows the grip-editing path rather than setting the field.
                ModifyPointUI(Grip2DOption.RectLefTop, FromValueHolderList(value, _leftTop_U));
            }
        }

        public ValueHolderList RightTop_VH
        {
            get
            {
                return ToValueHolderList(_pTransform.Matrix * _rightTop, _rightTop_U);
            }
            set
            {
                ModifyPointUI(Grip2DOption.RectRightTop, FromValueHolderList(value, _rightTop_U));
            }
        }

        public ValueHolderList RightBottom_VH
        {
            get
            {
                return ToValueHolderList(_pTransform.Matrix * _rightBottom, _rightBottom_U);
            }
            set
            {
                ModifyPointUI(Grip2DOption.RectRightBottom, FromValueHolderList(value, _rightBottom_U));
            }
        }

        public ValueHolderList LeftBottom_VH
        {
            get
            {
                return ToValueHolderList(_pTransform.Matrix * _leftBottom, _leftBottom_U);
            }
            set
            {
                ModifyPointUI(Grip2DOption.RectLefBottom, FromValueHolderList(value, _leftBottom_U));
            }
        }

        # endregion value holders


        # region constructors

        /// <summary>
        /// The NaN ratio makes GetAspectRatio query the child image on first use.
        /// </summary>
        public R2DImage() 
        {
            _aratio = Single.NaN;
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DImage(ImageBackground2D rndrImage, bool border,
            Point3 lt, Point3 rt, Point3 rb, Point3 lb,
            bool register) 
        {
            _useBorder = border;
            _useARatio = false;
            _aratio = Single.NaN;

            _leftTop = lt;
            _rightTop = rt;
            _rightBottom = rb;
            _leftBottom = lb;

            _leftTop_U = new Unit2List();
            _rightTop_U = new Unit2List();
            _rightBottom_U = new Unit2List();
            _leftBottom_U = new Unit2List();
            _iwidth_U = (UNIT)Settings.GetUnits().Length;
            _iheight_U = (UNIT)Settings.GetUnits().Length;

            _ContentType = GRAPH_TYPE.LINE;

            // The four corners are written inside BeginEdit/EndEdit so the image receives them as
            // one batch.
            rndrImage.BeginEdit();

            rndrImage.LeftTop = lt;
            rndrImage.RightTop = rt;
            rndrImage.RightBottom = rb;
            rndrImage.LeftBottom = lb;

            rndrImage.EndEdit();

            // The image becomes the only child here, which GetImage requires before it will return
            // it.
            if (rndrImage != null)
            {
                Add(rndrImage);
            }

            if (register)
            {
                Register();
            }
        }

        public R2DImage(ImageBackground2D rndrImage, bool border, 
            Point3 lt, Point3 rt, Point3 rb, Point3 lb, 
            float width, LPattern pattern, FlexColor color, 
            bool register)
            : this(rndrImage, border, lt, rt, rb, lb, register)
        {
            // Line width, pattern and colour set here are the ones Create uses when drawing the
            // border.
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        # endregion constructors


        protected override void Create()
        {
            // Nothing is drawn, and the construction frame is not set, unless all four corners are
            // valid.
            if (_leftTop.IsValid() &&
                _rightTop.IsValid() &&
                _rightBottom.IsValid() &&
                _leftBottom.IsValid())
            {
                base.Create();

                if (_useBorder)
                {
                    GraphicsLibrary.Instance.SetLineWidth(_Width);
                    GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Flat, LCap.Flat);

                    // The four lines run left-top, right-top, right-bottom, left-bottom and back,
                    // closing the border.
                    GraphicsLibrary.Instance.InsertLine(_leftTop, _rightTop);
                    GraphicsLibrary.Instance.InsertLine(_rightTop, _rightBottom);
                    GraphicsLibrary.Instance.InsertLine(_rightBottom, _leftBottom);
                    GraphicsLibrary.Instance.InsertLine(_leftBottom, _leftTop);
                }

                // Construction is centred on the midpoint of the left-top/right-bottom diagonal,
                // the centre of a parallelogram.
                Construction.Init(Matrix4.FromTranslation((Vector3)((_leftTop + _rightBottom) / 2)));
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            // Each key point is a half-diagonal, i.e. the corner relative to the diagonal
            // midpoint: left-top (0,0) and right-bottom (4,2) give (-2,-1), which is left-top
            // minus the centre (2,1).
            _KeyPoints.Add((_leftTop - _rightBottom) / 2);
            _KeyPoints.Add((_rightTop - _leftBottom) / 2);
            _KeyPoints.Add((_rightBottom - _leftTop) / 2);
            _KeyPoints.Add((_leftBottom - _rightTop) / 2);
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();

            // Grip points reuse the half-diagonal offsets, each tagged with the option ModifyPoint
            // switches on.
            _GripPoints.Add((_leftTop - _rightBottom) / 2, Grip2DOption.RectLefTop);
            _GripPoints.Add((_rightTop - _leftBottom) / 2, Grip2DOption.RectRightTop);
            _GripPoints.Add((_rightBottom - _leftTop) / 2, Grip2DOption.RectRightBottom);
            _GripPoints.Add((_leftBottom - _rightTop) / 2, Grip2DOption.RectLefBottom);

            UpdateGripPoints();
        }


        public override void RepositionPoints()
        {
            // Corners are multiplied by the matrix before base.RepositionPoints runs, so they use
            // the transform as it stands before the base step.
            _leftTop = _pTransform.Matrix * _leftTop;
            _rightTop = _pTransform.Matrix * _rightTop;
            _rightBottom = _pTransform.Matrix * _rightBottom;
            _leftBottom = _pTransform.Matrix * _leftBottom;

            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Old corners are kept so an edit that makes two corners coincide can be undone after
            // the switch.
            var oldLeftTop = _leftTop;
            var oldRightTop = _rightTop;
            var oldLeftBotom = _leftBottom;
            var oldRightBottom = _rightBottom;

            switch (RGrip.Options)
            {
                case Grip2DOption.RectLefTop:
                    // A target within 0.001 of any other corner is rejected outright; the method
                    // returns without propagating or calling the base.
                    if (!FilterEnterPosition(WLocation, _rightTop, _rightBottom, _leftBottom))
                    {
                        return;
                    }

                    // Unlocked, the corner goes exactly where dragged; locked, the location is
                    // first adjusted so the shape keeps its proportions.
                    _leftTop = (!_useARatio) ? WLocation : RecomputeApexByAspectRatio(
                        WLocation, _rightBottom, _leftTop, _leftBottom, _rightTop);

                    // Right-bottom stays fixed and the two neighbours are rebuilt from it and the
                    // moved corner.
                    RecomputeApexes(_rightBottom, _leftTop, ref _leftBottom, ref _rightTop);
                    break;

                case Grip2DOption.RectRightTop:
                    if (!FilterEnterPosition(WLocation, _rightBottom, _leftBottom, _leftTop))
                    {
                        return;
                    }

                    _rightTop = (!_useARatio) ? WLocation : RecomputeApexByAspectRatio(
                        WLocation, _leftBottom, _rightTop, _leftTop, _rightBottom);

                    RecomputeApexes(_leftBottom, _rightTop, ref _leftTop, ref _rightBottom);
                    break;

                case Grip2DOption.RectRightBottom:
                    if (!FilterEnterPosition(WLocation, _leftBottom, _leftTop, _rightTop))
                    {
                        return;
                    }

                    _rightBottom = (!_useARatio) ? WLocation : RecomputeApexByAspectRatio(
                        WLocation, _leftTop, _rightBottom, _rightTop, _leftBottom);

                    RecomputeApexes(_leftTop, _rightBottom, ref _rightTop, ref _leftBottom);
                    break;

                case Grip2DOption.RectLefBottom:
                    if (!FilterEnterPosition(WLocation, _leftTop, _rightTop, _rightBottom))
                    {
                        return;
                    }

                    _leftBottom = (!_useARatio) ? WLocation : RecomputeApexByAspectRatio(
                        WLocation, _rightTop, _leftBottom, _rightBottom, _leftTop);

                    RecomputeApexes(_rightTop, _leftBottom, ref _rightBottom, ref _leftTop);
                    break;

                case Grip2DOption.RectMid:
                    // For the middle grip, WLocation carries the new width and height in X and Y,
                    // not a position.
                    float width = WLocation.X;
                    float height = WLocation.Y;

                    var xDirection = (_rightTop - _leftTop).ToVector3(); //vector to right
                    var yDirection = (_leftBottom - _leftTop).ToVector3(); //vector to bottom

                    // Left-top stays put; right-top and left-bottom are placed along the old edge
                    // directions at the new lengths, then right-bottom is computed from them.
                    _rightTop = Math2D.GetRelativePoint(_leftTop, xDirection, width);
                    _leftBottom = Math2D.GetRelativePoint(_leftTop, yDirection, height);
                    _rightBottom = Math2D.GetCrossLinesPoint(_leftBottom, yDirection, _rightTop, xDirection);
                    break;
            }
            
            // Any pair of corners closer than 1e-05 restores all four old corners; positions are
            // still propagated and the base still runs.
            if (!ValidatePositions())
            {
                _leftTop = oldLeftTop;
                _rightTop = oldRightTop;
                _leftBottom = oldLeftBotom;
                _rightBottom = oldRightBottom;
            }

            PropagatePositions();

            base.ModifyPoint(RGrip, WLocation);
        }

        /// <summary>
        /// True when origin is at least 0.001 away from each given point; an empty list passes.
        /// </summary>
        private bool FilterEnterPosition(Point3 origin, params Point3[] nextPts)
        {
            foreach (var nextPt in nextPts)
            {
                if ((nextPt - origin).ToVector3().Length < 0.001f)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks all six corner pairs, so a collapsed edge or collapsed diagonal both fail.
        /// </summary>
        private bool ValidatePositions()
        {
            if ((_leftBottom - _leftTop).ToVector3().Length < 1e-05f)
            {
                return false;
            }
            if ((_leftBottom - _rightTop).ToVector3().Length < 1e-05f)
            {
                return false;
            }
            if ((_leftBottom - _rightBottom).ToVector3().Length < 1e-05f)
            {
                return false;
            }

            if ((_leftTop -  _rightTop).ToVector3().Length < 1e-05f)
            {
                return false;
            }
            if ((_leftTop - _rightBottom).ToVector3().Length < 1e-05f)
            {
                return false;
            }

            if ((_rightTop - _rightBottom).ToVector3().Length < 1e-05f)
            {
                return false;
            }

            return true;
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            var points = new Point3[] { _leftTop, _rightTop, _rightBottom, _leftBottom };

            // The centre is mapped into local space because the corners are flipped in local
            // coordinates; the flipped values are read back out of the array.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);

            _leftTop = points[0];
            _rightTop = points[1];
            _rightBottom = points[2];
            _leftBottom = points[3];

            PropagatePositions();
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// Pushes the stored corners to the child image so it matches them once the object is
        /// established.
        /// </summary>
        public override void AfterEstablished()
        {
            PropagatePositions();
        }


        # region private methods

        /// <summary>
        /// Returns the cached ratio, refreshing it from the image while it is NaN or not positive;
        /// with no image or no usable ratio it falls back to 1.0, so callers can always divide by
        /// it.
        /// </summary>
        public float GetAspectRatio()
        {
            if (Single.IsNaN(_aratio) || ((_aratio <= 0.0f)))
            {
                var img = GetImage();
                if (img != null)
                {
                    _aratio = img.GetAspectRatio();
                }
            }

            return (Single.IsNaN(_aratio) || (_aratio <= 0.0f)) ? 1.0f : _aratio;
        }

        private void ResizeByAspectRatio()
        {
            // The flag is set here as well, so the method also works when called outside the
            // UseAspectRatio setter.
            _useARatio = true;

            // The transform is baked in first so the reshaping works on final coordinates.
            RepositionPoints();
            RecomputeToAspectRatio();

            PropagatePositions();
        }

        /// <summary>
        /// Keeps fix and changed and recomputes the other two corners from them; both edge vectors
        /// are taken from the old neighbours before either ref argument is overwritten, so the
        /// second call does not see the first result.
        /// </summary>
        private void RecomputeApexes(Point3 fix, Point3 changed, ref Point3 aclkwise, ref Point3 clkwise)
        {
            var v1 = (clkwise - fix).ToVector3();
            var v2 = (aclkwise - fix).ToVector3();

            aclkwise = Math2D.GetCrossLinesPoint(fix, v1, changed, v2);
            clkwise = Math2D.GetCrossLinesPoint(fix, v2, changed, v1);
        }

        private void RecomputeToAspectRatio()
        {
            float aratio = GetAspectRatio();

            // Width times height for a rectangle; the new shape keeps this area. A 400 by 100 quad
            // with ratio 1 becomes 200 by 200; with ratio 2 it becomes about 282.8 by 141.4.
            float area = (_leftBottom - _leftTop).ToVector3().Length * (_leftTop - _rightTop).ToVector3().Length;
            // A degenerate quad of area 1e-05 or less is left unchanged.
            if (area > 1e-05f)
            {
                float height = MathUtils.Sqrt((area / aratio));
                float width = aratio * height;

                // alpha is the angle of the half-diagonal against the width, radius is the
                // half-diagonal length, and offset is the top edge's angle, so the corners are
                // placed on a circle around Origin at ±alpha and π±alpha, rotated by the current
                // orientation.
                float alpha = MathUtils.ATan(height / width);
                float offset = Math2D.GetAngleFromXAxis(_leftTop, _rightTop);
                float radius = MathUtils.Sqrt((height / 2) * (height / 2) + (width / 2) * (width / 2));

                _leftTop = Math2D.GetRelativePoint(Origin, radius, MathUtils.PI - alpha + offset);
                _rightTop = Math2D.GetRelativePoint(Origin, radius, alpha + offset);
                _rightBottom = Math2D.GetRelativePoint(Origin, radius, -alpha + offset);
                _leftBottom = Math2D.GetRelativePoint(Origin, radius, MathUtils.PI + alpha + offset);
            }
        }

        /// <summary>
        /// Adjusts a dragged corner under a locked ratio. fix is the opposite corner, me the
        /// corner's old position, and aclkwise/clkwise its neighbours; the result combines a line
        /// through fix and a line through the pointer location.
        /// </summary>
        private Point3 RecomputeApexByAspectRatio(Point3 current, Point3 fix, Point3 me, Point3 aclkwise, Point3 clkwise)
        {
            // Z is zeroed so only the planar part of the edge vectors is used.
            var normToFix2ClkApex = new Vector3(clkwise.X - fix.X, clkwise.Y - fix.Y, 0.0f);
            var normToFix2AclkApex = new Vector3(aclkwise.X - fix.X, aclkwise.Y - fix.Y, 0.0f);

            List<Tuple<float, Vector3>> posibles = new List<Tuple<float, Vector3>>();
            // Candidates are the direction from fix to the old corner, the other diagonal's
            // direction and both reversed by π, each paired with an edge vector from fix.
            posibles.Add(new Tuple<float, Vector3>(
                AngleUtils.AngleWrapTo2Pi(Math2D.GetAngleFromXAxis(fix, me)), normToFix2AclkApex));
            posibles.Add(new Tuple<float, Vector3>(
                AngleUtils.AngleWrapTo2Pi(Math2D.GetAngleFromXAxis(clkwise, aclkwise)), normToFix2ClkApex));
            posibles.Add(new Tuple<float, Vector3>(
                AngleUtils.AngleWrapTo2Pi(posibles[0].Item1 + MathUtils.PI), normToFix2AclkApex));
            posibles.Add(new Tuple<float, Vector3>(
                AngleUtils.AngleWrapTo2Pi(posibles[1].Item1 + MathUtils.PI), normToFix2ClkApex));

            // Starting at 2π lets the first candidate with a smaller absolute difference win; e.g.
            // if the pointer is 10° from candidate 0 and 170° from candidate 2, candidate 0 is
            // chosen.
            float minAngle = MathUtils2D.TwoPI;
            Tuple<float, Vector3> minElem = null;
            float curMeAngle = AngleUtils.AngleWrapTo2Pi(Math2D.GetAngleFromXAxis(fix, current));
            foreach (var elem in posibles)
            {
                var angleDiff = AngleUtils.MinDiffAngleOrient(elem.Item1, curMeAngle);
                if (MathUtils.Abs(angleDiff) < MathUtils.Abs(minAngle))
                {
                    minAngle = angleDiff;
                    minElem = elem;
                }
            }
            // The sign of the chosen difference is flipped when the two diagonals differ in
            // negative orientation, so the sign test below is the same for either corner ordering.
            minAngle = (AngleUtils.MinDiffAngleOrient(posibles[0].Item1, posibles[1].Item1) >= 0.0f) ?
                minAngle : -minAngle;

            var normFix2Origin = Math2D.GetNormalVector(minElem.Item1);
            // The sign picks either the paired edge vector itself or its normal for the line
            // through the pointer.
            var normWanted = (minAngle >= 0.0f) ? minElem.Item2 : Math2D.GetNormalVector(minElem.Item2);
            return Math2D.GetCrossLinesPoint(fix, normFix2Origin, current, normWanted);
        }

        /// <summary>
        /// Keeps left-top and the current edge directions and sets the edge lengths to the given
        /// width and height.
        /// </summary>
        private void RecomputeApexBySize(float iwidth, float iheight)
        {
            var directionX = (_rightTop - _leftTop).ToVector3();
            var directionY = (_leftBottom - _leftTop).ToVector3();

            _rightTop = Math2D.GetRelativePoint(_leftTop, directionX, iwidth);
            _leftBottom = Math2D.GetRelativePoint(_leftTop, directionY, iheight);
            _rightBottom = Math2D.GetCrossLinesPoint(
                _leftBottom, directionY, _rightTop, directionX);
        }

        private ImageBackground2D GetImage()
        {
            // The image is used only when it is the sole child; with no child, more children or a
            // different type, corner propagation does nothing.
            return (ChildCount == 1) ? Children.First() as ImageBackground2D : null;
        }

        private void PropagatePositions()
        {
            var img = GetImage();
            if (img != null)
            {
                img.SetApexPoints(_leftTop, _rightTop, _rightBottom, _leftBottom);
            }
        }

        # endregion private methods
    }
}
