using System;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Angle constants for plane geometry.
    /// </summary>
    public static class MathUtils2D
    {
        /// <summary>π.</summary>
        public const float PI = (float)Math.PI;
        /// <summary>2π.</summary>
        public const float TwoPI = (float)(2 * Math.PI);
    }
}
