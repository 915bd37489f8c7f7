/*
 * Draws a shrink marker on a wire channel. The marker is two short zigzag polylines set across the
 * line from _startPt to _endPt and centred on its midpoint. An optional text label beside them
 * shows the drawn length, the cut amount or the ratio to a real length. Points are stored in local
 * coordinates: the ShrinkPoint properties map them through _pTransform, and most setters call
 * _TryUpdate so that Create rebuilds the geometry. ControlPoints packs start, end and font size
 * after the base points so grip edits can round-trip them, while moving, rotating, scaling,
 * grouping and flipping are disabled.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using Utils = QUADATO.Harness.Core.Utils.Utils;
namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_shrink")]
    public class R2DShrinkChannel : BaseTransform2DTextRenderable
    {
        /// <summary>
        /// Factor applied to _obesity: the marker arms and the label offset reach _obesity * MARGIN
        /// / 2 from the channel axis, that is 0.6 × obesity on each side.
        /// </summary>
        protected const float MARGIN = 1.2f;
        [SerializedAttribute("start")]
        protected Point3 _startPt;
        [SerializedAttribute("end")]
        protected Point3 _endPt;
        /// <summary>
        /// Channel thickness; sets how far the marker arms reach, and when 0.9 × obesity is at most
        /// 0.0025 it also scales down the notch heights in Create.
        /// </summary>
        [SerializedAttribute("ob")]
        protected float _obesity;
        [SerializedAttribute("reallen")]
        protected float _realLength;
        [SerializedAttribute("font")]
        protected FlexFont _font;
        [SerializedAttribute("lbltype")]
        protected ShrinkLabelType _lblType;
        /// <summary>
        /// Rounding step handed to Utils.RoundLengthProperty for the Length and Cut labels; the
        /// parameterless constructor sets 1.0 while the other constructors leave it at 0.
        /// </summary>
        [SerializedAttribute("roundRatio")]
        protected double _roundWireLength;
        [SerializedAttribute("hscale")]
        protected float _harnessScale = 1f;
        [NonSerialized]
        protected Property _prop;

        public double RoundWireLength
        {
            get
            {
                return _roundWireLength;
            }
            // Unlike the other setters this one does not call _TryUpdate, so a new value shows
            // only at the next geometry rebuild.
            set
            {
                _roundWireLength = value;
            }
        }
        public float HarnessScale { get { return _harnessScale; } set { _harnessScale = value; _TryUpdate(RenderableUpdateType.Geometry); } }
        public override Point3List ControlPoints
        {
            get
            {
                // Start, end and a point whose X carries the font size follow the base points,
                // giving indices 3 to 5; the setter reads the same layout back.
                var list = base.ControlPoints;
                list.Add(_startPt);
                list.Add(_endPt);
                list.Add(new Point3(_font.Size, 0.0f, 0.0f));
                return list;
            }
            set
            {
                var points = value;
                // A list that is null or does not hold exactly six points is ignored without
                // error, leaving the current state untouched.
                if (points != null && points.Count == 6)
                {
                    base.ControlPoints = value;
                    _startPt = points[3];
                    _endPt = points[4];
                    _font.Size = points[5].X;
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }
        public Point3 ShrinkPoint1
        {
            // Exposes _startPt in world coordinates; the setter maps back through the inverse
            // matrix so the stored value stays local, and ShrinkPoint2 does the same for _endPt.
            get { return _pTransform.Matrix * _startPt; }
            set
            {
                _startPt = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        public Point3 ShrinkPoint2
        {
            get { return _pTransform.Matrix * _endPt; }
            set
            {
                _endPt = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        public float RealLength
        {
            get { return _realLength; }
            set
            {
                _realLength = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        public ShrinkLabelType LabelType
        {
            get { return _lblType; }
            set
            {
                _lblType = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        public FlexFont TextFont
        {
            get { return _font; }
            set
            {
                _font = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        public float Obesity
        {
            get { return _obesity; }
            set
            {
                _obesity = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Parameterless path: sets the content type, a length property in the configured length
        /// unit and a rounding step of 1.0.
        /// </summary>
        public R2DShrinkChannel() { _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT; _prop = new Property(QUADATO.Harness.Common.UNIT_CLASS.LENGTH, new ValueHolder(0.0, (QUADATO.Harness.Common.UNIT)Settings.GetUnits().Length)); _roundWireLength = 1.0; }

        public R2DShrinkChannel(Point3 startPt, Point3 endPt, float realLength, float obesity, ShrinkLabelType lblType, FlexFont font, bool register)
        {
            _startPt = startPt;
            _endPt = endPt;
            _obesity = obesity;
            _realLength = realLength;
            _lblType = lblType;
            _font = font;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            // _prop is still null while Register runs, since it is created on the next line.
            if (register)
                Register();
            _prop = new Property(QUADATO.Harness.Common.UNIT_CLASS.LENGTH, new ValueHolder(0.0, (QUADATO.Harness.Common.UNIT)Settings.GetUnits().Length));
        }

        public R2DShrinkChannel(Point3 startPt, Point3 endPt, float realLength, float obesity, ShrinkLabelType lblType, FlexFont font, float width, LPattern pattern, FlexColor color, bool register)
            : this(startPt, endPt, realLength, obesity, lblType, font, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        protected override void Create()
        {
            // Rotation is cleared before the base geometry is built; it is set again only for the
            // label text below.
            _trot = 0.0f;
            base.Create();
            Vector3 vector3 = new Vector3(_startPt, _endPt);
            // Gap between the two marker polylines: 0.0025 unless the channel is shorter than
            // 0.0075, then a third of its length; e.g. a 0.006 channel gives 0.002.
            float length = 0.0025f < vector3.Length / 3.0f ? 0.0025f : vector3.Length / 3f;
            // Scale for the notch heights: 1 when 0.9 × obesity exceeds 0.0025, otherwise
            // proportional; e.g. obesity 0.002 gives 0.0018 / 0.0025 = 0.72, so height1 = 0.00045
            // and height2 = 0.0009.
            float width = _obesity * 0.9f > 0.0025f ? 1f : _obesity * 0.9f / 0.0025f;
            float height1 = 0.00062500001F * width;
            float height2 = 0.00124999997F * width;
            float height3 = height2;
            // The first polyline sits half the gap before the midpoint, so the pair is centred on
            // the channel.
            Point3 relativePoint1 = Math2D.GetRelativePoint(_startPt, vector3, vector3.Length / 2f - length / 2f);
            float a = MathUtils.Sqrt(height3 * height3 + height1 * height1);
            Point3List point3List1 = new Point3List();
            // Six points from one side to the other: the outer end at +obesity·MARGIN/2 across the
            // axis, in to +height2, two kinks offset by height1 across and height3 along the axis
            // in opposite senses (a is the length of that offset), then out to -height2 and
            // -obesity·MARGIN/2.
            point3List1.Add(Math2D.GetRelativePoint(relativePoint1, -vector3.Y, vector3.X, _obesity * MARGIN / 2f));
            point3List1.Add(Math2D.GetRelativePoint(relativePoint1, -vector3.Y, vector3.X, height2));
            point3List1.Add(Math2D.GetRelativePoint(relativePoint1, (-vector3.Y * height1 - vector3.X * height3), (vector3.X * height1 - vector3.Y * height3), a));
            point3List1.Add(Math2D.GetRelativePoint(relativePoint1, (vector3.Y * height1 + vector3.X * height3), (-vector3.X * height1 + vector3.Y * height3), a));
            point3List1.Add(Math2D.GetRelativePoint(relativePoint1, vector3.Y, -vector3.X, height2));
            point3List1.Add(Math2D.GetRelativePoint(relativePoint1, vector3.Y, -vector3.X, _obesity * MARGIN / 2f));
            Point3List point3List2 = new Point3List();
            // The second polyline is the first shifted by the gap along the channel direction.
            foreach (Point3 point2 in point3List1)
                point3List2.Add(Math2D.GetRelativePoint(point2, vector3, length));
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.FLAT, LCap.FLAT);
            GraphicsLibrary.Instance.InsertPolyline(point3List1.ToArray());
            GraphicsLibrary.Instance.InsertPolyline(point3List2.ToArray());
            if (_lblType != ShrinkLabelType.None)
            {
                string str = string.Empty;
                Point3 center = Math2D.GetCenterPoint(_startPt, _endPt);
                // num is +1 when the channel runs left to right and -1 otherwise, vertical
                // included; it flips both the label side and the text angle so the text runs
                // rightward.
                int num = _endPt.X > _startPt.X ? 1 : -1;
                // The label is pushed past the marker arm by one font height: Size × 0.0254 / 72
                // converts points to metres, so 10 pt adds about 0.0035.
                Point3 pt = Math2D.GetRelativePoint(center, (-num * vector3.Y), num * vector3.X, _obesity * MARGIN / 2f + _font.Size * 0.0254000005f / 72f);
                double length2 = Math3D.Distance(_startPt, _endPt);
                switch (_lblType)
                {
                    case ShrinkLabelType.Length:
                        // Length shows the drawn start-to-end distance, rounded by
                        // _roundWireLength.
                        Property property = Utils.RoundLengthProperty((_endPt - _startPt).ToVector3().Length, _roundWireLength);
                        str = string.Format("- {0} -", property.ValueString());
                        break;
                    case ShrinkLabelType.Cut:
                        // Cut shows how much the real length exceeds the drawn distance; it goes
                        // negative when the drawing is longer.
                        Property property2 = Utils.RoundLengthProperty((float)(_realLength - length2), _roundWireLength);
                        str = string.Format("/ {0} /", property2.ValueString());
                        break;
                    case ShrinkLabelType.Ratio:
                        // Ratio shows the drawn length over _realLength as a whole percent, e.g.
                        // 0.08 over 0.1 gives "80 %".
                        str = MathUtils.Round((_endPt - _startPt).ToVector3().Length / _realLength * 100f, 0).ToString() + " %";
                        break;
                }
                _trot = Math2D.GetAngleFromXAxis(Point3.Zero, (Point3)((float)num * vector3));
                TransformText(str, pt, _font, true);
            }
        }

        protected override void SetDisabledActions()
        {
            // All transforming and grouping actions are blocked, so the marker changes only
            // through its control points and properties.
            _disabledActions = RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Group | RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;
        }

        /// <summary>
        /// Flipping leaves the points as they are, in line with the disabled flip actions.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
