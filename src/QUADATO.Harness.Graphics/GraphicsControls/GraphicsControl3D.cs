/*
 * Abstract base for 3D views that wrap an IGraphicsControl. It holds the center planes, visibility
 * flags and manipulator references, while subclasses supply the clipboard types and group
 * renderable. The plane size is read from settings in the constructor. The planes are only created
 * on the first SetUpCenterPlanes call, which the PlanesVisible and PlaneSize setters also trigger.
 * Created planes are added to the control's environment objects. Dispose only drops references,
 * and the control-settings save and load hooks do nothing by default.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using Settings = QUADATO.Harness.Core.Settings.Settings;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public abstract class GraphicsControl3D : IGraphicsControl3D, IDisposable
    {

        /// <summary>
        /// The wrapped control. It is also cast to IRenderableParams when the planes are created.
        /// </summary>
        protected IGraphicsControl _Gc;
        private R3DCenterPlanes _Planes;

        #region properties

        /// <summary>
        /// Cached plane size: it seeds plane creation, and the PlaneSize getter refreshes it from
        /// the live planes.
        /// </summary>
        protected float _PlaneSize;
        protected bool
          _PlanesVisible = true,
          _axisVisible = true,
          _cubeVisible = true;

        private R3DTranslateManipulator _transl3Dman;
        private R3DRotateManipulator _rot3Dman;
        private R3DScaleManipulator _scale3Dman;
        private R3DSimpleFoldManipulator _sf3Dman;

        public abstract FlexClipboard.Type SupportedClipBoardTypeIn { get; }
        public abstract FlexClipboard.Type SupportedClipBoardTypeOut { get; }
        public abstract IRenderableGroup GetGroupRenderable();

        #endregion

        #region ctor etc

        /// <summary>
        /// No planes exist after construction, so Planes stays null until SetUpCenterPlanes runs or
        /// a caller assigns it.
        /// </summary>
        public GraphicsControl3D(IGraphicsControl graphicsControl)
        {
            this._Gc = graphicsControl;
            _PlaneSize = (float)Settings.Common.CenterPlaneSize3D.NumVal;
        }

        /// <summary>
        /// The manipulator references are cleared only in the same branch as the planes, that is,
        /// only when _Planes is non-null. No Dispose is called on any of them.
        /// </summary>
        public virtual void Dispose()
        {
            if (_Planes!=null)
            {
                _Planes = null;
                _transl3Dman = null;
                _rot3Dman = null;
                _scale3Dman = null;
                _sf3Dman = null;
            }
        }
        
        #endregion

        #region planes

        public R3DCenterPlanes Planes
        {
            get { return _Planes; }
            set { _Planes = value; }
        }

        /// <summary>
        /// Assigning a value always calls SetUpCenterPlanes, so the first assignment creates the
        /// planes as a side effect.
        /// </summary>
        public bool PlanesVisible
        {
            get
            {
                return _PlanesVisible;
            }
            set
            {
                _PlanesVisible = value;
                SetUpCenterPlanes();
            }
        }


        /// <summary>
        /// Once the planes exist, their own Size wins and is copied into the cache, so a size set
        /// directly on Planes shows up here. Setting the property pushes the new size through
        /// SetUpCenterPlanes.
        /// </summary>
        public float PlaneSize
        {
            get
            {
                if (Planes!=null)
                {
                    _PlaneSize = Planes.Size;
                }
                return _PlaneSize;
            }
            set
            {
                _PlaneSize = value;
                SetUpCenterPlanes();
            }
        }

        /// <summary>
        /// Creates the planes only when none exist yet, marking them as neither selectable nor
        /// highlightable. Otherwise it writes the cached size only when it differs from the current
        /// size.
        /// </summary>
        private void _SetUpPlanes()
        {
            if (_Planes==null)
            {
                _Planes = new R3DCenterPlanes(_PlaneSize, _Gc as IRenderableParams);
                _Gc.EnvironmentObjects.Add(_Planes);
                _Planes.Selectable = false;
                _Planes.Highlightable = false;
            }
            else
            {
                if (_Planes.Size != _PlaneSize)
                {
                    _Planes.Size = _PlaneSize;
                }
            }
        }

        /// <summary>
        /// The visibility flag is applied to every child of EnvironmentObjects, not just the
        /// planes, so any other environment object shown there follows PlanesVisible too. Visible
        /// is written only where it differs.
        /// </summary>
        public void SetUpCenterPlanes()
        {
            _SetUpPlanes();
            foreach (var env in _Gc.EnvironmentObjects.Children)
            {
                if (env.Visible != _PlanesVisible)
                {
                    env.Visible = _PlanesVisible;
                }
            }
        }

        #endregion

        #region axis and cube

        /// <summary>
        /// AxisVisible and CubeVisible only store flags; this class applies neither of them.
        /// </summary>
        public bool AxisVisible
        {
            get
            {
                return _axisVisible;
            }
            set
            {
                _axisVisible = value;

            }
        }

        public bool CubeVisible
        {
            get
            {
                return _cubeVisible;
            }
            set
            {
                _cubeVisible = value;
            }
        }

        #endregion
        #region R3DManipulators
        /// <summary>
        /// The four manipulator properties are plain storage that callers fill in; this class never
        /// creates manipulators.
        /// </summary>
        public R3DTranslateManipulator Translate3DManipulator
        {
            get
            {
                return this._transl3Dman;
            }
            set
            {
                this._transl3Dman = value;
            }
        }
        public R3DRotateManipulator Rotation3DManipulator
        {
            get
            {
                return this._rot3Dman;
            }
            set
            {
                this._rot3Dman = value;
            }
        }
        public R3DScaleManipulator Scale3DManipulator
        {
            get
            {
                return this._scale3Dman;
            }
            set
            {
                this._scale3Dman = value;
            }
        }

        public R3DSimpleFoldManipulator SimpleFold3DManipulator
        {
            get
            {
                return this._sf3Dman;
            }
            set
            {
                this._sf3Dman = value;
            }
        }
        #endregion
        /// <summary>
        /// Empty base; the 3D subclasses call it first and then apply their own settings.
        /// </summary>
        public virtual void OnSettingsChanged()
        {
        }

        #region control serialization

        /// <summary>
        /// By default nothing is saved (null is returned) and loaded data is ignored.
        /// </summary>
        public virtual  Dictionary<string, object> onSaveCtrlSettings()  { return null; }
        public virtual void onLoadCtrlSettings(Dictionary<string,object> data) {  }

        #endregion

    }

    /// <summary>
    /// Serializable pair of plane visibility and size; GraphicsControl3DLib saves it under the
    /// "plane" key.
    /// </summary>
    [Serializable]
    [SerializedClass("planenfo")]
    public struct planeInfo
    {
        [Serialized("vis")]
        public bool Visible;
        [Serialized("size")]
        public float Size;

        public planeInfo(bool vis, float size)
        {
            Visible = vis;
            Size = size;
        }
    }
}
