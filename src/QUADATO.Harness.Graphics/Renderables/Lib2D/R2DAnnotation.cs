namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    using System.Drawing;
    using System.Linq;
    using Common;
    using QUADATO.Harness.Common;
    using Core;
    using Core.Serialization;
    using Core.Serialization.Interfaces;
    using MathLib;
    using MathLib.Lists;
    using MathLib.Styling;
    using MathLib.Utils;
    using Core.Attributes;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Common.Uvp;
    using Core.Props;
    using Core.Props.Collections;
    using Core.Settings;

    /// <summary>
    /// Defines annotation renderable containing a mark position with leadline and
    /// a text content rendered through a frame renderable.
    /// Every annotation creates automatically a frame renderable which can be modified separately.
    /// </summary>
    [SerializedClass("r2_annotation")]
    [UvcClass("r2_annotation")]
    [System.Serializable]
    public class R2DAnnotation : BaseTransform2DTextRenderable, I2DFillingExportable
    {
        #region Data

        /// <summary>
        /// Defines the position of the text (RO) in world coordinates.
        /// </summary>
        [Serialized("tpos")]
        protected Point3 _tposition;

        /// <summary>
        /// Read only property defining position of the leadline end.
        /// </summary>
        [Serialized("mpos")]
        protected Point3 _mposition;

        /// <summary>
        /// Read only property defining the text.
        /// </summary>
        [Serialized("text")]
        protected string _text;

        /// <summary>
        /// Defines the font of the annotation text.
        /// </summary>
        [Serialized("font")]
        protected FlexFont _tfont;

        /// <summary>
        /// Defines the spacing between lines.
        /// </summary>
        [Serialized("spac")]
        protected FlexSpacing _lineSpacingUI;

        /// <summary>
        /// Defines the unit in which the text position is given.
        /// </summary>
        [Serialized("textu")]
        protected Unit2List _TextPosition_U = null;

        /// <summary>
        /// Defines the unit in which the mark position is given.
        /// </summary>
        [Serialized("marku")]
        protected Unit2List _MarkPosition_U = null;

        /// <summary>
        /// Defines the text rotation angle unit.
        /// </summary>
        [Serialized("trotu")]
        protected UNIT _TextRot_U;

        /// <summary>
        /// Defines the type of the annotation frame.
        /// </summary>
        [Serialized("frmtyp")]
        protected AnnotationFrameType _frameType;

        /// <summary>
        /// Defines the type of end lead line renderable.
        /// </summary>
        [Serialized("endtyp")]
        protected AnnotationEndType _endType;

        /// <summary>
        /// Defines the if the frame is visible or not.
        /// </summary>
        [Serialized("frmvis")]
        protected bool _frameVisible;

        /// <summary>
        /// Defines the pen width and pattern type for the annotation line.
        /// </summary>
        [Serialized("linetyp")]
        protected AnnotationLeadLineType _lineType;

        /// <summary>
        /// Defines the end renderable width.
        /// </summary>
        [Serialized("endsize")]
        protected float _endSize;

        /// <summary>
        /// Defines the unit of the end renderable width.
        /// </summary>
        [Serialized("endsizeu")]
        protected UNIT _endSize_U;

        /// <summary>
        /// Defines the size of the text.
        /// </summary>
        [Serialized("textsize")]
        protected Vector3 _tsize;

        /// <summary>
        /// Saves the longest text string for the annotation
        /// </summary>
        [Serialized("lngststr")]
        protected string _longestString;

        /// <summary>
        ///  Saves the longest text string for the annotation
        /// </summary>
        [Serialized("lngstQntStr")]
        protected string _longestQuantString;

        /// <summary>
        /// Represents a flag that denotes that there was a frame renderable stored when deserialized
        /// </summary>
        private bool isFrameLoaded = false;

        [Serialized("tcolor")]
        protected FlexColor _textColor;



        #endregion Data

        #region Interface

        /// <summary>
        /// Gets or sets the text position combined with UIX coordinate.
        /// </summary>
        [Editable(Name = "pgnTextPosition", Description = "pgdTextPosition", Category = "pgcAdvanced", Options = EditableOptions.ShortFloat, UnitClass = UNIT_CLASS.LENGTH)]
        [ForceRefresh]
        public ValueHolderList TextPosition_VH
        {
            // Stored positions are local to _pTransform; the UI value is the transformed point,
            // and the setter goes through the grip path.
            get { return ToValueHolderList(_pTransform.Matrix * _tposition, _TextPosition_U); }
            set { this.ModifyPointUI(Grip2DOption.TPT, FromValueHolderList(value, _TextPosition_U)); }
        }

        /// <summary>
        /// Gets or sets the mark position combined with UIX coordinate.
        /// </summary>
        public ValueHolderList MarkPosition_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _mposition, _MarkPosition_U); }
            set { this.ModifyPointUI(Grip2DOption.MPT, FromValueHolderList(value, _MarkPosition_U)); }
        }

        /// <summary>
        /// Gets or sets the text combined with UIX coordinate
        /// </summary>
        [UvcProperty("uvcText")]
        [Editable(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.MultiTextEditor", Name = "pgnText", Description = "pgdText", Category = "pgcGeneral")]
        public virtual string TextUI
        {
            get { return _text; }
            set { this.Text = value; }
        }

        [Editable(Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.FontEditor", Name = "pgnFont", Description = "pgdFont", Category = "pgcAppearance")]
        public FlexFont FontUI
        {
            get { return _tfont; }
            set { this.TextFont = value; }
        }

        [Editable(Name = "pgnTextColor", Description = "pgdTextColor", Category = "pgcAppearance")]
        public virtual FlexColor TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Gets or sets the line spacing combined with UIX coordinate.
        /// </summary>
        [Editable(Name = "pgnTextSpacing", Description = "pgdTextSpacing", Category = "pgcAppearance")]
        [ForceRefresh]
        public FlexSpacing LineSpacingUI
        {
            get { return _lineSpacingUI; }
            set { _lineSpacingUI = value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        /// <summary>
        /// Gets or sets the text rotation combined with UIX coordinate.
        /// </summary>
        [Editable(Name = "pgnRotationText2", Description = "pgdRotationText2", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.ANGLE)]
        public virtual ValueHolder TextRotation_VH
        {
            get { return ToValueHolder(this._trot, this._TextRot_U); }
            set
            {
                TextRotation = FromValueHolder(value, ref _TextRot_U);
                // The frame keeps its own rotation, so it has to be copied on every change or the
                // frame and text would disagree.
                AnnotationFrame.TextRotation = TextRotation;

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [Editable(Name = "pgnFrameType", Description = "pgdFrameType", Category = "pgcAppearance",
        Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.AnnotationFrameTypeEditor")]

        public virtual AnnotationConfiguration FrameSettings
        {
            get
            {
                // Returns a new object on each read; changing its fields does nothing until it is
                // assigned back.
                return new AnnotationConfiguration(_frameType, _frameVisible, _endType, _endSize, _endSize_U);
            }
            set
            {
                // Only frame visibility and type are taken from the value; end type and size are
                // applied through EndSettings.
                this._frameVisible = value.FrameVisible;
                this._frameType = value.FrameType;

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        [Editable(Name = "pgnEndType", Description = "pgdEndType", Category = "pgcAppearance",
            Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.AnnotationEndTypeEditor")]
        public virtual AnnotationConfiguration EndSettings
        {
            get
            {
                return new AnnotationConfiguration(_frameType, _frameVisible, _endType, _endSize, _endSize_U);
            }
            set
            {               
                // Only the end fields are taken here; frame type and visibility are applied
                // through FrameSettings.
                this._endType = value.EndType;
                this._endSize = value.EndSize;
                this._endSize_U = value.EndSizeU;

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Overrides control points returning not only the mark position but generating controleable point knowing text position
        /// and font size.
        /// </summary>
        public override Point3List ControlPoints
        {
            get
            {
                Point3List cp = base.ControlPoints;
                cp.Add(this._mposition);
                cp.Add(this._tposition);
                // Font size travels as the X of a point so grip and transform code can treat it
                // like the other control points; Y and Z are unused.
                cp.Add(new Point3(this._tfont.Size, 0, 0));

                return cp;
            }
            set
            {
                Point3List cp = value;
                // The setter only accepts the exact layout the getter builds: the base points at
                // indices 0-2, then mark, text and font size. A list of any other length is
                // ignored without an update.
                if (cp != null && cp.Count == 6)
                {
                    base.ControlPoints = value;
                    this._mposition = cp[3];
                    this._tposition = cp[4];
                    this._tfont.Size = cp[5].X;
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        /// <summary>
        /// Returns the frame renderable associated with the annotation content type.
        /// </summary>
        public R2DAnnotationFrame AnnotationFrame => Children.FirstOrDefault(ch => ch is R2DAnnotationFrame) as R2DAnnotationFrame;

        /// <summary>
        /// Absolute LeadLine position (RO).
        /// </summary>
        public Point3 MarkPosition
        {
            get
            {
                return _pTransform.Matrix * _mposition;
            }
            set
            {
                // Setters convert the incoming point back into the local space the stored fields
                // use, via the inverse transform.
                _mposition = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Absolute Text position (RO).
        /// </summary>
        public Point3 TextPosition
        {
            get
            {
                return _pTransform.Matrix * _tposition;
            }
            set
            {
                _tposition = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        /// <summary>
        /// Contains the texts of the annotation.
        /// </summary>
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

        /// <summary>
        /// Contains the text font to be used.
        /// </summary>
        public virtual FlexFont TextFont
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

        /// <summary>
        /// Overrides the visibility property.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;

                // The frame is a child with its own visibility and width; both are pushed down
                // explicitly. The null check covers the time before a frame exists.
                if (AnnotationFrame != null)
                {
                    AnnotationFrame.Visible = value;
                }
            }
        }

        /// <summary>
        /// Overrides the width UI coordinate.
        /// </summary>
        public override ValueHolder Width_VH
        {
            get => base.Width_VH;
            set
            {
                base.Width_VH = value;
                
                if (AnnotationFrame != null)
                {
                    AnnotationFrame.Width_VH = value;
                }
            }
        }

        #endregion Interface

        #region Constructor(s)

        /// <summary>
        /// Renderable annotation default constructor.
        /// </summary>
        public R2DAnnotation()
            : base()
        {
            _frameVisible = true;
            _frameType = default(AnnotationFrameType);
            _endType = AnnotationEndType.None;
            _endSize = 0.002f;
            _endSize_U = (UNIT)Core.Settings.Settings.GetUnits().GetDefaultUnit(UNIT_CLASS.LENGTH);
            _MarkPosition_U = new Unit2List();

            _TextPosition_U = new Unit2List();

            _TextRot_U = (UNIT)Core.Settings.Settings.GetUnits().Angle;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.TEXT;
            _lineSpacingUI = FlexSpacing.Default;
        }

        /// <summary>
        /// Creates a new renderable annotation
        /// </summary>
        /// <param name="markPosition">Mark point world coordinate</param>
        /// <param name="textPosition">Text rotation world coordinate</param>
        /// <param name="rotation">Rotation global angle for text rendering</param>
        /// <param name="text">The text rendered</param>
        /// <param name="longestString">Stores the longest string of an annotation</param>
        /// <param name="textColor">Defines the text color</param>
        /// <param name="font">Text font description</param>
        /// <param name="frameType">Defines the type of the frame</param>
        /// <param name="frameVisible">Defines the visibility of the frame</param>
        /// <param name="endType">Type of the leadline end</param>
        /// <param name="width">Line width for the end</param>
        /// <param name="register">If true will register the annotation on commit</param>
        public R2DAnnotation(Point3 markPosition, Point3 textPosition, float rotation, string text, string longestString, FlexFont font, FlexColor textColor, AnnotationFrameType frameType, bool frameVisible, AnnotationEndType endType, float width, bool register)
        {
            _mposition = markPosition;
            _tposition = textPosition;
            _text = text;
            _tfont = font;
            _textColor = textColor;
            _trot = rotation;
            _frameType = frameType;
            _frameVisible = frameVisible;
            _endType = endType;
            _Width = width;
            _MarkPosition_U = new Unit2List();

            _TextPosition_U = new Unit2List();

            _TextRot_U = (UNIT)Core.Settings.Settings.GetUnits().Angle;
            _endSize = 0.002f;
            _endSize_U = (UNIT)Core.Settings.Settings.GetUnits().Length;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.TEXT;
            _lineSpacingUI = FlexSpacing.Default;
            _longestString = longestString;
            // Only this constructor builds the frame. Instances from the default constructor get
            // theirs in AfterFullLoad if none was deserialized.
            CreateFrameRenderable();
            if (register)
                Register();
        }
        #endregion Constructor(s)

        #region Virtual Methods

        protected override void Create()
        {
            // isFrameLoaded only becomes true once Create runs with a frame child present.
            // AfterFullLoad uses it to decide whether a full rebuild is still needed.
            if (AnnotationFrame != null)
                isFrameLoaded = true;

            // The frame must receive the current text and mark positions before it is rebuilt,
            // because its leadline attachment point is computed from them.
            PositionFrameRenderable();

            // For Dxf output, the frame is not handed the mark position or forced to rebuild here.
            if (AnnotationFrame != null && GraphicsLibrary.Instance.LibraryType != LibraryType.Dxf)
            {
                AnnotationFrame.MPosition = _mposition;
                AnnotationFrame.ForceUpdate(RenderableUpdateType.Geometry);
            }

            base.Create();

            GraphicsLibrary.Instance.SetFont(_tfont, _lineSpacingUI, true, true);
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern);

            // Leadline and pointer
            Point3 frameBottomLeft = AnnotationFrame?.LeadLinePosition ?? Point3.Invalid;

            if (_lineType != AnnotationLeadLineType.None)
            {
                // If the frame has no valid attachment point, the line collapses to zero length at
                // the mark; the end marker is still drawn.
                GraphicsLibrary.Instance.InsertLine(_mposition, frameBottomLeft.IsValid() ? frameBottomLeft : _mposition);
                CreateLeadLineEnd(frameBottomLeft);
            }

            // The construction frame is centred on the mark position, matching the grip offsets in
            // CreateGripPoints.
            Construction.Init(Matrix4.FromTranslation(_mposition));
        }

        /// <summary>
        /// Create new instance of frame renderable based on the annotation defined properties.
        /// </summary>
        private void CreateFrameRenderable(bool register = false)
        {
            // The frame is seeded with a copy of the current values. Later text, font, spacing and
            // frame settings are read back from this parent.
            var frm = new R2DAnnotationFrame(_tposition, _trot, _text, _tfont, _frameType, _frameVisible, _lineSpacingUI, _Width, _Pattern, _mposition);

            frm.Visible = true;
            frm.TransferSelection = true;
            this.Add(frm);
        }

        public override void AfterFullLoad()
        {
            base.AfterFullLoad();

            // Older annotations may lack a frame renderable; create one if none was deserialized
            if (AnnotationFrame == null)
                CreateFrameRenderable();

            // call create when children have been deserialized to make sure that we have the valid framerenderable
            // in the list of children (or to make ensure that there is one)
            if (!isFrameLoaded)
            {
                // Covers annotations loaded without a frame child; Create has not yet run with the
                // frame created above.
                _TryUpdate(RenderableUpdateType.All);
            }
        }

        public Vector3 GetTextSize(IRenderable rndr)
        {
            // Sizing uses _longestString when present, so the frame can be sized for a longer text
            // than the one shown. It falls back to _text when _longestString is null.
            return GraphicsLibrary.Instance.GetTextSize(rndr, _longestString ?? _text, _lineSpacingUI.Spacing, this._tfont.GetFont());
        }

        public string GetTextSizeString()
        {
            return _longestString ?? _text;
        }

        /// <summary>
        /// Sets the text and rotation point position in relation to transformation matrix of frame renderable.
        /// </summary>
        private void PositionFrameRenderable()
        {
            if (AnnotationFrame != null)
            {
                AnnotationFrame.TextPosition = _tposition;
            }
        }

        /// <summary>
        /// Creates non persistent grip points.
        /// </summary>
        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            _GripPoints.Add(Point3.Zero, Grip2DOption.MPT);
            // Grips are offsets from the mark position, so the mark grip is the origin and the
            // text grip is the text-to-mark difference.
            _GripPoints.Add(_tposition - _mposition, Grip2DOption.TPT);
            UpdateGripPoints();
        }

        /// <summary>
        /// Applies transformation to the geometry contained in the renderable.
        /// </summary>
        public override void RepositionPoints()
        {
            // Bakes the current transform into the stored local mark and text positions. Text size
            // scales by the X scale only, so a scale of (2, 3) doubles it.
            this._mposition = _pTransform.Matrix * this._mposition;
            this._tposition = _pTransform.Matrix * this._tposition;
            this._tsize *= _pTransform.Scale.X;
            RecomputeText(ref this._tfont);
            base.RepositionPoints();
        }

        /// <summary>
        /// Moves a grip in the world coordinate to a new location.
        /// Updates properties of the renderable connected with the grip.
        /// </summary>
        /// <param name="RGrip">Grip point to be modified.</param>
        /// <param name="WLocation">New coordinate of the griped point.</param>
        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Only the mark and text grips map to fields here; every other grip is handled by the
            // base class alone.
            switch (RGrip.Options)
            {
                case Grip2DOption.MPT:
                    this._mposition = WLocation;
                    break;
                case Grip2DOption.TPT:
                    this._tposition = WLocation;
                    break;
            }

            base.ModifyPoint(RGrip, WLocation);
        }

        /// <summary>
        /// Flips the renderables geometry according to the supplied method and mirror center.
        /// </summary>
        /// <param name="flip">Flip method.</param>
        /// <param name="center">Mirror center.</param>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] pts = new Point3[] { _tposition, _mposition };
            // The mirror centre arrives in outer coordinates and is brought into the local space
            // of the stored points before flipping.
            this.FlipPoints(flip, _pTransform.Matrix.Inverse() * center, pts);
            _tposition = pts[0];
            _mposition = pts[1];
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        #endregion Abstract, Virtual Methods

        #region New Methods

        /// <summary>
        /// Creates the end marker of the leadline at the mark position.
        /// </summary>
        /// <param name="bottomLeft">Leadline position at the frame, used for the arrow direction.</param>
        private void CreateLeadLineEnd(Point3 bottomLeft)
        {
            Point3 tl, tr, bl, br, t, r, b, l, ln, rn;

            switch (_endType)
            {
                case AnnotationEndType.None:
                    break;
                case AnnotationEndType.Circle:
                    // Radius is half of _endSize, so the circle's diameter equals the end size,
                    // e.g. 0.002 gives radius 0.001.
                    GraphicsLibrary.Instance.InsertCircle(_mposition, _endSize / 2);
                    break;
                case AnnotationEndType.Rectangle:
                    // GetApexPoints fills lb, lt, rt, rb in that order, so here tl holds the
                    // lower-left corner, bl the upper-left, tr the upper-right and br the
                    // lower-right. The array therefore runs around the square in order, centred on
                    // the mark. With the default _endSize of 0.002, the square is 0.002 wide.
                    GetApexPoints(_endSize / 2, out tl, out bl, out tr, out br);
                    Point3[] rect = new Point3[] { tl, bl, tr, br };
                    GraphicsLibrary.Instance.InsertPolygon(rect);
                    break;
                case AnnotationEndType.Mirror:
                    // With the same swapped names, the two lines run lower-left to upper-right and
                    // upper-left to lower-right. That draws an X through the mark.
                    GetApexPoints(_endSize / 2, out tl, out bl, out tr, out br);
                    GraphicsLibrary.Instance.InsertLine(tl, tr);
                    GraphicsLibrary.Instance.InsertLine(bl, br);
                    break;
                case AnnotationEndType.ParallelMirror:
                    // GetCenterSidePoints fills t, r, b, l, so here tl is the top point, br the
                    // right, bl the bottom and tr the left. The lines below are one vertical and
                    // one horizontal stroke, a plus centred on the mark.
                    GetCenterSidePoints(_endSize / 2, out tl, out br, out bl, out tr);
                    GraphicsLibrary.Instance.InsertLine(tl, bl);
                    GraphicsLibrary.Instance.InsertLine(tr, br);
                    break;
                case AnnotationEndType.MirrorRectangle:
                    // Combines the X of Mirror with the plus of ParallelMirror: both diagonals and
                    // both axes through the mark.
                    GetApexPoints(_endSize / 2, out tl, out bl, out tr, out br);
                    GetCenterSidePoints(_endSize / 2, out t, out r, out b, out l);
                    GraphicsLibrary.Instance.InsertLine(tl, tr);
                    GraphicsLibrary.Instance.InsertLine(bl, br);
                    GraphicsLibrary.Instance.InsertLine(t, b);
                    GraphicsLibrary.Instance.InsertLine(l, r);
                    break;
                case AnnotationEndType.Arrow:
                    // The arrow points along the leadline, away from the frame attachment point.
                    // When the frame gives no valid attachment point, it points away from the text
                    // position. The two strokes are ARROW_ANGLE either side of that direction and
                    // _endSize long.
                    double angle = Math2D.GetAngleFromXAxis(_mposition, bottomLeft.IsValid() ? bottomLeft : _tposition);
                    ln = Math2D.GetRelativePoint(_mposition, _endSize, (float)angle + ARROW_ANGLE);
                    rn = Math2D.GetRelativePoint(_mposition, _endSize, (float)angle - ARROW_ANGLE);
                    GraphicsLibrary.Instance.InsertLine(_mposition, ln);
                    GraphicsLibrary.Instance.InsertLine(_mposition, rn);
                    break;
            }
        }

        private void GetApexPoints(float dst, out Point3 lb, out Point3 lt, out Point3 rt, out Point3 rb)
        {
            lb = new Point3(_mposition.X - dst, _mposition.Y - dst, 0);
            lt = new Point3(_mposition.X - dst, _mposition.Y + dst, 0);
            rt = new Point3(_mposition.X + dst, _mposition.Y + dst, 0);
            rb = new Point3(_mposition.X + dst, _mposition.Y - dst, 0);
        }

        private void GetCenterSidePoints(float dst, out Point3 t, out Point3 r, out Point3 b, out Point3 l)
        {
            t = new Point3(_mposition.X, _mposition.Y + dst, 0); ;
            r = new Point3(_mposition.X + dst, _mposition.Y, 0);
            b = new Point3(_mposition.X, _mposition.Y - dst, 0);
            l = new Point3(_mposition.X - dst, _mposition.Y, 0);
        }

        /// <summary>
        /// Queries the renderable if holding an elemnt with specified option
        /// </summary>
        /// <param name="gripOpt">Grip option to be checked</param>
        /// <returns>Index of element with this grip option or -1 if not found</returns>
        public int ClippableGripIndex(Grip2DOption gripOpt)
        {
            // only the mark point is clippable
            if (gripOpt == Grip2DOption.MPT)
                return 0;

            return -1;
        }

        /// <summary>
        /// Used to get additional filling type for the renderable
        /// </summary>
        public FlexFill Fill
        {
            get
            {
                // Only the closed end shapes, Circle and Rectangle, get a solid fill in the line
                // colour; all others use the default fill.
                if ((this._endType == AnnotationEndType.Circle) || (this._endType == AnnotationEndType.Rectangle))
                    return new FlexFill(true, FPattern.SOLID, this.Color, this.Color);
                
                return FlexFill.Default;
            }
        }

        #endregion New Methods

        public static float ARROW_ANGLE = 0.261799f; //Angle for line for the arrow that is on the other end of the leadlines
    }

    /// <summary>
    /// Special class to simplify creation of annotation customization,
    /// Is not persisted as explicit property but as a contents of the 
    /// annotation settingss
    /// </summary>
    public class AnnotationConfiguration
    {
        public AnnotationFrameType FrameType;
        public AnnotationEndType EndType;
        public bool FrameVisible;
        public float EndSize;
        public UNIT EndSizeU;

        public ValueHolder EndSizeVH
        {
            // EndSize is expressed in EndSizeU; the setter takes both number and unit from the
            // holder.
            get { return new ValueHolder(EndSize, EndSizeU); }
            set
            {
                EndSize = (float)value.NumVal;
                EndSizeU = (UNIT)value.UNIT;
            }
        }

        public AnnotationConfiguration()
        {
            // Defaults come from the studio settings BomAnFrameType and BomAnEndType, with the
            // frame visible and an end size of 0.002 in the default length unit.
            FrameType = StudioSettings.Instance.BomAnFrameType;
            FrameVisible = true;
            EndType = StudioSettings.Instance.BomAnEndType;
            EndSize = 0.002f;
            EndSizeU = (UNIT)Core.Settings.Settings.GetUnits().GetDefaultUnit(UNIT_CLASS.LENGTH);
        }

        public AnnotationConfiguration(AnnotationFrameType frameType, bool frameVisible, AnnotationEndType endType, float endSize, UNIT endSizeU)
        {
            FrameType = frameType;
            FrameVisible = frameVisible;
            EndType = endType;
            EndSize = endSize;
            EndSizeU = endSizeU;
        }

        public AnnotationConfiguration Clone()
        {
            return new AnnotationConfiguration
            {
                FrameType = this.FrameType,
                FrameVisible = this.FrameVisible,
                EndType = this.EndType,
                EndSize = this.EndSize,
                EndSizeU = this.EndSizeU

            };
        }
    }
}
