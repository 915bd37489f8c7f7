/*
 * Describes a circle by its center, normal and radius, with binary save and load, a renderable
 * geometry built once, and value equality over those three fields.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System;
    using System.IO;
    using Geometries.Base;
    using Geometries.Flat;
    using MathLib;

    public class MetaCircle : MetaGeometryBase, IMetaGeometry
    {
        public Point3 Center { get; private set; }

        public Vector3 Normal { get; private set; }

        public float Radius { get; private set; }

        public MetaCircle(Point3 center, Vector3 normal, float radius)
        {
            Center = center;
            Normal = normal;
            Radius = radius;
        }

        public MetaCircle()
        {
        }

        public void Save(BinaryWriter w)
        {
            this.Center.ToBinary(w);
            // The normal is written with Serialize but read back with Vector3.FromBinary, so those
            // two must agree on layout; the field order is center, normal, radius.
            this.Normal.Serialize(w);
            w.Write(this.Radius);
        }

        /// <summary>
        /// Load replaces the fields that equality, hashing and the cached geometry depend on, so
        /// run it before any of those are used.
        /// </summary>
        public void Load(BinaryReader r)
        {
            this.Center = Point3.FromBinary(r);
            this.Normal = Vector3.FromBinary(r);
            this.Radius = r.ReadSingle();
        }

        protected override Geometry CreateGeometryOnce()
        {
            return new CircleFlatGeometryFixed(this.Center, this.Normal, this.Radius, 2);
        }

        public MetaGeometryType MetaType => MetaGeometryType.Circle;

        protected bool Equals(MetaCircle other)
        {
            return this.Center.Equals(other.Center) && this.Normal.Equals(other.Normal) && this.Radius.Equals(other.Radius);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((MetaCircle)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplications wrap instead of throwing on overflow; center
                // and normal get different multipliers before the XOR.
                var hashCode = this.Center.GetHashCode() * 397;
                hashCode = hashCode ^ (this.Normal.GetHashCode() * 911);
                hashCode = hashCode ^ this.Radius.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(MetaCircle left, MetaCircle right)
        {
            // Static object.Equals handles null operands before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(MetaCircle left, MetaCircle right)
        {
            return !Equals(left, right);
        }
    }
}
