using System;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Workdesk
{
    /// <summary>
    /// Part of an imported vector symbol in 3D: the entities of the symbol become geometries of the node,
    /// drawn with the style of the sub-symbol.
    /// </summary>
    [Serializable]
    public abstract class R3DImportedVectorSubSymbol : BaseTransformRenderable_New, IImportedVectorSubSymbol
    {
        /// <summary>Constructor for deserialization.</summary>
        protected R3DImportedVectorSubSymbol()
        {
        }

        /// <summary>Creates the sub-symbol with a new node drawn in the given style.</summary>
        protected R3DImportedVectorSubSymbol(Style style, IRenderableParams param)
            : base(param)
        {
            _SceneNode.Style = style;
        }

        /// <summary>A style drawing lines, faces and texts in the given colour and texts in the given font.</summary>
        protected static Style GetStyle(FlexFont font, FlexColor color)
        {
            // Font colour, line colour and diffuse all take the same colour, so lines, faces and
            // texts of the sub-symbol match.
            return new Style("ImportedVectorSubSymbol") { IsInternalStyle = true }
                .ChangeFont(font, false)
                .ChangeFontColor(color, false)
                .ChangeLineColor(color, false)
                .ChangeDiffuse(color, false);
        }

        /// <summary>Adds the geometry of an entity of the symbol.</summary>
        public void Add(BaseEntity be)
        {
            // A null entity, or one whose ToGeometry returns null, adds nothing to the node.
            Geometry g = be?.ToGeometry(this);
            if (g != null)
                _SceneNode.Geometries.Add(g);
        }
    }
}
