namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// The named colours of the standard 40-colour palette (see <see cref="FlexColor.Colors"/>).
    /// </summary>
    public enum FlexNamedColor
    {
        /// <summary>No colour.</summary>
        Empty = 0,
        /// <summary>See <see cref="FlexColor.Black"/>.</summary>
        Black,
        /// <summary>See <see cref="FlexColor.Brown"/>.</summary>
        Brown,
        /// <summary>See <see cref="FlexColor.OliveGreen"/>.</summary>
        OliveGreen,
        /// <summary>See <see cref="FlexColor.DarkGreen"/>.</summary>
        DarkGreen,
        /// <summary>See <see cref="FlexColor.DarkTeal"/>.</summary>
        DarkTeal,
        /// <summary>See <see cref="FlexColor.DarkBlue"/>.</summary>
        DarkBlue,
        /// <summary>See <see cref="FlexColor.Indigo"/>.</summary>
        Indigo,
        /// <summary>See <see cref="FlexColor.Gray80"/>.</summary>
        Gray80,
        /// <summary>See <see cref="FlexColor.DarkRed"/>.</summary>
        DarkRed,
        /// <summary>See <see cref="FlexColor.Orange"/>.</summary>
        Orange,
        /// <summary>See <see cref="FlexColor.DarkYellow"/>.</summary>
        DarkYellow,
        /// <summary>See <see cref="FlexColor.Green"/>.</summary>
        Green,
        /// <summary>See <see cref="FlexColor.Teal"/>.</summary>
        Teal,
        /// <summary>See <see cref="FlexColor.Blue"/>.</summary>
        Blue,
        /// <summary>See <see cref="FlexColor.BlueGray"/>.</summary>
        BlueGray,
        /// <summary>See <see cref="FlexColor.Gray50"/>.</summary>
        Gray50,
        /// <summary>See <see cref="FlexColor.Red"/>.</summary>
        Red,
        /// <summary>See <see cref="FlexColor.LightOrange"/>.</summary>
        LightOrange,
        /// <summary>See <see cref="FlexColor.Lime"/>.</summary>
        Lime,
        /// <summary>See <see cref="FlexColor.SeaGreen"/>.</summary>
        SeaGreen,
        /// <summary>See <see cref="FlexColor.Aqua"/>.</summary>
        Aqua,
        /// <summary>See <see cref="FlexColor.LightBlue"/>.</summary>
        LightBlue,
        /// <summary>See <see cref="FlexColor.Violet"/>.</summary>
        Violet,
        /// <summary>See <see cref="FlexColor.Gray40"/>.</summary>
        Gray40,
        /// <summary>See <see cref="FlexColor.Pink"/>.</summary>
        Pink,
        /// <summary>See <see cref="FlexColor.Gold"/>.</summary>
        Gold,
        /// <summary>See <see cref="FlexColor.Yellow"/>.</summary>
        Yellow,
        /// <summary>See <see cref="FlexColor.BrightGreen"/>.</summary>
        BrightGreen,
        /// <summary>See <see cref="FlexColor.Turquoise"/>.</summary>
        Turquoise,
        /// <summary>See <see cref="FlexColor.SkyBlue"/>.</summary>
        SkyBlue,
        /// <summary>See <see cref="FlexColor.Plum"/>.</summary>
        Plum,
        /// <summary>See <see cref="FlexColor.Gray25"/>.</summary>
        Gray25,
        /// <summary>See <see cref="FlexColor.Rose"/>.</summary>
        Rose,
        /// <summary>See <see cref="FlexColor.Tan"/>.</summary>
        Tan,
        /// <summary>See <see cref="FlexColor.LightYellow"/>.</summary>
        LightYellow,
        /// <summary>See <see cref="FlexColor.LightGreen"/>.</summary>
        LightGreen,
        /// <summary>See <see cref="FlexColor.LightTurquoise"/>.</summary>
        LightTurquoise,
        /// <summary>See <see cref="FlexColor.PaleBlue"/>.</summary>
        PaleBlue,
        /// <summary>See <see cref="FlexColor.Lavender"/>.</summary>
        Lavender,
        /// <summary>See <see cref="FlexColor.White"/>.</summary>
        White
    }
}
