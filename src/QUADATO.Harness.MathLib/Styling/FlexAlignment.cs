using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Alignment of the lines of a text block.
    /// </summary>
    [Serializable]
    public struct FlexAlignment
    {
        /// <summary>Lines aligned on the left.</summary>
        public static readonly FlexAlignment Default = new FlexAlignment(TxtAlignment.Left);

        private TxtAlignment _alignment;

        /// <summary>Creates an alignment.</summary>
        public FlexAlignment(TxtAlignment alignment)
        {
            _alignment = alignment;
        }

        /// <summary>The alignment of the lines.</summary>
        public TxtAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
    }
}
