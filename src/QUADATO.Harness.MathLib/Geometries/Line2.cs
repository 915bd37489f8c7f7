using System;

namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// A line in the plane, given by an origin and a second vector (used by the symbol
    /// geometries as the line end).
    /// </summary>
    [Serializable]
    public struct Line2
    {
        /// <summary>Start of the line.</summary>
        public Point2 Origin;
        /// <summary>Second vector of the line.</summary>
        public Vector2 Direction;

        /// <summary>Creates a line.</summary>
        public Line2(Point2 origin, Vector2 direction)
        {
            Origin = origin;
            Direction = direction;
        }
    }
}
