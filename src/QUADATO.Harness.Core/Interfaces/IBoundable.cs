using QUADATO.Harness.MathLib.Geometries;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object with bounds in space.
    /// </summary>
    public interface IBoundable
    {
        /// <summary>The axis-aligned box around the object.</summary>
        Box BoundingBox { get; }

        /// <summary>The sphere around the object.</summary>
        Sphere BoundingSphere { get; }
    }
}
