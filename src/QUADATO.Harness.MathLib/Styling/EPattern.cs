namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Edge pattern of faces.
    /// </summary>
    public enum EPattern
    {
        /// <summary>Solid edge.</summary>
        Solid = 0,
        /// <summary>Longer dashes.</summary>
        LongerDashed = 1,
        /// <summary>Round balls along the edge.</summary>
        BallRound = 2,

        /// <summary>Continuous (solid) edge.</summary>
        Continuous = Solid,
        /// <summary>Numbered edge pattern 1 (solid).</summary>
        p1 = Solid,
        /// <summary>Numbered edge pattern 5 (longer dashes).</summary>
        p5 = LongerDashed
    }
}
