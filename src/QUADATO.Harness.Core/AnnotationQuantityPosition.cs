namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Where the quantity text of an annotation stands on its frame.
    /// </summary>
    public enum AnnotationQuantityPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
