using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that can be moved.
    /// </summary>
    public interface ITranslatable
    {
        /// <summary>Moves by <paramref name="t"/>.</summary>
        void TranslateBy(Vector3 t);
    }
}
