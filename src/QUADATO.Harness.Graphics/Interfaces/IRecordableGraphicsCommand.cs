/*
 * A recordable command with a method to set a graphics control and a View property that exposes
 * one.
 */
using QUADATO.Harness.Core.Commands.Recordable.Interfaces;
using QUADATO.Harness.Graphics.GraphicsControls;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IRecordableGraphicsCommand : IRecordableCommand
    {
        IGraphicsControl View { get; }
        void SetGraphicsControl(IGraphicsControl ctrl);
    }
}
