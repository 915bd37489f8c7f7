namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    /// <summary>
    /// Marks a text geometry whose size is given in window units: it keeps its size on the screen at any zoom.
    /// </summary>
    public interface IWindowFixedTextGeometry
    {
    }
}
