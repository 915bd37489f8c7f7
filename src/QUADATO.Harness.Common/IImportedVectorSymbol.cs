namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Marks a symbol made from an imported vector drawing (2D or 3D).
    /// </summary>
    public interface IImportedVectorSymbol
    {
    }
}
