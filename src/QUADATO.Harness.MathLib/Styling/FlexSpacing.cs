using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Line spacing of texts: factor of the font's line height.
    /// </summary>
    [Serializable]
    public struct FlexSpacing
    {
        /// <summary>Single line spacing.</summary>
        public static readonly FlexSpacing Default = new FlexSpacing(1f);

        private float _spacing;

        /// <summary>Creates a spacing of the given factor.</summary>
        public FlexSpacing(float spacing)
        {
            _spacing = spacing;
        }

        /// <summary>Factor of the line height.</summary>
        public float Spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }
    }
}
