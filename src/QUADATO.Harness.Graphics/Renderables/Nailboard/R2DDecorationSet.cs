/*
 * Root renderable for a group of decorations that is positioned through Center and left unchanged
 * by flipping.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [SerializedClass("r2_rootDec")]
    public class R2DDecorationSet : R2DRoot
    {
        public R2DDecorationSet()
        {
        }

        public Point3 Center
        {
            get { return TransformLocal.Translation; }
            // Setting Center replaces the whole local transform with a pure translation, so any
            // rotation or scale it held is dropped.
            set { TransformLocal = Matrix4.FromTranslation(value); }
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
