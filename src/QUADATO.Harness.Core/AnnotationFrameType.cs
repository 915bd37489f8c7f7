namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Shape of the frame drawn around the text of an annotation.
    /// </summary>
    public enum AnnotationFrameType
    {
        /// <summary>No frame.</summary>
        None = 0,
        /// <summary>A rectangle.</summary>
        Rectangle,
        /// <summary>A rectangle with rounded corners.</summary>
        RoundedRectangle,
        /// <summary>An ellipse.</summary>
        Ellipse,
        /// <summary>A polyline.</summary>
        PolyLine,
        /// <summary>A line under the text.</summary>
        Underline
    }
}
