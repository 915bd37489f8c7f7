/*
 * Marks a coordinate system origin: its point is always the origin, so it saves and loads no data
 * and renders as a marker at zero.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System.IO;
    using Core.Graphicals;
    using Geometries.Base;
    using Geometries.Flat;
    using MathLib;

    public class MetaCoordSystem : MetaGeometryBase, IMetaGeometryPoint
    {
        public MetaGeometryType MetaType => MetaGeometryType.CoordinateSystem;

        public Point3 Point => Point3.Zero;

        /// <summary>
        /// Nothing is written, so in a BREP blob this object is represented by its type tag alone.
        /// </summary>
        public void Save(BinaryWriter w)
        {
        }

        public void Load(BinaryReader r)
        {
        }

        protected override Geometry CreateGeometryOnce()
        {
            return new MarkerFlatGeometryFixed((Point3)Vector3.Zero, 2);
        }
    }
}
