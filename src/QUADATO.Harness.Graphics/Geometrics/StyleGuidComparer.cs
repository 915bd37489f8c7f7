/*
 * Compares styles by ID alone, hashing the same ID so that styles equal under this comparer share
 * a hash code.
 */
namespace QUADATO.Harness.Graphics.Geometrics
{
    using System.Collections.Generic;

    public class StyleGuidComparer : IEqualityComparer<Style>
    {
        /// <summary>
        /// A shared instance, so callers need not create their own.
        /// </summary>
        public static StyleGuidComparer Comparer = new StyleGuidComparer();

        public bool Equals(Style x, Style y)
        {
            return x.ID == y.ID;
        }

        public int GetHashCode(Style obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
