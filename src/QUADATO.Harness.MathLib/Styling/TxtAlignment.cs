namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Alignment of the lines of a text block to each other. Older names are aliases.
    /// </summary>
    public enum TxtAlignment
    {
        /// <summary>No alignment given.</summary>
        UNDEFINED = -1,
        /// <summary>Lines aligned on the left.</summary>
        Left = 0,
        /// <summary>Lines centred.</summary>
        Center = 1,
        /// <summary>Lines aligned on the right.</summary>
        Right = 2,

        /// <summary>Left.</summary>
        LEFTLOWER = Left,
        /// <summary>Center.</summary>
        MIDDLELOWER = Center,
        /// <summary>Right.</summary>
        RIGHTLOWER = Right
    }
}
