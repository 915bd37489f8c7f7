using System;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// Settings of the interpolation of polycylinders and flat cables.
    /// </summary>
    public static class PolycylinderInterpolation
    {
        /// <summary>
        /// Largest turn of the path direction between two interpolated points (radians):
        /// 10 degrees for normal quality, 5 degrees for final quality.
        /// </summary>
        public static float GetBreakAngle(Quality quality)
        {
            return quality == Quality.Final ? (float)(Math.PI / 36) : (float)(Math.PI / 18);
        }
    }
}
