namespace QUADATO.Harness.MathLib.Geometries
{
    /// <summary>
    /// Marks a renderable that manipulates other objects (translation, rotation, scaling)
    /// and that the graphics control shows or hides.
    /// </summary>
    public interface IManipulator
    {
    }
}
