namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Class of units in which a value is edited and shown (length, angle, ...).
    /// Holds every name the files use, including their older spellings.
    /// </summary>
    public enum UNIT_CLASS
    {
        /// <summary>No units.</summary>
        NONE = 0,
        /// <summary>A length.</summary>
        LENGTH,
        /// <summary>A length (older spelling).</summary>
        length,
        /// <summary>A length (older spelling).</summary>
        LENGHT,
        /// <summary>A small length.</summary>
        LENGTH_SMALL,
        /// <summary>A length in the 2D drawing.</summary>
        LENGTH_2D,
        /// <summary>A length of a unit-carrying value.</summary>
        UNT_LENGTH,
        /// <summary>A length of a unit-carrying value (older name).</summary>
        UC_LENGTH,
        /// <summary>A long length (wire lengths).</summary>
        LONG,
        /// <summary>A distance.</summary>
        DISTANCE,
        /// <summary>A distance that is not negative.</summary>
        POSITIVE_DIST,
        /// <summary>A size.</summary>
        SIZE,
        /// <summary>A dimension (diameter, ...).</summary>
        Dimension,
        /// <summary>A point.</summary>
        POINT,
        /// <summary>A 2D point.</summary>
        POINT2D_M,
        /// <summary>The points of a 2D line.</summary>
        Line2,
        /// <summary>An angle.</summary>
        ANGLE,
        /// <summary>A sensitivity.</summary>
        SENSITIVE,
        /// <summary>A relation (ratio).</summary>
        RELATION,
        /// <summary>A scale.</summary>
        SCALE,
        /// <summary>A percentage.</summary>
        PERCENT,
        /// <summary>A value without units.</summary>
        UNITLESS
    }
}
