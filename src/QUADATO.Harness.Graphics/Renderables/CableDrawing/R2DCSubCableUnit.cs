/*
 * Declares a serializable sub-cable unit that adds only a public parameterless constructor to
 * BaseTransform2DFixedGripRenderable.
 */
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dcsubcableunit")]
    public class R2DCSubCableUnit : BaseTransform2DFixedGripRenderable
    {
        public R2DCSubCableUnit() { }
    }
}
