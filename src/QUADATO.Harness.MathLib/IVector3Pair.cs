namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A point with an orientation (direction and normal).
    /// </summary>
    public interface IVector3Pair : IPoint3
    {
        /// <summary>The orientation at the point.</summary>
        Vector3Pair Orientation { get; }
    }
}
