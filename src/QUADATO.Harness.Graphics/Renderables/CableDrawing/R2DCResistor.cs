/*
 * Draws a resistor symbol as line geometry centred on the origin. It consists of a box 3·Size wide
 * and 1·Size tall, plus one lead on each side along the x axis, so the whole symbol spans 6·Size.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dcresistor")]
    public class R2DCResistor : R2DCBaseLinePoint
    {
        public R2DCResistor()
        {
            // Size is fixed at construction as ten times ControlPathObesity.
            Size = ControlPathObesity * 10;
            ContentType = GRAPH_TYPE.LINE;
        }

        protected override void Create()
        {
            base.Create();

            GraphicsLibrary.Instance.InsertLine(new Point3(-1.5f * Size, 0.5f * Size, 0), new Point3(1.5f * Size, 0.5f * Size, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(-1.5f * Size, -0.5f * Size, 0), new Point3(1.5f * Size, -0.5f * Size, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(-1.5f * Size, 0.5f * Size, 0), new Point3(-1.5f * Size, -0.5f * Size, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(1.5f * Size, 0.5f * Size, 0), new Point3(1.5f * Size, -0.5f * Size, 0));
            // The leads run from ±1.5·Size to ±3·Size at y = 0; for example, Size 2 gives leads
            // from 3 to 6 on each side.
            GraphicsLibrary.Instance.InsertLine(new Point3(-3f * Size, 0, 0), new Point3(-1.5f * Size, 0, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(1.5f * Size, 0, 0), new Point3(3f * Size, 0, 0));

        }
    }
}
