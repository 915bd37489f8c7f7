namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    /// <summary>
    /// Type of segment in cable path function.
    /// </summary>
    public enum ControlPathSegmentType
    {
        /// <summary>
        /// Not used.
        /// </summary>
        CatmullRom,
        /// <summary>
        /// Not used.
        /// </summary>
        RoundedCorner,
        /// <summary>
        /// Direct path segment.
        /// </summary>
        DirectLine,
    }
}
