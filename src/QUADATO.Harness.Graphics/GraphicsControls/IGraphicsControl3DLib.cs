/*
 * Lets a graphics view expose a settable LibEntity.
 */
namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public interface IGraphicsControl3DLib
    {
        Core.LibEntities.LibEntity Entity { get; set; }
    }
}
