using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object lying in a plane.
    /// </summary>
    public interface IPlanar
    {
        /// <summary>Normal of the plane.</summary>
        Vector3 PlaneNormal { get; }

        /// <summary>Center of the object in its plane.</summary>
        Point3 PlaneCenter { get; }
    }
}
