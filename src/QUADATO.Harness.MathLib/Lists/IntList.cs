using System.Collections.Generic;

namespace QUADATO.Harness.MathLib.Lists
{
    /// <summary>
    /// A list of integers.
    /// </summary>
    public class IntList : List<int>
    {
        /// <summary>Creates an empty list.</summary>
        public IntList()
        {
        }
    }
}
