/*
 * Root node for wire symbols that passes flip requests on to its children.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  [SerializedClass("r2_rootWS")]
  public class R2DWireSymbolRoot : R2DRoot
  {
    public R2DWireSymbolRoot()
    {
    }

    public override void FlipPoints(FlipMethod flip, Point3 center)
    {
      foreach (IRenderable renderable in Children)
      {
        BaseTransform2DVHSyncRenderable baseTransform2DVHSyncRenderable =
          renderable as BaseTransform2DVHSyncRenderable;
        // Children that are not BaseTransform2DVHSyncRenderable are skipped. The center goes
        // through the inverse of this root's transform, so each child gets it in the root's local
        // coordinates.
        if (baseTransform2DVHSyncRenderable != null)
          baseTransform2DVHSyncRenderable.FlipPoints(flip,
            _pTransform.Matrix.Inverse() * center);
      }
    }
  }
}
