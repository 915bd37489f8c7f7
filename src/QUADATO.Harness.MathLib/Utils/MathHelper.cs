using System;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Angle constants in single precision.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>2π.</summary>
        public const float TwoPi = (float)(2 * Math.PI);
        /// <summary>π / 2.</summary>
        public const float PiDiv2 = (float)(Math.PI / 2);
    }
}
