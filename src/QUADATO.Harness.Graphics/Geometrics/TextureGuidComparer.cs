/*
 * Compares textures by ID alone, hashing the same ID so that textures equal under this comparer
 * share a hash code.
 */
namespace QUADATO.Harness.Graphics.Geometrics
{
    using System.Collections.Generic;
    using Textures;

    public class TextureGuidComparer : IEqualityComparer<Texture>
    {
        /// <summary>
        /// A shared instance, so callers need not create their own.
        /// </summary>
        public static TextureGuidComparer Comparer = new TextureGuidComparer();

        public bool Equals(Texture x, Texture y)
        {
            return x.ID == y.ID;
        }

        public int GetHashCode(Texture obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
