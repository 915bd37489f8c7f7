namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Shape of the frame drawn around the text of an annotation.
    /// </summary>
    public enum AnnotationFrameType
    {
        /// <summary>A plain rectangle (no special shape); whether it shows is set apart.</summary>
        None = 0,
        /// <summary>A rectangle: the same frame as <see cref="None"/>.</summary>
        Rectangle = None,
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
