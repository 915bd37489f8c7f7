/*
 * Describes a cone with two entries: a unit-radius base circle at the origin on a plane whose
 * normal is -Z, and its apex point at (0,0,1).
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{
    public class ConeMetaGeometryData : IMetaGeometryData
    {
        private readonly Dictionary<Plane, List<IMetaGeometry>> _data;

        public ConeMetaGeometryData()
        {
            _data = new Dictionary<Plane, List<IMetaGeometry>>(1)
            {
                {new Plane(Point3.Zero, -Vector3.UnitZ), new List<IMetaGeometry>
                {
                    new MetaCircle(Point3.Zero, -Vector3.UnitZ, 1),
                }},
                {Plane.Invalid, new List<IMetaGeometry>
                {
                    new MetaPoint(new Point3(0,0,1))
                }},
            };
        }

        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _data;
    }
}
