using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Walks trees of entities.
    /// </summary>
    public static class EntityTreeTraverser
    {
        /// <summary>
        /// Calls <paramref name="action"/> on the root and on all its descendants, parents before their children.
        /// </summary>
        public static void ForEach<T>(T root, Action<T> action) where T : IParentOf<T>
        {
            if (root == null)
            {
                return;
            }
            var stack = new Stack<T>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                T current = stack.Pop();
                action(current);
                if (current.Children == null)
                {
                    continue;
                }
                foreach (T child in current.Children.Reverse().ToList())
                {
                    stack.Push(child);
                }
            }
        }
    }
}
