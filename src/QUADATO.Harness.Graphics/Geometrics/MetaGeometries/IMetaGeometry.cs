/*
 * Contract for a meta geometry that reports its MetaGeometryType, saves and loads itself through
 * binary streams, and converts to a Geometry.
 */
using System.IO;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;

namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    public interface IMetaGeometry
    {
        MetaGeometryType MetaType { get; }
        void Save(BinaryWriter w);
        void Load(BinaryReader r);
        Geometry ToGeometry();
    }
}
