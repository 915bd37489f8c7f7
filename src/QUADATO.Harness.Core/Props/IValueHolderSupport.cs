namespace QUADATO.Harness.Core.Props
{
    /// <summary>
    /// Marks an object that keeps its vectors in value holders; it gets the FillVHV helpers of
    /// <see cref="ValueHolderSupportExtensions"/>.
    /// </summary>
    public interface IValueHolderSupport
    {
    }
}
