using System;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// The wire entity of the part library: what the drawings read of a wire.
    /// </summary>
    public class Wire : LibEntity
    {
        /// <summary>
        /// The diameter of a round core with the given cross-section (both in SI units).
        /// </summary>
        public static double ConvertCoreSizeToDiameter(double coreSize)
        {
            return 2.0 * Math.Sqrt(coreSize / Math.PI);
        }
    }
}
