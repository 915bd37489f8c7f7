/*
 * Draws a drawing border made of two thin black rectangles that are kept as child renderables. The
 * named constructor creates, registers and adds them in a fixed order. AfterFullLoad reads them
 * back by position, so child 0 must stay the first rectangle and child 1 the second. SetSize only
 * records the requested width and height in _size.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Drawing;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  [System.Serializable]
  [SerializedClass("r2_drawingborder")]
  public class R2DDrawingBorder : BaseTransform2DVHSyncRenderable
  {
    /// <summary>
    /// Not persisted; AfterFullLoad refills it from _children.
    /// </summary>
    [NonSerializedAttribute]
    private R2DRectangle _ibRectangle;

    [NonSerializedAttribute]
    private R2DRectangle _obRectangle;

    private SizeF _size;

    /// <summary>
    /// Leaves both rectangle fields null; only the named constructor or AfterFullLoad sets them.
    /// </summary>
    public R2DDrawingBorder()
    {
      _ContentType = GRAPH_TYPE.ALL;
    }

    public R2DDrawingBorder(string name)
      : this()
    {
      _ibRectangle = new R2DRectangle();
      _obRectangle = new R2DRectangle();

      _ibRectangle.Register();
      _obRectangle.Register();

      _ibRectangle.Width = 0.00025f;
      _ibRectangle.Color = FlexColor.Black;
      _ibRectangle.TransferSelection = true;

      _obRectangle.Width = 0.00025f;
      _obRectangle.Color = FlexColor.Black;
      _obRectangle.TransferSelection = true;

      Add(_ibRectangle);
      Add(_obRectangle);
    }

    public override void AfterFullLoad()
    {
      base.AfterFullLoad();
      _ibRectangle = _children[0] as R2DRectangle;
      _obRectangle = _children[1] as R2DRectangle;
    }

    public void SetSize(float width, float height)
    {
      _size.Width = width;
      _size.Height = height;
    }

    public override void FlipPoints(FlipMethod flip, Point3 center)
    {
    }
  }
}
