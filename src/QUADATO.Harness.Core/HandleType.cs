namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Kind of a 3D handle of a part.
    /// </summary>
    public enum HandleType
    {
        /// <summary>A handle that marks a point (a mounting point).</summary>
        Marker,
        /// <summary>A handle that holds the place of a part.</summary>
        PlaceHolder
    }
}
