namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Line end cap. Older names are aliases of the same caps.
    /// </summary>
    public enum LCap
    {
        /// <summary>Flat (butt) end at the end point.</summary>
        Flat = 0,
        /// <summary>Round end.</summary>
        Round = 1,
        /// <summary>Square end reaching half the width past the end point.</summary>
        Square = 2,
        /// <summary>Dot at the end.</summary>
        DOT = 3,

        /// <summary>The renderer's default cap (flat).</summary>
        Default = Flat,
        /// <summary>No cap (flat).</summary>
        None = Flat,
        /// <summary>No cap (flat).</summary>
        NONE = Flat,
        /// <summary>No cap (flat).</summary>
        LCAP_NONE = Flat,
        /// <summary>Flat.</summary>
        FLAT = Flat,
        /// <summary>Flat.</summary>
        FlatCap = Flat,
        /// <summary>Flat cap of patterned lines.</summary>
        LinePatternCapFlat = Flat,
        /// <summary>Butt (flat).</summary>
        Butt = Flat,
        /// <summary>Butt (flat).</summary>
        BUTT = Flat,
        /// <summary>Butt (flat).</summary>
        CAP_BUTT = Flat,
        /// <summary>Butt (flat).</summary>
        LAP_BUTT = Flat,
        /// <summary>Round.</summary>
        ROUND = Round,
        /// <summary>Square.</summary>
        SQUARE = Square,
        /// <summary>Solid (square) cap.</summary>
        SOLID_CAP = Square
    }
}
