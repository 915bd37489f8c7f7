/*
 * Draws a capacitor symbol around the local origin: two short vertical plates and two horizontal
 * leads, all scaled by Size.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dccapacitor")]
    public class R2DCCapacitor : R2DCBaseLinePoint
    {
        public R2DCCapacitor()
        {
            // The Size setter ignores values that are not positive, so this takes effect only when
            // ControlPathObesity times 10 is above zero.
            Size = ControlPathObesity * 10;
            ContentType = GRAPH_TYPE.LINE;
        }

        protected override void Create()
        {
            base.Create();
            // With d at 0.1 and Size 2, the plates stand at x = ±0.2 from y = 1 to -1, and the
            // leads run from ±2 in to ±0.2.
            float d = 0.1f;
            GraphicsLibrary.Instance.InsertLine(new Point3(-d * Size, 0.5f * Size, 0), new Point3(-d * Size, -0.5f * Size, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(d * Size, 0.5f * Size, 0), new Point3(d * Size, -0.5f * Size, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(-1f * Size, 0 * Size, 0), new Point3(-d * Size, 0, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(d * Size, 0, 0), new Point3(1f * Size, 0 * Size, 0));
        }
    }
}
