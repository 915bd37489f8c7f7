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

        /// <summary>Creates an empty list with the given capacity.</summary>
        public IntList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>Creates a list holding the given items.</summary>
        public IntList(IEnumerable<int> items)
            : base(items)
        {
        }
    }
}
