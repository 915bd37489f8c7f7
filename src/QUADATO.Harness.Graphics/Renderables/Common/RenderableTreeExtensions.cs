using System;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Traversal of the renderable tree.
    /// </summary>
    public static class RenderableTreeExtensions
    {
        /// <summary>
        /// Runs the action on the descendants of the renderable (depth first, the renderable excluded),
        /// down to the given number of levels; 0 goes down to the leaves.
        /// </summary>
        public static void ForEach(this IRenderable root, int depth, Action<IRenderable> action)
        {
            foreach (IRenderable child in root.Children.ToList())
            {
                action(child);
                if (depth != 1)
                    child.ForEach(depth > 1 ? depth - 1 : 0, action);
            }
        }
    }
}
