/*
 * Draws a 2D text label that shows either a given string or a length measured between two points.
 * The anchor position and rotation are stored in the renderable's local frame, and the public
 * getters and setters convert through _pTransform.Matrix. Most setters store a value and then call
 * _TryUpdate(RenderableUpdateType.Geometry), which leads to Create. Create builds the shown string
 * with CreateTextToShow and lays it out with TransformText. ComputeOriginalText measures Point1 to
 * Point2 through _LengthProp and writes the formatted length into _originalText, and also into
 * _text unless IsCustomText is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D.Support;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_txt")]
    [UvcClassAttribute("r2_txt")]
    public class R2DText : BaseTransform2DTextRenderable
    {
        /// <summary>
        /// UVC id attached to TextUI.
        /// </summary>
        public const string TextUvcID = "uvcText";

        /// <summary>
        /// Wrapped around the text by CreateTextToShow, but only when _tbrackets is
        /// TextBrackets.RealLength.
        /// </summary>
        [Serialized("textPrefix")] protected string _textPrefix = "[";

        [Serialized("textSuffix")] protected string _textSuffix = "]";

        /// <summary>
        /// Ends of the measured segment; constructors that take a literal string set both to
        /// Point3.Invalid, so the parameterless ComputeOriginalText returns an empty string for
        /// such labels.
        /// </summary>
        [Serialized("pt1")] protected Point3 _Point1;

        [Serialized("pt2")] protected Point3 _Point2;

        /// <summary>
        /// Holds the length value and its string formatting for ComputeOriginalText; it is not
        /// serialized, and each constructor creates it with value 0 in the current length unit.
        /// </summary>
        [field: NonSerialized] protected Property _LengthProp;

        /// <summary>
        /// Text anchor in local coordinates; the world position is _pTransform.Matrix * _tposition.
        /// </summary>
        [Serialized("pos")] protected Point3 _tposition;

        [Serialized("text")] protected string _text;

        /// <summary>
        /// Latest measured or given text, which is shown whenever IsCustomText is false.
        /// </summary>
        [Serialized("originalText")] protected string _originalText;

        [Serialized("font")] protected FlexFont _tfont;

        [Serialized("talign")] protected FlexLocation _tLocation;

        [Serialized("bJust")] protected FlexAlignment _alignmentUI;

        [Serialized("spac")] protected FlexSpacing _lineSpacingUI;

        /// <summary>
        /// Chooses in CreateTextToShow whether prefix and suffix are added.
        /// </summary>
        [Serialized("tbrckt")] protected TextBrackets _tbrackets;

        // Value Holders and units
        [Serialized("posu")] protected BaseTransform2DVHSyncRenderable.Unit2List _TextPosition_U;

        /// <summary>
        /// Unit used to present _trot through TextRotation_VH.
        /// </summary>
        [Serialized("trotu")] protected UNIT _TextRot_U;

        /// <summary>
        /// When true, ComputeOriginalText leaves _text alone, so text the user typed survives a new
        /// measurement.
        /// </summary>
        [Serialized("iscustomtext")] protected bool _isCustomText;

        /// <summary>
        /// Chooses ValuesStringProperty (value with unit) or ValueHolder.StrVal as the length
        /// label.
        /// </summary>
        [Serialized("showunits")] protected bool _ShowUnits;

        /// <summary>
        /// World-space anchor as value holders; the setter goes through ModifyPointUI with the
        /// STARTING grip, which is the option GripPointType returns by default.
        /// </summary>
        public ValueHolderList TextPosition_VH
        {
            get
            {
                return ToValueHolderList(_pTransform.Matrix * _tposition, _TextPosition_U);
            }
            set
            {
                ModifyPointUI(Grip2DOption.STARTING, FromValueHolderList(value, _TextPosition_U));
            }
        }

        [EditableAttribute(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.MultiTextEditor",
            Name = "pgnText", Description = "pgdText", Category = "pgcGeneral")]
        [UvcProperty(TextUvcID)]
        public string TextUI
        {
            get
            {
                return _text;
            }
            set
            {
                // Goes through Text so that a geometry update is requested.
                Text = value;
            }
        }

        [EditableAttribute(Name = "pgnLocation", Description = "pgdLocation", Category = "pgcAppearance")]
        public FlexLocation LocationUI
        {
            get
            {
                return _tLocation;
            }
            set
            {
                TextLocation = value;
            }
        }

        [ForceRefresh]
        [EditableAttribute(Name = "pgnAlignment", Description = "pgdAlignment", Category = "pgcAppearance")]
        public FlexAlignment AlignmentUI
        {
            get
            {
                return _alignmentUI;
            }
            set
            {
                _alignmentUI = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [EditableAttribute(Name = "pgnTextSpacing", Description = "pgdTextSpacing", Category = "pgcAppearance")]
        [ForceRefresh]
        public FlexSpacing LineSpacingUI
        {
            get
            {
                return _lineSpacingUI;
            }
            set
            {
                _lineSpacingUI = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [EditableAttribute(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.FontEditor",
            Name = "pgnFont", Description = "pgdFont", Category = "pgcAppearance")]
        public FlexFont FontUI
        {
            get
            {
                return _tfont;
            }
            set
            {
                TextFont = value;
            }
        }

        [EditableAttribute(Name = "pgnRotationText2", Description = "pgdRotationText2", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.ANGLE)]
        public ValueHolder TextRotation_VH
        {
            get
            {
                return ToValueHolder(_trot, _TextRot_U);
            }
            set
            {
                TextRotation = FromValueHolder(value, ref _TextRot_U);
            }
        }

        public override ValueHolder Width_VH
        {
            get
            {
                return base.Width_VH;
            }
            set
            {
                base.Width_VH = value;
            }
        }

        public override LPattern Pattern
        {
            get
            {
                return base.Pattern;
            }
            set
            {
                base.Pattern = value;
            }
        }

        /// <summary>
        /// Grip option that ModifyPoint treats as the text anchor grip; subclasses can override it
        /// to use another grip.
        /// </summary>
        public virtual Grip2DOption GripPointType
        {
            get
            {
                return Grip2DOption.STARTING;
            }
        }

        public bool ShowUnits
        {
            get
            {
                return _ShowUnits;
            }
            set
            {
                _ShowUnits = value;
                // The label is recomputed because its format depends on _ShowUnits, so the flag
                // must be assigned first.
                _originalText = ComputeOriginalText(Point1, Point2);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public override Point3List ControlPoints
        {
            get
            {
                // Adds two entries to the base list: the anchor, and a packed point whose X is the
                // font size and whose Y is the rotation.
                Point3List pnts = base.ControlPoints;
                pnts.Add(_tposition);
                pnts.Add(new Point3(_tfont.Size, _trot, 0f));
                return pnts;
            }
            set
            {
                Point3List pnts = value;
                // Only a list of exactly five points is accepted, with index 3 as the anchor and
                // index 4 as the packed size and rotation; any other count or null is ignored
                // silently.
                if (pnts != null && pnts.Count == 5)
                {
                    base.ControlPoints = value;
                    _tposition = pnts[3];
                    _tfont.Size = pnts[4].X;
                    _trot = pnts[4].Y;
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        public Point3 TextPosition
        {
            get
            {
                return _pTransform.Matrix * _tposition;
            }
            set
            {
                // The inverse keeps the stored value local; for example, if the matrix only
                // translates by (10,0), a world value of (15,2) is stored as (5,2).
                _tposition = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public string OriginalText
        {
            get
            {
                return _originalText;
            }
            set
            {
                _originalText = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public FlexFont TextFont
        {
            get
            {
                return _tfont;
            }
            set
            {
                _tfont = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public FlexLocation TextLocation
        {
            get
            {
                return _tLocation;
            }
            set
            {
                _tLocation = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Write-only; the value is read only inside CreateTextToShow.
        /// </summary>
        public TextBrackets Brackets
        {
            set
            {
                _tbrackets = value;
            }
        }

        public override Box BoundingBoxLocal
        {
            get
            {
                // Builds an unrotated box from the measured text size, then shifts it by the
                // anchor offset that TextLocation gives, so the box is placed relative to the
                // anchor point.
                Vector3 size = GraphicsLibrary.Instance.GetTextSize(this, Text);

                Point3 textPos = TextLocation.GetTextPosition(Point3.Zero, size.ToPoint3(), false);

                Box bbox = new Box(Point3.Zero, (Point3)size);
                bbox.Translate(-1 * textPos);

                return bbox;
            }
        }

        public override Box BoundingBox
        {
            get
            {
                Box bboxLocal = BoundingBoxLocal;

                Matrix4 netTransform = this.GetNetTransform(true);

                // The local box corners are rotated in 2D by TextRotation, then mapped by the net
                // transform, and then accumulated into a box that starts as Box.Invalid.
                Point2List points = bboxLocal.ToPointList().ToPoint2List();

                Matrix3 rotMat = Matrix3.FromRotation(TextRotation);

                List<Point2> transform = points.Select(pnt => rotMat * pnt).ToList();

                Box bbox = Box.Invalid;

                foreach (Point2 pnt2d in transform)
                {
                    bbox.Add((netTransform * pnt2d.ToPoint3()));
                }

                return bbox;
            }
        }

        public bool IsCustomText
        {
            get
            {
                return _isCustomText;
            }
            set
            {
                _isCustomText = value;

                // Turning custom text off resets _text to the computed text; turning it on keeps
                // the current text and falls back to OriginalText only when none is set.
                if (!_isCustomText)
                {
                    _text = OriginalText;
                }
                else if (_text == null)
                {
                    _text = OriginalText;
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public string TextPrefix
        {
            get
            {
                return _textPrefix;
            }
            set
            {
                _textPrefix = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public string TextSuffix
        {
            get
            {
                return _textSuffix;
            }
            set
            {
                _textSuffix = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 Point1
        {
            get
            {
                return _Point1;
            }
            set
            {
                _Point1 = value;
            }
        }

        public Point3 Point2
        {
            get
            {
                return _Point2;
            }
            set
            {
                _Point2 = value;
            }
        }

        /// <summary>
        /// Leaves position, font, location, units and text at their defaults; only the spacing,
        /// alignment, brackets and content type are set.
        /// </summary>
        public R2DText()
        {
            Point1 = Point3.Invalid;
            Point2 = Point3.Invalid;

            _LengthProp = new Property(
                UNIT_CLASS.LONG,
                new ValueHolder(0, Settings.GetUnits().Length));

            _lineSpacingUI = FlexSpacing.Default;
            _alignmentUI = FlexAlignment.Default;
            _tbrackets = TextBrackets.None;

            _ContentType = GRAPH_TYPE.TEXT;
        }

        public R2DText(Point3 position, float rotation, string text, TextBrackets brackets,
                       FlexFont font, FlexLocation location, bool register)
        {
            Point1 = Point3.Invalid;
            Point2 = Point3.Invalid;

            _LengthProp = new Property(
                UNIT_CLASS.LONG,
                new ValueHolder(0, Settings.GetUnits().Length));

            // A literal label starts with _text and _originalText equal, so switching IsCustomText
            // off later shows the same string.
            _tposition = position;
            _text = text;
            _originalText = text;
            _tbrackets = brackets;
            _tfont = font;
            _tLocation = location;
            _lineSpacingUI = FlexSpacing.Default;
            _alignmentUI = FlexAlignment.Default;
            _trot = rotation;
            _TextPosition_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _TextRot_U = (UNIT)Settings.GetUnits().Angle;

            _ContentType = GRAPH_TYPE.TEXT;

            // Registration comes last, after every field it might read has been set.
            if (register)
            {
                Register();
            }
        }

        public R2DText(Point3 position, float rotation, Point3 point1, Point3 point2,
                       TextBrackets brackets, FlexFont font, FlexLocation location, bool register,
                       bool showUnits)
        {
            // Length label: _ShowUnits is set before ComputeOriginalText because it selects the
            // label format, and _isCustomText is still false here, so _text receives the computed
            // length too.
            _tposition = position;
            Point1 = point1;
            Point2 = point2;

            _LengthProp = new Property(
                UNIT_CLASS.LONG,
                new ValueHolder(0, Settings.GetUnits().Length));

            _ShowUnits = showUnits;
            // _originalText is still null when it is passed to _LengthProp.Parse inside
            // ComputeOriginalText.
            _originalText = ComputeOriginalText(point1, point2);
            _tbrackets = brackets;
            _tfont = font;
            _tLocation = location;
            _lineSpacingUI = FlexSpacing.Default;
            _alignmentUI = FlexAlignment.Default;
            _trot = rotation;
            _TextPosition_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _TextRot_U = (UNIT)Settings.GetUnits().Angle;

            _ContentType = GRAPH_TYPE.TEXT;

            if (register)
            {
                Register();
            }
        }

        /// <summary>
        /// Same as the literal-text constructor, then overrides the colour.
        /// </summary>
        public R2DText(Point3 position, float rotation, string text, TextBrackets brackets,
                       FlexFont font, FlexLocation location, FlexColor color, bool register)
            :
            this(position, rotation, text, brackets, font, location, register)
        {
            _Color = color;
        }

        /// <summary>
        /// Chains through the colour overload and then replaces the default line spacing.
        /// </summary>
        public R2DText(Point3 position, float rotation, string text, TextBrackets brackets,
                       FlexFont font, FlexSpacing spacing, FlexLocation location, FlexColor color, bool register)
            :
            this(position, rotation, text, brackets, font, location, color, register)
        {
            _lineSpacingUI = spacing;
        }

        public R2DText(Point3 position, float rotation, Point3 point1, Point3 point2, TextBrackets brackets,
                       FlexFont font, FlexLocation location, FlexColor color, bool register, bool showUnits)
            :
            this(position, rotation, point1, point2, brackets, font, location, register, showUnits)
        {
            _Color = color;
        }

        /// <summary>
        /// With RealLength, prefix "[" and suffix "]", and a non-custom computed text of "12.5",
        /// the result is "[12.5]"; every other bracket mode returns _text unchanged.
        /// </summary>
        public virtual string CreateTextToShow()
        {
            string textToShow = string.Empty;
            switch (_tbrackets)
            {
                case TextBrackets.RealLength:
                    textToShow = string.Format("{0}{1}{2}",
                        _textPrefix,
                        IsCustomText ? _text : _originalText,
                        _textSuffix);
                    break;
                default:
                    textToShow = _text;
                    break;
            }

            return textToShow;
        }

        protected override void Create()
        {
            // The base geometry is built first, then the text is laid out at the local anchor, and
            // the construction frame is placed at that anchor.
            base.Create();

            string textToShow = CreateTextToShow();

            TransformText(textToShow, _tposition, _tfont, _lineSpacingUI,
                _tLocation.HLocation, _tLocation.VLocation, _alignmentUI.Alignment, true);

            Construction.Init(Matrix4.FromTranslation(_tposition));
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();

            // Adds the anchor grip at the origin with the STARTING option; UpdateGripPoints then
            // refreshes the grip positions.
            _GripPoints.Add(Point3.Zero, Grip2DOption.STARTING);

            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Bakes the current transform into the anchor, and RecomputeText updates the font,
            // before the base call runs.
            _tposition = _pTransform.Matrix * _tposition;
            RecomputeText(ref _tfont);

            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Only the grip that matches GripPointType moves the anchor; WLocation is stored
            // directly, and every grip is still passed on to the base.
            if (RGrip.Options == GripPointType)
            {
                _tposition = WLocation;
            }

            base.ModifyPoint(RGrip, WLocation);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] points = { _tposition };
            // The flip centre is mapped into the local frame because _tposition is local.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);

            _tposition = points[0];
            // A vertical flip mirrors left and right placement, and any other flip mirrors above
            // and below; a centred placement is left as it is.
            if (flip == FlipMethod.VERTICAL)
            {
                switch (_tLocation.HLocation)
                {
                    case TxtHLocation.Left:
                        _tLocation.HLocation = TxtHLocation.Right;
                        break;
                    case TxtHLocation.Right:
                        _tLocation.HLocation = TxtHLocation.Left;
                        break;
                }
            }
            else
            {
                switch (_tLocation.VLocation)
                {
                    case TxtVLocation.Above:
                        _tLocation.VLocation = TxtVLocation.Below;
                        break;
                    case TxtVLocation.Below:
                        _tLocation.VLocation = TxtVLocation.Above;
                        break;
                }
            }

            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// When AngleUtils.Quadrant reports 2 or 3, the angle is turned by π and wrapped with
        /// AngleWrapTo2Pi; angles in other quadrants are returned as given.
        /// </summary>
        public float AdjustText(float angle)
        {
            int q = AngleUtils.Quadrant(angle);

            if (q == 2 || q == 3)
            {
                return AngleUtils.AngleWrapTo2Pi(angle - (float)Math.PI);
            }

            return angle;
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // Data saved without originalText falls back to the stored text.
            if (string.IsNullOrEmpty(_originalText))
            {
                _originalText = _text;
            }
        }

        /// <summary>
        /// The parameters hide the Point1 and Point2 properties. The existing _originalText is
        /// parsed into _LengthProp first, so with an invalid point the earlier value is only
        /// reformatted. With valid points the value becomes their distance; for example, (0,0,0) to
        /// (3,4,0) gives 5. The result is written to _originalText and, unless custom text is set,
        /// to _text.
        /// </summary>
        public virtual string ComputeOriginalText(Point3 Point1, Point3 Point2)
        {
            string newLength = string.Empty;
            _LengthProp.Parse(_originalText, out newLength);
            if (Point1.IsValid() && Point2.IsValid())
            {
                _LengthProp.ValueHolder.NumVal = (Point2 - Point1).ToVector3().Length;
                _LengthProp.SetUpStrVal();
            }

            string valueToSet = _ShowUnits ? _LengthProp.ValuesStringProperty : _LengthProp.ValueHolder.StrVal;
            _originalText = valueToSet;

            if (!IsCustomText)
            {
                _text = valueToSet;
            }

            return valueToSet;
        }

        /// <summary>
        /// Returns an empty string and changes no field when either stored point is invalid.
        /// </summary>
        public virtual string ComputeOriginalText()
        {
            if (_Point1.IsValid() && _Point2.IsValid())
            {
                return ComputeOriginalText(_Point1, _Point2);
            }

            return string.Empty;
        }
    }
}
