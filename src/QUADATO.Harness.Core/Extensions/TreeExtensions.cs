using System.Collections.Generic;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Core.Extensions
{
    /// <summary>
    /// Extension methods for trees of <see cref="IParentOf{T}"/> nodes.
    /// </summary>
    public static class TreeExtensions
    {
        /// <summary>
        /// All descendants of the node (children, their children, ...), depth first, the node itself excluded.
        /// </summary>
        public static IEnumerable<T> ChildrenFlat<T>(this IParentOf<T> node)
        {
            if (node?.Children == null)
            {
                yield break;
            }
            foreach (T child in node.Children)
            {
                yield return child;
                if (child is IParentOf<T> parent)
                {
                    foreach (T sub in parent.ChildrenFlat())
                    {
                        yield return sub;
                    }
                }
            }
        }
    }
}
