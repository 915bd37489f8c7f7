/*
 * Describes a unit square in the z = 0 plane as four `MetaLine` edges in a closed loop. The loop
 * runs (0,0,0)→(0,1,0)→(1,1,0)→(1,0,0)→(0,0,0), the same as the cube's bottom face, but the key
 * plane's normal is +Z rather than -Z.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{
    public class PlaneMetaGeometryData : IMetaGeometryData
    {
        private readonly Dictionary<Plane, List<IMetaGeometry>> _data;

        public PlaneMetaGeometryData()
        {
            _data = new Dictionary<Plane, List<IMetaGeometry>>(1)
            {
                {new Plane(Point3.Zero, Vector3.UnitZ), new List<IMetaGeometry>
                {
                    new MetaLine(new Point3(0,0,0), new Point3(0,1,0)),
                    new MetaLine(new Point3(0,1,0), new Point3(1,1,0)),
                    new MetaLine(new Point3(1,1,0), new Point3(1,0,0)),
                    new MetaLine(new Point3(1,0,0), new Point3(0,0,0))
                }},
            };
        }

        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _data;
    }
}
