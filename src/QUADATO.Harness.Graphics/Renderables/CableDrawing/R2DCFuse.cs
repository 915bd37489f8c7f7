using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dcfuse")]
    public class R2DCFuse : R2DCBaseLinePoint
    {
        public R2DCFuse()
        {
            // The Size setter rejects values that are not positive, so this applies only when
            // ControlPathObesity times 10 is above zero.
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
            // This lead runs from -3·Size to 3·Size, so it sticks out 1.5·Size past each side of
            // the box.
            GraphicsLibrary.Instance.InsertLine(new Point3(-3f * Size, 0, 0), new Point3(3f * Size, 0, 0));
        }
    }
}
