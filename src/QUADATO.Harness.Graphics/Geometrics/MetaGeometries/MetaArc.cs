/*
 * Describes an elliptical arc by a center, major and minor axis vectors whose lengths are the
 * radii, and start and end angles in radians. It persists its fields through a BinaryWriter in a
 * fixed order. It builds its renderable geometry once through the base class cache, and it
 * compares by value on all five fields.
 */
namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System;
    using System.IO;
    using Geometries.Base;
    using Geometries.Flat;
    using MathLib;
    using MathLib.Extensions;

    public class MetaArc : MetaGeometryBase, IMetaGeometry
    {
        /// <summary>
        /// Two pi as a float, used to detect full turns and to turn radian angles into fractions of
        /// a turn.
        /// </summary>
        private const float FullRotation = 6.2831855f;

        public Point3 Center { get; private set; }

        public Vector3 Major { get; private set; }

        public Vector3 Minor { get; private set; }

        public float Start { get; private set; }

        public float End { get; private set; }

        public float MinorRadius => Minor.Length;

        public float MajorRadius => Major.Length;

        /// <summary>
        /// Cross product of the unit axes, so it depends only on the axis directions, not on the
        /// radii.
        /// </summary>
        public Vector3 Normal => (Major.ToNormalized().CrossProduct(Minor.ToNormalized())).ToNormalized();

        /// <summary>
        /// Negative when End is below Start.
        /// </summary>
        public float Angle => this.End - this.Start;

        /// <summary>
        /// A full-turn span with equal radii; MetaGeomUtil then measures distance as it does for a
        /// circle.
        /// </summary>
        public bool IsCircle => this.Angle.EqualsWithEps(FullRotation) && this.MinorRadius.EqualsWithEps(this.MajorRadius);

        public MetaArc(Point3 center, Vector3 major, Vector3 minor, float start, float end)
        {
            Start = start;
            End = end;
            Center = center;
            Major = major;
            Minor = minor;
        }

        public MetaArc()
        {
        }

        public void Save(BinaryWriter w)
        {
            // Major and Minor go through the Point3 encoding, and Load must read the fields in
            // this same order: center, major, minor, start, end.
            this.Center.ToBinary(w);
            ((Point3)this.Major).ToBinary(w);
            ((Point3)this.Minor).ToBinary(w);
            w.Write(this.Start);
            w.Write(this.End);
        }

        public void Load(BinaryReader r)
        {
            // Load overwrites the fields used by GetHashCode and by the cached geometry, so call
            // it before hashing the instance or calling ToGeometry.
            this.Center = Point3.FromBinary(r);
            this.Major = (Vector3)Point3.FromBinary(r);
            this.Minor = (Vector3)Point3.FromBinary(r);
            this.Start = r.ReadSingle();
            this.End = r.ReadSingle();
        }

        protected override Geometry CreateGeometryOnce()
        {
            // Angles are passed as fractions of a full turn: Start 0 and End pi become 0 and 0.5.
            return new ArcFlatGeometryFixed(this.Center, this.Major, this.Minor, this.Start / FullRotation, this.End / FullRotation, 2);
        }

        public MetaGeometryType MetaType => MetaGeometryType.Arc;

        protected bool Equals(MetaArc other)
        {
            return this.Center.Equals(other.Center) && this.Major.Equals(other.Major) && this.Minor.Equals(other.Minor) && this.Start.Equals(other.Start) && this.End.Equals(other.End);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so an instance of a derived type never equals a MetaArc.
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((MetaArc)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.Center.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Major.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Minor.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Start.GetHashCode();
                hashCode = (hashCode * 397) ^ this.End.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(MetaArc left, MetaArc right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MetaArc left, MetaArc right)
        {
            return !Equals(left, right);
        }
    }
}
