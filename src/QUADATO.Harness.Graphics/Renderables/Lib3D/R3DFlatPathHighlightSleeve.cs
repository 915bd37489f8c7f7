/*
 * Bend highlight that also implements IVector3Pair. Colour and params pass straight to the base
 * constructor, and Coordinates and Orientation are plain auto-properties.
 */
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public class R3DFlatPathHighlightSleeve : R3DFlatPathBendHighlight, IVector3Pair
    {
        public R3DFlatPathHighlightSleeve(FlexColor col, IRenderableParams param) : base(col, param)
        {
        }
        public Point3 Coordinates { get; set; }
        public IPoint3 ComputeRelative(IPoint3 throughPt, float dist)
        {
            throw new NotImplementedException();
        }

        public Vector3Pair Orientation { get; set; }
    }
}
