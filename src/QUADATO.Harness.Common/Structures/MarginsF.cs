namespace QUADATO.Harness.Common.Structures
{
    /// <summary>
    /// Widths of the four margins of a rectangle (e.g. a printed page), in floating point.
    /// </summary>
    public struct MarginsF
    {
        /// <summary>Left margin.</summary>
        public float Left { get; set; }

        /// <summary>Right margin.</summary>
        public float Right { get; set; }

        /// <summary>Top margin.</summary>
        public float Top { get; set; }

        /// <summary>Bottom margin.</summary>
        public float Bottom { get; set; }
    }
}
