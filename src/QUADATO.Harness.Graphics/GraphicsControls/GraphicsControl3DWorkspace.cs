/*
 * A design control for the workspace view that accepts R3D and Path clipboard content but only
 * exports R3D. When settings change, it applies the workspace background colors and the studio
 * settings for axis triad and navigation cube, then updates the camera and renders.
 */
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class GraphicsControl3DWorkspace : GraphicsControl3DDesign
    {

        public GraphicsControl3DWorkspace(IGraphicsControl graphicsControl) : base(graphicsControl) { }

        
        #region properties

        public override FlexClipboard.Type SupportedClipBoardTypeIn
        {
            get
            {
                // Combines both clipboard types with a bitwise OR, so pasting either kind is
                // supported.
                return FlexClipboard.Type.R3D | FlexClipboard.Type.Path;
            }
        }


        public override FlexClipboard.Type SupportedClipBoardTypeOut
        {
            get
            {
                return FlexClipboard.Type.R3D;
            }
        }

        public override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            _Gc.SetBackGroundColor(StudioSettings.Instance.BackgroundWSPColor1, StudioSettings.Instance.BackgroundWSPColor2);
            _Gc.AdjustNavigationElements(StudioSettings.Instance.AxisTriadVisible, StudioSettings.Instance.NavigationCubeVisible);
            _Gc.UpdateCamera(true, false, false);
            _Gc.Render();
        }

        #endregion

    }
}
