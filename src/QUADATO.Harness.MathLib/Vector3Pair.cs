using System;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// An orientation given by a direction and a normal vector (e.g. of a flat cross-section).
    /// </summary>
    public struct Vector3Pair : IEquatable<Vector3Pair>
    {
        /// <summary>The direction vector.</summary>
        public Vector3 Direction;
        /// <summary>The normal vector.</summary>
        public Vector3 Normal;

        /// <summary>Direction along Y, normal along Z.</summary>
        public static readonly Vector3Pair UnitYZ = new Vector3Pair(Vector3.UnitY, Vector3.UnitZ);
        /// <summary>Direction along X, normal along Z.</summary>
        public static readonly Vector3Pair UnitXZ = new Vector3Pair(Vector3.UnitX, Vector3.UnitZ);

        /// <summary>Creates a pair from a direction and a normal.</summary>
        public Vector3Pair(Vector3 direction, Vector3 normal)
        {
            Direction = direction;
            Normal = normal;
        }

        /// <summary>True when both vectors are valid.</summary>
        public bool IsValid()
        {
            return Direction.IsValid() && Normal.IsValid();
        }

        /// <summary>Exact equality.</summary>
        public static bool operator ==(Vector3Pair a, Vector3Pair b)
        {
            return a.Equals(b);
        }

        /// <summary>Exact inequality.</summary>
        public static bool operator !=(Vector3Pair a, Vector3Pair b)
        {
            return !a.Equals(b);
        }

        /// <inheritdoc/>
        public bool Equals(Vector3Pair other)
        {
            return Direction.Equals(other.Direction) && Normal.Equals(other.Normal);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is Vector3Pair && Equals((Vector3Pair)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                return (Direction.GetHashCode() * 397) ^ Normal.GetHashCode();
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return "{" + Direction + ", " + Normal + "}";
        }
    }
}
