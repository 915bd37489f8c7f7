/*
 * A transformable renderable exposing its control points as a read-only Point3List.
 */
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    public interface IControlPointsRenderable : ITransformRenderable
    {
        Point3List ControlPoints { get; }
    }
}
