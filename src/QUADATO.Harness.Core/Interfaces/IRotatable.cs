using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that can be rotated.
    /// </summary>
    public interface IRotatable
    {
        /// <summary>Rotates by the angles <paramref name="r"/> around the center <paramref name="c"/>.</summary>
        void RotateBy(Vector3 r, Point3 c);
    }
}
