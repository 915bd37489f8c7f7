namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Position of a handle on the 3x3 grid of a part's outline, or the handle of its width.
    /// </summary>
    public enum HandleGridPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        /// <summary>The handle that sets the width.</summary>
        Width
    }
}
