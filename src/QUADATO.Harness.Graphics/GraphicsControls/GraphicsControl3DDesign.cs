/*
 * Abstract base for the design-view 3D controls. It returns null as the group renderable and
 * leaves the clipboard types to subclasses.
 */
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public abstract class GraphicsControl3DDesign : GraphicsControl3D
    {

        public GraphicsControl3DDesign(IGraphicsControl graphicsControl) : base(graphicsControl)
        {

        }
        #region groups
        public override IRenderableGroup GetGroupRenderable()
        {
            return null;
        }

        #endregion 
    }
}
