using System;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;

namespace QUADATO.Harness.Graphics.App
{
    /// <summary>
    /// The program's mouse operator: a left click selects what lies under the mouse (Ctrl adds to the selection),
    /// a left drag selects what lies in the dragged rectangle, the wheel zooms at the mouse.
    /// </summary>
    public class SelectOperator : BaseOperator
    {
        /// <summary>Mouse travel in pixels below which a press and release is a click.</summary>
        private const float ClickTolerance = 4f;

        /// <summary>Whether the left button went down in the view.</summary>
        private bool _pressed;

        /// <summary>Attaches the operator to the view.</summary>
        public SelectOperator(IGraphicsControl view)
            : base(view)
        {
        }

        /// <inheritdoc/>
        public override string GetName()
        {
            return "SelectOperator";
        }

        /// <inheritdoc/>
        public override BaseOperator Clone()
        {
            return new SelectOperator(_View);
        }

        /// <summary>Remembers where the press began (pixel coordinates).</summary>
        public override EventResult OnLMouseDown(object sender, FMouseEventArgs E)
        {
            _pressed = true;
            _ptFirst = E.PixelLoc;
            _ptNew = _ptFirst;
            return EventResult.NoOp;
        }

        /// <summary>Follows the drag.</summary>
        public override EventResult OnLMouseMove(object sender, FMouseEventArgs E)
        {
            _ptNew = E.PixelLoc;
            return EventResult.NoOp;
        }

        /// <summary>Selects by mouse after a click, by area after a drag.</summary>
        public override EventResult OnLMouseUp(object sender, FMouseEventArgs E)
        {
            if (!_pressed)
            {
                return EventResult.NoOp;
            }
            _pressed = false;
            _ptLast = E.PixelLoc;
            if (_ptFirst.Distance(_ptLast) <= ClickTolerance)
            {
                _View.SelectByMouse(E.WindowLoc, E.CTRL, !E.CTRL);
            }
            else
            {
                Point3 a = _View.PixelToWindow(_ptFirst);
                Point3 b = E.WindowLoc;
                // Window coordinates run from -1 to 1, y upwards.
                _View.SelectByArea(new Rect(Math.Min(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.x, b.x), Math.Min(a.y, b.y)));
            }
            _View.Render();
            return EventResult.NoOp;
        }

        /// <summary>Zooms at the mouse position.</summary>
        public override EventResult OnMouseWheel(object sender, FMouseEventArgs E)
        {
            _View.ZoomToPoint(E.Delta, new System.Drawing.Point((int)E.PixelLoc.x, (int)E.PixelLoc.y));
            return EventResult.Break;
        }
    }
}
