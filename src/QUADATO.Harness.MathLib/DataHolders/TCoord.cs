using System;

namespace QUADATO.Harness.MathLib.DataHolders
{
    /// <summary>
    /// Texture coordinate (u, v) of a shell vertex.
    /// </summary>
    [Serializable]
    public struct TCoord
    {
        /// <summary>Horizontal texture coordinate.</summary>
        public float u;
        /// <summary>Vertical texture coordinate.</summary>
        public float v;

        /// <summary>Creates a texture coordinate.</summary>
        public TCoord(float u, float v)
        {
            this.u = u;
            this.v = v;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return "(" + u + ", " + v + ")";
        }
    }
}
