/*
 * Draws one pin of a fan: a circle at _center, plus optional note and inner texts placed on the
 * line from _fanCenter through the pin. Text positions are stored as ratios of the
 * fan-center-to-pin distance, so they follow the pin when it moves. The note ratio starts as NaN
 * and is computed the first time Create runs, pushing the note outward if its box would overlap
 * the pin. Points are kept in local coordinates, and the public Center/FanCenter and Propagate
 * methods convert through the _pTransform matrix in each direction.
 */
using QUADATO.Harness.MathLib;
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_fanin")]
    public class R2DFanInPin : BaseWorkStatic2DTextRenderable
    {
        [SerializedAttribute("centr")]
        protected Point3 _center;
        [SerializedAttribute("text")]
        private string _noteText;
        [SerializedAttribute("itext")]
        private string _innerText;
        [SerializedAttribute("size")]
        protected float _size;

        [SerializedAttribute("ntrat")]
        private float _noteRatio;
        [SerializedAttribute("innrat")]
        private float _innerRatio;

        /// <summary>
        /// Together with ShouldSerialize, this and the other fields marked ShouldAskForSer let the
        /// serializer query per field whether it is written.
        /// </summary>
        [SerializedAttribute("fcentr", ShouldAskForSer = true)]
        private Point3 _fanCenter;
        [SerializedAttribute("shownt", ShouldAskForSer = true)]
        private bool _showNote;
        [SerializedAttribute("showinn", ShouldAskForSer = true)]
        private bool _showInner;
        /// <summary>
        /// ShouldSerialize compares field names against these constants. _showInner and _alignText
        /// also ask, but they are not listed there, so the base decides for them.
        /// </summary>
        private const string FAN_CENTER = "_fanCenter";
        private const string SHOW_NOTE = "_showNote";

        [SerializedAttribute("ntfont", ShouldAskForSer = true)]
        private FlexFont _noteFont;
        private const string NOTE_FONT = "_noteFont";
        [SerializedAttribute("algntxt", ShouldAskForSer = true)]
        private bool _alignText;
        /// <summary>
        /// Accumulated factor from ScaleAroundCenter. CalculateMatrixScale uses it only when the
        /// matrix scale is about 1.
        /// </summary>
        [SerializedAttribute("fScale")]
        private float _fScale;

        [SerializedAttribute("valign")]
        protected VAlignEnum _valign;
        [SerializedAttribute("alignoffset")]
        protected float _valignOffset;

        [SerializedAttribute("hrnsScale")]
        private float _harnessScale;
        public float HarnessScale
        {
            get
            {
                return _harnessScale;
            }
            set
            {
                // Zero or negative input becomes 1, so the vertical-alignment offsets in Create
                // never collapse or flip.
                _harnessScale = value > 0 ? value : 1;
            }
        }

        public override Point3List ControlPoints
        {
            get
            {
                // Appends three entries after the base points. The setter below therefore accepts
                // only six-element lists, reading these as entries 3 to 5.
                Point3List res = base.ControlPoints;
                res.Add(_center);
                res.Add(_fanCenter);
                // Packs the scalars into one point: X is the size, Y the note ratio and Z the
                // inner ratio.
                res.Add(new Point3(_size, _noteRatio, _innerRatio));
                return res;
            }
            set
            {
                // A list of any other length, or null, is ignored with no update.
                if (value != null && value.Count == 6)
                {
                    base.ControlPoints = value;

                    _center = value[3];
                    _fanCenter = value[4];
                    _size = value[5].X;
                    _noteRatio = value[5].Y;
                    _innerRatio = value[5].Z;

                    _TryUpdate( RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        public Point3 Center
        {
            set
            {
                // Stored in local coordinates, so the getter's forward transform returns the world
                // value.
                _center = this._pTransform.Matrix.Inverse() * value;
                _TryUpdate( RenderableUpdateType.Geometry);
            }
            get { return this._pTransform.Matrix * _center; }
        }
        public string NoteText
        {
            set { _noteText = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _noteText; }
        }
        public string InnerText
        {
            set { _innerText = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _innerText; }
        }

        public float Size
        {
            set { _size = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _size; }
        }
        public Point3 FanCenter
        {
            set
            {
                _fanCenter = this._pTransform.Matrix.Inverse() * value;
                _TryUpdate( RenderableUpdateType.Geometry);
            }
            get { return this._pTransform.Matrix * _fanCenter; }
        }

        public bool ShowNote
        {
            set { _showNote = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _showNote; }
        }
        public bool ShowInner
        {
            set { _showInner = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _showInner; }
        }

        public FlexFont NoteFont
        {
            set { _noteFont = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _noteFont; }
        }
        public bool AlignText
        {
            set { _alignText = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _alignText; }
        }

        public float NoteRatio
        {
            set { _noteRatio = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _noteRatio; }
        }

        public float InnerNoteRatio
        {
            set { _innerRatio = value; _TryUpdate( RenderableUpdateType.Geometry); }
            get { return _innerRatio; }
        }

        public VAlignEnum VAlign
        {
            get { return _valign; }
            set { _valign = value; _TryUpdate( RenderableUpdateType.Geometry); }
        }

        public float VAlignOffset
        {
            get { return _valignOffset; }
            set { _valignOffset = value;  _TryUpdate( RenderableUpdateType.Geometry); }
        }

        public R2DFanInPin()
            : base()
        {
            _innerText = "";
            // NaN marks the note ratio as unset, so Create computes it on the first draw.
            _noteRatio = float.NaN;
            _innerRatio = 0.5f;
            _alignText = false;            
            _valign = VAlignEnum.Center;
            _valignOffset = 0f;
            _harnessScale = 1f;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
        }

        /// <summary>
        /// Uses the implicit base constructor, and registers only when register is true.
        /// </summary>
        public R2DFanInPin(Point3 center, Point3 fanCenter, 
            bool showNote, bool showInner, string noteText, string innerText, FlexFont noteFont, bool alignText, 
            float size, bool register)
        {
            this._center = center;
            this._fanCenter = fanCenter;
            this._showNote = showNote;
            this._showInner = showInner;
            this._noteText = noteText;
            this._innerText = innerText;
            this._noteFont = noteFont;
            this._alignText = alignText;
            this._size = size;

            _noteRatio = float.NaN;
            _innerRatio = 0.5f;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            _valign = VAlignEnum.Center;
            _valignOffset = 0f;
            _harnessScale = 1f;

            if (register)
            {
                Register();
            }
        }

        public R2DFanInPin(Point3 center, Point3 fanCenter, 
            bool showNote, bool showInner, string noteText, string innerText, FlexFont noteFont, bool alignText, 
            float size, float width, LPattern pattern, FlexColor color, bool register) : 
            this(center, fanCenter, showNote, showInner, noteText, innerText, noteFont, alignText, size, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        /// <summary>
        /// Returns the point at distance length × ratio along the fan-center-to-pin line.
        /// innerCoordSystem chooses between the local fields and the transformed Center/FanCenter.
        /// For example, length 10 and ratio 1.5 give a point 15 from the fan center, which is 5
        /// beyond the pin.
        /// </summary>
        private Point3 CalculatePinNoteCenter(float length, bool innerCoordSystem)
        {
            if (innerCoordSystem)
            {
                return Math2D.GetRelativePoint(_fanCenter, _center, length * _noteRatio);
            }
            else
            {
                return Math2D.GetRelativePoint(FanCenter, Center, length * _noteRatio);
            }
        }
        private bool IsNoteRatioUnset()
        {
            // Infinity also counts as unset, so a ratio from a zero-length division is recomputed.
            return (float.IsNaN(_noteRatio) || float.IsInfinity(_noteRatio));
        }
        private Vector3 CalculateFanCenterToPinVector()
        {
            return new Vector3(_fanCenter, _center);
        }
        protected void InitializeNoteRatio(float length, bool checkInitialization)
        {
            if (!checkInitialization || IsNoteRatioUnset())
            {
                // Places the note four pin sizes beyond the pin. For example, size 2 and length 16
                // give 1 + 8/16 = 1.5. A length of about zero falls back to 2 to avoid dividing by
                // zero.
                _noteRatio = (length > 1E-5f) ? 1f + 4f * _size /length : 2f;
            }
        }

        /// <summary>
        /// Public entry point for collision avoidance. It fills the ratio only when unset, tests
        /// the note box against the scaled pin, and on overlap moves the note (which rewrites
        /// _noteRatio) and requests a rebuild.
        /// </summary>
        public void AvoidPinWithPinNoteCollision()
        {
            Vector3 fpToPin = CalculateFanCenterToPinVector();
            float length = fpToPin.Length;

            InitializeNoteRatio(length, true);

            Point3 textPosition = CalculatePinNoteCenter(length, true);

            float scaledSize = CalculateScaledPinSize();
            float mscale = CalculateMatrixScale();
            var triple = CalculatePinNoteWithPinCollision(textPosition, fpToPin, scaledSize, mscale);
            if (triple.Item1)
            {
                MovePinNoteToAvoidCollision(textPosition, fpToPin, triple.Item2, triple.Item3);
                _TryUpdate( RenderableUpdateType.Geometry);
            }
        }

        private float CalculateScaledPinSize()
        {
            return _size * CalculateMatrixScale();
        }

        private float CalculateMatrixScale()
        {
            // Only the X scale of the matrix is read. When that is about 1 and a positive _fScale
            // was accumulated, _fScale is used instead.
            float mscale = _pTransform.Matrix.Scale.X;
            if (Math.Abs(mscale - 1) < 1E-5f && _fScale > 0)
            {
                mscale = _fScale;
            }
            return mscale;
        }

        protected override void Create()
        {
            base.Create();

            float mscale = CalculateMatrixScale();
            float t_size = CalculateScaledPinSize();
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Default, LCap.Default);

            // Circle with radius t_size/2, so its diameter equals the scaled pin size.
            GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(t_size / 2.0f, 0.0f, 0.0f), _center + new Vector3(0.0f, t_size / 2.0f, 0.0f), 0f, 1);

            if (_showNote || _showInner)
            {
                Vector3 fpToPin = CalculateFanCenterToPinVector();
                float length = fpToPin.Length;
                bool isBeingInitializedForTheFirstTime = false;

                // Collision avoidance runs only on this first initialization, so a ratio later set
                // by a grip or by propagation is kept as is.
                if (IsNoteRatioUnset())
                {
                    InitializeNoteRatio(length, false);
                    isBeingInitializedForTheFirstTime = true;
                }

                if (_alignText)
                {
                    // Must be set before the texts are placed, because GetTextCorners rotates by
                    // _trot. The vector is negated when the pin lies at or left of the fan center
                    // in X.
                    _trot = Math2D.GetAngleFromXAxis(Point3.Zero, (Point3)(((_center.X > _fanCenter.X) ? 1 : -1) * fpToPin));
                }
                else
                {
                    _trot = 0;
                }

                List<string> texts = new List<string>();
                List<Point3> positions = new List<Point3>();

                if (_showNote)
                {
                    texts.Add(_noteText);
                    Point3 noteTextCenter = CalculatePinNoteCenter(length, true);

                    if (isBeingInitializedForTheFirstTime)
                    {
                        noteTextCenter = AvoidCollision(noteTextCenter, fpToPin, t_size);
                    }

                    // An invalid position, for example from a NaN ratio, falls back to the pin
                    // center.
                    positions.Add(noteTextCenter.IsValid() ? noteTextCenter : _center);
                }
                if (_showInner)
                {
                    texts.Add(_innerText);
                    Point3 ipt1 = Math2D.GetRelativePoint(_fanCenter, _center, length * _innerRatio);
                    GraphicsLibrary.Instance.SetFont(FlexFont.Default, FlexSpacing.Default, true, true);
                    Vector3 textSize = GraphicsLibrary.Instance.GetTextSize(this, _innerText, FlexSpacing.Default.Spacing, NoteFont.GetFont());
                    // Half the measured inner-text height feeds the perpendicular offset below.
                    float t_textHeightHalf = textSize.Y * 0.5f;
                    if (VAlign == VAlignEnum.Top)
                    {
                        Vector3 height = Math2D.GetVectorFromAngle(_trot + (float)Math.PI * 0.5f);
                        // Shifts the inner text perpendicular to the text direction. For example,
                        // size 4, harness scale 1, text height 6 and offset 1 give 2 + 3 + 1 = 6.
                        ipt1 = Math2D.GetRelativePoint(ipt1, height, _size * 0.5f * _harnessScale + t_textHeightHalf + _valignOffset * _harnessScale);
                    }
                    else if (VAlign == VAlignEnum.Bottom)
                    {
                        Vector3 height = Math2D.GetVectorFromAngle(_trot - (float)Math.PI * 0.5f);
                        ipt1 = Math2D.GetRelativePoint(ipt1, height, _size * 0.5f * _harnessScale + t_textHeightHalf + _valignOffset * _harnessScale);
                    }

                    positions.Add(ipt1.IsValid() ? ipt1 : _fanCenter);
                }
                // Texts and positions pair up by index, note first and then inner. The note font
                // size is multiplied by the current scale.
                TransformText(texts, positions, _noteFont.ChangeSize(_noteFont.Size * mscale), true);
            }

            // Anchors the construction frame at the pin center.
            Construction.Init(Matrix4.FromTranslation((Vector3)_center));
        }

        private Point3 AvoidCollision(Point3 textCenter, Vector3 fpToPin, float scaledSize)
        {
            float mscale = CalculateMatrixScale();
            var triple = CalculatePinNoteWithPinCollision(textCenter, fpToPin, scaledSize, mscale);

            bool isCollisionDetected = triple.Item1;
            Point3 pinOuter = triple.Item2;
            Point3 closerPoint = triple.Item3;

            if (isCollisionDetected)
            {
                textCenter = MovePinNoteToAvoidCollision(textCenter, fpToPin, pinOuter, closerPoint);
            }

            return textCenter;
        }

        /// <summary>
        /// Moves the text along the fan-to-pin direction by the gap between the text's near-edge
        /// midpoint and the pin point. It then stores the new ratio as distance from the fan center
        /// divided by the length, so the result is never negative.
        /// </summary>
        private Point3 MovePinNoteToAvoidCollision(Point3 textCenter, Vector3 fpToPin, Point3 textCloserCenter, Point3 point)
        {
            textCenter = Math2D.GetRelativePoint(textCenter, fpToPin, Math2D.GetPointPointDistance(textCloserCenter, point));
            _noteRatio = Math2D.GetPointPointDistance(textCenter, _fanCenter) / fpToPin.Length;
            return textCenter;
        }

        /// <summary>
        /// Sorts the four corners by squared distance to the fan center. The two nearest form the
        /// edge facing the fan, and its midpoint is compared with a point scaledPinSize beyond the
        /// pin. A collision means that edge is nearer the fan center, and the result then returns
        /// both points; otherwise it returns invalid points.
        /// </summary>
        private Tuple<bool, Point3, Point3> CalculatePinNoteWithPinCollision(Point3 textCenter, Vector3 fpToPin, float scaledPinSize, float mscale)
        {
            List<Point3> corners = GetTextCorners(textCenter, mscale);

            corners.Sort((Point3 c1, Point3 c2) =>
            {
                float d1 = Math2D.GetPointPointDistanceSquared(c1, _fanCenter);
                float d2 = Math2D.GetPointPointDistanceSquared(c2, _fanCenter);

                if (d1 < d2)
                {
                    return -1;
                }
                if (d2 < d1)
                {
                    return 1;
                }

                return 0;
            });

            Point3 midpointOfTextLine = Math2D.GetCenterPoint(corners[0], corners[1]);
            Point3 pin = Math2D.GetRelativePoint(_center, fpToPin, scaledPinSize);

            if (Math2D.GetPointPointDistanceSquared(_fanCenter, midpointOfTextLine) < Math2D.GetPointPointDistanceSquared(_fanCenter, pin))
            {
                return new Tuple<bool, Point3, Point3>(true, midpointOfTextLine, pin);
            }
            else
            {
                return new Tuple<bool, Point3, Point3>(false, Point3.Invalid, Point3.Invalid);
            }
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // Grip offsets are relative to _center. The picking grip sits on the pin itself, and
            // the note grips sit at their ratio positions.
            _GripPoints.Add(Point3.Zero, Grip2DOption.PickingPoint);
            float fpToPinLen = new Vector3(_fanCenter, _center).Length;
            if (_showNote)
            {
                _GripPoints.Add(Math2D.GetRelativePoint(_fanCenter, _center, fpToPinLen * _noteRatio) - _center, Grip2DOption.PinNoteGrip);
            }
            if (_showInner)
            {
                _GripPoints.Add(Math2D.GetRelativePoint(_fanCenter, _center, fpToPinLen * _innerRatio) - _center, Grip2DOption.PinInnerNoteGrip);
            }
            UpdateGripPoints();
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            _KeyPoints.Add(Point3.Zero);
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            if (RGrip.Options == Grip2DOption.PickingPoint)
            {
                // Dragging the pin swings it around the fan center toward the cursor while keeping
                // its distance unchanged.
                _center = Math2D.GetRelativePoint(_fanCenter, WLocation.X - _fanCenter.X, WLocation.Y - _fanCenter.Y, (_center - _fanCenter).ToVector3().Length);
            }
            if (RGrip.Options == Grip2DOption.PinNoteGrip || RGrip.Options == Grip2DOption.PinInnerNoteGrip)
            {
                Vector3 fpToPin = new Vector3(_fanCenter, _center);
                // A zero-length fan-to-pin vector would divide by zero below, so ratio grips are
                // ignored then.
                if (fpToPin.Length > 0)
                {
                    Point3 pinOuter = Math2D.GetCrossLinesPoint(_fanCenter, new Vector3(fpToPin.Y, -fpToPin.X, 0), WLocation, fpToPin);
                    Vector3 fpToPinOuter = new Vector3(_fanCenter, pinOuter);
                    // Signed ratio of the fan-center-to-pinOuter length to the pin distance,
                    // negative when pinOuter lies behind the fan center.
                    float ratioToPin = MathUtils.Sgn(fpToPin.DotProduct(fpToPinOuter)) * fpToPinOuter.Length / fpToPin.Length;
                    if (RGrip.Options == Grip2DOption.PinNoteGrip)
                    {
                        // The note stays at or beyond the pin. For example, with length 10, a
                        // pinOuter 6 away gives a ratio of 0.6, which becomes 1.
                        _noteRatio = ratioToPin >= 1 ? ratioToPin : 1;
                    }
                    if (RGrip.Options == Grip2DOption.PinInnerNoteGrip)
                    {
                        // The inner text is clamped between the fan center (0) and the pin (1).
                        _innerRatio = ratioToPin < 0 ? 0 : (ratioToPin > 1 ? 1 : ratioToPin);
                    }
                }
            }

            base.ModifyPoint(RGrip, WLocation);
        }

        /// <summary>
        /// Builds the four corners of the note box centered on textPosition. Half the unscaled text
        /// size is multiplied by scale and rotated by _trot, so _trot must be current.
        /// </summary>
        private List<Point3> GetTextCorners(Point3 textPosition, float scale)
        {
            List<Point3> points = new List<Point3>(5);            

            Vector3 txtSize = TextUtils.GetTextSize(_noteText, _noteFont.GetFont(), true, 1);
            Vector3 ptsizehalf = 0.5f * scale * txtSize;

            Vector3 rq1 = ptsizehalf.Rotate2D(_trot);
            Vector3 rq2 = (new Vector3(-ptsizehalf.x, ptsizehalf.y, 0)).Rotate2D(_trot);
            Vector3 rq3 = (new Vector3(-ptsizehalf.x, -ptsizehalf.y, 0)).Rotate2D(_trot);
            Vector3 rq4 = (new Vector3(ptsizehalf.x, -ptsizehalf.y, 0)).Rotate2D(_trot);

            points.Add(textPosition + rq1);
            points.Add(textPosition + rq2);
            points.Add(textPosition + rq3);
            points.Add(textPosition + rq4);

            return points;
        }

        public List<Point3> GetTextCorners()
        {
            Vector3 fpToPin = CalculateFanCenterToPinVector();

            // Uses world coordinates, unlike the collision checks in Create, which use local ones.
            Point3 textPoint = CalculatePinNoteCenter(fpToPin.Length, false);
            float mscale = CalculateMatrixScale();

            return GetTextCorners(textPoint, mscale);
        }

        public override void RepositionPoints()
        {
            // Bakes the current transform into the stored points before the base repositions.
            _center = _pTransform.Matrix * _center;
            _fanCenter = _pTransform.Matrix * _fanCenter;
            base.RepositionPoints();
        }

        public override bool ShouldSerialize(string fieldName)
        {
            if (fieldName == FAN_CENTER || fieldName == SHOW_NOTE || fieldName == NOTE_FONT)
            {
                return false;
            }
            else
            {
                return base.ShouldSerialize(fieldName);
            }
        }

        public override ScaleAroundCenter ScaleAroundCenter
        {
            set
            {
                // A zero factor starts at 1, so repeated scalings multiply. For example, 1 × 2 ×
                // 0.5 returns to 1.
                if (_fScale == 0)
                {
                    _fScale = 1;
                }

                _fScale *= value.Scale.X;
                base.ScaleAroundCenter = value;
            }
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            //ok as it is, pin cannot be flipped
        }

        /// <summary>
        /// Applies fan-wide settings in one step. The fan center is converted to local coordinates,
        /// and a single rebuild is requested at the end.
        /// </summary>
        public void PropageteFanProps(Point3 fanCenter, bool showNote, bool showInner, FlexFont noteFont, bool alignText, VAlignEnum vAlign, float vAlignOffset)
        {
            _fanCenter = _pTransform.Matrix.Inverse() * fanCenter;
            _showNote = showNote;
            _showInner = showInner;
            _noteFont = noteFont;
            _alignText = alignText;
            _valign = vAlign;
            _valignOffset = vAlignOffset;
            
            _TryUpdate( RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// The ratios are stored exactly as given, without the clamping that the grip handling
        /// applies.
        /// </summary>
        public void PropagatePinPositions(Point3 center, float noteRatio, float innerNoteRatio)
        {
            _center = _pTransform.Matrix.Inverse() * center;
            _noteRatio = noteRatio;
            _innerRatio = innerNoteRatio;

            _TryUpdate( RenderableUpdateType.Geometry);
        }
    }
}
