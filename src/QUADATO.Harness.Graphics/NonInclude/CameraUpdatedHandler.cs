/*
 * A parameterless callback with no sender or arguments.
 */
namespace QUADATO.Harness.Graphics.NonInclude
{
    public delegate void CameraUpdatedHandler();
}
