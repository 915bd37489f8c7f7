using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.MathLib.Extensions
{
    /// <summary>
    /// Helpers for sequences of real numbers.
    /// </summary>
    public static class RealListExtension
    {
        /// <summary>The numbers as a new <see cref="RealList"/>.</summary>
        public static RealList ToRealList(this IEnumerable<float> values)
        {
            return new RealList(values ?? Enumerable.Empty<float>());
        }
    }
}
