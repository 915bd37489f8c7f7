/*
 * Abstract base for the parts of an imported vector symbol: it keeps a symbol position, a list of
 * child entities whose Parent is set to this instance, and a line width and pattern. Create
 * applies the width and pattern to GraphicsLibrary after the base Create. The constructor maps old
 * serialized tags onto the current fields, so older stored data still loads. AfterDeserialize then
 * re-links the children to this instance. Setters that change the look call _TryUpdate with
 * Geometry so the symbol is rebuilt.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    [Serializable]
    public abstract class ImportedVectorSubSymbol : BaseTransformRenderable_NI,
        ILineGraphTypeRenderable, IImportedVectorSubSymbol2D, IImportedVectorSubSymbol {
        #region Parameters

        /// <summary>
        /// Lower bound for the drawn width. The Width getter returns this value whenever the stored
        /// width is missing or at or below it, so 0.0001 reads back as 0.00025, and so does 0.00025
        /// itself. It is a public static field, so changing it affects every instance.
        /// </summary>
        public static float DefaultLineWidth = 0.00025f;

        /// <summary>
        /// Set only by the positional constructor and exposed read-only through SymbolPosition.
        /// </summary>
        [Serialized( "spos" )]
        protected Point3 _sposition;

        [Serialized( "subents" )]
        protected List<BaseEntity> _subEntities;

        /// <summary>
        /// Width passed to the positional constructor; RestoreOriginalWidth writes it back through
        /// Width.
        /// </summary>
        [Serialized( "origw" )]
        protected float _origWidth;

        /// <summary>
        /// Holds the width together with its unit. It stays null until Width or Width_VH is first
        /// set, and the getter treats null as DefaultLineWidth.
        /// </summary>
        [Serialized( "wvh" )]
        protected ValueHolder _width;

        [Serialized( "pattern" )]
        protected LPattern _pattern;

        /// <summary>
        /// Serialized with ShouldAskForSer, but ShouldSerialize below refuses "_layer", so this
        /// value is not written.
        /// </summary>
        [Serialized( "layer", ShouldAskForSer = true )]
        protected int _layer;

        /// <summary>
        /// Passed to SetLineWidth in Create. It is not persisted.
        /// </summary>
        [NonSerialized]
        protected bool _zoomableLines;

        #endregion Parameters

        #region Properties

        public List<BaseEntity> SubEntities {
            get {
                return this._subEntities;
            }
        }

        public float Width {
            get {
                // Floors the result: NumVal 0.0001 gives 0.00025 and NumVal 0.002 gives 0.002. The
                // stored value itself is left unchanged.
                if( this._width == null || this._width.NumVal <= DefaultLineWidth ) {
                    return DefaultLineWidth;
                }
                return (float)this._width.NumVal;
            }
            set {
                if( this._width == null ) {
                    // On first use, creates the holder in the length unit currently set as default
                    // in Settings.
                    this._width = new ValueHolder( value, Settings.GetUnits().GetDefaultUnit( UNIT_CLASS.LENGTH ) );
                } else {
                    this._width.NumVal = value;
                }
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public ValueHolder Width_VH {
            get {
                return this._width;
            }
            set {
                this._width = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public LPattern Pattern {
            get {
                return this._pattern;
            }
            set {
                this._pattern = value;
                this._TryUpdate( RenderableUpdateType.Geometry );
            }
        }

        public Point3 SymbolPosition {
            get {
                return this._sposition;
            }
        }

        #endregion Properties

        #region Constructors

        public ImportedVectorSubSymbol() {
            this._subEntities = new List<BaseEntity>();
            //backward compatibility
            this.AddRemovedField( "disab", typeof( bool) );
            // Each tag registered here is recognized when older data is read; only "w" has a
            // callback that turns the value into current state.
            this.AddRemovedField( "layer", typeof( int ) );
            this.AddRemovedField( "wu", typeof( UNIT ) );
            this.AddRemovedField( "tr", typeof( ValueHolderList ) );
            this.AddRemovedField( "rt", typeof( ValueHolder ) );
            this.AddRemovedField( "sc", typeof( ValueHolder ) );
            // Older data stored the width as a plain float under "w". The callback routes it
            // through the Width setter, which creates the ValueHolder when needed.
            this.AddRemovedField( "w", typeof( float ), value => {
                this.Width = (float)value;
            } );
        }

        public ImportedVectorSubSymbol( Point3 position, float width, LPattern pattern ) : this() {
            this._sposition = position;
            // The value of the assignment is the argument itself, not the floored getter result,
            // so a width of 0.0001 stores 0.0001 in _origWidth while Width reads 0.00025.
            this._origWidth = this.Width = width;
            this._pattern = pattern;
            this._TransferSelectionAct = true;
            this._TreeNodeVisible = false;
        }

        #endregion Constructors

        #region Methods

        #region Public Methods

        public void RestoreOriginalWidth() {
            // The restored value is still floored by the Width getter when read.
            this.Width = this._origWidth;
            this._TryUpdate( RenderableUpdateType.Geometry );
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Sets the back-reference as well as adding to the list; the same entity added twice
        /// appears twice.
        /// </summary>
        public void Add( BaseEntity be ) {
            this._subEntities.Add( be );
            be.Parent = this;
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        protected override void Create() {
            base.Create();

            // Uses the floored Width. Applied after base.Create, so lines inserted afterwards in
            // an overriding Create use this width and pattern with flat caps.
            GraphicsLibrary.Instance.SetLineWidth( this.Width, this._zoomableLines );
            GraphicsLibrary.Instance.SetLinePattern( this._pattern, LCap.Flat, LCap.Flat );
        }

        /// <summary>
        /// Called after the renderable's deserialization.
        /// </summary>
        public override void AfterDeserialize() {
            base.AfterDeserialize();

            //restore parent of sub-entities
            foreach( BaseEntity item in this._subEntities ) {
                item.Parent = this;
            }
        }

        public void FlipPoints( FlipMethod flip, Point3 center ) {
            foreach( BaseEntity item in this._subEntities ) {
                // The flip center is mapped through the inverse of the transform matrix, so
                // children flip about the same spot expressed in the symbol's untransformed
                // coordinates.
                item.FlipPoints( flip, this._pTransform.Matrix.Inverse() * center );
            }

            this._TryUpdate( RenderableUpdateType.Geometry );
        }

        public override bool ShouldSerialize( string fieldName ) {
            // Compares against the C# field name, not the serialized tag "layer".
            if( fieldName == "_layer" ) {
                return false;
            }

            return base.ShouldSerialize( fieldName );
        }

        #endregion Protected Methods

        #region Helper Methods

        protected static FlexFont CheckDeserializedFont( FlexFont font ) {
            // Repairs a family name that was stored as a bracketed key=value pair: "[Name=X]"
            // becomes "X". Only the text between the first and second '=' is kept.
            if( font.FamilyName.Contains( "=" ) ) {
                //fix for wrongly serialized family name
                font.FamilyName = font.FamilyName.Trim( '[', ']' ).Split( '=' )[1];
            }
            return font;
        }

        #endregion Helper Methods

        #endregion Methods
    }
}
