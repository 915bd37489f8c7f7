/*
 * Describes a sphere by a single `MetaPoint` at the origin, stored under `Plane.PlaneXY`.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{
    public class SphereMetaGeometryData : IMetaGeometryData
    {
        private readonly Dictionary<Plane, List<IMetaGeometry>> _data;

        public SphereMetaGeometryData()
        {
            _data = new Dictionary<Plane, List<IMetaGeometry>>(1)
            {
                {Plane.PlaneXY, new List<IMetaGeometry>
                {
                    new MetaPoint(Point3.Zero)
                }},
            };

        }

        /// <summary>
        /// Returns the internal dictionary itself, so a caller's edits change this instance.
        /// </summary>
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _data;
    }
}
