namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Shape of a pin in 2D symbols.
    /// </summary>
    public enum Pin2DShape
    {
        Round,
        Square,
        Line1LShape
    }
}
