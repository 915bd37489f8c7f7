namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Where the accessory annotations of an annotation are laid out, relative to its frame.
    /// </summary>
    public enum AnnotationGridType
    {
        Top,
        Bottom,
        Left,
        Right,
        Diagonal,
        /// <summary>Laid out on the page, not bound to the frame.</summary>
        Page
    }
}
