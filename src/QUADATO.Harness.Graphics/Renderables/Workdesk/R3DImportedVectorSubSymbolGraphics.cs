using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Workdesk
{
    /// <summary>
    /// Graphic part (lines, arcs, polylines, markers) of an imported vector symbol in 3D.
    /// </summary>
    [Serializable]
    [SerializedClass("r3_isubsym_G")]
    public class R3DImportedVectorSubSymbolGraphics : R3DImportedVectorSubSymbol
    {
        /// <summary>Line width of the geometries.</summary>
        [Serialized("w")]
        private float _width;

        /// <summary>Constructor for deserialization.</summary>
        protected R3DImportedVectorSubSymbolGraphics()
        {
        }

        /// <summary>Creates the graphic part drawn with the given width, pattern and colour.</summary>
        public R3DImportedVectorSubSymbolGraphics(float width, LPattern pattern, FlexColor color, IRenderableParams param)
            : base(GetStyle(FlexFont.Default, color).ChangeLinePattern(pattern, false), param)
        {
            _width = width;
        }

        /// <summary>Stored as <see cref="RENDERABLE_TYPE.r3_isubsym_G"/>.</summary>
        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_isubsym_G;

        /// <summary>Line width of the geometries.</summary>
        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>Converts a 2D graphic sub-symbol of older files (its entities are added by the caller).</summary>
        internal static R3DImportedVectorSubSymbolGraphics FromNIRenderable(ImportedVectorSubSymbolGraphics old, IRenderableParams param) =>
            new R3DImportedVectorSubSymbolGraphics(old.Width, old.Pattern, old.Color, param);
    }
}
