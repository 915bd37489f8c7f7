namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// Something that has a position in 3D space.
    /// </summary>
    public interface IPoint3
    {
        /// <summary>The position.</summary>
        Point3 Coordinates { get; }

        /// <summary>
        /// Creates a point of the same kind at distance <paramref name="dist"/> from this one,
        /// in the direction of <paramref name="throughPt"/>.
        /// </summary>
        IPoint3 ComputeRelative(IPoint3 throughPt, float dist);
    }
}
