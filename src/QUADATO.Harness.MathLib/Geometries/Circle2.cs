using System;

namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// A circle in the plane.
    /// </summary>
    [Serializable]
    public struct Circle2
    {
        /// <summary>Center.</summary>
        public Point2 Center;
        /// <summary>Radius.</summary>
        public float Radius;

        /// <summary>Creates a circle.</summary>
        public Circle2(Point2 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }
}
