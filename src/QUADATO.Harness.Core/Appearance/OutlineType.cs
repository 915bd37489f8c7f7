namespace QUADATO.Harness.Core.Appearance
{
    /// <summary>
    /// Shape repeated along the outline of a fill pattern.
    /// </summary>
    public enum OutlineType
    {
        /// <summary>A plain line.</summary>
        LINE = 0,
        /// <summary>Circles.</summary>
        ROUND,
        /// <summary>Rectangles.</summary>
        RECTANGLE,
        /// <summary>Squares with a slash.</summary>
        SQARE_SLASH,
        /// <summary>Squares with a back slash.</summary>
        SQARE_BACK_SLASH,
        /// <summary>Squares with a slash and a back slash.</summary>
        SQARE_BACK_AND_FOLWARD_SLASH,
        /// <summary>A wave.</summary>
        WAVE,
        /// <summary>Arcs.</summary>
        ARC,
        /// <summary>A line (cable drawings).</summary>
        LineA,
        /// <summary>An oblique track leaning left.</summary>
        ObliqueTrackL,
        /// <summary>An oblique track leaning right.</summary>
        ObliqueTrackR,
        /// <summary>A double oblique track.</summary>
        DoubleObliqueTrack,
        /// <summary>Typical outline A.</summary>
        TypicalTypeA,
        /// <summary>Typical outline B.</summary>
        TypicalTypeB,
        /// <summary>Typical outline C.</summary>
        TypicalTypeC,
        /// <summary>Typical outline D.</summary>
        TypicalTypeD
    }
}
