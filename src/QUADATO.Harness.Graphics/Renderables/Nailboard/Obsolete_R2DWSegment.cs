using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Segment child of a 2D wire in old files. Kept only so that those files load: the wire removes these
    /// children after loading and replaces them with its contour, polygon segment and end renderables.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_wsegment")]
    public class Obsolete_R2DWSegment : BaseWorkStatic2DRenderable
    {
        /// <summary>Creates the renderable (deserialization).</summary>
        public Obsolete_R2DWSegment()
        {
            _ContentType = GRAPH_TYPE.LINE;
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
