using System;

namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// An edge of a shell, from one point to another.
    /// </summary>
    [Serializable]
    public struct Edge
    {
        /// <summary>Start point.</summary>
        public Point3 Start;
        /// <summary>End point.</summary>
        public Point3 End;
    }
}
