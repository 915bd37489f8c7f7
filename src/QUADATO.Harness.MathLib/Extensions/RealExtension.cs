using System;

namespace QUADATO.Harness.MathLib.Extensions
{
    /// <summary>
    /// Comparisons and checks of real numbers with a tolerance.
    /// </summary>
    public static class RealExtension
    {
        /// <summary>Default tolerance.</summary>
        public const float DefaultEps = 1e-5f;

        /// <summary>True when |a - b| is not greater than <paramref name="eps"/>.</summary>
        public static bool EqualsWithEps(this float a, float b, float eps = DefaultEps)
        {
            return Math.Abs(a - b) <= eps;
        }

        /// <summary>True when |a| is not greater than <paramref name="eps"/>.</summary>
        public static bool IsCloseToZero(this float a, float eps = DefaultEps)
        {
            return Math.Abs(a) <= eps;
        }

        /// <summary>True when |a| is not greater than <paramref name="eps"/>.</summary>
        public static bool IsCloseToZero(this double a, double eps = DefaultEps)
        {
            return Math.Abs(a) <= eps;
        }

        /// <summary>True when the number is NaN.</summary>
        public static bool IsNaN(this float a)
        {
            return float.IsNaN(a);
        }

        /// <summary>True when the number is neither NaN nor infinite.</summary>
        public static bool IsValid(this float a)
        {
            return !float.IsNaN(a) && !float.IsInfinity(a);
        }

        /// <summary>True when the number is neither NaN nor infinite.</summary>
        public static bool IsValid(this double a)
        {
            return !double.IsNaN(a) && !double.IsInfinity(a);
        }
    }
}
