namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    /// <summary>
    /// Marks a text geometry whose size is given in model units: it grows and shrinks with the zoom.
    /// </summary>
    public interface IZoomableTextGeometry
    {
    }
}
