namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// Direction along which a linear dimension measures.
    /// </summary>
    public enum DimOrientation
    {
        /// <summary>Not set yet (chosen from the points).</summary>
        INVALID,
        /// <summary>Along the line through the two points (aligned dimension).</summary>
        PARAL,
        /// <summary>Along the X axis.</summary>
        HORIZONTAL,
        /// <summary>Along the Y axis.</summary>
        VERTICAL
    }
}
