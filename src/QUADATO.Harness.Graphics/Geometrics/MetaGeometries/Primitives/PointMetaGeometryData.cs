/*
 * Supplies fixed meta geometry for a point primitive: one plane through the origin facing +Z,
 * holding a single point at the origin. Each instance builds its own dictionary.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{
    internal class PointMetaGeometryData : IMetaGeometryData
    {
        private readonly Dictionary<Plane, List<IMetaGeometry>> _data;

        public PointMetaGeometryData()
        {
            _data = new Dictionary<Plane, List<IMetaGeometry>>(1)
            {
                { new Plane(new Point3(), Vector3.UnitZ), new List<IMetaGeometry>() {new MetaPoint(Point3.Zero)}}
            };
        }

        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _data;
    }
}
