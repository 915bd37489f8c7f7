// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.GraphicsControls;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Entry point of the plug-in, found by <c>GraphicCtrlLoader</c>: creates the library and the controls.
    /// </summary>
    public class HoopsGraphicsLoader : IGraphicsLoader
    {
        /// <inheritdoc/>
        public IGraphicsControl LoadControl(GRAPHIC_CONTROL_TYPE type, DriverType driver, AntialiasingType antialias)
        {
            return new HoopsGraphicsControl(type);
        }

        /// <inheritdoc/>
        public GraphicsLibrary LoadLibrary()
        {
            return new HoopsGraphicsLibrary();
        }
    }
}
