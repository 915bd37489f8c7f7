using System;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A rotation quaternion w + xi + yj + zk.
    /// </summary>
    public struct Quaternion
    {
        /// <summary>Scalar part.</summary>
        public float w;
        /// <summary>i part.</summary>
        public float x;
        /// <summary>j part.</summary>
        public float y;
        /// <summary>k part.</summary>
        public float z;
        /// <summary>A quaternion that stands for "no rotation known" (all parts NaN).</summary>
        public static readonly Quaternion Invalid = new Quaternion(float.NaN, float.NaN, float.NaN, float.NaN);

        /// <summary>Creates a quaternion from its parts.</summary>
        public Quaternion(float w, float x, float y, float z)
        {
            this.w = w;
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
