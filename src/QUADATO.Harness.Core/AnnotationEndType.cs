namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Shape drawn at the marked end of the leader line of an annotation.
    /// </summary>
    public enum AnnotationEndType
    {
        /// <summary>Nothing.</summary>
        None = 0,
        /// <summary>An arrow.</summary>
        Arrow,
        /// <summary>A circle.</summary>
        Circle,
        /// <summary>A rectangle.</summary>
        Rectangle,
        /// <summary>A mirror mark.</summary>
        Mirror,
        /// <summary>A mirror mark with a rectangle.</summary>
        MirrorRectangle,
        /// <summary>A parallel mirror mark.</summary>
        ParallelMirror
    }
}
