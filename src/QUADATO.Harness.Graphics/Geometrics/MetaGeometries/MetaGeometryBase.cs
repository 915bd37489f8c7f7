namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using Geometries.Base;

    public abstract class MetaGeometryBase
    {
        protected abstract Geometry1 CreateGeometryOnce();

        private Geometry1 _geom;

        public Geometry1 ToGeometry()
        {
            return _geom ?? (_geom = CreateGeometryOnce());
        }
    }
}
