/*
 * Draws one accessory annotation inside a parent BOM annotation: a text frame, plus an optional
 * quantity label such as "3×" placed around that frame. Create first sizes the label with the
 * longest quantity string. It then lays out the frame and label, and only afterwards writes in
 * this entry's real quantity. Layout starts at the parent frame's centre and steps outward by grid
 * type. It then adds an offset for the label's corner and moves one cell per index of this
 * accessory in the parent's list. A quantity of -1 or lower means not aggregated, which hides the
 * label and skips its offsets.
 */
using System;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [SerializedClass("r2daccann")]
    public class R2DAccessoryAnnotation : R2DAnnotation
    {
        /// <summary>
        /// Every visibility and layout check here tests Quantity &gt; this value, so a quantity of
        /// 0 still counts as aggregated and shows "0×".
        /// </summary>
        public const int NONAGGREGATED_QUANTITY_VALUE = -1;

        /// <summary>
        /// Appended to the quantity number to form the label text, e.g. 4 becomes "4×".
        /// </summary>
        public const string MULTIPLIER_SYMBOL = "×";

        /// <summary>
        /// Supplies both the frame text (passed to the base constructor) and the quantity used in
        /// every aggregation check.
        /// </summary>
        [Serialized("entry")] protected BOMAccessoryRenderableEntry _accessoryEntry;

        /// <summary>
        /// Chooses the side or corner of the frame that the label occupies; RepositionQuantityText,
        /// AddOffset and GetSizeByQuantifierPosition all branch on it.
        /// </summary>
        [Serialized("quantPos")] protected AnnotationQuantityPosition _quantityPosition;

        /// <summary>
        /// Not serialized, so after loading it stays null until Create calls RelinkQuantityText to
        /// find the R2DText child again.
        /// </summary>
        private R2DText _quantityTextRenderable;

        public override Box BoundingBox
        {
            get
            {
                var box = AnnotationFrame.BoundingBox;
                // The box grows by the label only when the entry is aggregated; otherwise a hidden
                // label does not inflate the bounds.
                if (AccessoryEntry.Quantity > NONAGGREGATED_QUANTITY_VALUE && _quantityTextRenderable != null)
                {
                    box.Add(_quantityTextRenderable.BoundingBox);
                }

                return box;
            }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                if (_quantityTextRenderable != null)
                {
                    // The label is shown only when the annotation is visible and the entry is
                    // aggregated, so hiding the annotation also hides the label.
                    _quantityTextRenderable.Visible = _accessoryEntry.Quantity > NONAGGREGATED_QUANTITY_VALUE & value;
                }
            }
        }

        public AnnotationQuantityPosition QuantityPosition
        {
            get { return _quantityPosition; }
            set
            {
                _quantityPosition = value;
                // The position changes the frame and label layout, so a geometry update is
                // requested instead of only storing the value.
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public FlexColor QuantityTextColor
        {
            get
            {
                // These accessors look the label up in Children rather than using the cached
                // field, so they work before Create relinks it; with no text child the getter
                // returns FlexColor.Invalid and the setter only requests an update.
                R2DText rt = QuantityRenderable;
                return rt != null ? rt.Color : FlexColor.Invalid;
            }
            set
            {
                R2DText rt = QuantityRenderable;
                if (rt != null)
                {
                    rt.Color = value;
                }
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public FlexFont QuantityTextFont
        {
            get
            {
                R2DText rt = QuantityRenderable;
                return rt != null ? rt.FontUI : FlexFont.Default;
            }
            set
            {
                R2DText rt = QuantityRenderable;
                if (rt != null)
                {
                    rt.FontUI = value;
                }
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Core.Props.ValueHolder QuantityTextRotation_VH
        {
            get
            {
                R2DText rt = QuantityRenderable;
                return rt != null ? rt.TextRotation_VH.Clone() : Core.Props.ValueHolder.Invalid;
            }
            set
            {
                R2DText rt = QuantityRenderable;
                if (rt != null)
                {
                    rt.TextRotation_VH = value.Clone();
                    // Unlike the color and font setters, this one flags the label itself for a
                    // geometry update, in addition to this annotation below.
                    rt._needUpdate = RenderableUpdateType.Geometry;
                }
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        private string QuantificatorString
        {
            // For example, a Quantity of 12 gives "12×".
            get { return AccessoryEntry.Quantity + MULTIPLIER_SYMBOL; }
        }

        private R2DText QuantityRenderable
        {
            get { return Children.OfType<R2DText>().SingleOrDefaultSafe(); }
        }

        public BOMAccessoryRenderableEntry AccessoryEntry
        {
            get
            {
                return _accessoryEntry;
            }
        }

        public R2DAccessoryAnnotation()
        {
            _frameType = AnnotationFrameType.None;
            _lineType = AnnotationLeadLineType.Accessory;
        }

        /// <summary>
        /// accessoryEntry must be non-null, because its Text is read in the base call;
        /// longestString and longestQuantString size the frame and label like those of the widest
        /// sibling.
        /// </summary>
        public R2DAccessoryAnnotation(Point3 markPosition, Point3 textPosition, float rotation, FlexFont font, FlexColor textColor, bool register, AnnotationFrameType frameType, AnnotationEndType endType, 
            AnnotationQuantityPosition quantityPosition, float quantityRotation, FlexColor quantityColor, FlexFont quantityFont, bool frameVisible, 
            BOMAccessoryRenderableEntry accessoryEntry, float width, LPattern pattern, FlexColor color, string longestString, string longestQuantString)
            : base(
                markPosition, textPosition, rotation, accessoryEntry.Text, longestString, font, textColor, frameType, frameVisible,
                endType, width, register)
        {
            _accessoryEntry = accessoryEntry;
            _lineType = AnnotationLeadLineType.Accessory;
            _quantityPosition = quantityPosition;

            _TransferSelectionAct = true;
            _Width = width;
            _Pattern = pattern;
            _Color = color;
            // Kept so that Create can size the label with the widest sibling quantity before
            // layout.
            _longestQuantString = longestQuantString;

            // The label is created with the real quantity text; Create later swaps this text
            // temporarily during layout.
            CreateQuantityTextRenderable(QuantificatorString, quantityRotation, quantityFont, quantityColor);
        }

        protected override void Create()
        {
            // With the DXF library the whole body is skipped, including base.Create.
            if (GraphicsLibrary.Instance.LibraryType != LibraryType.Dxf)
            {
                // Must come first: after deserialization the cached field is null and the next
                // line dereferences it.
                RelinkQuantityText();

                // Temporarily shows the longest quantity; for siblings 3 and 100 every label
                // becomes "100×", so each cell gets the same label size and the grid lines up.
                // Without a longest string it falls back to this entry's own quantity.
                _quantityTextRenderable.Text = (_longestQuantString ?? AccessoryEntry.Quantity.ToString()) + MULTIPLIER_SYMBOL;
                base.Create();

                // Runs after base.Create and while the label still holds the longest text, so the
                // measured boxes are those of the widest cell.
                PositionFrameAndQuantificator();

                var isAggregated = AccessoryEntry.Quantity > NONAGGREGATED_QUANTITY_VALUE;
                _quantityTextRenderable.Visible = isAggregated && Visible;
                // The real quantity goes back in only after layout, so the position keeps the
                // widest-text spacing.
                _quantityTextRenderable.Text = QuantificatorString;
            }
        }

        /// <summary>
        ///  Position the frame and the quantifier to the correct position depending on the settings and the grid
        /// </summary>
        private void PositionFrameAndQuantificator()
        {
            // Nothing moves unless this frame exists and the parent is an R2DBOMAnnotation that
            // has its own frame.
            if (AnnotationFrame != null)
            {
                R2DBOMAnnotation parentAnn = Parent as R2DBOMAnnotation;

                if (parentAnn != null && parentAnn.AnnotationFrame != null)
                {
                    Vector3 grandparentTranslation = parentAnn.AnnotationFrame.BoundingBox.Center.ToVector3();
                    // Example: the parent frame is 40 wide and centred at (100,50), the grid is
                    // Left and this frame is 20 wide; the step adds (30,0), giving (130,50).
                    grandparentTranslation += GetTranslationByGridType(parentAnn.AnnotationFrame.BoundingBox, parentAnn.GridType);

                    var isAggregated = AccessoryEntry.Quantity > NONAGGREGATED_QUANTITY_VALUE;
                    if (isAggregated)
                    {
                        // The label's local box is used, and Box.Zero when no label exists, so a
                        // missing label adds nothing.
                        grandparentTranslation += AddOffset(QuantityPosition, parentAnn.GridType, _quantityTextRenderable?.BoundingBoxLocal ?? Box.Zero);
                    }

                    // The cell size of one accessory, including room for its label, is used as the
                    // step between grid slots.
                    var sizeBB = GetSizeByQuantifierPosition(AnnotationFrame.BoundingBox, _quantityTextRenderable?.BoundingBoxLocal ?? Box.Zero);

                    grandparentTranslation += GetOffsetByIndex(sizeBB);

                    // The frame's translation is set from the accumulated offsets, which start at
                    // the parent frame's centre.
                    AnnotationFrame.Position.Translation = grandparentTranslation;

                    if (isAggregated && _quantityTextRenderable != null)
                    {
                        // The label goes one frame width and/or height from the frame's final
                        // translation, toward the chosen side.
                        Vector3 quantityTextRelativePosition = grandparentTranslation + RepositionQuantityText(AnnotationFrame.BoundingBox);
                        _quantityTextRenderable.Position.Translation = quantityTextRelativePosition;
                    }
                }
            }
        }

        /// <summary>
        /// Get the x and y values needed to add for the multiline node to be correctly vertically aligned with the grandparent rectangle
        /// </summary>
        /// <param name="annotationFrameBoundingBox">The bounding box of the annotation rectangle</param>
        /// <param name="quantifierBoundingBox">The bounding box of the quantifier</param>
        /// <returns>The x and y extent that returns the empty bounding box of the multiline node</returns>
        private Vector3 GetSizeByQuantifierPosition(Box annotationFrameBoundingBox, Box quantifierBoundingBox)
        {
            // Middle positions put the label beside the frame, so it adds no height; top and
            // bottom centre add no width. For a frame of 20x10 and a label of 8x5, TopCenter gives
            // (20,15), TopRight gives (28,15) and MiddleLeft gives (28,10).
            bool isYBig = QuantityPosition != AnnotationQuantityPosition.MiddleLeft && QuantityPosition != AnnotationQuantityPosition.MiddleRight;

            return new Vector3
            (
                Math.Max(QuantityPosition != AnnotationQuantityPosition.TopCenter && QuantityPosition != AnnotationQuantityPosition.BottomCenter
                                ? annotationFrameBoundingBox.Width + quantifierBoundingBox.Width
                                : annotationFrameBoundingBox.Width, quantifierBoundingBox.Width),
                Math.Max(isYBig ? annotationFrameBoundingBox.Height + quantifierBoundingBox.Height : annotationFrameBoundingBox.Height, quantifierBoundingBox.Height),
                0f
            );
        }

        public override void Update(bool recurse, bool recurseChildren, bool doDirty)
        {
            // Without an R2DBOMAnnotation parent this override does nothing, so a standalone
            // accessory annotation is never updated.
            var parentAnn = Parent as R2DBOMAnnotation;
            if (parentAnn != null)
            {
                if (parentAnn.AnnotationFrame == null)
                {
                    // Builds the parent non-recursively first, because layout reads the parent
                    // frame's box.
                    parentAnn.Update(false, false, false);
                }

                // Updates only while the parent still lists this annotation among its accessory
                // renderables.
                if (parentAnn.AccessoryRenderables.Contains(this))
                {
                    base.Update(recurse, recurseChildren, doDirty);
                }
            }
        }

        private void RelinkQuantityText()
        {
            // An existing cached label is kept; Children are searched only when the field is
            // empty.
            if (_quantityTextRenderable != null)
            {
                return;
            }

            _quantityTextRenderable = Children.OfType<R2DText>().SingleOrDefaultSafe();
        }

        private Vector3 RepositionQuantityText(Box frameBox)
        {
            // With an invalid frame box the label is given no offset and sits on the frame's
            // translation.
            if (!frameBox.IsValid())
            {
                return Vector3.Zero;
            }

            Vector3 newPosition;
            // Offsets are one full frame width or height; a 20x10 frame with BottomLeft gives
            // (-20,-10). The default branch covers TopCenter and places the label straight above.
            switch (QuantityPosition)
            {
                case AnnotationQuantityPosition.TopRight:
                    newPosition = new Vector3(frameBox.Width, frameBox.Height, 0.0f);
                    break;
                case AnnotationQuantityPosition.MiddleRight:
                    newPosition = new Vector3(frameBox.Width, 0.0f, 0.0f);
                    break;
                case AnnotationQuantityPosition.BottomRight:
                    newPosition = new Vector3(frameBox.Width, -frameBox.Height, 0.0f);
                    break;
                case AnnotationQuantityPosition.BottomCenter:
                    newPosition = new Vector3(0, -frameBox.Height, 0.0f);
                    break;
                case AnnotationQuantityPosition.BottomLeft:
                    newPosition = new Vector3(-frameBox.Width, -frameBox.Height, 0.0f);
                    break;
                case AnnotationQuantityPosition.MiddleLeft:
                    newPosition = new Vector3(-frameBox.Width, 0.0f, 0.0f);
                    break;
                case AnnotationQuantityPosition.TopLeft:
                    newPosition = new Vector3(-frameBox.Width, frameBox.Height, 0.0f);
                    break;
                default:
                    newPosition = new Vector3(0.0f, frameBox.Height, 0.0f);
                    break;
            }

            return newPosition;
        }

        private void CreateQuantityTextRenderable(string text, float rotation, FlexFont quantityFont, FlexColor quantityColor)
        {
            // Created at the origin; PositionFrameAndQuantificator sets its real translation
            // later.
            _quantityTextRenderable = new R2DText(Point3.Zero, rotation, text, TextBrackets.None, quantityFont, FlexLocation.Default, quantityColor, true);
            _quantityTextRenderable.TransferSelection = true;
            this.Add(_quantityTextRenderable);
        }

        private Vector3 AddOffset(AnnotationQuantityPosition quantPos, AnnotationGridType gridType, Box bBox)
        {
            Vector3 retVec = Vector3.Zero;
            // Pulls back by the label width when the label sits on the side the grid grows toward.
            // For example, an 8-wide label at TopRight on a Right or Page grid gives (-8,0); left
            // positions with Diagonal or Left grids do the mirror image.
            retVec.X -= (quantPos == AnnotationQuantityPosition.TopRight ||
                         quantPos == AnnotationQuantityPosition.MiddleRight ||
                         quantPos == AnnotationQuantityPosition.BottomRight) && (gridType == AnnotationGridType.Page ||
                                                                            gridType == AnnotationGridType.Right)
                ? bBox.Width
                : 0.0f;

            retVec.X += (quantPos == AnnotationQuantityPosition.TopLeft || 
                         quantPos == AnnotationQuantityPosition.MiddleLeft ||
                         quantPos == AnnotationQuantityPosition.BottomLeft) && (gridType == AnnotationGridType.Diagonal ||
                                                                              gridType == AnnotationGridType.Left)
                ? bBox.Width
                : 0.0f;

            // The same applies vertically: bottom positions on a Bottom grid shift up by the label
            // height, and top positions on a Top grid shift down.
            retVec.Y += (quantPos == AnnotationQuantityPosition.BottomLeft ||
                         quantPos == AnnotationQuantityPosition.BottomCenter ||
                         quantPos == AnnotationQuantityPosition.BottomRight) && gridType == AnnotationGridType.Bottom
                ? bBox.Height
                : 0.0f;

            retVec.Y -= (quantPos == AnnotationQuantityPosition.TopLeft ||
                         quantPos == AnnotationQuantityPosition.TopCenter ||
                         quantPos == AnnotationQuantityPosition.TopRight) && gridType == AnnotationGridType.Top
                ? bBox.Height
                : 0.0f;

            return retVec;
        }

        private Vector3 GetTranslationByGridType(Box parentFrame, AnnotationGridType gridType)
        {
            Vector3 translation;
            Box childBB = this.AnnotationFrame.BoundingBox;
            switch (gridType)
            {
                case AnnotationGridType.Top:
                    translation = new Vector3(0.0f, -(parentFrame.Height / 2 + childBB.Height / 2), 0.0f);
                    break;
                case AnnotationGridType.Bottom:
                    translation = new Vector3(0.0f, parentFrame.Height / 2 + childBB.Height / 2, 0.0f);
                    break;
                case AnnotationGridType.Diagonal:
                case AnnotationGridType.Page:
                    // Diagonal reuses the Left step and Page reuses the Right step, so the
                    // recursion goes only one level deep.
                    AnnotationGridType gridTypeHorizontal = gridType == AnnotationGridType.Diagonal 
                        ? AnnotationGridType.Left
                        : AnnotationGridType.Right;

                    translation = GetTranslationByGridType(parentFrame, gridTypeHorizontal);
                    break;
                case AnnotationGridType.Left:
                    // Moves by half the parent width plus half the child width, so the two frames
                    // touch edge to edge; the default branch mirrors this for Right.
                    translation = new Vector3(parentFrame.Width / 2 + childBB.Width / 2, 0.0f, 0.0f);
                    break;
                default:
                    translation = new Vector3(-(parentFrame.Width / 2 + childBB.Width / 2), 0.0f, 0.0f);
                    break;
            }

            return translation;
        }

        private Vector3 GetOffsetByIndex(Vector3 sizeBB)
        {
            Vector3 retVec = Vector3.Zero;
            if (Parent is R2DBOMAnnotation parentAnn)
            {
                // Diagonal and Page grids wrap into n columns, where n is the rounded-up square
                // root of the count. With 5 accessories n is 3, and index 4 lands in column 1, row
                // 1.
                int n = (int)Math.Ceiling(Math.Sqrt((double)parentAnn.Accessories.Count));
                int accIndx = parentAnn.Accessories.IndexOf(AccessoryEntry);

                switch (parentAnn.GridType)
                {
                    case AnnotationGridType.Top:
                        // Each branch steps by one cell per index in the same direction
                        // GetTranslationByGridType moved away from the parent, so slots continue
                        // outward.
                        retVec.Y -= sizeBB.Y * accIndx;
                        break;
                    case AnnotationGridType.Bottom:
                        retVec.Y += sizeBB.Y * accIndx;
                        break;
                    case AnnotationGridType.Diagonal:
                        retVec.X += sizeBB.X * (accIndx % n);
                        retVec.Y -= sizeBB.Y * (accIndx / n);
                        break;
                    case AnnotationGridType.Page:
                        retVec.X -= sizeBB.X * (accIndx % n);
                        retVec.Y -= sizeBB.Y * (accIndx / n);
                        break;
                    case AnnotationGridType.Left:
                        retVec.X += sizeBB.X * accIndx;
                        break;
                    default:
                        retVec.X -= sizeBB.X * accIndx;
                        break;
                }
            }

            return retVec;
        }

        public override string ToString()
        {
            // Prefers the entry's data; the frame and label texts are used only when no entry is
            // set.
            if (AccessoryEntry != null)
                return AccessoryEntry.Text + "[" + AccessoryEntry.Quantity + "×]";

            if (AnnotationFrame != null && _quantityTextRenderable != null)
                return AnnotationFrame.Text + "[" + _quantityTextRenderable.Text + "×]";

            return base.ToString();
        }
    }
}
