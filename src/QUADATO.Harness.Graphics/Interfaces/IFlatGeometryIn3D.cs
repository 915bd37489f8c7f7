/*
 * A transformable flat shape with width, height and a read-only ratio, reshaped from an origin and
 * a diagonal point under a transform.
 */
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IFlatGeometryIn3D : ITransformRenderable
    {
        float Width { get; set; }
        float Height { get; set; }
        float Width2HeightRatio { get; }
        void UpdateShapeFromDiagonal(Point3 origin, Point3 diagonalPoint, Matrix4 transform);
    }
}
