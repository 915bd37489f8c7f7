using System;

namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// Rectangular window area (e.g. in pixels of a view).
    /// </summary>
    [Serializable]
    public struct Rect
    {
        /// <summary>Left border.</summary>
        public float Left;
        /// <summary>Top border.</summary>
        public float Top;
        /// <summary>Right border.</summary>
        public float Right;
        /// <summary>Bottom border.</summary>
        public float Bottom;

        /// <summary>Creates a rectangle from its borders.</summary>
        public Rect(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
