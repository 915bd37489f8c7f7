/*
 * Describes the unit cube from (0,0,0) to (1,1,1) as six face planes. Each plane's normal points
 * away from the cube, and each plane holds four `MetaLine` edges forming a closed loop around that
 * face.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries.Primitives
{
    public class BoxMetaGeometryData : IMetaGeometryData
    {
        /// <summary>
        /// The map goes from each face plane to the outline drawn on it. It is built once in the
        /// constructor and exposed as-is by `Geometries`.
        /// </summary>
        private readonly Dictionary<Plane, List<IMetaGeometry>> _data;

        public BoxMetaGeometryData()
        {
            // The capacity of 1 is only an initial size; the dictionary grows to hold all six
            // entries. Each pair of opposite faces pairs a plane through the origin with normal
            // -axis and a plane through the unit point on that axis with normal +axis.
            _data = new Dictionary<Plane, List<IMetaGeometry>>(1)
            {
                {new Plane(Point3.Zero, -Vector3.UnitZ), CreateRectZ(0)},
                {new Plane(new Point3(0, 0, 1), Vector3.UnitZ), CreateRectZ(1)},
                {new Plane(Point3.Zero, -Vector3.UnitX), CreateRectX(0)},
                {new Plane(new Point3(1, 0, 0), Vector3.UnitX), CreateRectX(1)},
                {new Plane(Point3.Zero, -Vector3.UnitY), CreateRectY(0)},
                {new Plane(new Point3(0, 1, 0), Vector3.UnitY), CreateRectY(1)}
            };
        }

        /// <summary>
        /// Returns the four edges of the square at height z, each edge starting where the previous
        /// one ends. For z = 1 the loop is (0,0,1)→(0,1,1)→(1,1,1)→(1,0,1)→(0,0,1).
        /// </summary>
        private static List<IMetaGeometry> CreateRectZ(float z)
        {
            return new List<IMetaGeometry>
            {
                new MetaLine(new Point3(0, 0, z), new Point3(0, 1, z)),
                new MetaLine(new Point3(0, 1, z), new Point3(1, 1, z)),
                new MetaLine(new Point3(1, 1, z), new Point3(1, 0, z)),
                new MetaLine(new Point3(1, 0, z), new Point3(0, 0, z))
            };
        }

        /// <summary>
        /// Same loop for the face at x. For x = 1 it runs (1,0,0)→(1,0,1)→(1,1,1)→(1,1,0)→back to
        /// (1,0,0).
        /// </summary>
        private static List<IMetaGeometry> CreateRectX(float x)
        {
            return new List<IMetaGeometry>
            {
                new MetaLine(new Point3(x, 0, 0), new Point3(x, 0, 1)),
                new MetaLine(new Point3(x, 0, 1), new Point3(x, 1, 1)),
                new MetaLine(new Point3(x, 1, 1), new Point3(x, 1, 0)),
                new MetaLine(new Point3(x, 1, 0), new Point3(x, 0, 0))
            };
        }

        private static List<IMetaGeometry> CreateRectY(float y)
        {
            return new List<IMetaGeometry>
            {
                new MetaLine(new Point3(0, y, 0), new Point3(0, y, 1)),
                new MetaLine(new Point3(0, y, 1), new Point3(1, y, 1)),
                new MetaLine(new Point3(1, y, 1), new Point3(1, y, 0)),
                new MetaLine(new Point3(1, y, 0), new Point3(0, y, 0))
            };
        }

        /// <summary>
        /// Returns the internal dictionary itself, not a copy, so a caller's edits change this
        /// instance.
        /// </summary>
        public Dictionary<Plane, List<IMetaGeometry>> Geometries => _data;
    }
}
