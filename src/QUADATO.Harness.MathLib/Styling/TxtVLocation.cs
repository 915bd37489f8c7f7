namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Vertical location of a text against its insertion point. Older names are aliases.
    /// </summary>
    public enum TxtVLocation
    {
        /// <summary>Text lies below the point (the point is at its top).</summary>
        Top = 0,
        /// <summary>Text is centred on the point.</summary>
        Middle = 1,
        /// <summary>Text lies above the point (the point is at its bottom).</summary>
        Bottom = 2,
        /// <summary>The point is on the base line of the text.</summary>
        Baseline = 3,
        /// <summary>Chosen by the text itself (centred).</summary>
        Auto = 4,

        /// <summary>Top.</summary>
        TOP = Top,
        /// <summary>Text above the point: the point is at its bottom.</summary>
        Above = Bottom,
        /// <summary>Middle.</summary>
        Center = Middle,
        /// <summary>Middle.</summary>
        MIDDLE = Middle,
        /// <summary>Bottom.</summary>
        BOTTOM = Bottom,
        /// <summary>Text below the point: the point is at its top.</summary>
        Below = Top,
        /// <summary>Baseline.</summary>
        eBaseline = Baseline
    }
}
