namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// A dimension (measure line with its text) of an imported vector symbol.
    /// </summary>
    public interface IImportedVectorDimensionRenderable : IImportedVectorTextRenderable
    {
    }
}
