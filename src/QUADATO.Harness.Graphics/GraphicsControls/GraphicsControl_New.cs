using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Events;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.UIFactory;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Selection;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace QUADATO.Harness.Graphics.GraphicsControls {
    /// <summary>
    /// Base class of every X-Visual's ActiveX component
    /// </summary>

    public abstract class GraphicsControl_New : GraphicsControlBase, ActionShortCutKeySource, IGraphicsControl, IClipBoardSupport {

        /// <summary>
        /// True when the control is created by the designer. In that case the constructor leaves
        /// the selection sets, scene manager and input manager null and registers no events.
        /// </summary>
        protected bool _isInVSDesigner;
        /// <summary>
        /// Set at the start of Dispose so that repeated calls do nothing. KeyPoints and
        /// MetaGeometries return null once it is set.
        /// </summary>
        bool _disposed;
        ControlSceneManager _scManager;
        InputManager _inputManager;

        #region protected attributes

        /// <summary>
        ///  Node system for keypoints
        /// </summary>

        protected SceneNode _keyPointsNode;

        /// <summary>
        /// Node system for metageometry display on top of scene
        /// </summary>

        protected SceneNode _metaGeometriesNode;

        /// <summary>
        /// Node system for environment objects
        /// </summary>

        protected SceneNode _environmentObjectsNode;

        /// <summary>
        /// Node system for manipulators
        /// </summary>

        protected SceneNode _manipulatorsNode;

        /// <summary>
        /// Node system for construction
        /// </summary>

        protected SceneNode _constructionNode;

        /// <summary>
        /// Node system for scene
        /// </summary>

        protected SceneNode _sceneNode;

        /// <summary>
        /// Node system for top most objects (always visible)
        /// </summary>

        protected SceneNode _topMostNode;

        /// <summary>
        /// Node system for window space objects (non zoomable overlay in the background)
        /// </summary>

        protected SceneNode _windowSpaceNode;

        /// <summary>
        /// Node system for window space objects with uniform zoom (non zoomable overlay in the background but with uniform zoom zoom)
        /// </summary>

        protected SceneNode _windowSpaceUniformNode;

        /// <summary>
        /// Node system for construction lines
        /// </summary>

        protected SceneNode _constructionLines;

        /// <summary>
        /// Node system for construction markers
        /// </summary>

        protected SceneNode _constructionMarkers;

        /// <summary>
        /// Node system for construction volumes
        /// </summary>

        protected SceneNode _constructionVolumes;

        /// <summary>
        /// Node system for construction volumes wysiwyg
        /// </summary>

        protected SceneNode _constructionVolWYSIWYG;

        /// <summary>
        /// Node system for construction controlpaths wysiwyg
        /// </summary>

        protected SceneNode _constructionControlPathWYSIWYG;

        /// <summary>
        /// Default style for selection
        /// </summary>
        protected Style _selectionStyle;
        /// <summary>
        /// Default style for highlighting
        /// </summary>

        protected Style _highlightStyle;
        /// <summary>
        /// Default style for scene rendering
        /// </summary>

        protected Style _defaultSceneStyle;
        /// <summary>
        /// Default style for metageometry rendering
        /// </summary>
        protected Style _metageomStyle;

        bool _fastTransparency;

        /// <summary>
        /// Node manager for SceneNode system
        /// </summary>

        private SceneNodeTreeManager _sceneNodeTreeManager = new SceneNodeTreeManager("Control node manager");

        /// <summary>
        /// Render mode
        /// </summary>

        protected RenderMode _renderMode = RenderMode.PROCESSORGENERATED | RenderMode.GPUGROUPED;
        /// <summary>
        /// Defines whether the OnMouseMove Event should be propagated further
        /// </summary>
        protected bool _handleMousemove = true;
        private object _lock = new object();
        /// <summary>
        /// Raised by UpdateScene and cleared by Render after DoRender, so a scene change forces the
        /// next render to be full.
        /// </summary>
        private bool _needFullRender;

        /// <summary>
        /// Projection mode
        /// </summary>

        protected ProjectionMode _Projection = ProjectionMode.ORTHOGONAL;
        #endregion

        /// <summary>
        /// Creates the control, its selection sets, scene manager and input manager
        /// </summary>
        public GraphicsControl_New() {
            // The designer check must come first; at design time nothing below it runs.
            _isInVSDesigner = QUADATO.Harness.Core.Utils.Utils.IsInDesigner();
            if (_isInVSDesigner) {
                return;
            }
            _selectset = new SelectionSet(this);
            _highlightSet = new HighLightSet(this);
            _scManager = new ControlSceneManager(this, new BaseRenderable_New());
            _inputManager = new InputManager();
            // Paired with the DeRegister in Dispose.
            Singleton<EventProvider>.Instance.Register(NamedEvents.RENDERER_REMOVE, __rendRemoved);
            AllowRedraw = true;
        }

        /// <summary>
        /// Hooks up joystick and settings events and initializes the control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleCreated(EventArgs e) {
            // Subscriptions and Init happen here rather than in the constructor, so they run only
            // once a window handle exists. _inputManager is null in the designer, hence the check.
            base.OnHandleCreated(e);
            if (_inputManager != null) {
                _inputManager.JoystickChanged += new JoystickHandler(JoystickChanged);
            }
            Singleton<EventProvider>.Instance.Register(NamedEvents.SETTINGS_CHANGED, OnSettingsChanged);
            Init(false);
        }

        #region protected methods




        /// <summary>
        /// Create rootnode and additional sysnodes
        /// </summary>

        protected void InitNodeManager() {
            // Only these six nodes are created here. _topMostNode, _windowSpaceNode,
            // _windowSpaceUniformNode and the construction line, marker, volume and WYSIWYG nodes
            // are not. Their IRenderable properties dereference them, so a subclass must assign
            // them before those properties are read.
            _constructionNode = RootSceneNode.CreateNewNode("Construction");
            _keyPointsNode = RootSceneNode.CreateNewNode("Keypoints");
            _metaGeometriesNode = RootSceneNode.CreateNewNode("MetaGeometries");
            _manipulatorsNode = RootSceneNode.CreateNewNode("Manipulators");
            _environmentObjectsNode = RootSceneNode.CreateNewNode("Environment Objects");
            _sceneNode = RootSceneNode.CreateNewNode("Scene", true);

            // _sceneNode goes first, ahead of the system nodes.
            _sceneNodeTreeManager.SubNodes.AddRange(new SceneNode[]{
                        _sceneNode,
                        _constructionNode,
                        _keyPointsNode,
                        _metaGeometriesNode,
                        _manipulatorsNode,
                        _environmentObjectsNode}
            );
            // Clears the change state of the whole new tree, including the manager itself. The
            // first UpdateScene therefore does not see these creations as pending changes.
            _sceneNodeTreeManager.AllSubNodesWithThis().ForEach((n) => { n.ClearChanges(); });
        }

        /// <summary>
        /// Basic rendering method. Individual implementations should overload this method to achive specific rendering
        /// </summary>
        protected abstract void DoRender(bool fullRender);

        /// <summary>
        /// Sets the rendering mode
        /// </summary>

        protected abstract void _SetRenderMode();

        /// <summary>
        /// Updates the node manager after scene changes
        /// </summary>
        protected virtual void UpdateNodeManager() {
        }

        #endregion


        #region public properties

        /// <summary>
        /// Node manger system
        /// </summary>

        public SceneNodeTreeManager NodeManager => _sceneNodeTreeManager;

        /// <summary>
        /// Gets camera node as IRenderable
        /// </summary>
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract IRenderable CameraNode { get; }
        /// <summary>
        /// Working set of the whole process in bytes. MemUsed is the managed heap estimate, taken
        /// without forcing a collection.
        /// </summary>
        public virtual long MemAlloc => Environment.WorkingSet;
        public virtual long MemUsed => GC.GetTotalMemory(false);
        #endregion

        #region window methods

        /// <summary>
        /// Called whenever the camera changes
        /// </summary>

        public abstract void OnCameraChanged();

        /// <summary>
        /// Called on zoom
        /// </summary>
        public void OnZoom() {
        }

        /// <summary>
        /// Fires the debug event for tracking purposes
        /// </summary>
        public event EventHandler<EventArgs<string>> DebugMessage;
        /// <summary>
        /// Handler for debug messages
        /// </summary>
        /// <param name="msg">Message text</param>
        protected void OnDebugMessage(string msg) {
            if (DebugMessage != null) {
                DebugMessage(this, new EventArgs<string>(msg));
            }
        }

        /// <summary>
        /// Renderable Tree Form
        /// </summary>
        /// <param name="sceneonly">Shows only scene tree</param>
        public virtual void ShowRenderableTreeForm(bool sceneonly) {
        }

        /// <summary>
        /// Designer settings for the control
        /// </summary>
        /// <param name="data">Settings to load</param>
        public virtual void LoadSettings(Dictionary<string, object> data) {
        }

        /// <summary>
        /// Reads the current designer settings from the control
        /// </summary>
        /// <returns>Designer settings</returns>
        public virtual Dictionary<string, object> SaveSettings() {
            // Returns null; overrides supply real settings.
            return default;
        }

        UserControlFactory _userControlCreator;
        Quality _quality;

        /// <summary>
        /// The control keeps the factory and disposes it in Dispose.
        /// </summary>
        public void SetUserControlFactory(UserControlFactory ucc) {
            _userControlCreator = ucc;
        }

        /// <summary>
        /// Returns null when no factory has been set.
        /// </summary>
        public T UserControlFactory_Create<T>(UIObject requestedType, params object[] ctorParams) where T : class, IFlexDynamicControl {
            T result = null;
            if (_userControlCreator != null) {
                result = _userControlCreator.CreateUIControl<T>(requestedType, ctorParams);
            }
            return result;
        }

        public void ForceUpdate(RenderableUpdateType updateType) {
        }

        /// <summary>
        /// Rendering quality
        /// </summary>
        public Quality Quality {
            get {
                return _quality;
            }
            // The setter notifies even when the value is unchanged, unlike RenderMode and
            // FastTransparency.
            set {
                _quality = value;
                OnQualityChanged();
            }
        }

        protected virtual void OnQualityChanged() {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            // _disposed is set before any work, so a reentrant or repeated call is a no-op.
            // base.Dispose still runs every time.
            if (!_disposed) {
                _disposed = true;
                if (_userControlCreator != null) {
                    _userControlCreator.Dispose();
                    _userControlCreator = null;
                }
                // These must match the handlers registered in the constructor and in
                // OnHandleCreated.
                Singleton<EventProvider>.Instance.DeRegister(NamedEvents.RENDERER_REMOVE, __rendRemoved);
                Singleton<EventProvider>.Instance.DeRegister(NamedEvents.SETTINGS_CHANGED, OnSettingsChanged);
                if (NodeManager != null) {
                    // The collection and the finalizer wait block until pending finalizers have
                    // run, before the node references are dropped.
                    _sceneNodeTreeManager.Dispose();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    _topMostNode = null;
                    _constructionLines = null;
                    _constructionMarkers = null;
                    _constructionVolumes = null;
                    _keyPointsNode = null;
                    _constructionNode = null;
                    _environmentObjectsNode = null;
                    _manipulatorsNode = null;
                    _sceneNode = null;

                    // The sets can be null here when the control was created in the designer.
                    _highlightSet?.Dispose();
                    _selectset?.Dispose();
                    _highlightSet = null;
                    _selectset = null;
                }
                if (_inputManager != null) {
                    // A new delegate on the same target and method compares equal, so this removes
                    // the handler added in OnHandleCreated.
                    _inputManager.JoystickChanged -= new JoystickHandler(JoystickChanged);
                    _inputManager.Dispose();
                    _inputManager = null;
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Default styles are created here
        /// </summary>
        protected virtual void InitStyles() {
            // The styles are created only once, but the colour assignments below run on every
            // call, so a settings change reaches the existing style objects. _ssColor and _hlColor
            // must already be set. LoadingContext must not be null, because the metageometry style
            // is re-registered in its style cache.
            if (_selectionStyle == null) {
                // Here we are setting up a selection and highlight style the x-visual style is adapted easy and everywhere available
                _selectionStyle = new Style("_internal_ss_style_hoops");
            }
            if (_highlightStyle == null) {
                _highlightStyle = new Style("_internal_hl_style_hoops");
            }
            if (_defaultSceneStyle == null) {
                _defaultSceneStyle = new Style($"{Name}_scene_style", StyleContent.Color_Diffuse);
            }
            if (_metageomStyle == null) {
                // Here we have a meta geometry style
                _metageomStyle = new Style("_internal_metageom_style") {
                    LinePattern = LPattern.Dashed
                };
            }
            // Adapt metageometry style color
            _metageomStyle.LineColor = _ssColor;
            _metageomStyle.Diffuse = _ssColor;
            LoadingContext.StyleCache.ReRegister(_metageomStyle.ID, _metageomStyle);


            // Set colors for default scene style
            _defaultSceneStyle.Diffuse = Settings.Common.DefaultColor;
            // Hightlight style
            _highlightStyle.Diffuse = _hlColor;
            // Emissive is a third of the highlight colour per channel; for example, a channel of
            // 0.9 gives 0.3.
            _highlightStyle.Emissive = new Color3(_hlColor.R / 3f, _hlColor.G / 3f, _hlColor.B / 3f);
            _highlightStyle.EdgeColor = _hlColor;
            _highlightStyle.LineColor = _hlColor;
            _highlightStyle.FontColor = _hlColor;


            // Selection style
            _selectionStyle.Diffuse = _ssColor;
            _selectionStyle.EdgeColor = _ssColor;
            _selectionStyle.LineColor = _ssColor;
            _selectionStyle.FontColor = _ssColor;
        }

        /// <summary>
        /// Drops a removed renderable from both the selection set and the highlight set. Senders
        /// that are not IRenderable are ignored.
        /// </summary>
        void __rendRemoved(object sender, EPEventArg e) {
            IRenderable r = sender as IRenderable;
            if (r == null) {
                return;
            }
            if (_selectset.Selected(r)) {
                _selectset.Remove(r);
            }
            if (_highlightSet.Selected(r)) {
                _highlightSet.Remove(r);
            }
        }

        public void InvokeSettingsChanged() {
            OnSettingsChanged(this, new EPEventArg());
        }

        /// <summary>
        /// Order matters here. InitStyles copies _ssColor and _hlColor into the styles, so
        /// SetSelSetHighlightSetColors has to update them first.
        /// </summary>
        protected virtual void OnSettingsChanged(object sender, EPEventArg e) {
            SDL = Settings.Common.SDL;
            SetSelSetHighlightSetColors();
            InitStyles();
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Broadcasts the resize to every listener of GRAPHICS_CONTROL_RESIZED, with this
            // control as the argument.
            Singleton<EventProvider>.Instance.Invoke(NamedEvents.GRAPHICS_CONTROL_RESIZED, this);
        }

        [DefaultValue(RenderMode.PROCESSORGENERATED | RenderMode.GPUGROUPED)]
        public RenderMode RenderMode {
            get {
                return _renderMode;
            }
            set {
                // Assigning the current value does nothing, so _SetRenderMode runs only on a real
                // change.
                if (value == _renderMode) {
                    return;
                }
                _renderMode = value;
                _SetRenderMode();
            }
        }
        /// <summary>
        /// Updates scene, builds up fastrendering
        /// </summary>
        /// <returns>True if update was performed</returns>
        public bool UpdateScene(bool testSerializers = true) {
            // Returns true and marks the next render as full when the node tree has changed. When
            // testSerializers is set, LoadingContext must not be null.
            if (_sceneNodeTreeManager.HasChangedItems || (_sceneNodeTreeManager.IsModified)) {
                UpdateNodeManager();
                if (testSerializers) {
                    LoadingContext.TestRegisteredSerializers(false);
                }
                _needFullRender = true;
                return true;
            }
            return false;
        }

        public void Render(bool fullRender) {
            // UpdateScene stands left of the || so it is always evaluated. If it were moved right,
            // the short circuit would skip the scene update whenever a full render is already
            // requested.
            fullRender = this.UpdateScene() || _needFullRender || fullRender;
            DoRender(fullRender);
            // Cleared only after DoRender returns, so if DoRender throws, the next Render is still
            // full.
            _needFullRender = false;
        }

        public void Render() {
            Render(false);
        }

        /// <summary>
        /// The base uses only the main colour; the minor colour is left to overrides.
        /// </summary>
        public virtual void SetBackGroundColor(FlexColor main, FlexColor minor) {
            BackColor = main;
        }

        /// <summary>
        /// Adjust the visualization of (optional) navigation elements like the navigation cube
        /// </summary>
        /// <param name="axisTriadVisible"></param>
        /// <param name="navigationCubeVisible"></param>
        public virtual void AdjustNavigationElements(bool axisTriadVisible, bool navigationCubeVisible) {
        }


        #endregion

        #region inputprocessing

        /// <summary>
        /// Occurs when Key was depressed
        /// </summary>
        public event KeyEventHandler on_KeyDown;
        /// <summary>
        /// Occurs when Key was released
        /// </summary>
        public event KeyEventHandler on_KeyUp;
        /// <summary>
        /// Used for canceling shortcuts
        /// </summary>
        public event EventHandler<HandledEventArgs<Keys>> on_ProcessCmdKey;

        /// <summary>
        /// Raises the keydown event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if (on_KeyDown != null) {
                on_KeyDown(this, e);
            }
        }

        /// <summary>
        /// Raises the keyup event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e) {
            base.OnKeyUp(e);
            if (on_KeyUp != null) {
                on_KeyUp(this, e);
            }
        }


        /// <summary>
        /// Handles command(shortcut) keys
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (on_ProcessCmdKey != null) {
                HandledEventArgs<Keys> shorCutInfoArgs = new HandledEventArgs<Keys>(keyData);
                on_ProcessCmdKey(this, shorCutInfoArgs);
                if (shorCutInfoArgs.Handled) {
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Tests whether pressed key is relevant for X-Visual
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData) {
            // Shift pressed on its own is reported as not an input key. The arrow keys below are
            // claimed so they reach OnKeyDown instead of moving focus to another control.
            if (keyData == (Keys.ShiftKey | Keys.Shift) || keyData == (Keys.RButton | Keys.ShiftKey | Keys.Alt)) {
                return false;
            }

            switch (keyData) {
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Left:

                    return true;

            }

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// MouseDown delegate
        /// </summary>
        public event BasicMouseDelegate on_MouseDown;
        /// <summary>
        /// MouseMove delegate
        /// </summary>
        public event BasicMouseDelegate on_MouseMove;
        /// <summary>
        /// MouseUp delegate
        /// </summary>
        public event BasicMouseDelegate on_MouseUp;
        /// <summary>
        /// MouseWheel delegate
        /// </summary>
        public event BasicMouseDelegate on_MouseWheel;

        /// <summary>
        /// Raises the MouseWheel event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e) {
            base.OnMouseWheel(e);
            // Wheel events are forwarded only while _handleMousemove is set, the same as mouse
            // moves.
            if (on_MouseWheel != null && _handleMousemove) {
                FMouseEventArgs mouseparams = new FMouseEventArgs(e, this);
                mouseparams.Delta = e.Delta;
                on_MouseWheel(this, mouseparams);
            }
        }

        private bool __RMDownHandled = false;

        /// <summary>
        /// Raises the MouseDown event
        /// </summary>
        /// <param name="e"></param>

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            // Takes focus so that later keyboard events reach this control.
            Focus();
            // Reset on every press; OnMouseUp reads it to decide whether to call the base.
            __RMDownHandled = false;
            if (on_MouseDown != null) {
                __RMDownHandled = on_MouseDown(this, new FMouseEventArgs(e, this)) == EventResult.EVENT_HANDLED;
            }
        }

        /// <summary>
        /// Raises the MouseUp event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e) {
            if (on_MouseUp != null) {
                // A release counts as handled if either the down handler or the up handler
                // returned EVENT_HANDLED.
                __RMDownHandled |= on_MouseUp(this, new FMouseEventArgs(e, this)) == EventResult.EVENT_HANDLED;
            }
            // Only unhandled right-button releases reach the base, so the MouseUp event is never
            // raised for other buttons.
            if (!__RMDownHandled && e.Button == MouseButtons.Right) {
                base.OnMouseUp(e);
            }
        }

        private Point _lastMouse;
        /// <summary>
        /// Raises the MouseMove event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            // Moves to the same location are dropped. _lastMouse is updated only when a handler
            // ran, so after a skipped move the same point is delivered again.
            if (_lastMouse != e.Location) {
                if (on_MouseMove != null && _handleMousemove) {
                    on_MouseMove(this, new FMouseEventArgs(e, this));
                    _lastMouse = e.Location;
                }
            }
        }

        /// <summary>
        /// Coalesces mouse moves. All queued WM_MOUSEMOVE messages for this window are removed and
        /// only the position of the last one is dispatched; the current message is dropped. With
        /// nothing queued, the message goes to the base as usual.
        /// </summary>
        protected override void WndProc(ref Message msg) {
            uint WM_MOUSEMOVE = 0x0200;
            QUADATO.Harness.Common.WinAPI.API.MSG queuedWndMsg = default;
            if (msg.Msg == WM_MOUSEMOVE) {
                bool first_mouseMove = false;
                while (QUADATO.Harness.Common.WinAPI.API.PeekMessage(ref queuedWndMsg, this.Handle, WM_MOUSEMOVE, WM_MOUSEMOVE, 0x0001 /*remove messages*/) == true) {
                    first_mouseMove = true;
                }
                if (first_mouseMove) {
                    // The position comes from the last removed message's lParam. The button state
                    // comes from Control.MouseButtons, with zero clicks and zero delta.
                    OnMouseMove(new MouseEventArgs(MouseButtons, 0,
                        QUADATO.Harness.Common.WinAPI.API.SignedLOWORD(queuedWndMsg.lParam),
                        QUADATO.Harness.Common.WinAPI.API.SignedHIWORD(queuedWndMsg.lParam), 0));
                    return;
                }
            }

            base.WndProc(ref msg);
        }

        /// <summary>
        /// Joystick move
        /// </summary>

        public event BasicJoystickDelegate on_JoystickMove;

        private void JoystickChanged(JoystickEventArgs e) {
            // Joystick input is ignored unless the form holding this control is the active form.
            if (Form.ActiveForm != FindForm())
                return;
            if (on_JoystickMove != null) {
                on_JoystickMove(this, new FJoystickEventArgs(e, this));
            }
        }

        #endregion

        #region High/selection and picking in viewport


        protected SelectionSet _selectset;
        protected HighLightSet _highlightSet;

        protected FlexColor _ssColor;
        protected FlexColor _hlColor;


        /// <summary>
        /// Override this to return if the gizmo is active
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsCubeActive() => false;
        /// <summary>
        /// Override this to return the size (in x and y, since width and height are the same for the cube)
        /// </summary>
        /// <returns></returns>
        protected virtual int GetCubeWindowSize() => 0;

        /// <summary>
        /// Returns true if cursor is in gizmo region
        /// </summary>
        /// <param name="windowPos"></param>
        /// <returns></returns>
        private bool IsCursorInCubeRegion(Vector3 windowPos) {
            // The threshold treats 1 as the window edge, so the cube covers 2 * size / extent of
            // the range. A width of 800 and a cube of 100 give x = 1 - 0.25 = 0.75, the last 100
            // pixels. The float cast keeps the division from truncating to 0.
            if (IsCubeActive()) {
                float x = 1 - GetCubeWindowSize() / (float)Size.Width * 2;
                float y = 1 - GetCubeWindowSize() / (float)Size.Height * 2;
                // Both coordinates must exceed their thresholds, so only the corner where X and Y
                // are largest counts.
                if (windowPos.X > x && windowPos.Y > y) {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region implementation of SceneNodes


        /// <summary>
        /// Entry point to scene
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable Scene => SceneNode.Renderable;
        /// <summary>
        /// Node where the actual scene geometry is placed
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode SceneNode => _sceneNode;

        /// <summary>
        /// The construction root node
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable Construction => _constructionNode.Renderable;
        /// <summary>
        /// The construction root node
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode ConstructionNode => _constructionNode;

        /// <summary>
        /// The Manipulators root node
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable Manipulators => _manipulatorsNode.Renderable;

        /// <summary>
        /// The keypoints gropu node
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable KeyPoints => _disposed ? null : _keyPointsNode.Renderable;

        /// <summary>
        /// The keypoints gropu node
        /// </summary>
        public SceneNode KeypointsNode => _keyPointsNode;

        /// <summary>
        /// The metageometric group node
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable MetaGeometries => _disposed ? null : _metaGeometriesNode.Renderable;

        /// <summary>
        /// The metageometric group node
        /// </summary>
        public SceneNode MetaGeometriesNode => _metaGeometriesNode;

        /// <summary>
        /// The environmentGeometry group node
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable EnvironmentObjects => _environmentObjectsNode.Renderable;

        /// <summary>
        /// The construction line group
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode ConstructionLinesNode => _constructionLines;

        /// <summary>
        /// The construction marker group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode ConstructionMarkersNode => _constructionMarkers;

        /// <summary>
        /// The complete construction volume group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode ConstructionVolumesNode => _constructionVolumes;

        /// <summary>
        /// The cable wysiwyg volume group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode ConstructionVolWYSIWYGNode => _constructionVolWYSIWYG;

        /// <summary>
        /// The cable wysiwyg controlpath group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode ConstructionControlPathWYSIWYGNode => _constructionControlPathWYSIWYG;

        /// <summary>
        /// The construction line group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionLines => _constructionLines.Renderable;

        /// <summary>
        /// The construction marker group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionMarkers => _constructionMarkers.Renderable;

        /// <summary>
        /// The complete construction volume group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionVolumes => _constructionVolumes.Renderable;

        /// <summary>
        /// The cable wysiwyg volume group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionVolWYSIWYG => _constructionVolWYSIWYG.Renderable;

        /// <summary>
        /// The cable wysiwyg controlpath group
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionControlPathWYSIWYG => _constructionControlPathWYSIWYG.Renderable;

        /// <summary>
        /// Always visible objects
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable TopMostObjects => _topMostNode.Renderable;

        /// <summary>
        /// Always visible objects
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode TopMostObjectsNode => _topMostNode;

        /// <summary>
        /// Window overlay objects
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable WindowSpace => _windowSpaceNode.Renderable;

        /// <summary>
        /// Window overlay objects
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode WindowSpaceNode => _windowSpaceNode;

        /// <summary>
        /// Window uniform overlay objects
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable WindowSpaceUniform => _windowSpaceUniformNode.Renderable;

        /// <summary>
        /// Window uniform overlay objects
        /// </summary>


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SceneNode WindowSpaceUniformNode => _windowSpaceUniformNode;

        /// <summary>
        /// Default style for scene rendering
        /// </summary>
        public Style GetDefaultStyle() => _defaultSceneStyle;
        /// <summary>
        /// Null until InitStyles has run.
        /// </summary>
        public Style GetMetaGeometryStyle() => _metageomStyle;

        #endregion

        /// <summary>
        /// Gets/sets the current camera
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Camera Camera {
            get {
                return _camera;
            }
            set {
                _camera = value;
            }
        }

        #region camera handling

        /// <summary>
        /// Camera object for this control.
        /// </summary>
        protected Camera _camera;

        /// <summary>
        /// The same as the three-argument form with blockRender set to false.
        /// </summary>
        public void UpdateCamera(bool smooth, bool camonly) {
            UpdateCamera(smooth, camonly, false);
        }

        /// <summary>
        /// Syncs x-visual with us
        /// </summary>
        public virtual void UpdateCamera(bool smooth, bool camonly, bool blockRender) {
            // The base only raises CameraUpdated, so overrides that do not call it suppress the
            // event.
            OnCameraUpdated();
        }

        /// <summary>
        /// Recalculates the scene camera matrix for X-Visual camera
        /// </summary>
        public virtual void SetUpCamera() {
        }
        /// <summary>
        /// Synchronizes X-Visual camera with augl-camera
        /// </summary>
        public virtual void SynchronizeCamera() {
        }

        /// <summary>
        /// Creates an X-Visual camera
        /// </summary>
        protected virtual void CreateCamera() {
        }

        /// <summary>
        /// Gets or sets flag for animating the camera
        /// </summary>
        public virtual bool AnimateCamera {
            get {
                return false;
            }
            set {
            }
        }

        /// <summary>
        /// Toggle animation flag
        /// </summary>
        public virtual void ToggleCamera() {
        }

        /// <summary>
        /// Fits everything in sight
        /// </summary>
        public void Fit() {
            // Manipulators are hidden for the fit and restored before the render.
            PushManipulatorsVisibility(true);
            // Fits the scene when any node below it has a valid bounding box; an empty scene falls
            // back to the environment objects. Only the sub nodes of the scene node and their
            // descendants are tested, not the scene node itself.
            if (_sceneNode.SubNodes.Any(node => node.AllSubNodesWithThis().Any(sub => sub.Renderable.BoundingBox.IsValid()))) {
                DoFit(_sceneNode);
            }
            else {
                DoFit(_environmentObjectsNode);
            }
            SetUpCamera();
            PopManipulatorsVisibility();
            Render();
            OnCameraChanged();
        }
        /// <summary>
        /// Fits everything in sight
        /// </summary>
        /// <param name="br"> IRenderable object</param>
        public void Fit(IRenderable br) {
            PushManipulatorsVisibility(true);
            DoFit(br);
            SetUpCamera();
            PopManipulatorsVisibility();
            Render();
            OnCameraChanged();
        }

        /// <summary>
        /// Fits everything in sight
        /// </summary> 
        /// <param name="brs"> list of IRenderable objects</param>
        public void Fit(List<IRenderable> brs) {
            PushManipulatorsVisibility(true);
            // Starts invalid and grows with each box. An empty list passes the invalid box to
            // DoFit.
            Box bb = Box.Invalid;
            foreach (IRenderable br in brs) {
                bb.Add(br.ComputeBoundingBox(false));
            }
            DoFit(bb);
            SetUpCamera();
            PopManipulatorsVisibility();
            Render();
            OnCameraChanged();
        }
        /// <summary>
        /// Fits everything in sight
        /// </summary>
        /// <param name="ss">SelectionSet</param>
        public void Fit(SelectionSet ss) {
            // Copies the selection into a list first, so the fit works on a snapshot.
            Fit(EnumerableExtension.ToList<IRenderable>(ss));
        }
        /// <summary>
        /// Fit to a window
        /// </summary>
        /// <param name="win"></param>
        public void Fit(Rect win) {
            PushManipulatorsVisibility(true);
            DoFit(win);
            SetUpCamera();
            PopManipulatorsVisibility();
            Render();
            OnCameraChanged();
        }

        /// <summary>
        /// Fits into the given IRenderable object. This is an utility method, most user should not use it.
        /// </summary>
        /// <param name="rnd">Scene object</param>
        /// <param name="cam">Camera</param>
        /// <returns>A fitted corresponding camera object</returns>
        public abstract CameraBase GetFittedCamera(IRenderable rnd, CameraBase cam);
        /// <summary>
        /// Implementation of Fit to a Box
        /// </summary>
        /// <param name="br">Serves as a basis for camera fit operation</param>
        protected abstract void DoFit(IRenderable br);

        /// <summary>
        /// Implementation of Fit to a Box
        /// </summary>
        /// <param name="bb"></param>
        protected abstract void DoFit(Box bb);

        /// <summary>
        /// Implementation of Fit to a Rect
        /// </summary>
        /// <param name="win"></param>
        protected abstract void DoFit(Rect win);

        /// <summary>
        /// Implementation of Fit to a SceneNode
        /// </summary>
        /// <param name="node"></param>
        protected abstract void DoFit(SceneNode node);

        /// <summary>
        /// Does a zoom in/out at a point of (mouse) screen
        /// </summary>
        /// <param name="delta">Zoom factor</param>
        /// <param name="point">Screen coordinates</param>
        protected abstract void DoZoomToPoint(int delta, Point point);

        /// <summary>
        /// Zoom to point
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="point"></param>
        public void ZoomToPoint(int delta, Point point) {
            PushManipulatorsVisibility(true);
            DoZoomToPoint(delta, point);
            SetUpCamera();
            PopManipulatorsVisibility();
            // Unlike Fit, this refreshes only the camera instead of calling Render. Camera must
            // not be null.
            Camera.UpdateOnly();
            OnCameraChanged();
        }

        /// <summary>
        /// Stores the manipulators visibility before camera operations
        /// </summary>
        /// <param name="hideall"></param>
        protected virtual void PushManipulatorsVisibility(bool hideall) {
        }

        /// <summary>
        /// Restores the manipulators visibility after camera operations
        /// </summary>
        protected virtual void PopManipulatorsVisibility() {
        }

        /// <summary>
        /// Camera projection mode
        /// </summary>


        [DefaultValue(ProjectionMode.ORTHOGONAL)]
        [Category("BELTATRO Visual")]
        [Description("Camera projection mode")]
        public abstract ProjectionMode Projection {
            get;
            set;
        }

        /// <summary>
        /// Performance management
        /// </summary>
        [Category("BELTATRO Visual")]
        [Description("Performance")]
        public abstract CFR CFR {
            get;
            set;
        }
        /// <summary>
        /// Level of detail management
        /// </summary>
        [Category("BELTATRO Visual")]
        [Description("LOD clamping")]
        public abstract LOD LevelOfDetail {
            get;
            set;
        }

        /// <summary>
        /// Minimal on-pixel dimension in screen coordinates for rendering.
        /// If geometry is no bigger than the specified you can skip it to improve perfromance.
        /// </summary>
        [DefaultValue(0)]
        [Category("BELTATRO Visual")]
        [Description("Culling threshold [pixels]")]
        public abstract int CullingThreshold {
            get;
            set;
        }

        /// <summary>
        /// Enables geometry occlusion if possible
        /// </summary>
        [DefaultValue(false)]
        [Category("BELTATRO Visual")]
        [Description("Occlusion culling")]
        public abstract bool OcclusionCulling {
            get;
            set;
        }

        /// <summary>
        /// Optimize rendering with segment display lists
        /// </summary>
        [DefaultValue(true)]
        [Category("BELTATRO Visual")]
        [Description("Segment Dislay Lists")]
        public abstract bool SDL {
            get;
            set;
        }
        /// <summary>
        /// Experimental feature
        /// </summary>
        [DefaultValue(false)]
        [Category("BELTATRO Visual")]
        [Description("Backplane culling")]
        public abstract bool BackplaneCulling {
            get;
            set;
        }

        /// <summary>
        /// Displays render statistics on screen
        /// </summary>
        [DefaultValue(false)]
        [Category("BELTATRO Visual")]
        [Description("Display statistics")]
        public abstract bool DisplayStatistics {
            get;
            set;
        }

        /// <summary>
        /// Text greeking used in windowless mode
        /// </summary>
        public abstract int TextGreekingThreshold {
            get;
        }

        /// <summary>
        /// Activates CFR
        /// </summary>
        public virtual void ActivateCFR() {
        }

        /// <summary>
        /// Deactivates CFR
        /// </summary>
        public virtual void DeactivateCFR() {
        }

        /// <summary>
        /// Gets and sets the X-Visual scenemanager
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControlSceneManager SceneManager {
            get {
                return _scManager;
            }
            set {
                _scManager = value;
                if (_scManager != null) {
                    // The root renderable's node is adopted only when no scene node exists yet, so
                    // an existing scene node is never replaced here.
                    if (_scManager.RootRenderable is BaseRenderable_New && _sceneNode == null) {
                        if (((BaseRenderable_New)_scManager.RootRenderable).Node != null) {
                            _sceneNode = ((BaseRenderable_New)_scManager.RootRenderable).Node;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders a fine watermark
        /// </summary>
        public bool DisplayWatermark {
            get;
            set;
        }

        /// <summary>
        /// These three throw NotSupportedException unless an override provides them.
        /// </summary>
        public virtual bool AntialiasCapable => throw new NotSupportedException();

        public virtual string DriverVersion => throw new NotSupportedException();

        /// <summary>
        /// Get zbuffer depth [bits]
        /// </summary>
        public virtual int ZBufferDepth => throw new NotSupportedException();

        #endregion

        #region Orientation Marker and Navigation Cube Support

        /// <summary>
        /// Gets the current frame rate in frames per second
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract float FPS {
            get;
        }

        #endregion


        #region Selection handling

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionSet SelectSet => _selectset;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HighLightSet HighLightSet => _highlightSet;

        /// <summary>
        /// Picks renderables below the given window position
        /// </summary>
        /// <param name="ir">Renderable to search in</param>
        /// <param name="winPos">Window coordinates</param>
        /// <returns>Picked renderables</returns>
        public abstract IEnumerable<IRenderable> SelectByMouse(IRenderable ir, Point3 winPos);

        /// <summary>
        /// Picks renderables hit by the given ray
        /// </summary>
        /// <param name="ir">Renderable to search in</param>
        /// <param name="ray">Pick ray</param>
        /// <returns>Picked renderables</returns>
        public abstract IEnumerable<IRenderable> SelectByRay(IRenderable ir, Ray ray);

        /// <summary>
        /// Picks renderables inside the given window area
        /// </summary>
        /// <param name="ir">Renderable to search in</param>
        /// <param name="winRect">Window area</param>
        /// <returns>Picked renderables</returns>
        public abstract RenderableList SelectByArea(IRenderable ir, Rect winRect);

        /// <summary>
        /// Implementation of picking at a window position
        /// </summary>
        /// <param name="winPos">Window coordinates</param>
        /// <param name="rawResult">All hit renderables</param>
        /// <param name="result">Hit renderables</param>
        protected abstract void innerSelectByMouse(Point3 winPos, out RenderableList rawResult, out RenderableList result);

        /// <summary>
        /// Implementation of picking inside a window area
        /// </summary>
        /// <param name="winRect">Window area</param>
        /// <returns></returns>
        protected abstract RenderableList innerSelectByArea(Rect winRect);

        /// <summary>
        /// Sets the colors of selection and highlight set
        /// </summary>
        protected abstract void SetSelSetHighlightSetColors();

        /// <summary>
        /// These four always return true. Renderables that are not BaseRenderable_New, or that have
        /// no node, are ignored.
        /// </summary>
        public bool _SelectNode(IRenderable node) {
            BaseRenderable_New br = node as BaseRenderable_New;
            if (br?.Node != null) {
                SelectNode(br.Node);
            }
            return true;
        }

        public bool _DeSelectNode(IRenderable node) {
            BaseRenderable_New br = node as BaseRenderable_New;
            if (br?.Node != null) {
                DeSelectNode(br.Node);
            }
            return true;
        }

        public bool _HighlightNode(IRenderable node) {
            BaseRenderable_New br = node as BaseRenderable_New;
            if (br?.Node != null) {
                HighlightNode(br.Node);
            }
            return true;
        }

        public bool _DeHighlightNode(IRenderable node) {
            BaseRenderable_New br = node as BaseRenderable_New;
            if (br != null) {
                if (br.Node != null) {
                    DeHighlightNode(br.Node);
                }
            }
            return true;
        }

        protected virtual void SelectNode(SceneNode n) { }

        protected virtual void DeSelectNode(SceneNode n) { }

        protected virtual void HighlightNode(SceneNode n) { }

        protected virtual void DeHighlightNode(SceneNode n) { }

        /// <summary>
        /// Selects a graphical object in the viewport at the given screen position
        /// </summary>
        /// <param name="WindowPos">Screen coordinates</param>
        /// <param name="appendSelection">Appends current selection</param>
        /// <param name="replace">Replace mode</param>
        /// <returns>Position of the actual selected item</returns>
        public Point3 SelectByMouse(Point3 WindowPos, bool appendSelection, bool replace) {
            return SelectByMouse(WindowPos, appendSelection, replace, false);
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            // Clears the highlight and repaints when the pointer leaves. The base raises MouseLeft
            // first.
            HighLightSet.Clear();
            Render();
        }

        /// <summary>
        /// Selects a graphical object in the viewport at the given screen position
        /// </summary>
        /// <param name="WindowPos">Screen coordinates</param>
        /// <param name="appendSelection">Appends current selection</param>
        /// <param name="replace">Replace mode</param>
        /// <param name="selectRaw">Selects raw items</param>
        /// <returns>Position of the actual selected item</returns>
        public Point3 SelectByMouse(Point3 WindowPos, bool appendSelection, bool replace, bool selectRaw) {
            // A click on the navigation cube returns Point3.Invalid and leaves the selection
            // untouched.
            if (IsCursorInCubeRegion((Vector3)WindowPos)) {
                return Point3.Invalid;
            }
            Point3 RetVal = Point3.Invalid;
            IRenderable sel = null;
            RenderableList rawResult, result;
            innerSelectByMouse(WindowPos, out rawResult, out result);

            SelectionSet currss = SelectSet;
            if (currss.RawSelection == null) {
                currss.RawSelection = new Stack<IRenderable>();
            }
            else {
                currss.RawSelection.Clear();
            }
            // Pushed in reverse so that rawResult[0] ends on top of the stack.
            for (int i = rawResult.Count - 1; i >= 0; i--) {
                currss.RawSelection.Push(rawResult[i]);
            }

            // The first selectable hit in result wins.
            for (int i = 0; i < result.Count; i++) {
                sel = result[i];
                if (currss.CanSelect(sel)) {
                    break;
                }
                else {
                    sel = null;
                }
            }
            // Without a hit, the selection is cleared unless appending, and Point3.Invalid is
            // returned.
            if (sel == null && !selectRaw) {
                if (currss.Count != 0 && !appendSelection) {
                    currss.Clear();
                    Render();
                }
                return RetVal;
            }

            // In raw mode, the hit found above is replaced by the first selectable raw hit. If
            // there is none, the selection is cleared even when appending.
            if (selectRaw) {
                for (int i = 0; i < rawResult.Count; i++) {
                    sel = rawResult[i];
                    if (currss.CanSelect(sel)) {
                        break;
                    }
                    else {
                        sel = null;
                    }
                }
                if (sel == null) {
                    if (currss.Count != 0) {
                        currss.Clear();
                        Render();
                    }
                    return RetVal;
                }
            }

            if (SelectChanging != null && sel != null) {
                CancelableEventArgs<IRenderable> args = new CancelableEventArgs<IRenderable>(sel);
                SelectChanging(this, args);
                // A vetoed pick deselects the item if it was selected. Otherwise, replace mode
                // clears the set without a repaint.
                if (args.Cancel) {
                    if (currss.Selected(sel)) {
                        currss.Remove(sel);
                        Render();
                    }
                    else if (replace) {
                        currss.Clear();
                    }
                    return RetVal;
                }
            }


            // The return value is the centre of the picked sub-entity.
            RetVal = sel.SubEntity.Center;
            bool isselected = currss.Selected(sel);
            // The outcomes are as follows. An empty set adds the item. Without append, an already
            // selected item stays as it is unless replace is set; otherwise the set becomes just
            // this item. Append without replace adds new items only. Append with replace toggles
            // the item. Returns that change nothing skip the repaint.
            if (currss.Count == 0) {
                currss.Add(sel);

            }
            else {
                if (!appendSelection) {
                    if (isselected && !replace) {
                        return RetVal;
                    }
                    currss.Clear();
                    currss.Add(sel);
                }
                else {
                    if (!replace) {
                        if (!isselected) {
                            currss.Add(sel);
                        }
                        else {
                            return RetVal;
                        }
                    }
                    else {
                        if (isselected) {
                            currss.Remove(sel);
                        }
                        else {
                            currss.Add(sel);
                        }
                    }
                }
            }
            Render();
            return RetVal;
        }

        /// <summary>
        /// Selects various objects in the viewport at the given screen area
        /// </summary>
        /// <param name="winRect">Screen area</param>
        /// <returns></returns>
        public void SelectByArea(Rect winRect) {
            RenderableList rl = innerSelectByArea(winRect);
            // Change notifications are held back during the bulk update and raised once at the end
            // with a null argument.
            SelectSet.RaiseSelChanged = false;
            // Items outside the area are removed first, so the result replaces the old selection
            // rather than extending it.
            SelectSet.RemoveItemsNotinList(rl);
            foreach (IRenderable br in rl) {
                if (br != null) {
                    if (SelectSet.Selected(br)) {
                        continue;
                    }
                    if (SelectSet.CanSelect(br)) {
                        if (SelectChanging != null) {
                            CancelableEventArgs<IRenderable> args = new CancelableEventArgs<IRenderable>(br);
                            SelectChanging(this, args);
                            // A vetoed item is left out of the selection.
                            if (args.Cancel) {
                                if (SelectSet.Selected(br)) {
                                    SelectSet.Remove(br);
                                }
                                continue;
                            }
                        }
                        SelectSet.Add(br);
                    }
                }
            }
            SelectSet.RaiseSelChanged = true;
            Render();
            SelectSet.OnSelectionChanged(null);
        }

        public void HighLightByMouse(Point3 WindowPos) {
            HighLightByMouse(WindowPos, false);
        }

        public void HighLightByMouse(Point3 WindowPos, bool highlightRaw) {
            HighLightByMouse(WindowPos, highlightRaw, false);
        }

        public void HighLightByMouse(Point3 WindowPos, bool highlightRaw, bool preventCtrlRefresh) {

            // Over the navigation cube, the highlight is cleared instead.
            if (IsCursorInCubeRegion((Vector3)WindowPos)) {
                HighLightSet.Clear();
                Render();
                return;
            }
            IRenderable sel = null;
            RenderableList rawResult, result;
            innerSelectByMouse(WindowPos, out rawResult, out result);
            // Raw hits are used when asked for, or when the highlight set's post selector works on
            // raw items.
            if (highlightRaw || _highlightSet.IsRawPostSelector()) {
                result = rawResult;
            }


            IRenderable pomR = null;
            // Keeps the hit with the highest SelectionPriority, and among equal priorities the
            // first one wins. The exception is an earlier childless R3DEmpty, which is replaced by
            // any later non-R3DEmpty hit that does not beat its priority.
            int maxPrior = int.MinValue;
            void ReplaceRenderable() {
                sel = pomR;
                maxPrior = pomR.SelectionPriority;
            }
            for (int i = 0; i < result.Count; i++) {
                pomR = result[i];
                if (HighLightSet.CanSelect(pomR)) {
                    if (pomR.SelectionPriority > maxPrior) {
                        ReplaceRenderable();
                    }
                    else {
                        if (sel.GetType() == typeof(QUADATO.Harness.Graphics.Renderables.Lib3D.R3DEmpty) && sel.ChildCount == 0
                            && !(pomR is Harness.Graphics.Renderables.Lib3D.R3DEmpty)) {
                            ReplaceRenderable();
                        }
                    }
                }
            }

            if (HighLightSet.RawSelection == null) {
                HighLightSet.RawSelection = new Stack<IRenderable>();
            }
            else {
                HighLightSet.RawSelection.Clear();
            }
            // Reverse push as in SelectByMouse, so rawResult[0] is on top.
            for (int i = rawResult.Count - 1; i >= 0; i--) {
                HighLightSet.RawSelection.Push(rawResult[i]);
            }

            if (HighlightChanging != null && sel != null) {
                CancelableEventArgs<IRenderable> args = new CancelableEventArgs<IRenderable>(sel);
                HighlightChanging(this, args);
                // A vetoed highlight clears the highlight set and repaints.
                if (args.Cancel) {
                    HighLightSet.Clear();
                    Render();
                    return;
                }
            }

            IRenderable old = HighLightSet.SelectedItem;
            bool selCanBeSelected = sel != null && HighLightSet.CanSelect(sel);
            // Nothing changes when the hit is already highlighted, so there is no repaint.
            if (selCanBeSelected && HighLightSet.Selected(sel)) {
                return;
            }
            // Repaints only when something was or will be highlighted; preventCtrlRefresh
            // suppresses even that.
            bool shouldRender = old != null || sel != null;
            if (!selCanBeSelected) {
                sel = null;
            }
            HighLightSet.SetMouseHighlightNode(sel);
            if (shouldRender && !preventCtrlRefresh) {
                Render();
            }
        }

        public virtual void BeginShellSelection() { }

        public virtual void EndShellSelection() { }


        #endregion

        #region final implementation

        /// <summary>
        /// Final class initialization
        /// </summary>
        public override void ForceInit()
        {
            // Lets Init run without waiting for a window handle. OnHandleCreated calls
            // Init(false).
            this.Init(true);
        }

        /// <summary>
        /// Initializes camera, colors and styles
        /// </summary>
        /// <param name="nowindow">Is it a window?</param>
        protected virtual void Init(bool nowindow) {
            // Order matters: InitStyles reads the colours set by SetSelSetHighlightSetColors.
            CreateCamera();
            SetSelSetHighlightSetColors();
            InitStyles();
        }
        /// <summary>
        /// Gets and sets if rendering should be faster with low quality smart flickering
        /// </summary>

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FastTransparency {
            get {
                return _fastTransparency;
            }
            set {
                // Notifies only on a real change.
                if (_fastTransparency == value) {
                    return;
                }
                _fastTransparency = value;
                OnFastTransparencyChanged();
            }
        }

        protected virtual void OnFastTransparencyChanged() {
        }

        /// <summary>
        /// Forces updates.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ForceFullUpdate { get; set; }

        /// <summary>
        /// Shows or hides a manipulator
        /// </summary>
        /// <param name="m"></param>
        /// <param name="transl"></param>
        /// <param name="on"></param>
        protected abstract void ShowManipulator(IManipulator m, Vector3? transl, bool on);

        /// <summary>
        /// Object manipulation (Translaction, rotation, scaling)
        /// </summary>
        /// <param name="m"></param>
        /// <param name="transl"></param>
        public void ShowManipulator(IManipulator m, Vector3 transl) {
            ShowManipulator(m, transl, true);
        }

        /// <summary>
        /// Hides manipulator. Please use this method instead of ShowManipulator with null parameters
        /// </summary>
        /// <param name="m"></param>
        public void HideManipulator(IManipulator m) {
            // Passes a null translation with on set to false.
            ShowManipulator(m, null, false);
        }

        /// <summary>
        /// Gets the group renderable of this control
        /// </summary>
        /// <returns></returns>
        public abstract IRenderableGroup GetGroupRenderable();
        #endregion

        #region events
        /// <summary>
        /// Occurs when a new graphical object is selected in the viewport
        /// </summary>

        public event EventHandler<CancelableEventArgs<IRenderable>> SelectChanging;

        /// <summary>
        /// Occurs when a new graphical object is highlighted in the viewport
        /// </summary>

        public event EventHandler<CancelableEventArgs<IRenderable>> HighlightChanging;
        #endregion

        Form IGraphicsControl.FindForm() {
            return FindForm();
        }
        bool IGraphicsControl.Focus() {
            return Focus();
        }

        int IGraphicsControl.Height {
            get {
                return Height;
            }
            set {
                Height = value;
            }
        }

        int IGraphicsControl.Width {
            get {
                return Width;
            }
            set {
                Width = value;
            }
        }

        Point IGraphicsControl.PointToClient(Point p) {
            return PointToClient(p);
        }

        /// <summary>
        /// Forwards to Control.MouseHover, which GraphicsControlBase re-arms so the event repeats
        /// while the pointer rests.
        /// </summary>
        event EventHandler IGraphicsControl.MouseHover {
            add {
                base.MouseHover += value;
            }

            remove {
                base.MouseHover -= value;
            }
        }

        #region IClipBoardSupport implementierung

        /// <summary>
        /// Determines what kind of clipboardtypes can be used as in Paste
        /// </summary>

        public abstract FlexClipboard.Type SupportedClipBoardTypeIn {
            get;
        }

        /// <summary>
        /// Determines what kind of clipboardtypes can be used as return of copy/cut
        /// </summary>

        public abstract FlexClipboard.Type SupportedClipBoardTypeOut {
            get;
        }
        #endregion // IClipBoardSupport

        /// <summary>
        /// Saves the scene
        /// </summary>
        /// <param name="saveParams">Save parameters</param>
        public abstract void SaveScene(SaveSceneParams saveParams);

        /// <summary>
        /// Renders a preview image of the given renderable
        /// </summary>
        /// <param name="size">Image size</param>
        /// <param name="cam">Camera</param>
        /// <param name="rnd">Renderable</param>
        /// <returns>Preview image</returns>
        public abstract System.Drawing.Image GetPreviewImage(System.Drawing.Size size, CameraBase cam, IRenderable rnd);

        /// <summary>
        /// The coordinate conversions in this group return Point3.Invalid unless overridden.
        /// </summary>
        public virtual Point3 WindowToPixel(Point3 point) {
            return Point3.Invalid;
        }

        public virtual Point3 WindowToViewpoint(Point3 point) {
            return Point3.Invalid;
        }

        public virtual Point3 WindowToWorld(Point3 point) {
            return Point3.Invalid;
        }


        public virtual Point3 WorldToPixel(Point3 point) {
            return Point3.Invalid;
        }

        public virtual Point3 WorldToViewpoint(Point3 point) {
            return Point3.Invalid;
        }

        public virtual Point3 WorldToWindow(Point3 point) {
            return Point3.Invalid;
        }
        /// <summary>
        /// Converts window coordinates to global world coordinates
        /// </summary>
        /// <param name="point">In: point in control space coordinates in pixels; Out: Point in world</param>
        /// <returns></returns>
        public abstract Point3 PixelToWorld(Point3 point);

        /// <summary>
        /// Converts window coordinates to global world coordinates and defines a plane for the 2D -> 3D back transformation
        /// </summary>
        /// <param name="point">In: point in control space coordinates in pixels; Out: Point in world</param>
        /// <param name="clipPlane">In: Plane for backtransform; Out: This param is not changed in this function</param>
        /// <returns></returns>
        public abstract Point3 PixelToWorld(Point3 point, Plane clipPlane);

        /// <summary>
        /// Converts window coordinates to global world coordinates and defines a ray for the 2D -> 3D back transformation
        /// </summary>
        /// <param name="point">In: point in control space coordinates in pixels; Out: Point in world</param>
        /// <param name="clipRay">In: Ray for backtransform; Out: This param is not changed in this function</param>
        /// <returns></returns>
        public abstract Point3 PixelToWorld(Point3 point, Ray clipRay);

        /// <summary>
        /// Converts pixel coordinates to window coordinates
        /// </summary>
        /// <param name="point">Point in control space coordinates in pixels</param>
        /// <returns></returns>
        public abstract Point3 PixelToWindow(Point3 point);
    }
}
