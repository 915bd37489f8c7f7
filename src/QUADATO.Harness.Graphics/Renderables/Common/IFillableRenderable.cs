/*
 * A renderable that can export 2D filling and exposes a read-only FlexFill.
 */
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    public interface IFillableRenderable : IRenderable, I2DFillingExportable
    {
        FlexFill Fill { get; }
    }
}
