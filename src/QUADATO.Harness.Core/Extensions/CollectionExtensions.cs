using System.Collections.Generic;

namespace QUADATO.Harness.Core.Extensions
{
    /// <summary>
    /// Set operations on sequences.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The distinct items that are in exactly one of the two sequences.
        /// </summary>
        public static IEnumerable<T> SymmetricDifference<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            var result = new HashSet<T>(first);
            result.SymmetricExceptWith(second);
            return result;
        }
    }
}
