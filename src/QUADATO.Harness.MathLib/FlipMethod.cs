namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// How points are mirrored: <see cref="Horizontal"/> mirrors across the vertical axis (x changes),
    /// <see cref="Vertical"/> across the horizontal axis (y changes).
    /// </summary>
    public enum FlipMethod
    {
        /// <summary>Mirror left to right.</summary>
        Horizontal,
        /// <summary>Mirror top to bottom.</summary>
        Vertical,
        /// <summary>Same as <see cref="Horizontal"/> (older spelling).</summary>
        HORIZONTAL = Horizontal,
        /// <summary>Same as <see cref="Vertical"/> (older spelling).</summary>
        VERTICAL = Vertical
    }
}
