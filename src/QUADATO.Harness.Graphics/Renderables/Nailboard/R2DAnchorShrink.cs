/*
 * Builds a non-interactive shrink anchor marker in translucent gold. On Init, the outer
 * manipulator creates one child that draws an eight-armed star of four bars. The child sizes
 * itself from the manipulator-size setting through its construction scale. Both objects are
 * non-highlightable, non-selectable, raise no events and are hidden from the tree, and the child
 * ignores flips.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    public class R2DAnchorShrink : BaseManipulator_NI
    {
        R2DAnchorShrinkManipulator _anchor;

        public R2DAnchorShrink() : base()
        { }

        public R2DAnchorShrink(long key) : base(key)
        { }

        protected override void Init()
        {
            base.Init();

            _Highlightable = false;
            _Selectable = false;

            __raiseevents = false;
            _TreeNodeVisible = false;

            _anchor = new R2DAnchorShrinkManipulator();
            _anchor.Name = "Anchor";
            _anchor.Color = new FlexColor(FlexColor.Gold, 0.8f);
            Add(_anchor);
        }
    }

    class R2DAnchorShrinkManipulator : BaseTransform2DVHSyncRenderable
    {
        public R2DAnchorShrinkManipulator() : base()
        {
            _Highlightable = false;
            _Selectable = false;

            __raiseevents = false;
            _TreeNodeVisible = false;

            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
        }

        protected override void Create()
        {
            base.Create();

            // rect1 and rect2 match the rotate marker's plus: each bar is 0.02 wide and 0.16 long,
            // centred on the origin.
            Point3List rect1 = new Point3List();
            rect1.Add(new Point3(-0.01f, -0.080f, 0));
            rect1.Add(new Point3(-0.01f, 0.080f, 0));
            rect1.Add(new Point3(0.01f, 0.080f, 0));
            rect1.Add(new Point3(0.01f, -0.080f, 0));

            Point3List rect2 = new Point3List();
            rect2.Add(new Point3(-0.08f, -0.01f, 0));
            rect2.Add(new Point3(-0.08f, 0.01f, 0));
            rect2.Add(new Point3(0.08f, 0.01f, 0));
            rect2.Add(new Point3(0.08f, -0.01f, 0));

            // rect3 is rect1 turned 45 degrees clockwise. The corner (0.01, 0.08) becomes
            // ((0.01+0.08)/√2, (0.08-0.01)/√2) ≈ (0.06364, 0.04949). rect4 mirrors rect3 across
            // the Y axis, so the four bars make an eight-armed star.
            Point3List rect3 = new Point3List();
            rect3.Add(new Point3(0.04949f, 0.06364f, 0));
            rect3.Add(new Point3(0.06364f, 0.04949f, 0));
            rect3.Add(new Point3(-0.04949f, -0.06364f, 0));
            rect3.Add(new Point3(-0.06364f, -0.04949f, 0));

            Point3List rect4 = new Point3List();
            rect4.Add(new Point3(-0.04949f, 0.06364f, 0));
            rect4.Add(new Point3(-0.06364f, 0.04949f, 0));
            rect4.Add(new Point3(0.04949f, -0.06364f, 0));
            rect4.Add(new Point3(0.06364f, -0.04949f, 0));

            // Unlike the rotate marker, no line width is set and no arc is drawn; only the four
            // polygons are inserted.
            GraphicsLibrary.Instance.InsertPolygon(rect1.ToArray());
            GraphicsLibrary.Instance.InsertPolygon(rect2.ToArray());
            GraphicsLibrary.Instance.InsertPolygon(rect3.ToArray());
            GraphicsLibrary.Instance.InsertPolygon(rect4.ToArray());

            Construction.Scale = new Vector3(ToManScaleRatio(Settings.Common.ManipulatorSize));
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        { }
    }
}
