/*
 * A label in a cable drawing, drawn as a closed rectangle outline. It spans x from -Width to
 * +Width, so its total width is twice Width. In y it starts half the control path obesity above
 * the origin and rises by Height. Setting Width or Height requests a geometry update, and key
 * points are created as R2DKeyPoint.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.ControlPathPoints
{
    /// <summary>
    /// Represents a component in the cable drawing, which is used as a label to the control path.
    /// </summary>
    [SerializedClass("r2dlabel")]
    public class R2DCLabel : R2DCBaseLinePoint
    {
        [Serialized("wdth")]
        protected float _width;

        [Serialized("hght")]
        protected float _height;

        public R2DCLabel()
        {
            // Uses plain assignment, not |=, so LINE replaces any content type flags the base
            // constructor set.
            _ContentType = GRAPH_TYPE.LINE;
        }


        public float Width { get { return _width; } set { _width = value; _TryUpdate(RenderableUpdateType.Geometry); } }
        public float Height { get { return _height; } set { _height = value; _TryUpdate(RenderableUpdateType.Geometry); } }


        protected override void Create()
        {
            base.Create();

            // For example, with width 5, height 3 and obesity 2, the corners are (-5,1), (-5,4),
            // (5,4) and (5,1).
            Point2 p1 = new Point2(-_width, (_controlPathObesity * 0.5f) );
            Point2 p2 = new Point2(-_width, (_height + (_controlPathObesity * 0.5f)));
            Point2 p3 = new Point2(_width, (_height + (_controlPathObesity * 0.5f)));
            Point2 p4 = new Point2(_width, (_controlPathObesity * 0.5f));


            // p1 appears again at the end so that the polyline closes the rectangle.
            GraphicsLibrary.Instance.InsertPolyline(new Point3[] {  p1.ToPoint3(), p2.ToPoint3(),
                                                                    p3.ToPoint3(), p4.ToPoint3(),
                                                                    p1.ToPoint3() } );


        }

        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
         => new R2DKeyPoint(position, parent, index);


    }
}
