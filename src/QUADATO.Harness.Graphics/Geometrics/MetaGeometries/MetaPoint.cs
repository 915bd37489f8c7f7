/*
 * Wraps a single point with binary save and load, a marker geometry at that point, and value
 * equality on the point alone.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System;
    using System.IO;
    using Geometries.Base;
    using Geometries.Flat;
    using MathLib;

    public class MetaPoint : MetaGeometryBase, IMetaGeometryPoint
    {
        public Point3 Point { get; private set; }

        public MetaGeometryType MetaType => MetaGeometryType.Point;

        /// <summary>
        /// There is no parameterless constructor; every instance starts from a given point.
        /// </summary>
        public MetaPoint(Point3 point)
        {
            Point = point;
        }

        public void Save(BinaryWriter w)
        {
            // Save and Load use the same Point3 encoding; Load replaces the point that equality,
            // hashing and the cached marker depend on.
            this.Point.ToBinary(w);
        }

        public void Load(BinaryReader r)
        {
            this.Point = Point3.FromBinary(r);
        }

        protected override Geometry CreateGeometryOnce()
        {
            return new MarkerFlatGeometryFixed(this.Point, 2);
        }

        protected bool Equals(MetaPoint other)
        {
            return this.Point.Equals(other.Point);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((MetaPoint)obj);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals: both use only Point.
            return this.Point.GetHashCode();
        }

        public static bool operator ==(MetaPoint left, MetaPoint right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MetaPoint left, MetaPoint right)
        {
            return !Equals(left, right);
        }
    }
}
