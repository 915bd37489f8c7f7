using System;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Helpers for angles in radians.
    /// </summary>
    public static class AngleUtils
    {
        private const double TwoPi = 2 * Math.PI;

        /// <summary>The angle brought into [0, 2π).</summary>
        public static float AngleWrapTo2Pi(this float angle)
        {
            // C# % keeps the sign of the dividend, so -π/2 gives -π/2 here and 3π/2 after the
            // correction.
            double a = angle % TwoPi;
            if (a < 0)
            {
                a += TwoPi;
            }
            float r = (float)a;
            // Rounding to float can turn a value just below 2π into (float)2π; it is mapped to 0
            // to keep the range half-open.
            return r >= (float)TwoPi ? 0f : r;
        }

        /// <summary>The angle brought into (-π, π].</summary>
        public static float AngleWrapToPi(float angle)
        {
            float a = AngleWrapTo2Pi(angle);
            // Only values above π are shifted, so π stays π and 3π/2 becomes -π/2.
            return a > MathUtils.PI ? a - (float)TwoPi : a;
        }

        /// <summary>Counter-clockwise angle in [0, 2π) of the sector from direction <paramref name="from"/> to direction <paramref name="to"/>.</summary>
        public static float AngleOfSectorIn2PI(float from, float to)
        {
            return AngleWrapTo2Pi(to - from);
        }

        /// <summary>The smallest turn in (-π, π] from direction <paramref name="from"/> to direction <paramref name="to"/> (positive counter-clockwise).</summary>
        public static float MinDiffAngleOrient(float from, float to)
        {
            return AngleWrapToPi(to - from);
        }

        /// <summary>Quadrant (1 to 4) of the direction: 1 for [0, π/2), 2 for [π/2, π), 3 for [π, 3π/2), 4 for [3π/2, 2π).</summary>
        public static int Quadrant(float angle)
        {
            // Truncation maps each π/2 slice to one quadrant, e.g. π gives 2 + 1 = 3.
            int q = (int)(AngleWrapTo2Pi(angle) / (Math.PI / 2)) + 1;
            return Math.Min(q, 4);
        }

        /// <summary>Radians to degrees.</summary>
        public static float RadiansToDegrees(this float radians)
        {
            return (float)(radians * 180.0 / Math.PI);
        }
    }
}
