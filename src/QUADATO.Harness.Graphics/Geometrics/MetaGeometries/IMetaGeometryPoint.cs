/*
 * Meta geometry that exposes a single Point3 location.
 */
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    public interface IMetaGeometryPoint : IMetaGeometry
    {
        Point3 Point { get; }
    }
}
