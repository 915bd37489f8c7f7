/*
 * Builds a double-headed arrow manipulator from three flat polygons in the XY plane: a bar and two
 * triangular heads. It then scales the arrow by the manipulator-size setting and rotates it from
 * the default orientation to the orientation given at construction.
 */
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    internal class R2DManipulatorDoubleArrow : ManipulatorBase2DRenderable
    {
        public R2DManipulatorDoubleArrow(Vector3 Orientation, Manipulator2DOptions Options)
            : base(Orientation, Options)
        {
#pragma warning disable 612, 618
            _ContentType = GRAPH_TYPE.FACE;
#pragma warning restore 612, 618
        }

        protected override void Create()
        {
            base.Create();

            // The bar spans x from -0.08 to 0.08 and is 0.02 high; each head's base sits on one
            // end of the bar.
            Point3List pts = new Point3List
            {
                new Point3(-0.08f, 0.01f, 0f),
                new Point3(0.08f, 0.01f, 0f),
                new Point3(0.08f, -0.01f, 0f),
                new Point3(-0.08f, -0.01f, 0f)
            };

            GraphicsLibrary.Instance.InsertPolygon(pts.ToArray());
            // The same list is emptied and refilled for each polygon, so each head is inserted
            // with only its own three points.
            pts.Clear();

            // Right head: its base is 0.06 tall at x 0.08 and its tip is at x 0.125, so the whole
            // arrow is 0.25 long before scaling.
            pts.Add(new Point3(0.08f, 0.03f, 0f));
            pts.Add(new Point3(0.125f, 0f, 0f));
            pts.Add(new Point3(0.08f, -0.03f, 0f));

            GraphicsLibrary.Instance.InsertPolygon(pts.ToArray());
            pts.Clear();

            pts.Add(new Point3(-0.08f, 0.03f, 0f));
            pts.Add(new Point3(-0.125f, 0f, 0f));
            pts.Add(new Point3(-0.08f, -0.03f, 0f));

            GraphicsLibrary.Instance.InsertPolygon(pts.ToArray());

            Construction.Scale = new Vector3(ToManScaleRatio(Settings.Common.ManipulatorSize));
            // Only the rotation part of the matrix that turns the default orientation into
            // _Orientation is kept.
            Construction.Rotation = Matrix4.FromRotation(BaseTransformRenderable_NI.DefaultOrientation, _Orientation).Rotation;
        }
    }
}
