namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// Style of the rim drawn along the sides of a harness segment in a 2D drawing. Older and newer
    /// names of the same style have the same value.
    /// </summary>
    public enum RimStyle
    {
        /// <summary>No rim.</summary>
        None = 0,
        /// <summary>A line along each side.</summary>
        Line = 1,
        /// <summary>A line along each side (newer name).</summary>
        Normal = Line,
        /// <summary>A twisted (zig-zag) rim along each side.</summary>
        Twist = 2,
        /// <summary>A twisted rim (newer name).</summary>
        Twisted = Twist,
        /// <summary>Rim of a cable: a line along each side.</summary>
        CABLE = Line,
        /// <summary>Rim of a workplace bundle: a line along each side.</summary>
        WORKPLACE = Line,
        /// <summary>Rectangular flaps along each side: the twisted rim.</summary>
        RectangularFlaps = Twist
    }
}
