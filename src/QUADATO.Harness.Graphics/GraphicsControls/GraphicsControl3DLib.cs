/*
 * A 3D control for library entities: it copies and pastes only Lib3D clipboard content, and each
 * GetGroupRenderable call returns a new R3DGroup. It saves and restores the camera and the
 * center-plane state, and applies the library settings for background, axis triad and navigation
 * cube.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using Settings = QUADATO.Harness.Core.Settings.Settings;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class GraphicsControl3DLib : GraphicsControl3D,IGraphicsControl3DLib
    {

        public GraphicsControl3DLib(GraphicsControl_New graphicsControl) : base(graphicsControl)
        {
        }

        #region control serialization

        /// <summary>
        /// Reads Planes.Visible directly, so the planes must already exist (SetUpCenterPlanes has
        /// run or Planes was assigned) before saving. The camera object itself is stored, not a
        /// copy of its values.
        /// </summary>
        public override Dictionary<string, object> onSaveCtrlSettings()
        {
            Dictionary<string,object> ret = new Dictionary<string, object>()
            {
                {"camera",_Gc.Camera},
                {"plane",new planeInfo(this.Planes.Visible,this.PlaneSize)}
            };
            return ret;
             
        }
        /// <summary>
        /// Null or empty data changes nothing. The separate "planes_vis" and "planes_size" keys are
        /// applied first, and "plane" is checked after them, so it wins when both are present. Each
        /// plane setter calls SetUpCenterPlanes, which creates the planes if needed. A stored value
        /// of the wrong type makes the cast throw.
        /// </summary>
        public override void onLoadCtrlSettings(Dictionary<string, object> data)
        {
            Dictionary<string, object> input = data;
            if (input != null && input.Count > 0)
            {
                if (input.ContainsKey("camera"))
                {
                    _Gc.Camera = (Camera)input["camera"];
                    // The restored camera is pointed back at this control before the camera is
                    // updated.
                    _Gc.Camera.GraphicControl = _Gc;
                    _Gc.UpdateCamera(false, true, true);
                }
                if (input.ContainsKey("planes_vis"))
                {
                    this.PlanesVisible = (bool)input["planes_vis"];
                }
                if (input.ContainsKey("planes_size"))
                {
                    this.PlaneSize = (float)input["planes_size"];
                }
                if (input.ContainsKey("plane"))
                {
                    planeInfo pinf = (planeInfo)input["plane"];
                    this.PlanesVisible = pinf.Visible;
                    this.PlaneSize = pinf.Size;
                }
            }
        }

        #endregion
        #region properties
        public override FlexClipboard.Type SupportedClipBoardTypeIn
        {
            get
            {
                return FlexClipboard.Type.Lib3D;
            }
        }
        public override FlexClipboard.Type SupportedClipBoardTypeOut
        {
            get
            {
                return FlexClipboard.Type.Lib3D;
            }
        }

        public LibEntity Entity { get; set; }

        /// <summary>
        /// Builds a new group on every call, passing the control both as the owner and as the
        /// render parameters.
        /// </summary>
        public override IRenderableGroup GetGroupRenderable()
        {
            IRenderableGroup rend = new R3DGroup(_Gc, _Gc as IRenderableParams);

            return rend;
        }

        /// <summary>
        /// Runs after the base hook: it applies the library background colors, the axis triad and
        /// navigation cube settings, then updates the camera and renders.
        /// </summary>
        public override void OnSettingsChanged()
        {
            base.OnSettingsChanged();
            _Gc.SetBackGroundColor(LibrarySettings.Instance.Background3DColor1, LibrarySettings.Instance.Background3DColor2);
            _Gc.AdjustNavigationElements(LibrarySettings.Instance.AxisTriadVisible, LibrarySettings.Instance.NavigationCubeVisible);
            _Gc.UpdateCamera(true, false, false);
            _Gc.Render();
        }

        #endregion
    }
}
