/*
 * Supplies fixed meta geometry for a barrel primitive: a point at the origin and two radius-0.6
 * circles on planes placed symmetrically along the Z axis.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{
    using System.Collections.Generic;
    using MathLib;
    using MathLib.Utils;

    internal class BarrelMetaGeometryData : IMetaGeometryData
    {
        private readonly Dictionary<Plane, List<IMetaGeometry>> _data;

        public BarrelMetaGeometryData()
        {
            // circCenter lies on the Z axis; its negation mirrors it, and each circle's plane and
            // normal take the matching sign.
            var circCenter = new Point3(0, 0, 1.0f * MathUtils.Cos(3.7699115f));
            _data = new Dictionary<Plane, List<IMetaGeometry>>(1)
            {
                {new Plane(Point3.Zero, Vector3.UnitZ), new List<IMetaGeometry> {new MetaPoint(Point3.Zero)}},
                {new Plane(-1 * circCenter, -Vector3.UnitZ), new List<IMetaGeometry> {new MetaCircle(-1 * circCenter, -Vector3.UnitZ, 0.6f)}},
                {new Plane(circCenter, Vector3.UnitZ), new List<IMetaGeometry> {new MetaCircle(circCenter, Vector3.UnitZ, 0.6f)}}
            };
        }

        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _data;
    }
}
