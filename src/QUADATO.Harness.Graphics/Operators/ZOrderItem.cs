/*
 * Holds a renderable with its neighbours just below (Previous) and just above (Next) it in render
 * priority, for ZOrderManager's send and insert operations; either neighbour may be null.
 */
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Operators
{
  public class ZOrderItem
  {
    public BaseTransform2DLayerRenderable Previous;
    public BaseTransform2DLayerRenderable Item;
    public BaseTransform2DLayerRenderable Next;

    public ZOrderItem(
      BaseTransform2DLayerRenderable previous,
      BaseTransform2DLayerRenderable item,
      BaseTransform2DLayerRenderable next)
    {
      this.Previous = previous;
      this.Item = item;
      this.Next = next;
    }
  }
}
