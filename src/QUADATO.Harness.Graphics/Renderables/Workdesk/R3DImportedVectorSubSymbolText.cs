/*
 * 3D parts of imported vector symbols that carry text. The shared base builds the node style from
 * a font and colour and keeps a fixed text direction. The text variant always uses direction 0 and
 * the caller's colour. The dimension variant keeps the given direction and forces the dimension
 * colour and a dotted line pattern into its style. Each variant has a FromNIRenderable factory
 * that converts the matching imported sub-symbol into this form.
 */
using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Workdesk
{
    [Serializable]
    public abstract class R3DImportedVectorSubSymbolTextBase : R3DImportedVectorSubSymbol
        , IImportedVectorTextRenderable
    {
        #region Construction

        protected R3DImportedVectorSubSymbolTextBase() { }

        protected R3DImportedVectorSubSymbolTextBase(Point3 point3, float textRotation
            , FlexFont font, FlexColor color, IRenderableParams param)
            : base(GetStyle(font, color), param)
        {
            // Fixed at construction; the private setter keeps it read-only from outside.
            Direction = textRotation;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Default font when the style has none.
        /// </summary>
        public FlexFont Font => _SceneNode.Style.Font ?? FlexFont.Default;

        public float Direction { get; private set; }

        #endregion
    }

    [SerializedClass("r3_isubsym_T")]
    public class R3DImportedVectorSubSymbolText : R3DImportedVectorSubSymbolTextBase
    {
        #region Construction

        /// <summary>
        /// <attention>Only for serialization problems</attention>
        /// </summary>
        protected R3DImportedVectorSubSymbolText() { }

        public R3DImportedVectorSubSymbolText(Point3 point3
            , FlexFont flexFont, FlexColor flexColor, IRenderableParams param)
            : base(point3, 0, flexFont, flexColor, param)
        { }

        #endregion

        #region Overrides

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_isubsym_T;

        #endregion

        #region Methods

        /// <summary>
        /// Only position, font and colour are carried over; the direction is always 0.
        /// </summary>
        internal static R3DImportedVectorSubSymbolText FromNIRenderable(ImportedVectorSubSymbolText txtOld, IRenderableParams param) =>
            new R3DImportedVectorSubSymbolText(txtOld.SymbolPosition, txtOld.Font, txtOld.Color, param);

        #endregion
    }

    [SerializedClass("r3_isubsym_D")]
    public class R3DImportedVectorSubSymbolDim : R3DImportedVectorSubSymbolTextBase, IImportedVectorDimensionRenderable
    {
        #region Construction

        /// <summary>
        /// <attention>Only for serialization problems</attention>
        /// </summary>
        protected R3DImportedVectorSubSymbolDim() { }

        public R3DImportedVectorSubSymbolDim(Point3 point3, FlexFont flexFont
            , float textRotation, IRenderableParams param)
            : base(point3, textRotation, flexFont, ImportedVectorSubSymbolDim.DimColor, param)
        {
            Width = 250E-6f;
            Pattern = LPattern.Dotted;
            // Width and Pattern are plain properties; only the pattern is also copied into the
            // node style.
            _SceneNode.Style.LinePattern = Pattern;
            _SceneNode.Style.LineColor = ImportedVectorSubSymbolDim.DimColor;
            // The content flags mark line colour and pattern as set in the style, alongside the
            // values written above.
            _SceneNode.Style.Content |= StyleContent.Color_Line | StyleContent.LinePattern;
        }

        #endregion

        #region Overrides

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_isubsym_D;

        #endregion

        #region Properties

        public float Width { get; set; }

        public Core.Props.ValueHolder Width_VH { get; set; }

        public LPattern Pattern { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Carries over position, font and direction; the colour comes from
        /// ImportedVectorSubSymbolDim.DimColor, not from dimOld.
        /// </summary>
        internal static R3DImportedVectorSubSymbolDim FromNIRenderable(ImportedVectorSubSymbolDim dimOld, IRenderableParams param) =>
            new R3DImportedVectorSubSymbolDim(dimOld.SymbolPosition, dimOld.Font, dimOld.Direction, param);

        #endregion
    }
}
