namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// How a polycylinder path runs through its control points.
    /// </summary>
    public enum PathInterpolationAlg
    {
        /// <summary>A smooth curve through all control points.</summary>
        Straight = 0,
        /// <summary>Straight lines with rounded corners of the control points' bend radii.</summary>
        Rounded = 1,
        /// <summary>A path (e.g. a leading path) given by its control points only.</summary>
        LinearPath = 2
    }
}
