/*
 * Represents an imported dimension subsymbol drawn in gray with line and text content, carrying a
 * font and a text rotation. Create builds the base symbol, sets a center-left baseline text
 * alignment, then has each dimension sub-entity draw itself. After loading, the checked font is
 * copied onto every dimension sub-entity.
 */
using System;
using System.Linq;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.Common.Extensions;

using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Imported Vector Subsymbol Dimension
    /// </summary>
    [Serializable]
    [SerializedClass("r2_isubsymdim")]
    public class ImportedVectorSubSymbolDim : ImportedVectorSubSymbol, IImportedVectorDimensionRenderable, IImportedVectorTextRenderable, ILineGraphTypeRenderable
    {
        public static readonly FlexColor DimColor = FlexColor.Gray50;

        [Serialized("font")]
        protected FlexFont _font;

        /// <summary>
        /// Not persisted. The parameterless constructor leaves it NaN, and only the positional
        /// constructor stores a real rotation, which Direction returns.
        /// </summary>
        [NonSerialized]
        private float _trot = float.NaN;

        public ImportedVectorSubSymbolDim()
        {
            Init(DimColor);
        }

        public ImportedVectorSubSymbolDim(Point3 position, FlexFont font, float textRotation) : base(position, 0f, LPattern.SOLID)
        {
            Init(DimColor);
            _font = font;
            _trot = textRotation;
        }

        private void Init(FlexColor color)
        {
            // Adds the line and text flags to those the base already set.
            _ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            Color = color;

            // Remove from 'R2_ISUBSYMDIM'
            this.AddRemovedField("fill", typeof(FlexFill)); // no custom action = removed
        }

        public FlexFont Font => _font;

        public float Direction => _trot;  

        protected override void Create()
        {
            base.Create();

            // Set before the loop so that each sub-entity draws with this alignment. Every item in
            // _subEntities must be an EntDimBase, or the cast in the loop throws.
            GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.CL, TxtVLocation.Baseline);

            foreach (EntDimBase ent in _subEntities)
            {
                ent.Create();
            }
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // The font is checked first, so the value pushed to the dimension sub-entities is the
            // checked one; OfType skips entities of any other kind.
            _font = CheckDeserializedFont(_font);

            foreach (var de in SubEntities.OfType<EntDimBase>())
                de.Font = Font;
        }
    }
}
