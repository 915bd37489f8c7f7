/*
 * Draws a translucent circular wedge through three points that are given one by one through
 * write-only properties. Each setter stores its point and requests a geometry update. Create
 * rebuilds the wedge from the three stored points, then applies the manipulator-size scale.
 */
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    internal class R2DManipulatorClockFace : ManipulatorBase2DRenderable
    {
        private Point3 _start = Point3.Zero;
        private Point3 _middle = Point3.Zero;
        private Point3 _end = Point3.Zero;

        public Point3 StartPoint { set { _start = value; _TryUpdate(RenderableUpdateType.Geometry); } }
        public Point3 MiddlePoint { set { _middle = value; _TryUpdate(RenderableUpdateType.Geometry); } }
        public Point3 EndPoint { set { _end = value; _TryUpdate(RenderableUpdateType.Geometry); } }

        public R2DManipulatorClockFace(Vector3 Orientation)
            : base(Orientation, Manipulator2DOptions.None)
        {
#pragma warning disable 612, 618
            _ContentType = GRAPH_TYPE.FACE;
#pragma warning restore 612, 618
        }

        protected override void Create()
        {
            base.Create();

            // The wedge is built from these three GetRelativePoint results, not from the raw
            // stored points, and all three use the same origin and 0.07 factor.
            Point3 a = Math2D.GetRelativePoint(Point3.Zero, _start, 0.07f);
            Point3 b = Math2D.GetRelativePoint(Point3.Zero, _middle, 0.07f);
            Point3 c = Math2D.GetRelativePoint(Point3.Zero, _end, 0.07f);

            // Three collinear points define no circle, so the wedge is skipped then, and also when
            // any derived point is invalid; the color is left unchanged in that case, but the
            // scale below is still applied.
            if (a.IsValid() && b.IsValid() && c.IsValid() && !Math2D.AreCollinear(a, b, c))
            {
                GraphicsLibrary.Instance.InsertCircularWedge(a, b, c);
                _Color = new FlexColor(FlexColor.Gray50, 0.8f);
            }

            Construction.Scale = new Vector3(ToManScaleRatio(Settings.Common.ManipulatorSize));
        }
    }
}
