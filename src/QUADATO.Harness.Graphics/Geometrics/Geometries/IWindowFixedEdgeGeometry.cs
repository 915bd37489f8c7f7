namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    /// <summary>
    /// Indicates that this type is edge of some shape. This type of edge has fixed width ignoring any geometry scale.
    /// </summary>
    public interface IWindowFixedEdgeGeometry
    {
        /// <summary>
        /// Gets and sets <see cref="EdgeWidth"/> - the width of the line while it is drawn.
        /// </summary>
        /// <remarks>
        /// This line has a fixed width, i.e. it is ignoring any geometry scales. The property must be zoomed manually.
        /// </remarks>
        int EdgeWidth { get; set; }
    }
}
