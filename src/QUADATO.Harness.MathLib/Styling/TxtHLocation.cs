namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Horizontal location of a text against its insertion point. Older names are aliases.
    /// </summary>
    public enum TxtHLocation
    {
        /// <summary>Text starts at the point.</summary>
        Left = 0,
        /// <summary>Text is centred on the point.</summary>
        Center = 1,
        /// <summary>Text ends at the point.</summary>
        Right = 2,
        /// <summary>Chosen by the text itself (centred).</summary>
        Auto = 3,
        /// <summary>Each line placed on its own, starting at the point.</summary>
        CL = 4,

        /// <summary>Left.</summary>
        LEFT = Left,
        /// <summary>Center.</summary>
        CENTER = Center,
        /// <summary>Center.</summary>
        MIDDLE = Center,
        /// <summary>Center.</summary>
        eCenter = Center,
        /// <summary>Right.</summary>
        RIGHT = Right
    }
}
