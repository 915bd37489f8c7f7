/*
 * Represents an imported text subsymbol whose sub-entities are EntText items. Each one is inserted
 * as adjusted text through GraphicsLibrary.Instance, using the symbol's font and a rotation taken
 * from the first text entity. Init registers legacy alignment fields so that older saved data
 * restores _hLocation and _vLocation, and it drops other fields that are no longer used. Create
 * chooses between per-entity and symbol-wide locations, and CreateKeyPoints reduces all sub-entity
 * key points to at most four extreme points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Common.Extensions;
using System.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Imported Vector Subsymbol Text
    /// </summary>
    [Serializable]
    [SerializedClass("r2_isubsymtxt")]
    public class ImportedVectorSubSymbolText : ImportedVectorSubSymbol, IImportedVectorTextRenderable
    {
        [Serialized("font")]
        protected FlexFont _font;

        /// <summary>
        /// Not persisted. Init sets it to CL, and the legacy hal field replaces that when older
        /// data holds it.
        /// </summary>
        [NonSerialized]   // deprecated, actually loaded from text entity
        protected TxtHLocation _hLocation;
        /// <summary>
        /// Not persisted. Init sets it to Baseline, and the legacy val field replaces that when
        /// older data holds it.
        /// </summary>
        [NonSerialized]   // deprecated, actually loaded from text entity
        protected TxtVLocation _vLocation;

        /// <summary>
        /// Overwritten from Direction at the start of every Create, before any text is inserted.
        /// </summary>
        [Serialized("trot")]
        protected float _trot;

        public ImportedVectorSubSymbolText()
        {
            Init(FlexColor.Black);
        }

        public ImportedVectorSubSymbolText(Point3 SymbolPosition, FlexFont Font, FlexColor Color)
        {
            Init(Color);
            _font = Font;
        }

        private void Init(FlexColor color)
        {
            // Each instance starts with its own empty sub-entity list.
            _subEntities = new List<BaseEntity>();
            _ContentType |= GRAPH_TYPE.TEXT;
            Color = color;
            _TransferSelectionAct = true;
            
            // no edit on subsymbol elements = no individual selection
            _TreeNodeVisible = false;
           
            _hLocation = TxtHLocation.CL; // default
            _vLocation = TxtVLocation.Baseline;

            // Remove from 'R2_ISUBSYMTXT'
            this.AddRemovedField("hal", typeof(TxtHLocation), value =>
            {
                _hLocation = (TxtHLocation)value;
            });
            this.AddRemovedField("val", typeof(TxtVLocation), value =>
            {
                _vLocation = (TxtVLocation)value;
            });

            // Remove from all inherited 'ISUBSYM' classes
            this.AddRemovedField("spos", typeof(Point3)); // no custom action = removed
            this.AddRemovedField("origw", typeof(float));
            this.AddRemovedField("fill", typeof(FlexFill));
        }

        public FlexFont Font => _font;

        /// <summary>
        /// Taken from the first sub-entity, which must be an EntText; an empty symbol reports 0.
        /// </summary>
        public float Direction
        {
            get
            {
                if (_subEntities.Count > 0)
                    return ((EntText)_subEntities[0]).Direction;
                else
                    return 0;
            }
        }

        protected override void Create()
        {
            base.Create();

            _trot = Direction;

            // The per-entity branch runs unless both stored locations differ from their defaults.
            // In the other branch each entity still gets its own call but uses the symbol's
            // locations. Alignment is converted by name, so if an entity alignment has no
            // TxtAlignment value of the same name, Enum.Parse throws.
            if (_hLocation == TxtHLocation.CL || _vLocation == TxtVLocation.Baseline)
            {
                // insert each text entity individually
                foreach (EntText entity in _subEntities)
                {
                    InsertText(new Point3[] { entity.Position }, new string[] { entity.Text }, entity.HLocation, entity.VLocation, (TxtAlignment)Enum.Parse(typeof(TxtAlignment), entity.Alignment.ToString()), entity.Spacing);
                }
            }
            else
            {
                // insert all in one block
                foreach (EntText entity in _subEntities)
                {
                    InsertText(new Point3[] { entity.Position }, new string[] { entity.Text }, _hLocation, _vLocation, (TxtAlignment)Enum.Parse(typeof(TxtAlignment), entity.Alignment.ToString()), entity.Spacing);
                }
            }
        }

        /// <summary>
        /// Keeps the leftmost, rightmost, lowest and highest key points, using strict comparisons
        /// so the first point wins any tie. Example: points (0,0), (2,1) and (1,3) give minX (0,0),
        /// maxX (2,1), minY (0,0) and maxY (1,3). minY repeats minX and is skipped, which leaves
        /// three points.
        /// </summary>
        protected override void CreateKeyPoints()
        {
            Point3 minX = Point3.Invalid;
            Point3 maxX = Point3.Invalid;
            Point3 minY = Point3.Invalid;
            Point3 maxY = Point3.Invalid;

            foreach (var se in _subEntities)
            {
                foreach (var kp in se.CreateKeyPoints())
                {
                    if (!minX.IsValid() || minX.x > kp.x)
                        minX = kp;
                    if (!maxX.IsValid() || maxX.x < kp.x)
                        maxX = kp;
                    if (!minY.IsValid() || minY.y > kp.y)
                        minY = kp;
                    if (!maxY.IsValid() || maxY.y < kp.y)
                        maxY = kp;
                }
            }

            _KeyPoints = new Point3List(4);

            // Always added, so when the sub-entities yield no key points the list holds one
            // invalid point.
            _KeyPoints.Add(minX);

            if (minX != maxX)
                _KeyPoints.Add(maxX);

            if (minX != minY && maxX != minY)
                _KeyPoints.Add(minY);
            
            if (minX != maxY && maxX != maxY && minY != maxY)
                _KeyPoints.Add(maxY);
            
        }

        public override void AfterDeserialize()
        {
            // Done before base.AfterDeserialize, so the base runs with the checked font.
            _font = CheckDeserializedFont(_font);
           
            base.AfterDeserialize();
        }

        private void InsertText(IEnumerable<Point3> poss, IEnumerable<string> texts, TxtHLocation hlocation, TxtVLocation vlocation, TxtAlignment alignment, FlexSpacing spacing)
        {
            // horizontal and vertical alignment for SetBoundingBox
            GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.CL, TxtVLocation.Baseline, alignment);
            // CRLF line breaks become LF and null strings become empty. The requested locations
            // and _trot are passed here, while the call above sets the library to CL and Baseline
            // with the entity's alignment.
            GraphicsLibrary.Instance.InsertAdjustedText(poss, texts.Select(str => str?.Replace("\r\n", "\n") ?? string.Empty), _font, spacing, _trot, hlocation, vlocation, true, true);

            // The text path is the unit direction (cos, sin) of the rotation in the XY plane.
            GraphicsLibrary.Instance.SetTextPath(this, new Vector3(MathUtils.Cos(_trot), MathUtils.Sin(_trot), 0f));
        }
    }
}
