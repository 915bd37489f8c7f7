namespace QUADATO.Harness.Graphics.Geometrics.MetaGeometries
{
    using System.IO;
    using Geometries.Base;
    using Geometries.Flat;
    using MathLib;

    /// <summary>
    /// A straight line from A to B that can be snapped to (meta geometry).
    /// </summary>
    public class MetaLine : MetaGeometryBase, IMetaGeometry
    {
        /// <summary>Start point.</summary>
        public Point3 A { get; private set; }

        /// <summary>End point.</summary>
        public Point3 B { get; private set; }

        /// <summary>Creates the line from a to b.</summary>
        public MetaLine(Point3 a, Point3 b)
        {
            A = a;
            B = b;
        }

        /// <summary>Creates an empty line (for loading).</summary>
        public MetaLine()
        {
        }

        /// <summary>Writes the end points.</summary>
        public void Save(BinaryWriter w)
        {
            // Must stay in the same order as Load: A, then B.
            this.A.ToBinary(w);
            this.B.ToBinary(w);
        }

        /// <summary>Reads the end points.</summary>
        public void Load(BinaryReader r)
        {
            this.A = Point3.FromBinary(r);
            this.B = Point3.FromBinary(r);
        }

        /// <summary>The line drawn with a fixed width.</summary>
        protected override Geometry CreateGeometryOnce()
        {
            return new LineFlatGeometryFixed(this.A, this.B, 2);
        }

        /// <summary>Kind of meta geometry.</summary>
        public MetaGeometryType MetaType => MetaGeometryType.Line;

        /// <summary>Same end points.</summary>
        protected bool Equals(MetaLine other)
        {
            return this.A.Equals(other.A) && this.B.Equals(other.B);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            // The exact type must match, so a subclass instance never equals a plain MetaLine.
            return this.Equals((MetaLine)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying A's hash keeps (A,B) and (B,A) from always colliding. unchecked lets
                // it wrap.
                return (this.A.GetHashCode() * 397) ^ this.B.GetHashCode();
            }
        }
    }
}
