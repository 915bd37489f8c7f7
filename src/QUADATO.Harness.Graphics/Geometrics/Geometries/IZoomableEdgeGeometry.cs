namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    /// <summary>
    /// Indicates that this type is edge of some shape. Edge lines can be zoomed/scaled together with other geometry (scene transform is
    /// also applied to thickness of this geometry) when it needs to be drawn.
    /// </summary>
    public interface IZoomableEdgeGeometry
    {
        /// <summary>
        /// Gets and sets <see cref="EdgeWeight"/> - the width of the line while it is drawn.
        /// </summary>
        /// <remarks>
        /// This line is automatically zoomed together with other geometry, i.e. the value represents line thickness in world coordinates.
        /// </remarks>
        float EdgeWeight { get; set; }
    }
}
