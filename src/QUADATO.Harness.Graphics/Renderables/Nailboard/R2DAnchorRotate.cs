/*
 * Builds a non-interactive rotate anchor marker in translucent rose. On Init, the outer
 * manipulator creates one child that draws a plus of two bars with a small elliptical arc at its
 * centre. Both objects are non-highlightable, non-selectable, raise no events and are hidden from
 * the tree. The child sizes itself from the manipulator-size setting through its construction
 * scale.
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
    public class R2DAnchorRotate : BaseManipulator_NI
    {
        R2DAnchorRotateManipulator _anchor;

        public R2DAnchorRotate() : base()
        { }

        public R2DAnchorRotate(long key) : base(key)
        { }

        protected override void Init()
        {
            base.Init();

            _Highlightable = false;
            _Selectable = false;

            __raiseevents = false;
            _TreeNodeVisible = false;

            _anchor = new R2DAnchorRotateManipulator();
            _anchor.Name = "Anchor";
            // Rose at 0.6 gives the rotate marker its look; the shrink marker uses gold at 0.8.
            _anchor.Color = new FlexColor(FlexColor.Rose, 0.6f);
            Add(_anchor);
        }
    }

    class R2DAnchorRotateManipulator : BaseTransform2DVHSyncRenderable
    {
        public R2DAnchorRotateManipulator() : base()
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

            // A vertical bar 0.02 wide and 0.16 tall, centred on the origin; rect2 is the same bar
            // laid horizontally, so together they form a plus.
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

            // The line width uses the same ratio as the construction scale, so a ratio of 2 gives
            // an outline of 0.007.
            GraphicsLibrary.Instance.SetLineWidth(0.0035f * ToManScaleRatio(Settings.Common.ManipulatorSize));

            GraphicsLibrary.Instance.InsertPolygon(rect1.ToArray());
            GraphicsLibrary.Instance.InsertPolygon(rect2.ToArray());
            GraphicsLibrary.Instance.InsertEllipticalArc(Point3.Zero, new Point3(0.04f, 0, 0), new Point3(0, 0.04f, 0), 0, 1);

            Construction.Scale = new Vector3(ToManScaleRatio(Settings.Common.ManipulatorSize));
        }

        /// <summary>
        /// Empty override, so a flip does not move the marker's points.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        { }
    }
}
