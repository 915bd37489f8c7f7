using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Lists
{
    /// <summary>
    /// A list of real numbers.
    /// </summary>
    public class RealList : List<float>
    {
        /// <summary>Creates an empty list.</summary>
        public RealList()
        {
        }

        /// <summary>Creates a list holding the given items.</summary>
        public RealList(IEnumerable<float> items)
            : base(items)
        {
        }
    }
}
