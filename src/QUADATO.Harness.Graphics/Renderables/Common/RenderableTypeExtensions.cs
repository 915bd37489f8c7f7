namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Type tests on renderables.
    /// </summary>
    public static class RenderableTypeExtensions
    {
        /// <summary>Whether the renderable is of type <typeparamref name="T"/> (a class or an interface it implements).</summary>
        public static bool ObjectIs<T>(this IRenderable renderable)
        {
            return renderable is T;
        }
    }
}
