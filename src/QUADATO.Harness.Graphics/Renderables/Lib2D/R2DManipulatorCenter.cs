/*
 * Builds the small fixed gray disc shown at the manipulator's center. The constructor marks it as
 * face content with zero orientation and no options, and Create inserts the circle, then scales it
 * and sets its color.
 */
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    internal class R2DManipulatorCenter : ManipulatorBase2DRenderable
    {
        public R2DManipulatorCenter()
            : base(Vector3.Zero, Manipulator2DOptions.None)
        {
#pragma warning disable 612, 618
            _ContentType = GRAPH_TYPE.FACE;
#pragma warning restore 612, 618
        }

        protected override void Create()
        {
            base.Create();

            GraphicsLibrary.Instance.InsertCircle(Point3.Zero, 0.0125f);
            // Scale follows the common manipulator-size setting, so the disc grows and shrinks
            // with the other manipulators.
            Construction.Scale = new Vector3(ToManScaleRatio(Settings.Common.ManipulatorSize));
            _Color = new FlexColor(FlexColor.Gray80, 0.8f);
        }
    }
}
