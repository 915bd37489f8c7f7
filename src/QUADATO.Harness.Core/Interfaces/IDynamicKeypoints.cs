namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Marks an object whose keypoints depend on the view and are computed when asked for.
    /// </summary>
    public interface IDynamicKeypoints
    {
    }
}
