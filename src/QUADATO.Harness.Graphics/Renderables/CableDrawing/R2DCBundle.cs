/*
 * Declares the serializable bundle kind of control path segment, registered under its own
 * serialized name, with its drawing inherited from R2DCControlPathSegment.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.IO;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dcbundle")]
    public class R2DCBundle : R2DCControlPathSegment
    {
        public R2DCBundle() : base()
        {
        }

        private void Initialize()
        {
            Color = FlexColor.Black;
            // The bitwise OR adds line, face and edge bits while keeping any content bits already
            // set.
            _ContentType = _ContentType | GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
        }
    }
}
