/*
 * Style settings for a base-line point: color, line pattern, line width, size and
 * ControlPathObesity.
 */
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces
{
    public interface IR2DBaseLinePoint
    {
        FlexColor Color { get; set; }
        LPattern LinePattern { get; set; }
        float LineWidth { get; set; }
        float Size { get; set; }
        float ControlPathObesity { get; set; }

    }
}
