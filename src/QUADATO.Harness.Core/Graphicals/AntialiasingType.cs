namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Antialiasing level of a graphics control (samples per pixel).
    /// </summary>
    public enum AntialiasingType
    {
        None = 0,
        X2 = 2,
        X4 = 4,
        X8 = 8,
        X16 = 16
    }
}
