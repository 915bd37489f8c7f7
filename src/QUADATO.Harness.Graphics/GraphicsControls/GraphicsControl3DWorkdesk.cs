/*
 * A design control for the workdesk view that only copies and pastes Path clipboard content. It
 * holds a dimensional helper, a radial grid and a global grid, all assigned from outside. When
 * settings change, it applies the workdesk background colors and the axis triad setting, then
 * updates the camera and renders.
 */
using System;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Workdesk;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class GraphicsControl3DWorkdesk : GraphicsControl3DDesign
    {

        /// <summary>
        /// The three helper fields are only stored and handed out through the properties below;
        /// this class never creates them.
        /// </summary>
        private R3DDimensionalHelper _ctrDim;
        private R3DGridRadial _ctrMvPth;
        private R3DGridGlobal _ctrGlobGrid;

        public GraphicsControl3DWorkdesk(IGraphicsControl graphicsControl) : base(graphicsControl) { }

        #region properties

        public override FlexClipboard.Type SupportedClipBoardTypeIn
        {
            get
            {
                return FlexClipboard.Type.Path;
            }
        }


        public override FlexClipboard.Type SupportedClipBoardTypeOut
        {
            get
            {
                return FlexClipboard.Type.Path;
            }
        }

        public R3DDimensionalHelper DimensionalHelper
        {
            get
            {
                return _ctrDim;
            }
            set
            {
                _ctrDim = value;
            }
        }

        public R3DGridRadial MovePathSegment
        {
            get
            {
                return _ctrMvPth;
            }
            set
            {
                _ctrMvPth = value;
            }
        }
        public R3DGridGlobal GlobalGrid
        {
            get
            {
                return _ctrGlobGrid;
            }
            set
            {
                _ctrGlobGrid = value;
            }
        }

        #endregion

        public override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            _Gc.SetBackGroundColor(StudioSettings.Instance.BackgroundDSKColor1, StudioSettings.Instance.BackgroundDSKColor2);
            // The navigation cube argument is fixed to false here; it does not come from
            // StudioSettings.
            _Gc.AdjustNavigationElements(StudioSettings.Instance.AxisTriadVisible, false);
            _Gc.UpdateCamera(true, false, false);
            _Gc.Render();
        }
    }
}
