/*
 * Lets a graphics view expose a settable R3DDimensionalHelper.
 */
using QUADATO.Harness.Graphics.Renderables.Workdesk;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public interface IGraphicsControl3DWorkdesk
    {
        R3DDimensionalHelper DimensionalHelper { get; set; }
    }
}
