using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that can be scaled.
    /// </summary>
    public interface IScalable
    {
        /// <summary>Scales by the factors <paramref name="s"/> around the center <paramref name="c"/>.</summary>
        void ScaleBy(Vector3 s, Point3 c);
    }
}
