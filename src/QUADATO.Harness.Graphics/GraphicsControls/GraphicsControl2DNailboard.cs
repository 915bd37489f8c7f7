/*
 * A 2D drawing control for the nailboard. When settings change, it sets the background from the
 * nailboard color, passing the same setting as both colors.
 */
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class GraphicsControl2DNailboard : GraphicsControl2DDrawing
    {

        public GraphicsControl2DNailboard(IGraphicsControl graphicsControl) : base(graphicsControl)
        {
        }

        protected override void OnSettingsChanged(object sender, EPEventArg e)
        {
            _graphicControl.SetBackGroundColor(StudioSettings.Instance.BackgroundNBColor1, StudioSettings.Instance.BackgroundNBColor1);
        }

    }
}
