/*
 * Creates a graphics control from a control type, a driver and an antialiasing choice, and
 * supplies a GraphicsLibrary.
 */
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Core.Graphicals;
using System.Windows.Forms;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    /// <summary>
    /// Loader for all graphics stuff
    /// </summary>
    public interface IGraphicsLoader
    {
        IGraphicsControl LoadControl(GRAPHIC_CONTROL_TYPE type, DriverType driver, AntialiasingType antialias);

        GraphicsLibrary LoadLibrary();
    }
}
