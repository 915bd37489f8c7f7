/*
 * Provides control-point renderables that can switch into a labelled view. R2DBaseLabel keeps two
 * sets of appearance state: plain color and size, and label color, size, font and text. The Size
 * and Color properties read and write whichever set _labelView selects. The text has its own
 * anchor _tCenter, kept in local coordinates, moved along with the center and exposed as an extra
 * control point and, when text is present, as a draggable grip. R2DLabel and R2DFlatLabel differ
 * only in the label-view symbol, a cross with a round or with a square outline, and otherwise fall
 * back to the base point graphics.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using System;
namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    public abstract class R2DBaseLabel : R2DControlPoint
    {
        [SerializedAttribute("col")]
        protected FlexColor _color;
        [SerializedAttribute("lblview")]
        protected bool _labelView;
        [SerializedAttribute("lsize")]
        protected float _labelSize;
        [SerializedAttribute("lcol")]
        protected FlexColor _labelColor;
        [SerializedAttribute("ltext")]
        protected string _labelText;
        [SerializedAttribute("lfont")]
        protected FlexFont _labelFont;
        [SerializedAttribute("lcentr")]
        protected Point3 _tCenter;
        [SerializedAttribute("langle")]
        protected float _angle;
        [SerializedAttribute("lwidth")]
        protected float _labelWidth;
        /// <summary>
        /// _leftWidth and _rightWidth start as halves of _labelWidth and can only shrink through
        /// TrimLabelWidth.
        /// </summary>
        [SerializedAttribute("llwidth")]
        protected float _leftWidth;
        [SerializedAttribute("lrwidth")]
        protected float _rightWidth;
        [SerializedAttribute("lobesity")]
        protected float _obesity;

        public override Point3 Center
        {
            get
            {
                return base.Center;
            }
            set
            {
                // Shifts the text anchor by the same amount as the center, keeping their offset;
                // it uses _center as it stands before the base setter runs.
                _tCenter = _pTransform.Matrix.Inverse() * value + _tCenter - _center;
                base.Center = value;
            }
        }
        public override Point3List ControlPoints
        {
            get
            {
                // Base points come first, so the center and text anchor sit at indices 3 and 4,
                // which the setter reads back.
                var list = base.ControlPoints;
                list.Add(_center);
                list.Add(_tCenter);
                return list;
            }
            set
            {
                // Lists that are null or not exactly five points long are ignored.
                if (value != null && value.Count == 5)
                {
                    base.ControlPoints = value;
                    _center = value[3];
                    _tCenter = value[4];
                    _TryUpdate(Renderables.Common.RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        public bool LabelView
        {
            get { return _labelView; }
            set
            {
                _labelView = value;
                _TryUpdate(Renderables.Common.RenderableUpdateType.Geometry);
            }
        }
        public override float Size
        {
            get
            {
                // In label view the size is the label symbol size; otherwise it is the plain point
                // size.
                return _labelView ? _labelSize : _size;
            }
            set
            {
                if (_labelView)
                {
                    _labelSize = value;
                    _TryUpdate(Renderables.Common.RenderableUpdateType.Geometry);
                }
                else
                    base.Size = value;
            }
        }
        public Point3 TextCenter
        {
            get { return _pTransform.Matrix * _tCenter; }
            set
            {
                _tCenter = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(Renderables.Common.RenderableUpdateType.Geometry);
            }
        }
        public string LabelText
        {
            get
            {
                return _labelText;
            }
        }
        public FlexFont LabelFont
        {
            get { return _labelFont; }
            set
            {
                _labelFont = value;
                _TryUpdate(Renderables.Common.RenderableUpdateType.Geometry);
            }
        }
        public override FlexColor Color
        {

            get
            {
                return _labelView ? _labelColor : _color;
            }

            set
            {
                // The base color is always updated, and the value is also kept in the field for
                // the current view, so each view keeps its own color across switches.
                base.Color = value;
                if (_labelView)
                    _labelColor = value;
                else
                    _color = value;
            }

        }

        public bool ShowLabelText
        {
            // False when _labelText is blank by IsNullOrWhiteSpace; this gates both the text grip
            // and the drawn text.
            get { return !_labelText.IsNullOrWhiteSpace(); }
        }
        public R2DBaseLabel() : base() { _ContentType |= GRAPH_TYPE.TEXT; }

        public R2DBaseLabel(Point3 center, float size, bool labelView, float labelSize, Point3 textCenter, string labelText, FlexFont labelFont, FlexColor labelColor, float labelWidth, float angle, float obesity, bool register)
            : base(center, size, register) { Init(labelView, labelSize, textCenter, labelText, labelFont, labelColor, labelWidth, angle, obesity); }

        private void Init(bool labelView, float labelSize, Point3 textCenter, string labelText, FlexFont labelFont, FlexColor labelColor, float labelWidth, float angle, float obesity)
        {
            _ContentType |= GRAPH_TYPE.TEXT;
            // Captures the base color at construction as the plain-view color.
            _color = _Color;
            _labelView = labelView;
            _labelSize = labelSize;
            _tCenter = textCenter;
            _labelText = labelText;
            _labelFont = labelFont;
            _labelColor = labelColor;
            _labelWidth = labelWidth;
            // The width splits evenly, e.g. 10 gives 5 on each side.
            _leftWidth = _rightWidth = (labelWidth / 2.0f);
            _angle = angle;
            _obesity = obesity;

        }



        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // The text grip is added only in label view, without special grips and with text to
            // show; it is placed at the text anchor's offset from the center.
            if (_labelView && !_specialGrips)
            {
                if (ShowLabelText)
                    _GripPoints.Add(_tCenter - _center, Grip2DOption.MODIFY_XY);
                UpdateGripPoints();
            }
        }

        public override void RepositionPoints()
        {
            // Applies the current transform to both stored anchors and lets RecomputeText adjust
            // the font before the base repositioning runs.
            _center = _pTransform.Matrix * _center;
            _tCenter = _pTransform.Matrix * _tCenter;
            RecomputeText(ref _labelFont);
            base.RepositionPoints();
        }

        public override void ModifyPoint(QUADATO.Harness.Graphics.Renderables.Lib2D.R2DGripPoint RGrip, Point3 WLocation)
        {
            // A MODIFY_XY grip moves the text anchor straight to the given location; every grip
            // then goes through the base handling.
            if (RGrip.Options == Grip2DOption.MODIFY_XY)
                _tCenter = WLocation;
            base.ModifyPoint(RGrip, WLocation);
        }
        public void TrimLabelWidth(float leftWidth, float rightWidth)
        {
            // Each side only narrows: it becomes the smaller of its current width and the given
            // one, e.g. a left width of 5 trimmed with 3 becomes 3, while trimming with 7 leaves
            // 5.
            _leftWidth = _leftWidth > leftWidth ? leftWidth : _leftWidth;
            _rightWidth = _rightWidth > rightWidth ? rightWidth : _rightWidth;
        }

    }

    [Serializable]
    [SerializedClass("r2_dlabel")]
    public class R2DLabel : QUADATO.Harness.Graphics.Renderables.Nailboard.R2DBaseLabel
    {
        public R2DLabel() : base() { _ContentType |= GRAPH_TYPE.TEXT; }
        public R2DLabel(Point3 center, float size, bool labelView, float labelSize, Point3 textCenter, string labelText, FlexFont labelFont, FlexColor labelColor, float labelWidth, float angle, float obesity, bool register)
            : base(center, size, labelView, labelSize, textCenter, labelText, labelFont, labelColor, labelWidth, angle, obesity, register) { }
        protected override void CreateGraphics()
        {
            if (_labelView)
            {
                // The label color is pushed into _Color before drawing; the symbol is a cross with
                // arms 0.4 × _labelSize each way and an elliptical arc with both radii _labelSize.
                _Color = _labelColor;
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_labelSize * 0.4f, 0, 0), _center + new Vector3(_labelSize * 0.4f, 0f, 0f));
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_labelSize * 0.4f, 0), _center + new Vector3(0f, _labelSize * 0.4f, 0f));
                GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_labelSize, 0f, 0f), _center + new Vector3(0f, _labelSize, 0f), 0f, 1f);
                // Text rotation comes from the stored angle.
                _trot = _angle;
                if (ShowLabelText)
                    TransformText(_labelText, _tCenter, _labelFont, true);
            }
            else
            {
                // Plain view restores the plain color before the base point graphics.
                _Color = _color;
                base.CreateGraphics();
            }
        }
    }
    [Serializable]
    [SerializedClass("r2_fdlabel")]
    public class R2DFlatLabel : QUADATO.Harness.Graphics.Renderables.Nailboard.R2DBaseLabel
    {
        public R2DFlatLabel() : base() { _ContentType |= GRAPH_TYPE.TEXT; }
        public R2DFlatLabel(Point3 center, float size, bool labelView, float labelSize, Point3 textCenter, string labelText, FlexFont labelFont, FlexColor labelColor, float labelWidth, float angle, float obesity, bool register)
            : base(center, size, labelView, labelSize, textCenter, labelText, labelFont, labelColor, labelWidth, angle, obesity, register)
        { }
        protected override void CreateGraphics()
        {
            if (_labelView)
            {
                // The flat variant draws the same cross inside a square of half-side _labelSize;
                // the fifth point repeats the first to close the outline.
                _Color = _labelColor;
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_labelSize * 0.4f, 0, 0), _center + new Vector3(_labelSize * 0.4f, 0f, 0f));
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_labelSize * 0.4f, 0), _center + new Vector3(0f, _labelSize * 0.4f, 0f));
                var size = _labelSize;
                var pts = new Point3[]{
                    _center + new Vector3(size,size, 0),
                    _center + new Vector3(size, -size, 0),
                    _center + new Vector3(-size, -size, 0),
                    _center + new Vector3(-size, size, 0),
                     _center + new Vector3(size,size, 0)
                };
                GraphicsLibrary.Instance.InsertPolyline(pts);
                // No rotation is set here, so the text uses whatever _trot already holds.
                if (ShowLabelText)
                    TransformText(_labelText, _tCenter, _labelFont, true);
            }
            else
            {
                // Same plain-view fallback as R2DLabel.
                _Color = _color;
                base.CreateGraphics();

            }
        }
    }

}
