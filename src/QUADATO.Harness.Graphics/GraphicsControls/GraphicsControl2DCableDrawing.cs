/*
 * A 2D drawing control for cable drawings. When settings change, it sets the background from the
 * cable drawing color, passing the same setting as both colors.
 */
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class GraphicsControl2DCableDrawing : GraphicsControl2DDrawing
    {

        public GraphicsControl2DCableDrawing(IGraphicsControl graphicsControl) : base(graphicsControl)
        {
        }
        protected override void OnSettingsChanged(object sender, EPEventArg e)
        {
            _graphicControl.SetBackGroundColor(StudioSettings.Instance.BackgroundCableDrawingColor1, StudioSettings.Instance.BackgroundCableDrawingColor1);
        }

    }
}
