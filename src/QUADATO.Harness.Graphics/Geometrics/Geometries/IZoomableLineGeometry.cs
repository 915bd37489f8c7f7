namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    /// <summary>
    /// Indicates that this type is line of some shape. Lines can be zoomed/scaled together with other geometry (scene transform is
    /// also applied to thickness of this geometry) when it needs to be drawn.
    /// </summary>
    public interface IZoomableLineGeometry
    {
        /// <summary>
        /// Gets and sets <see cref="LineWeight"/> - the width of the line while it is drawn.
        /// </summary>
        /// <remarks>
        /// This line is automatically zoomed together with other geometry, i.e. the value represents line thickness in world coordinates.
        /// </remarks>
        float LineWeight { get; set; }
    }
}
