namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Basisklasse für alle renderbaren Objekte im 2D, die Grips besitzen (sollen), aber unabhängig von der Ebene sind.
    /// </summary>
    public abstract class BaseTransform2DGripRenderable : BaseTransform2DLayerRenderable
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        protected BaseTransform2DGripRenderable()
            : base()
        {
        }

        /// <summary>
        /// Hinzufügen eines Griffes
        /// </summary>
        /// <param name="innerPosition">Relative Position des Griffes</param>
        /// <param name="option">Optionen des Griffes</param>
        protected void AddGripPoint(MathLib.Point3 innerPosition, Core.Grip2DOption option)
        {
            // Position and option are appended at the same index, and that index becomes the
            // grip's index and name when ShowGripPoints rebuilds the grip group.
            _GripPoints.Add(innerPosition, option);
        }
    }
}
