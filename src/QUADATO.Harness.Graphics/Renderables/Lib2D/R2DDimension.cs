/*
 * Models a 2D dimension annotation: two measured points and a text anchor are stored in local
 * coordinates, and the world-facing properties map them through _pTransform.Matrix or its inverse.
 * Unless the dimension is fixed or uses custom text, the label is recomputed from the distance
 * between the points and formatted through a length Property, optionally with units. Create lays
 * out the label, extension lines, dimension line and end marks through MathUtils, and caches the
 * measured text size per text and font. Grip points are kept as offsets from the text anchor.
 * RepositionPoints bakes the transform into the stored points, the cached size and the scale
 * ratio.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    [Serializable]
    [SerializedClass( "r2_dimension" )]
    [UvcClass( "r2_dimension" )]
    public class R2DDimension : BaseTransform2DTextRenderable {
        #region Parameters

        /// <summary>
        /// Defines the width of the dimension lines.
        /// </summary>
        private const float DimensionWidth = 0.00018f;

        /// <summary>
        /// First measured point, stored in local coordinates; world values come from multiplying by
        /// _pTransform.Matrix.
        /// </summary>
        [Serialized( "pt1" )]
        protected Point3 _point1;

        [Serialized( "pt2" )]
        protected Point3 _point2;

        /// <summary>
        /// Text anchor in local coordinates; Create translates the construction frame here, and
        /// grip points are stored as offsets from it.
        /// </summary>
        [Serialized( "tpos" )]
        protected Point3 _tpos;

        [Serialized( "text" )]
        protected string _text;

        /// <summary>
        /// The default prefix and suffix wrap every shown label, so a computed "12.5 mm" is
        /// displayed as "[12.5 mm]".
        /// </summary>
        [Serialized( "textPrefix" )]
        protected string _textPrefix = "[";

        [Serialized( "textSuffix" )]
        protected string _textSuffix = "]";

        /// <summary>
        /// Measured label string; ComputeOriginalText and ComputeValueFromPosition overwrite it
        /// together with _text.
        /// </summary>
        [Serialized( "orgtext" )]
        protected string _originalText;

        /// <summary>
        /// When true, Create keeps the existing label, the two point grips are not created, and
        /// Transform rather than Scale is disabled.
        /// </summary>
        [Serialized( "fixdim" )]
        protected bool _fixDim;

        [Serialized( "tbrckt" )]
        protected TextBrackets _tbrackets;

        [Serialized( "tfont" )]
        protected FlexFont _tfont;

        [Serialized( "ori" )]
        protected DimOrientation _orient;

        /// <summary>
        /// Unit lists used to convert each point to and from value holders; only the full
        /// constructor creates them.
        /// </summary>
        [Serialized( "p1u" )]
        protected Unit2List _Point1_U;

        [Serialized( "p2u" )]
        protected Unit2List _Point2_U;

        [Serialized( "tposu" )]
        protected Unit2List _TextPosition_U;

        /// <summary>
        /// Cached measured text size; a zero vector means it has not been measured yet, and
        /// RepositionPoints scales it by the transform.
        /// </summary>
        [Serialized( "textsize" )]
        private Vector3 _tsize;

        /// <summary>The text and font that <see cref="_tsize"/> was measured for.</summary>
        [NonSerialized]
        private string _tsizeText;

        /// <summary>
        /// Compared with _tfont through Equals, so assigning an equal font does not force a new
        /// measurement.
        /// </summary>
        [NonSerialized]
        private FlexFont _tsizeFont;

        /// <summary>
        /// Starts at (1, 1, 0) and is multiplied by each repositioning scale; the layout math and
        /// the line padding both use it.
        /// </summary>
        [Serialized( "scaleratio" )]
        private Vector3 _scaleRatio;

        /// <summary>
        /// Length property rebuilt by Initialize rather than deserialized; it parses and formats
        /// the label value.
        /// </summary>
        [NonSerialized]
        protected Property _Prop;

        /// <summary>
        /// When true, ComputeText leaves _text alone, Create does not recompute from the points,
        /// and CreateTextToShow shows _text instead of _originalText.
        /// </summary>
        [Serialized( "iscustomtext" )]
        protected bool _isCustomText;

        [Serialized( "showunits" )]
        protected bool _ShowUnits;

        [Serialized( "showLines" )]
        private bool _showLines;

        #endregion Parameters

        #region Properties

        [Editable( Name = "pgnPoint1", Description = "pgdPoint1", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.Units )]
        [ForceRefresh]
        public ValueHolderList Point1_VH {
            get {
                // Returns the world position converted with this point's unit list; the setter
                // goes through ModifyPointUI with the point-1 grip option, the same path a grip
                // drag takes.
                return this.ToValueHolderList( this._pTransform.Matrix * this._point1, this._Point1_U );
            }
            set {
                this.ModifyPointUI( Grip2DOption.DIMENSION_POINT1, this.FromValueHolderList( value, this._Point1_U ) );
            }
        }

        [Editable( Name = "pgnPoint2", Description = "pgdPoint2", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.Units )]
        [ForceRefresh]
        public ValueHolderList Point2_VH {
            get {
                // Same conversion as Point1_VH, but for the second point and its own unit list.
                return this.ToValueHolderList( this._pTransform.Matrix * this._point2, this._Point2_U );
            }
            set {
                this.ModifyPointUI( Grip2DOption.DIMENSION_POINT2, this.FromValueHolderList( value, this._Point2_U ) );
            }
        }

        public ValueHolderList TextPosition_VH {
            get {
                // Text anchor in world space; assignments are routed through the text-position
                // grip option.
                return this.ToValueHolderList( this._pTransform.Matrix * this._tpos, this._TextPosition_U );
            }
            set {
                this.ModifyPointUI( Grip2DOption.DIMENSION_TEXTPOSITION, this.FromValueHolderList( value, this._TextPosition_U ) );
            }
        }

        [Editable( Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.DimensionTypeEditor", Name = "pgnOrientation", Description = "pgdOrientation", Category = "pgcAdvanced" )]
        public DimOrientation Orientation {
            get {
                return this._orient;
            }
            set {
                this._orient = value;
                // SetDimOrientation only acts on INVALID, so assigning INVALID resolves the
                // orientation again from how the points are aligned.
                this.SetDimOrientation();
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        [Editable( Name = "pgnShowLines", Description = "pgdShowLines", Category = "pgcAppearance" )]
        public bool ShowLines {
            get {
                return this._showLines;
            }
            set {
                this._showLines = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public string TextUI {
            get {
                return this._text;
            }
            set {
                // Unlike IsCustomText, this does not call ComputeText, so a non-custom dimension
                // may have the value overwritten on the next recompute.
                this._text = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public bool ShowUnits {
            get {
                return this._ShowUnits;
            }
            set {
                this._ShowUnits = value;
                // ComputeText runs before the update so the label switches format; with custom
                // text the label is left unchanged.
                this.ComputeText();
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        [Editable( Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.FontEditor", Name = "pgnFont", Description = "pgdFont", Category = "pgcAppearance" )]
        public FlexFont FontUI {
            get {
                return this._tfont;
            }
            set {
                this._tfont = value;
                // TextFont assigns _tfont again and requests its own update, so one assignment
                // triggers two update requests.
                this.TextFont = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        /// <summary>
        /// Scale.
        /// </summary>
        public override ValueHolder Scale_VH {
            get {
                return base.Scale_VH;
            }
            set {
                base.Scale_VH = value;
            }
        }

        public override Point3List ControlPoints {
            get {
                Point3List pL;

                // Appends the measured points, the anchor and the font size to the base points;
                // the setter below reads them back at indices 3 to 6.
                pL = base.ControlPoints;
                pL.Add( this._point1 );
                pL.Add( this._point2 );
                pL.Add( this._tpos );
                pL.Add( new Point3( this._tfont.Size, 0, 0 ) );
                return pL;
            }
            set {
                Point3List pL;

                pL = value;
                // A null list, or one of any length other than 7, is ignored and nothing changes.
                if( pL != null && pL.Count == 7 ) {
                    base.ControlPoints = value;
                    this._point1 = pL[3];
                    this._point2 = pL[4];
                    this._tpos = pL[5];
                    // The font size travels as the X component of the seventh point.
                    this._tfont.Size = pL[6].X;
                    this.ComputeText();
                    this._TryUpdate( RenderableUpdateType.Geometry );
                    this.UpdateGripPoints();
                }
            }
        }

        public Point3 LeaderPoint1 {
            get {
                return this._pTransform.Matrix * this._point1;
            }
            set {
                // The world value is brought into local space with the inverse matrix, matching
                // how the getter maps local to world.
                this._point1 = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public Point3 LeaderPoint2 {
            get {
                return this._pTransform.Matrix * this._point2;
            }
            set {
                this._point2 = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public Point3 TextPosition {
            get {
                return this._pTransform.Matrix * this._tpos;
            }
            set {
                this._tpos = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public FlexFont TextFont {
            get {
                return this._tfont;
            }
            set {
                this._tfont = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public string OriginalText {
            get {
                return this._originalText;
            }
            set {
                this._originalText = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public string Text {
            get {
                return this._text;
            }
            set {
                this._text = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public TextBrackets Brackets {
            set {
                this._tbrackets = value;
            }
        }

        public bool IsCustomText {
            get {
                return this._isCustomText;
            }
            set {
                this._isCustomText = value;
                this.ComputeText();
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public string TextPrefix {
            get {
                return this._textPrefix;
            }
            set {
                this._textPrefix = value;
                this.ComputeText();
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public string TextSuffix {
            get {
                return this._textSuffix;
            }
            set {
                this._textSuffix = value;
                this.ComputeText();
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="R2DDimension"/> class.
        /// </summary>
        public R2DDimension() {
            // Leaves the points, font and unit lists unassigned; only the defaults from Initialize
            // and bracket None are set.
            this.Initialize();

            this._tbrackets = TextBrackets.None;
        }

        private void Initialize() {
            this._ShowUnits = true;
            this._showLines = true;
            this._ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            // Value starts at zero in the length unit taken from Settings when the dimension is
            // constructed.
            this._Prop = new Property( UNIT_CLASS.LENGTH, new ValueHolder( 0.0, (UNIT)Settings.GetUnits().Length ) );
            this._scaleRatio = new Vector3( 1f, 1f, 0f );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R2DDimension"/> class.
        /// </summary>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <param name="textPosition">The text position.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="fixDim"></param>
        /// <param name="text">The text.</param>
        /// <param name="brackets">The brackets.</param>
        /// <param name="font">The font.</param>
        /// <param name="register"></param>
        public R2DDimension( Point3 point1, Point3 point2, Point3 textPosition, DimOrientation orientation, bool fixDim, string text, TextBrackets brackets, FlexFont font, bool register ) {
            this.Initialize();

            this._Width = DimensionWidth;
            this._Color = FlexColor.Gray50;
            this._point1 = point1;
            this._point2 = point2;
            this._tpos = textPosition;
            this._orient = orientation;
            this._fixDim = fixDim;
            this._text = text;
            // The given text seeds both strings; ComputeText then replaces them with the parsed
            // and formatted value unless the text is custom.
            this._originalText = text;
            this._tfont = font;
            this._tbrackets = brackets;

            // Order matters: ComputeText needs _Prop from Initialize, SetDimOrientation needs the
            // points, and SetDisabledActions needs _fixDim.
            this.ComputeText();
            this.SetDimOrientation();
            this.SetDisabledActions();

            this._Point1_U = new Unit2List();
            this._Point2_U = new Unit2List();
            this._TextPosition_U = new Unit2List();

            if( register ) {
                this.Register();
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Builds prefix, label and suffix; with prefix "[", original text "5 m" and suffix "]" the
        /// result is "[5 m]". Both bracket cases currently produce the same string.
        /// </summary>
        public virtual string CreateTextToShow() {
            string text;

            text = string.Empty;
            switch( this._tbrackets ) {
                case TextBrackets.RealLength:
                    text = string.Format( "{0}{1}{2}", this._textPrefix, this.IsCustomText ? this._text : this._originalText, this._textSuffix );
                    break;

                default:
                    text = string.Format( "{0}{1}{2}", this._textPrefix, this.IsCustomText ? this._text : this._originalText, this._textSuffix );
                    break;
            }
            return text;
        }

        protected override void Create() {
            Point3 PDimLeaderStart;
            Point3 PDimLeaderEnd;
            Point3 PDim1;
            Point3 PDim2;
            Point3 PDimBaseLine11;
            Point3 PDimBaseLine12;
            Point3 PDimBaseLine21;
            Point3 PDimBaseLine22;
            float TextOrtho;
            float TextParal;
            float TextParal2;
            TxtHLocation hloc = TxtHLocation.CENTER;
            TxtVLocation vloc = TxtVLocation.MIDDLE;
            string textToShow;
            Vector3 textSize;

            PDimLeaderStart = Point3.Invalid;

            // Without a valid text anchor nothing is built, including base.Create.
            if( !this._tpos.IsValid() ) {
                return;
            }

            base.Create();

            // Fixed or custom dimensions keep their label; otherwise the value is measured again
            // from the current points before the text is formatted.
            if( !this._fixDim && !this._isCustomText ) {
                this.ComputeValueFromPosition();
            }
            textToShow = this.CreateTextToShow();

            // Fills the leader start, the text alignment and the text rotation _trot by reference,
            // and returns the perpendicular and parallel text offsets used for the extension
            // lines.
            MathUtils.ComputeDimensionCoordinates( this._point1, this._point2, this._tpos, this._orient, ref PDimLeaderStart, ref hloc, ref vloc, ref this._trot, this._scaleRatio, out TextOrtho, out TextParal, out TextParal2 );

            // The construction frame is placed at the text anchor before the text is added.
            Construction.Init( Matrix4.FromTranslation( this._tpos ) );

            this.TransformText( textToShow, this._tpos, this._tfont, hloc, vloc, true );

            // Calculate dimension text size only once for a text and font.
            // A scale changes the font, so the size is measured again in UCS.
            if( this._tsize.IsZero() || textToShow != this._tsizeText || !this._tfont.Equals( this._tsizeFont ) ) {
                // The size comes from the graphics library for the exact shown string, so prefix
                // or suffix changes also trigger a new measurement.
                this._tsize = GraphicsLibrary.Instance.GetTextSize( this, textToShow );
                this._tsizeText = textToShow;
                this._tsizeFont = this._tfont;
            }
            textSize = this._tsize;

            // Adjusts the layout for the measured text size and returns the dimension line ends,
            // the leader end and the four end-mark points.
            MathUtils.ComputeDimensionCoordinates_CorrectOuterText( this._point1, this._point2, this._tpos, PDimLeaderStart, textSize, this._orient, TextOrtho, TextParal, TextParal2, this._scaleRatio, out PDim1, out PDim2, out PDimLeaderEnd, out PDimBaseLine11, out PDimBaseLine12, out PDimBaseLine21, out PDimBaseLine22 );

            // With ShowLines off only the text is emitted.
            if( this.ShowLines ) {
                GraphicsLibrary.Instance.SetLineWidth( this._Width );
                GraphicsLibrary.Instance.SetLinePattern( this._Pattern, LCap.Flat, LCap.Flat );

                // Extension line from point 1, lengthened past the offset by the scaled padding in
                // the offset's sign direction; an offset of -2 with padding p reaches -2 - p.
                GraphicsLibrary.Instance.InsertLine( this._point1, Math2D.GetRelativePoint( this._point1, TextOrtho + ( MathUtils.Sgn( TextOrtho ) * ( MathConstants.DIM_PADDING * this._scaleRatio.X ) ), TextParal2 ) );
                // Same construction for point 2, using the parallel offset as its first distance.
                GraphicsLibrary.Instance.InsertLine( this._point2, Math2D.GetRelativePoint( this._point2, TextParal + ( MathUtils.Sgn( TextParal ) * ( MathConstants.DIM_PADDING * this._scaleRatio.X ) ), TextParal2 ) );

                GraphicsLibrary.Instance.InsertLine( PDim1, PDim2 );

                // Each pair of short lines from a leader end to two baseline points draws the mark
                // at that end of the dimension line.
                GraphicsLibrary.Instance.InsertLine( PDimLeaderStart, PDimBaseLine11 );
                GraphicsLibrary.Instance.InsertLine( PDimLeaderStart, PDimBaseLine12 );
                GraphicsLibrary.Instance.InsertLine( PDimLeaderEnd, PDimBaseLine21 );
                GraphicsLibrary.Instance.InsertLine( PDimLeaderEnd, PDimBaseLine22 );
            }
        }

        /// <summary>
        /// Point grips are offsets from the anchor, and the text grip sits at zero offset; fixed
        /// dimensions get only the text grip.
        /// </summary>
        protected override void CreateGripPoints() {
            base.CreateGripPoints();

            if( !this._fixDim ) {
                this._GripPoints.Add( this._point1 - this._tpos, Grip2DOption.DIMENSION_POINT1 );
                this._GripPoints.Add( this._point2 - this._tpos, Grip2DOption.DIMENSION_POINT2 );
            }

            this._GripPoints.Add( Point3.Zero, Grip2DOption.DIMENSION_TEXTPOSITION );
            this.UpdateGripPoints();
        }

        public override void RepositionPoints() {
            // Applies the current transform to the stored points so that they hold world
            // coordinates before the base resets the transform.
            this._point1 = this._pTransform.Matrix * this._point1;
            this._point2 = this._pTransform.Matrix * this._point2;
            this._tpos = this._pTransform.Matrix * this._tpos;

            // The font is passed by reference so the recomputation can adjust it for the new
            // transform.
            this.RecomputeText( ref this._tfont );
            // The cached size and the ratio are scaled by the same factor as the geometry, so
            // padding and layout follow the scale.
            this._tsize *= this._pTransform.Scale;
            this._scaleRatio *= this._pTransform.Scale;

            base.RepositionPoints();
        }

        /// <summary>
        /// The location is stored as given; moving either measured point reformats the label,
        /// moving the text anchor does not.
        /// </summary>
        public override void ModifyPoint( R2DGripPoint RGrip, Point3 WLocation ) {
            switch( RGrip.Options ) {
                case Grip2DOption.DIMENSION_POINT1:
                    this._point1 = WLocation;
                    this.ComputeText();
                    break;
                case Grip2DOption.DIMENSION_POINT2:
                    this._point2 = WLocation;
                    this.ComputeText();
                    break;
                case Grip2DOption.DIMENSION_TEXTPOSITION:
                    this._tpos = WLocation;
                    break;
            }
            base.ModifyPoint( RGrip, WLocation );
        }

        /// <summary>
        /// Sets the disabled actions.
        /// </summary>
        protected override void SetDisabledActions() {
            base.SetDisabledActions();

            // Fixed dimensions cannot be transformed, and free dimensions cannot be scaled; both
            // keep the base restrictions.
            if( this._fixDim ) {
                this._disabledActions |= RenderableActionType.Transform;
            } else {
                this._disabledActions |= RenderableActionType.Scale;
            }
        }

        /// <summary>
        /// Sets the disabled actions.
        /// </summary>
        public override void AfterEstablished() {
            // Reapplies the restrictions once the object is established, since _fixDim may have
            // come from deserialized data.
            this.SetDisabledActions();
        }

        public override void FlipPoints( FlipMethod flip, Point3 center ) {
            Point3[] points;

            points = new Point3[] { this._point1, this._point2, this._tpos };
            // The flip center is brought into local space because the three points are stored
            // locally.
            this.FlipPoints( flip, this._pTransform.Matrix.Inverse() * center, points );
            this._point1 = points[0];
            this._point2 = points[1];
            this._tpos = points[2];

            this._TryUpdate( RenderableUpdateType.Geometry );
        }

        public override void AfterDeserialize() {
            base.AfterDeserialize();

            // When the deserialized original text is null or empty, the shown text is used in its
            // place.
            if( string.IsNullOrEmpty( this._originalText ) ) {
                this._originalText = this._text;
            }
        }

        #endregion Methods

        #region Helper Methods

        /// <summary>
        /// Computes the text.
        /// </summary>
        private void ComputeText() {
            // Custom labels are left untouched; otherwise the value is parsed again and the shown
            // text follows the original.
            if( !this._isCustomText ) {
                this.ComputeOriginalText();
                this._text = this._originalText;
            }
        }

        private void SetDimOrientation() {
            // Only an INVALID orientation is resolved; for points (0,0) and (5,0) the Y difference
            // is zero, so HORIZONTAL is chosen. Coincident points end as VERTICAL because that
            // check runs last.
            if( this._orient == DimOrientation.INVALID ) {
                this._orient = DimOrientation.PARAL;
                if( MathUtils.Abs( this._point1.Y - this._point2.Y ) < 1e-05f ) {
                    this._orient = DimOrientation.HORIZONTAL;
                }
                if( MathUtils.Abs( this._point1.X - this._point2.X ) < 1e-05f ) {
                    this._orient = DimOrientation.VERTICAL;
                }
            }
        }

        public void ComputeOriginalText() {
            string retVal;

            retVal = string.Empty;
            // Parses the stored label into _Prop; the string written to retVal is not used.
            this._Prop.Parse( this._originalText, ref retVal );

            if( this._ShowUnits ) {
                // Both strings are rewritten, so the parsed value is normalized to the current
                // format with or without units.
                this._text = this._originalText = this._Prop.ValuesStringProperty;
            } else {
                this._text = this._originalText = this._Prop.ValueHolder.StrVal;
            }
        }

        /// <summary>
        /// Computes the value and the text.
        /// </summary>
        public void ComputeValueFromPosition() {
            ValueHolder VH;
            Vector3 v;
            Point3 p;

            // The value is the straight distance between the local points: (0,0,0) to (3,4,0)
            // gives 5, which SetUpStrVal then formats.
            VH = this._Prop.ValueHolder;
            p = this._point2 - this._point1;
            v = p.ToVector3();
            VH.NumVal = v.Length;
            this._Prop.SetUpStrVal();

            if( this._ShowUnits ) {
                this._text = this._originalText = this._Prop.ValuesStringProperty;
            } else {
                this._text = this._originalText = this._Prop.ValueHolder.StrVal;
            }
        }

        /// <summary>
        /// Maps the two measured-point grips to indices 0 and 1; any other grip option gives -1.
        /// </summary>
        public int ClippableGripIndex( Grip2DOption gripOpt ) {
            switch( gripOpt ) {
                case Grip2DOption.DIMENSION_POINT1:
                    return 0;

                case Grip2DOption.DIMENSION_POINT2:
                    return 1;
            }
            return -1;
        }

        #endregion Helper Methods
    }
}
