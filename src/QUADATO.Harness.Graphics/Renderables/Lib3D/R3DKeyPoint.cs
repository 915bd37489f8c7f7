/*
 * Thin 3D keypoint renderable. Each constructor forwards to KeyPoint_NEW, passing a null link and
 * a link index of -1 when none is given.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Geometrics;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [SerializedClass("r3_keypoint")]
    public class R3DKeyPoint:KeyPoint_NEW
    {
        protected R3DKeyPoint()
            : base()
        {
        }

        public R3DKeyPoint(Point3 center, IRenderableParams param)
            : base(center, null, -1, param)
        {}


    public R3DKeyPoint(Point3 center, IRenderable lnk, IRenderableParams param)
        : base(center, lnk, -1, param)
    {}

    public R3DKeyPoint(Point3 center, IRenderable lnk, int lnkIndex, IRenderableParams param)
        : base(center, lnk, lnkIndex, param)
    {}
    }
}
