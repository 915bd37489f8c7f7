/*
 * Draws a frame around an annotation text held by a child R2DText. Text, font, color, spacing,
 * frame type and frame visibility all come from the parent R2DAnnotation, with fixed defaults when
 * the parent is not one. Create sets the font and line style, pushes the current settings into the
 * child text, and measures the text through the parent. It then calls CreateFrame, which draws the
 * chosen shape rotated by _trot around the text position and records the frame box. CreateFrame
 * also returns the point where the line from the text position toward MPosition meets the frame,
 * and Create stores that point as the lead-line position.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [Serialized.SerializedClass("r2_annoFrame")]
    public class R2DAnnotationFrame : BaseTransform2DTextRenderable
    {
        /// <summary>
        /// Rectangle corners sit at half the text extent plus these fractions of it. For text 10
        /// wide and 2 high, x reaches ±(5 + 0.5) = ±5.5 and y reaches ±(1 + 0.3) = ±1.3, before
        /// rotation.
        /// </summary>
        protected const float MARGIN_X = 0.05f;
        protected const float MARGIN_Y = 0.15f;
        protected const float MARGIN_R = 0.1f;
        /// <summary>
        /// In the PolyLine frame, each corner stroke is this fraction of the shorter padded side.
        /// For text 10×2 that is min(10.5, 2.3) × 0.25 = 0.575.
        /// </summary>
        protected const float CORNER_RATIO = 0.25f;

        [Serialized("tPos")]
        private Point3 _tPosition;

        /// <summary>
        /// Starts Invalid, so BoundingBox falls back to other sources until CreateFrame has filled
        /// it in.
        /// </summary>
        [Serialized("frBox")]
        private Box _frameBBox = Box.Invalid;

        /// <summary>
        /// Set only by Create, from the point CreateFrame returns.
        /// </summary>
        [Serialized("llPos")]
        private Point3 _leadLinePosition;

        /// <summary>
        /// Far end of the direction used to choose where the lead line meets the frame, measured
        /// from the text position.
        /// </summary>
        [Serialized("mPos")]
        private Point3 _mPosition;

        /// <summary>
        /// Not serialized. Create fills it from the parent's measured text size, but skips that
        /// step when the library type is Dxf, so the size from an earlier Create is reused.
        /// </summary>
        private Vector3 _tSize;

        public Point3 LeadLinePosition
        {
            get
            {
                return _leadLinePosition;
            }
        }

        public Point3 TextPosition
        {
            get
            {
                return _tPosition;
            }
            set
            {
                _tPosition = value;
            }
        }

        public override Box BoundingBox
        {
            get
            {
                // Uses the frame box once Create has run. Otherwise it takes the base box, and if
                // that is invalid too, a box spanning the library's measured text size from the
                // text position.
                if (_frameBBox.IsValid())
                    return _frameBBox;
                Box boundingBox = base.BoundingBox;
                if (!boundingBox.IsValid())
                    boundingBox = new Box(_tPosition, _tPosition + GraphicsLibrary.Instance.GetTextSize((IRenderable)this, Text, LineSpacing.Spacing, TextFont.GetFont()));
                return boundingBox;
            }
        }

        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                // Visibility is also passed to the first R2DText child; without one, only this
                // object changes.
                if (!(Children.FirstOrDefault(txt => txt is R2DText) is R2DText r2DtText))
                    return;
                r2DtText.Visible = value;
            }
        }

        public FlexFont TextFont
        {
            get
            {
                // When the parent is not an R2DAnnotation, these settings fall back to the default
                // font, an invalid color, a visible frame, the Ellipse frame type and default
                // spacing.
                return (Parent as R2DAnnotation)?.TextFont ?? FlexFont.Default;
            }
        }

        public FlexColor TextColor
        {
            get
            {
                return (Parent as R2DAnnotation)?.TextColor ?? FlexColor.Invalid;
            }
        }

        public bool FrameVisible
        {
            get
            {
                return (Parent as R2DAnnotation)?.FrameSettings.FrameVisible ?? true;
            }
        }

        public AnnotationFrameType FrameType
        {
            get
            {
                return (Parent as R2DAnnotation)?.FrameSettings.FrameType ?? AnnotationFrameType.Ellipse;
            }
        }

        public FlexSpacing LineSpacing
        {
            get
            {
                return (Parent as R2DAnnotation)?.LineSpacingUI ?? FlexSpacing.Default;
            }
        }

        /// <summary>
        /// Hides the base property. Unlike the base setter, this one does not request a geometry
        /// update, so the new angle only shows after the next Create.
        /// </summary>
        public float TextRotation
        {
            get
            {
                return _trot;
            }
            set
            {
                _trot = value;
            }
        }

        public string Text
        {
            get
            {
                string str = (Parent as R2DAnnotation)?.Text;
                // A null or empty parent text, or a parent that is not an R2DAnnotation, yields a
                // single space, so measuring and drawing always get a non-empty string.
                return !string.IsNullOrEmpty(str) ? str : " ";
            }
        }

        public Point3 MPosition
        {
            get
            {
                return _mPosition;
            }
            set
            {
                _mPosition = value;
            }
        }

        public R2DAnnotationFrame()
        {
            InitRemovedFields();
        }

        public R2DAnnotationFrame(long refKey)
            : base(refKey)
        {
            InitRemovedFields();
        }

        /// <summary>
        /// The text string is not stored on the frame. It goes only into the child R2DText, which
        /// is drawn in black, hidden from the tree and passes its selection on to this frame.
        /// </summary>
        public R2DAnnotationFrame(Point3 textPosition, float rotation, string text, FlexFont font, AnnotationFrameType frameType, bool frameVisible, FlexSpacing spacing, float width, LPattern pattern, Point3 mPosition)
        {
            _tPosition = textPosition;
            _trot = rotation;
            _Width = width;
            _Pattern = pattern;
            MPosition = mPosition;
            TreeNodeVisible = false;
            R2DText r2DText = new R2DText(textPosition, _trot, text, TextBrackets.None, font, spacing, FlexLocation.Default, FlexColor.Black, false);
            r2DText.TransferSelection = true;
            r2DText.TreeNodeVisible = false;
            Add(r2DText);
        }

        /// <summary>
        /// Registers these keys as removed fields; the settings they named are read from the parent
        /// R2DAnnotation instead of being stored here.
        /// </summary>
        private void InitRemovedFields()
        {
            this.AddRemovedField("text", typeof(string), null, null);
            this.AddRemovedField("fVisi", typeof(bool), null, null);
            this.AddRemovedField("tFont", typeof(FlexFont), null, null);
            this.AddRemovedField("lSpac", typeof(FlexSpacing), null, null);
            this.AddRemovedField("fType", typeof(AnnotationFrameType), null, null);
            this.AddRemovedField("tSize", typeof(Vector3), null, null);
        }

        /// <summary>
        /// The order matters: the child text must hold the current settings before the size is
        /// measured, and CreateFrame needs both _tSize and _tPosition.
        /// </summary>
        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetFont(TextFont, LineSpacing, true, true);
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Round, LCap.Round);
            ChangeAnnotationText(Text, _tPosition);
            if (GraphicsLibrary.Instance.LibraryType != LibraryType.Dxf)
                _tSize = (Parent as R2DAnnotation)?.GetTextSize((IRenderable)this) ?? Vector3.Invalid;
            _leadLinePosition = CreateFrame(_tSize, _tPosition);
        }

        /// <summary>
        /// The flip center is moved into local space by the inverse local matrix, because the text
        /// position and MPosition are local points. Both are flipped together so the lead-line
        /// direction stays consistent.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] points = new Point3[2]
            {
        _tPosition,
        MPosition
            };
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);
            _tPosition = points[0];
            MPosition = points[1];
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// Copies text, rotation, font, spacing, position and color into the first R2DText child.
        /// It does nothing when no such child exists.
        /// </summary>
        private void ChangeAnnotationText(string text, Point3 position)
        {
            if (!(Children.FirstOrDefault(ch => ch is R2DText) is R2DText r2DtText))
                return;
            r2DtText.Text = text;
            r2DtText.TextRotation = _trot;
            r2DtText.TextFont = TextFont;
            r2DtText.LineSpacingUI = LineSpacing;
            r2DtText.TextPosition = position;
            r2DtText.Color = TextColor;
        }

        /// <summary>
        /// The rectangle-based shapes build their corners around the origin, rotate them by _trot,
        /// then move them to position with matrix4. Each case sets _frameBBox and picks the
        /// lead-line point.
        /// </summary>
        private Point3 CreateFrame(Vector3 textSize, Point3 position)
        {
            Matrix4 matrix4 = Matrix4.FromTranslation((Vector3)position);
            float width;
            float height;
            Vector3 bottomLeft;
            Vector3 topLeft;
            Vector3 topRight;
            Vector3 bottomRight;
            Point3 pt;
            switch (FrameType)
            {
                case AnnotationFrameType.None:
                    width = textSize.X;
                    height = textSize.Y;
                    // Despite the type name, this case draws a full rectangle around the padded
                    // text.
                    bottomLeft = new Vector3(-width / 2f - width * MARGIN_X, -textSize.Y / 2f - height * MARGIN_Y, 0.0f);
                    topLeft = new Vector3(-width / 2f - width * MARGIN_X, textSize.Y / 2f + height * MARGIN_Y, 0.0f);
                    topRight = new Vector3(width / 2f + width * MARGIN_X, textSize.Y / 2f + height * MARGIN_Y, 0.0f);
                    bottomRight = new Vector3(width / 2f + width * MARGIN_X, -textSize.Y / 2f - height * MARGIN_Y, 0.0f);
                    bottomLeft = (Vector3)(matrix4 * (Point3)bottomLeft.Rotate2D(_trot));
                    topLeft = (Vector3)(matrix4 * (Point3)topLeft.Rotate2D(_trot));
                    topRight = (Vector3)(matrix4 * (Point3)topRight.Rotate2D(_trot));
                    bottomRight = (Vector3)(matrix4 * (Point3)bottomRight.Rotate2D(_trot));
                    if (FrameVisible)
                    {
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomLeft, (Point3)topLeft);
                        GraphicsLibrary.Instance.InsertLine((Point3)topLeft, (Point3)topRight);
                        GraphicsLibrary.Instance.InsertLine((Point3)topRight, (Point3)bottomRight);
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomRight, (Point3)bottomLeft);
                    }
                    pt = GetEndMarkPoint((Point3)bottomLeft, (Point3)topLeft, (Point3)topRight, (Point3)bottomRight);
                    _frameBBox = new Box((Point3)bottomLeft, (Point3)topRight);
                    break;
                case AnnotationFrameType.Ellipse:
                    // Draws a circle with radius half the text diagonal plus 10%. For text 10×2
                    // the diagonal is about 10.198, giving a radius of about 5.61. The circle's
                    // axes are not rotated.
                    float radius = textSize.Length / 2f * 1.1f;
                    if (FrameVisible)
                        GraphicsLibrary.Instance.InsertEllipticalArc(position, new Point3(position.X + radius, position.Y, 0.0f), new Point3(position.X, position.Y + radius, 0.0f), 0.0f, 1f);
                    pt = GetEndMarkPoint(radius);
                    _frameBBox = new Box(new Point3(position.X - radius, position.Y - radius, 0.0f), new Point3(position.X + radius, position.Y + radius, 0.0f));
                    break;
                case AnnotationFrameType.PolyLine:
                    width = textSize.X;
                    height = textSize.Y;
                    float cornerLength = (width * 1.05f <= height * 1.15f ? width * 1.05f : height * 1.15f) * CORNER_RATIO;
                    bottomLeft = new Vector3(-width / 2f - width * MARGIN_X, -textSize.Y / 2f - height * MARGIN_Y, 0.0f);
                    topLeft = new Vector3(-width / 2f - width * MARGIN_X, textSize.Y / 2f + height * MARGIN_Y, 0.0f);
                    topRight = new Vector3(width / 2f + width * MARGIN_X, textSize.Y / 2f + height * MARGIN_Y, 0.0f);
                    bottomRight = new Vector3(width / 2f + width * MARGIN_X, -textSize.Y / 2f - height * MARGIN_Y, 0.0f);
                    bottomLeft = (Vector3)(matrix4 * (Point3)bottomLeft.Rotate2D(_trot));
                    topLeft = (Vector3)(matrix4 * (Point3)topLeft.Rotate2D(_trot));
                    topRight = (Vector3)(matrix4 * (Point3)topRight.Rotate2D(_trot));
                    bottomRight = (Vector3)(matrix4 * (Point3)bottomRight.Rotate2D(_trot));
                    // Unit directions along the rotated bottom and left edges, so the corner
                    // strokes follow the rotation.
                    Vector3 horizontal = (bottomRight - bottomLeft).ToNormalized();
                    Vector3 vertical = (topLeft - bottomLeft).ToNormalized();
                    if (FrameVisible)
                    {
                        // Two strokes per corner, each cornerLength long, running along the two
                        // edges that meet there.
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomLeft, (Point3)(bottomLeft + vertical * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)topLeft, (Point3)(topLeft - vertical * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)topLeft, (Point3)(topLeft + horizontal * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)topRight, (Point3)(topRight - horizontal * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)topRight, (Point3)(topRight - vertical * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomRight, (Point3)(bottomRight + vertical * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomRight, (Point3)(bottomRight - horizontal * cornerLength));
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomLeft, (Point3)(bottomLeft + horizontal * cornerLength));
                    }
                    pt = GetEndMarkPoint((Point3)bottomLeft, (Point3)topLeft, (Point3)topRight, (Point3)bottomRight);
                    _frameBBox = new Box((Point3)bottomLeft, (Point3)topRight);
                    break;
                case AnnotationFrameType.RoundedRectangle:
                    // Builds an ellipse from the padded text box, with w = |X×1.05| and h = half
                    // of |Y×1.15|. The major radius is (h + √(h²+w²))/2 and the minor radius is
                    // √(major×h). For text 10×2: w = 10.5 and h = 1.15, so major ≈ (1.15 +
                    // 10.563)/2 ≈ 5.856 and minor ≈ √6.734 ≈ 2.595.
                    width = MathUtils.Abs(textSize.X * 1.05f);
                    height = MathUtils.Abs(textSize.Y * 1.15f);
                    float halfHeight = height / 2f;
                    float majorRadius = (halfHeight + MathUtils.Sqrt(halfHeight * halfHeight + width * width)) / 2f;
                    float minorRadius = MathUtils.Sqrt(majorRadius * halfHeight);
                    Vector3 major = new Vector3(majorRadius, 0.0f, 0.0f);
                    Vector3 minor = new Vector3(0.0f, minorRadius, 0.0f);
                    major = major.Rotate2D(_trot);
                    minor = minor.Rotate2D(_trot);
                    if (FrameVisible)
                        GraphicsLibrary.Instance.InsertEllipticalArc(position, matrix4 * (Point3)major, matrix4 * (Point3)minor, 0.0f, 1f);
                    pt = GetEndMarkPoint(major, minor);
                    _frameBBox = EllipseBoundingBox(position, majorRadius, minorRadius, _trot);
                    break;
                case AnnotationFrameType.Underline:
                    width = textSize.X;
                    height = textSize.Y;
                    bottomLeft = new Vector3(-width / 2f - width * MARGIN_X, -textSize.Y / 2f - height * MARGIN_Y, 0.0f);
                    bottomRight = new Vector3(width / 2f + width * MARGIN_X, -textSize.Y / 2f - height * MARGIN_Y, 0.0f);
                    bottomLeft = (Vector3)(matrix4 * (Point3)bottomLeft.Rotate2D(_trot));
                    bottomRight = (Vector3)(matrix4 * (Point3)bottomRight.Rotate2D(_trot));
                    if (FrameVisible)
                        GraphicsLibrary.Instance.InsertLine((Point3)bottomRight, (Point3)bottomLeft);
                    // Only the bottom edge is drawn. The lead line attaches at its left end, and
                    // the box reaches one text height above the right end.
                    pt = (Point3)bottomLeft;
                    _frameBBox = new Box((Point3)bottomLeft, new Point3(bottomRight.X, bottomRight.Y + textSize.Y, 0.0f));
                    break;
                default:
                    // For any other frame type, the lead-line point is the text position itself,
                    // and the box is computed from the drawn content.
                    pt = position;
                    _frameBBox = this.ComputeBoundingBox(true);
                    break;
            }
            // Whatever shape built it, the box is then shifted so its center lies on position.
            _frameBBox.Translate((position - _frameBBox.Center).ToVector3());
            return pt;
        }

        private Box EllipseBoundingBox(Point3 position, float majorRadius, float minorRadius, float rotAngle)
        {
            // Treats rotAngle as degrees and converts it to radians. The half-extents of a rotated
            // ellipse are √((a·cos)²+(b·sin)²) and √((a·sin)²+(b·cos)²). At 0° the box is 2a by
            // 2b, and at 90° it is 2b by 2a.
            float angle = rotAngle * MathUtils.PI / 180f;
            float majorCos = majorRadius * MathUtils.Cos(angle);
            float minorSin = minorRadius * MathUtils.Sin(angle);
            float majorSin = majorRadius * MathUtils.Sin(angle);
            float minorCos = minorRadius * MathUtils.Cos(angle);
            float boxWidth = MathUtils.Sqrt((float)Math.Pow(majorCos, 2.0) + (float)Math.Pow(minorSin, 2.0)) * 2f;
            float boxHeight = MathUtils.Sqrt((float)Math.Pow(majorSin, 2.0) + (float)Math.Pow(minorCos, 2.0)) * 2f;
            float left = position.X - boxWidth * 0.5f;
            float bottom = position.Y - boxHeight * 0.5f;
            return new Box(new Point3(left, bottom, 0.0f), new Point3(left + boxWidth, bottom + boxHeight, 0.0f));
        }

        /// <summary>
        /// Intersects the line through the text position and MPosition with the top, left, bottom
        /// and right edges, in that order. It returns the first result that IsValid, or the text
        /// position if none is.
        /// </summary>
        private Point3 GetEndMarkPoint(Point3 BottomLeft, Point3 TopLeft, Point3 TopRight, Point3 BottomRight)
        {
            Point3[] crossPoints = new Point3[4]
            {
        Math2D.GetCrossSectionsPoint(_tPosition,MPosition,TopRight,TopLeft),
        Math2D.GetCrossSectionsPoint(_tPosition,MPosition,TopLeft,BottomLeft),
        Math2D.GetCrossSectionsPoint(_tPosition,MPosition,BottomLeft,BottomRight),
        Math2D.GetCrossSectionsPoint(_tPosition,MPosition,BottomRight,TopRight),
            };
            foreach (Point3 crossPoint in crossPoints)
            {
                if (crossPoint.IsValid())
                    return crossPoint;
            }
            return _tPosition;
        }

        private Point3 GetEndMarkPoint(float r)
        {
            return Math2D.GetRelativePoint(_tPosition, MPosition, r);
        }

        /// <summary>
        /// Evaluates the ellipse's parametric form, center + major·cos t + minor·sin t, at the
        /// angle t between the major axis and the direction from the text position to MPosition.
        /// </summary>
        private Point3 GetEndMarkPoint(Vector3 major, Vector3 minor)
        {
            float angleFrom2VectorsD = (float)Math2D.GetAngleFrom2VectorsD(major, (Vector3)(MPosition - _tPosition));
            return _tPosition + major * MathUtils.Cos(angleFrom2VectorsD) + minor * MathUtils.Sin(angleFrom2VectorsD);
        }
    }
}
