/*
 * Exposes an object's meta geometry data through a read-only property.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    public interface IMetaGeometryProvider
    {
        IMetaGeometryData MetaGeometry { get; }
    }
}
