namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Face (fill) pattern.
    /// </summary>
    public enum FPattern
    {
        /// <summary>Solid fill.</summary>
        SOLID = 0
    }
}
