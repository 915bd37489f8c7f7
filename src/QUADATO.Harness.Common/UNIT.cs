namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Unit in which a value is shown. Values are kept in SI units (metres, radians).
    /// </summary>
    public enum UNIT
    {
        /// <summary>No unit.</summary>
        NONE = 0,
        /// <summary>Metre.</summary>
        M,
        /// <summary>Centimetre.</summary>
        CM,
        /// <summary>Millimetre.</summary>
        MM,
        /// <summary>Inch.</summary>
        IN,
        /// <summary>Foot.</summary>
        FT,
        /// <summary>Radian.</summary>
        RAD,
        /// <summary>Degree.</summary>
        DEG
    }
}
