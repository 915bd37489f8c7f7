/*
 * A transformable renderable exposing a raw center point and a float radius, both read-only.
 */
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    public interface ICircularRenderable : ITransformRenderable
    {
        Point3 CenterRaw { get; }
        float Radius { get; }
    }
}
