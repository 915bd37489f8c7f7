/*
 * Caches each subclass's geometry: CreateGeometryOnce runs on the first ToGeometry call, and again
 * only if it returned null.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using Geometries.Base;

    public abstract class MetaGeometryBase
    {
        protected abstract Geometry CreateGeometryOnce();

        private Geometry _geom;

        public Geometry ToGeometry()
        {
            return _geom ?? (_geom = CreateGeometryOnce());
        }
    }
}
