namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Line pattern. Every name has its own value, since the line definition tables are keyed by the pattern.
    /// </summary>
    public enum LPattern
    {
        /// <summary>Solid line.</summary>
        Solid = 0,
        /// <summary>Dashed line.</summary>
        Dashed = 1,
        /// <summary>Dotted line.</summary>
        Dotted = 2,
        /// <summary>Dash, dot.</summary>
        DashDot = 3,
        /// <summary>Dash, two dots.</summary>
        DashDoubleDot = 4,
        /// <summary>Dash, three dots.</summary>
        DashTrippleDot = 5,
        /// <summary>Long dashes.</summary>
        LongDashed = 6,
        /// <summary>Long dash, two short dashes.</summary>
        LongDashedDoubleShort = 7,
        /// <summary>Drafting centre line.</summary>
        Centre = 8,
        /// <summary>Pattern defined by the layer; also stands for "mixed patterns".</summary>
        ByLayer = 9,

        // 10 was a pattern that no longer exists: it is read back as Solid.

        /// <summary>Solid (older name).</summary>
        SOLID = 11,
        /// <summary>Continuous (solid) line.</summary>
        Continuous = 12,
        /// <summary>Continuous (solid) line, short name.</summary>
        CONT = 13,
        /// <summary>Full (solid) line.</summary>
        FULLLINE = 14,
        /// <summary>Plain (solid) line.</summary>
        Plain = 15,
        /// <summary>Solid line of borders.</summary>
        BorderSolid = 16,
        /// <summary>Centre line (older name).</summary>
        CENTER = 17,
        /// <summary>Dashes of four units.</summary>
        Dash4 = 18,
        /// <summary>Stipple of 5 on, 4 off.</summary>
        STIPPLE_5_4 = 19,
        /// <summary>Numbered line pattern 1.</summary>
        l1 = 20,
        /// <summary>Numbered line pattern 5.</summary>
        l5 = 21,
        /// <summary>Numbered line pattern 29.</summary>
        l29 = 22,

        /// <summary>Tasi dash.</summary>
        AP_TasiDash = 30,
        /// <summary>Tasi dash with long blank.</summary>
        AP_TasiBlank = 31,
        /// <summary>Tasi dash, dot.</summary>
        AP_TasiDashDot = 32,
        /// <summary>Tasi dash, two dots.</summary>
        AP_TasiDashDot2 = 33,
        /// <summary>Tasi dash, three dots.</summary>
        AP_TasiDashDot3 = 34,
        /// <summary>Tasi dots.</summary>
        AP_TasiDot = 35,
        /// <summary>Tasi long dash, short dash.</summary>
        AP_TasiDashDashDot = 36,
        /// <summary>Tasi long dash, two short dashes.</summary>
        AP_TasiDashDashDotDot = 37,
        /// <summary>Tasi short dash, dot.</summary>
        AP_TasiDashDot2Odd = 38,
        /// <summary>Tasi two dashes, dot.</summary>
        AP_TasiDashDash2Dot = 39,
        /// <summary>Tasi short dash, two dots.</summary>
        AP_TasiDashDot3Odd = 40,
        /// <summary>Tasi two dashes, two dots.</summary>
        AP_TasiDashDash2Dot4Odd = 41,
        /// <summary>Tasi short dash, three dots.</summary>
        AP_TasiDashDot4Odd = 42,
        /// <summary>Tasi two dashes, three dots.</summary>
        AP_TasiDashDash4Dot4Odd = 43,
        /// <summary>Line with an arrow head.</summary>
        AP_Arrow01 = 44,
        /// <summary>Line with an arrow tail.</summary>
        AP_Arrow02 = 45,
        /// <summary>Line with arrows at both ends.</summary>
        AP_Arrow03 = 46,
        /// <summary>Flow line, forward.</summary>
        PB_Flowline2 = 47,
        /// <summary>Flow line, backward.</summary>
        PB_Flowline2Back = 48,
        /// <summary>Flow line, both ways.</summary>
        PB_Flowline2Both = 49
    }
}
