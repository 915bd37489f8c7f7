namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Marks a 2D renderable whose filling (hatch, solid fill) is written by the 2D exporters.
    /// </summary>
    public interface I2DFillingExportable
    {
    }
}
