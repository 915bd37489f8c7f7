namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// Quality of a tesselation or interpolation.
    /// </summary>
    public enum Quality
    {
        /// <summary>Normal quality, for interactive work.</summary>
        Normal,
        /// <summary>Final (highest) quality.</summary>
        Final
    }
}
