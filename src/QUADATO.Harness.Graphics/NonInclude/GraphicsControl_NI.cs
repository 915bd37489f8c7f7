/*
 * An abstract Windows Forms control base for a 3D model view. It owns the scene root, the
 * selection set and the highlight set, and turns keyboard, mouse and joystick input into its own
 * public events. Drawing, fitting, picking and coordinate conversion are left to subclasses
 * through abstract or virtual hooks. Mouse picks go through innerSelectByMouse or
 * innerSelectByArea, then into SelectionSet or HighLightSet, and are shown by repainting graphics
 * driver segments in setRColor. Renderables that raise UpdatePending while they or an ancestor are
 * selected are collected in _up_rend. The next Render call repaints them in the selection color
 * before DoRender runs.
 */
namespace QUADATO.Harness.Graphics.NonInclude
{
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Events;
    using QUADATO.Harness.Common.Interfaces;
    using QUADATO.Harness.Core;
    using QUADATO.Harness.Core.Events;
    using QUADATO.Harness.Core.Graphicals;
    using QUADATO.Harness.Core.Interfaces;
    using QUADATO.Harness.Core.Settings;
    using QUADATO.Harness.Core.UIFactory;
    using QUADATO.Harness.Core.Utils;
    using QUADATO.Harness.Graphics.GraphicsControls;
    using QUADATO.Harness.Graphics.Operators;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.Graphics.Renderables.Lib2D;
    using QUADATO.Harness.Graphics.Renderables.Lib3D;
    using QUADATO.Harness.Graphics.Selection;
    using QUADATO.Harness.Input;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.Geometries;
    using QUADATO.Harness.MathLib.Styling;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Subclasses supply the real renderer: DoRender, the inner picking methods, the DoFit
    /// overloads, projection and pixel conversions. This base keeps the selection, highlight and
    /// input state consistent around those calls.
    /// </summary>
    public abstract class GraphicsControl_NI : GraphicsControlBase, ActionShortCutKeySource, IClipBoardSupport, QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl
    {
        /// <summary>
        /// Raised by HighLightByMouse before a new renderable is highlighted. Setting Cancel
        /// empties the highlight set and refreshes the control.
        /// </summary>
        public event EventHandler<CancelableEventArgs<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>> HighlightChanging;
        /// <summary>
        /// Raised before a picked renderable is added, by SelectByMouse and per item by
        /// SelectByArea. A cancel in SelectByMouse also removes the renderable if it was already
        /// selected.
        /// </summary>
        public event EventHandler<CancelableEventArgs<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>> SelectChanging;

        /// <summary>
        /// Renderables keyed by ID whose update was announced while they or an ancestor were
        /// selected. Render repaints them with the selection color and then empties the map, so a
        /// repeated ID is kept only once per frame.
        /// </summary>
        private Dictionary<string, QUADATO.Harness.Graphics.Renderables.Common.IRenderable> _up_rend = new Dictionary<string,QUADATO.Harness.Graphics.Renderables.Common.IRenderable>();
        
        protected const string SCENE_NAME = "ModelScene";
        /// <summary>
        /// Set once in the constructor. When true the constructor stops early, so the camera, both
        /// sets, the scene manager and the input manager stay null.
        /// </summary>
        protected bool __designer;
        private ControlSceneManager _scManager;
        private InputManager _inputManager;
        /// <summary>
        /// Auxiliary layers filled by subclasses or through the public properties. Dispose releases
        /// KeyPoints, Construction, EnvironmentObjects and Manipulators among these.
        /// </summary>
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _KeyPoints;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _MetaGeometries;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _EnvironmentObjects;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _Manipulators;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _Construction;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _TopMostObjects;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _WindowSpace;
        protected QUADATO.Harness.Graphics.Renderables.Common.IRenderable _WindowSpaceUniform;
        /// <summary>
        /// Starts as Shaded to match the DefaultValue attribute on RenderMode, so the designer does
        /// not serialize the initial value.
        /// </summary>
        private RenderMode _RenderMode = RenderMode.Shaded;
        /// <summary>
        /// Records whether IRenderable_UpdatePending is subscribed to the static
        /// BaseRenderable_NI.UpdatePending event, so OnVisibleChanged never adds it twice.
        /// </summary>
        private bool _up_attached = false;
        protected bool __disposed = false;
        /// <summary>
        /// The content type last pushed to every scene renderable by the RenderMode setter; it
        /// starts at the enum's default value.
        /// </summary>
        private GRAPH_TYPE _RenderModeContent;
        /// <summary>
        /// Stays true until the first Render call finishes; IRenderable_UpdatePending ignores every
        /// announcement until then.
        /// </summary>
        private bool _firstRender = true;
        /// <summary>
        /// Gate for mouse move and wheel forwarding. OnMouseMove closes it while a move handler
        /// runs, so nested moves and wheel events arriving meanwhile are dropped.
        /// </summary>
        protected bool _handleMousemove = true;
        /// <summary>
        /// Cleared on every mouse move. If it becomes true while the move handler runs, OnMouseMove
        /// leaves _handleMousemove false afterwards.
        /// </summary>
        protected bool _renderDone;
        protected Camera _Camera;
        protected ProjectionMode _Projection = ProjectionMode.Perspective;
        protected SelectionSet _Selectset;
        protected HighLightSet _HighlightSet;
        protected FlexColor _ssColor;
        protected FlexColor _hlColor;

        /// <summary>
        /// In the designer the constructor returns before creating anything. Otherwise the camera
        /// and colors are set up first: both are virtual or abstract calls, so subclass overrides
        /// run before the subclass constructor body.
        /// </summary>
        public GraphicsControl_NI()
        {
            this.__designer = Core.Utils.Utils.IsInDesigner();
            if (this.__designer)
            {
                return;
            }
            this.CreateCamera();
            this.SetSelSetHighlightSetColors();
            this._Selectset = new SelectionSet(this);
            this._HighlightSet = new HighLightSet(this);
            // The scene manager gets a fresh BaseRenderable_NI as root, and the Scene property
            // returns that root.
            this._scManager = new ControlSceneManager(this, new BaseRenderable_NI());

            this._inputManager = new InputManager();
            this._inputManager.JoystickChanged += new JoystickHandler(this.JoystickChanged);
            // Registers with the process-wide EventProvider: removed renderables are dropped from
            // both sets, and settings changes repaint colors. Dispose deregisters both handlers.
            QUADATO.Harness.Common.Singleton<EventProvider>.Instance.Register(NamedEvents.RenderableRemoved, new EPEventHandler(this.__rendRemoved));
            QUADATO.Harness.Common.Singleton<EventProvider>.Instance.Register(NamedEvents.SettingsChanged, new EPEventHandler(this.OnSettingsChanged));
            this.AllowRedraw = true;
        }

        /// <summary>
        /// The __disposed flag makes the cleanup run once even if Dispose is called again, while
        /// base.Dispose is still called every time. The cleanup runs for both values of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.__disposed)
            {
                this.__disposed = true;
                if (_userControlCreator != null)
                {
                    _userControlCreator.Dispose();
                    _userControlCreator = null;
                }

                // The static UpdatePending event would otherwise keep a reference to this control
                // after disposal.
                BaseRenderable_NI.UpdatePending -= new EventHandler(IRenderable_UpdatePending);
                QUADATO.Harness.Common.Singleton<EventProvider>.Instance.DeRegister(NamedEvents.RenderableRemoved, new EPEventHandler(this.__rendRemoved));
                QUADATO.Harness.Common.Singleton<EventProvider>.Instance.DeRegister(NamedEvents.SettingsChanged, new EPEventHandler(this.OnSettingsChanged));
                if (this._KeyPoints != null)
                {
                    this._KeyPoints.Dispose();
                    this._KeyPoints = null;
                }
                if (this._Construction != null)
                {
                    this._Construction.Dispose();
                    this._Construction = null;
                }
                if (this._EnvironmentObjects != null)
                {
                    this._EnvironmentObjects.Dispose();
                    this._EnvironmentObjects = null;
                }
                if (this._Manipulators != null)
                {
                    this._Manipulators.Dispose();
                    this._Manipulators = null;
                }
                // Only the root renderable is disposed; _scManager itself stays assigned.
                if (this._scManager != null && this._scManager.RootRenderable != null)
                {
                    this._scManager.RootRenderable.Dispose();
                }
                if (this._HighlightSet != null)
                {
                    this._HighlightSet.Dispose();
                    this._HighlightSet = null;
                }
                if (this._Selectset != null)
                {
                    this._Selectset.Dispose();
                    this._Selectset = null;
                }
                if (this._inputManager != null)
                {
                    this._inputManager.JoystickChanged -= new JoystickHandler(this.JoystickChanged);
                    this._inputManager.Dispose();
                    this._inputManager = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps both sets free of removed renderables. A sender that is not a renderable is
        /// ignored, and each set is checked separately because a node can be both selected and
        /// highlighted.
        /// </summary>
        private void __rendRemoved(object sender, EPEventArg e)
        {
            QUADATO.Harness.Graphics.Renderables.Common.IRenderable sub = sender as QUADATO.Harness.Graphics.Renderables.Common.IRenderable;
            if (sub == null)
                return;
            if (_Selectset.Selected(sub))
                _Selectset.Remove(sub);
            if (_HighlightSet.Selected(sub))
                _HighlightSet.Remove(sub);
        }

        /// <summary>
        /// Call this method if outside stuff change the way the graphic control behaves ... eg colors and sc
        /// </summary>
        public void InvokeSettingsChanged()
        {
            // Runs the same handler as the global SettingsChanged event, with this control as
            // sender and an empty argument.
            OnSettingsChanged(this, new EPEventArg());
        }

        /// <summary>
        /// The order matters. Highlights are cleared, SDL is read from the settings, and every
        /// scene renderable is marked for a geometry rebuild when the scene is attached. After the
        /// rebuild, the colors are reloaded and each selected node is repainted, so the selection
        /// shows in the current color.
        /// </summary>
        protected virtual void OnSettingsChanged(object sender, EPEventArg e)
        {
            if (this._HighlightSet != null)
                _HighlightSet.Clear();
            this.SDL = Settings.Common.SDL;
            if (Scene.Attached)
            {
                ((BaseRenderable_NI)Scene)._needUpdate |= RenderableUpdateType.Geometry;
                Scene.ForEach(
                    delegate(QUADATO.Harness.Graphics.Renderables.Common.IRenderable br)
                    {
                        ((BaseRenderable_NI)br)._needUpdate |= RenderableUpdateType.Geometry;
                    });
                // The rebuild runs only for an attached scene; a detached scene keeps its flags
                // but is not updated here.
                Scene.Update(true, true, false);
            }

            // The highlight set is emptied again after the rebuild, and the colors are reloaded
            // before the loop below repaints the selection with the new _ssColor.
            this.HighLightSet.Clear();
            SetSelSetHighlightSetColors();
            foreach (var v in this.SelectSet)
                _SelectNode(v);
        }
                

        /// <summary>
        /// After the base handling, broadcasts Resize through the EventProvider with this control
        /// as sender.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            QUADATO.Harness.Common.Singleton<EventProvider>.Instance.Invoke(NamedEvents.Resize, this);
        }

        /// <summary>
        /// Wireline-style modes map to LINE|EDGE content and shaded modes to DEFAULT. For example,
        /// Shaded to Wireframe changes the content from DEFAULT to LINE|EDGE, so every scene
        /// renderable is updated before _SetRenderMode. Wireframe to HiddenLine keeps LINE|EDGE and
        /// only calls _SetRenderMode.
        /// </summary>
        [DefaultValue(RenderMode.Shaded)]
        public RenderMode RenderMode
        {
            get
            {
                return _RenderMode;
            }
            set
            {
                if (value != _RenderMode)
                {
                    _RenderMode = value;
                    GRAPH_TYPE cnt;
                    switch (_RenderMode)
                    {
                        case RenderMode.HiddenLine:
                        case RenderMode.HiddenLineRemoved:
                        case RenderMode.Wireframe:
                        case RenderMode.WireFrameNoAxis:
                        case RenderMode.HaloWireframe:
                            cnt = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;
                            break;
                        case RenderMode.Shaded:
                        case RenderMode.ShadedFlat:
                        case RenderMode.ShadedFlatWoutlining:
                        case RenderMode.ShadedGouraud:
                        case RenderMode.ShadedWithoutMaterial:
                        case RenderMode.ShadedWithoutMaterialWireframe:
                        case RenderMode.WireframeWithSolid:
                        case RenderMode.ShadedWoutlining:
                            cnt = GRAPH_TYPE.DEFAULT;
                            break;
                        // Off and any unlisted mode store the new value but return before the
                        // content update and before _SetRenderMode.
                        case RenderMode.Off:
                            return;
                        default:
                            return;
                    }
                    // Content is pushed to the scene only when it changes, which avoids walking
                    // the whole tree for modes in the same group.
                    if (cnt != _RenderModeContent)
                    {
                        Scene.ForEach(
                            delegate(QUADATO.Harness.Graphics.Renderables.Common.IRenderable B)
                            {
                                B.CurrentContent = cnt;
                            });
                        _RenderModeContent = cnt;
                    }
                    this._SetRenderMode();
                }
            }
        }

        #region IGraphicsControl Members

        /// <summary>
        /// The renderables collected since the last frame are repainted with the selection color
        /// before DoRender draws. The map is emptied only after drawing, so entries added during
        /// DoRender are dropped as well.
        /// </summary>
        public void Render(bool fullRender)
        {
            // update the selected renderables in the scene

            foreach (var v in _up_rend.Values)
            {
                // Groups, R3DEmpty and R3DFileRenderable are skipped. IRenderable_UpdatePending
                // also stores every descendant under its own ID, so those descendants are
                // repainted individually.
                if (v is QUADATO.Harness.Graphics.Renderables.Common.IRenderableGroup || 
                    v is R3DEmpty || 
                    v is R3DFileRenderable)
                    continue;
                _SelectNode(v);
            }

            DoRender(fullRender);
            // Clearing this flag lets IRenderable_UpdatePending start collecting renderables from
            // now on.
            if (this._firstRender)
                this._firstRender = false;
            
            _up_rend.Clear();
        }

        public void Render()
        {
            this.Render(false);
        }
        
        public abstract QUADATO.Harness.Core.Graphicals.CameraBase GetFittedCamera(QUADATO.Harness.Graphics.Renderables.Common.IRenderable rnd, QUADATO.Harness.Core.Graphicals.CameraBase cam);
        protected abstract void DoRender (bool fullRender);
        public abstract void SaveScene(SaveSceneParams saveParams);        
       
       
        public abstract System.Drawing.Image GetPreviewImage(System.Drawing.Size size, QUADATO.Harness.Core.Graphicals.CameraBase cam, QUADATO.Harness.Graphics.Renderables.Common.IRenderable rnd);
        protected abstract void _SetRenderMode ();
       
        /// <summary>
        /// The base implementation uses only main, converted to a Color, as BackColor; minor is
        /// ignored here.
        /// </summary>
        public virtual void SetBackGroundColor(FlexColor main, FlexColor minor)
        {
            this.BackColor = (Color)main;
        }

        /// <summary>
        /// No-op in the base; subclasses that draw navigation elements override it.
        /// </summary>
        public virtual void AdjustNavigationElements(
            bool axisTriadVisible,
            bool navigationCubeVisible)
        {
            return;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract QUADATO.Harness.Graphics.Renderables.Common.IRenderable CameraNode { get; }
        public abstract void OnCameraChanged();
        protected abstract void DoFit(QUADATO.Harness.Graphics.Renderables.Common.IRenderable br);
        protected abstract void DoFit(Box bb);
        protected abstract void DoFit(QUADATO.Harness.MathLib.Geometries.Rect win);
        protected abstract void DoZoomToPoint(int delta, Point point);

        public event KeyEventHandler on_KeyDown;
        public event KeyEventHandler on_KeyUp;
        public event EventHandler<QUADATO.Harness.Common.Events.HandledEventArgs<Keys>> on_ProcessCmdKey;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Fire event if someone is listening
            if (on_KeyDown != null)
                this.on_KeyDown(this, e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Fire event if someone is listening
            if (on_KeyUp != null)
                this.on_KeyUp(this, e);
        }

        /// <summary>
        /// A subscriber can set Handled to consume the key. Returning true then stops the normal
        /// Windows Forms command-key processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Fire event if someone is listening
            if (on_ProcessCmdKey != null)
            {
                var ea = new QUADATO.Harness.Common.Events.HandledEventArgs<Keys>(keyData);
                on_ProcessCmdKey(this, ea);
                if (ea.Handled) return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Arrow keys are reported as input keys so they reach OnKeyDown instead of being used to
        /// move focus between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Right:
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        public event BasicMouseDelegate on_MouseDown;
        public event BasicMouseDelegate on_MouseMove;
        public event BasicMouseDelegate on_MouseUp;
        public event BasicMouseDelegate on_MouseWheel;

        /// <summary>
        /// Forwards the wheel only while the mouse-move gate is open; the wheel delta is copied
        /// onto the wrapped arguments.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (this.on_MouseWheel != null && _handleMousemove)
            {
                FMouseEventArgs fmea = new FMouseEventArgs(e, this);
                fmea.Delta = e.Delta;
                this.on_MouseWheel(this, fmea);
            }
        }

        /// <summary>
        /// Takes focus so later key events come to this control. The flag records whether the
        /// handler returned Cancel; with several subscribers, only the last one's result counts, as
        /// with any multicast delegate that returns a value.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            this.__RMDownHandled = false;
            if (this.on_MouseDown != null)
                this.__RMDownHandled = this.on_MouseDown(this, new FMouseEventArgs(e, this)) == EventResult.Cancel;
        }

        /// <summary>
        /// A cancel from either the down or the up handler is kept. The base MouseUp is raised only
        /// for an uncancelled right-button release; releases of other buttons never reach the base.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.on_MouseUp != null)
            {
                this.__RMDownHandled |= this.on_MouseUp(this, new FMouseEventArgs(e, this)) == EventResult.Cancel;
            }
            if (!this.__RMDownHandled)
            {
                if (e.Button == MouseButtons.Right)
                {
                    base.OnMouseUp(e);
                }
            }
        }

        private bool __RMDownHandled = false;
        /// <summary>
        /// A move to the same location as the last one is ignored. The field starts at Point.Empty,
        /// so a first move at (0,0) is ignored too.
        /// </summary>
        private Point _lastMouse;

        /// <summary>
        /// A move handler runs only when the position changed and the gate is open. While it runs
        /// the gate is closed, which makes nested moves and wheel events no-ops. The gate reopens
        /// afterwards unless _renderDone was set during the handler.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            _renderDone = false;

            if (_lastMouse != e.Location)
            {
                if (this.on_MouseMove != null && _handleMousemove)
                {
                    // The flag changes are locked on the control so a concurrent reader never sees
                    // a half-finished gate change.
                    lock (this)
                    {
                        this._handleMousemove = false;
                    }

                    this.on_MouseMove(this, new FMouseEventArgs(e, this));

                    lock (this)
                    {
                        if (!_renderDone)
                        {
                            this._handleMousemove = true;
                        }
                    }
                }
                // The position is stored even when nobody is subscribed or the gate is closed, so
                // the next move is compared with this location.
                _lastMouse = e.Location;
            }
        }

        public event BasicJoystickDelegate on_JoystickMove;

        /// <summary>
        /// Joystick input from the shared input manager is forwarded only while this control's form
        /// is the active form.
        /// </summary>
        private void JoystickChanged(JoystickEventArgs e)
        {
            // avoid zooming in another program that uses the same renderer
            if (Form.ActiveForm != this.FindForm()) return;

            if (this.on_JoystickMove != null)
            {
                FJoystickEventArgs fmea = new FJoystickEventArgs(e, this);

                // Notify all subscribers
                this.on_JoystickMove(this, fmea);
            }
        }

        #endregion


        #region IGraphicsControl Interface

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QUADATO.Harness.Graphics.Renderables.Common.IRenderable Scene
        {
            get
            {
                // Returns the scene manager's root, which Dispose disposes and OnSettingsChanged,
                // RenderMode and Fit walk.
                return this._scManager.RootRenderable;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable Construction
        {
            get
            {
                return this._Construction;
            }
            set
            {
                this._Construction = value;
            }
        }

        /// <summary>
        /// This property and the other Construction views below all return the single _Construction
        /// renderable, so assigning Construction changes every one of them.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionLines { get { return this._Construction; } }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionMarkers { get { return this._Construction; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionVolumes { get { return this._Construction; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionVolWYSIWYG { get { return this._Construction; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable ConstructionControlPathWYSIWYG { get { return this._Construction; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QUADATO.Harness.Graphics.Renderables.Common.IRenderable WindowSpace
        {
            get
            {
                return this._WindowSpace;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QUADATO.Harness.Graphics.Renderables.Common.IRenderable WindowSpaceUniform
        {
            get
            {
                return this._WindowSpaceUniform;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable Manipulators
        {
            get
            {
                return _Manipulators;
            }
            set
            {
                _Manipulators = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QUADATO.Harness.Graphics.Renderables.Common.IRenderable KeyPoints
        {
            get
            {
                return this._KeyPoints;
            }
            set
            {
                this._KeyPoints = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QUADATO.Harness.Graphics.Renderables.Common.IRenderable MetaGeometries
        {
            get
            {
                return this._MetaGeometries;
            }
            set
            {
                this._MetaGeometries = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public QUADATO.Harness.Graphics.Renderables.Common.IRenderable EnvironmentObjects
        {
            get
            {
                return this._EnvironmentObjects;
            }
            set
            {
                this._EnvironmentObjects = value;
            }
        }

        [DefaultValue(ProjectionMode.Perspective)]
        [Category("BELTATRO Visual"), Description("Camera projection mode")]
        public abstract ProjectionMode Projection { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Camera Camera
        {
            get
            {
                return this._Camera;
            }
            set
            {
                this._Camera = value;
            }
        }
        /// <summary>
        /// Passes blockRender as false. The base three-argument version ignores all flags and only
        /// raises OnCameraUpdated.
        /// </summary>
        public void UpdateCamera(bool smooth, bool camonly)
        {
            this.UpdateCamera(smooth, camonly, false);
        }

        public virtual void UpdateCamera(bool smooth, bool camonly, bool blockRender)
        {
            this.OnCameraUpdated();            
        }

        /// <summary>
        /// Called by every Fit overload and by ZoomToPoint after the camera has been changed; empty
        /// in the base.
        /// </summary>
        public virtual void SetUpCamera()
        {
        }

        public virtual void SynchronizeCamera()
        {
        }

        protected virtual void CreateCamera()
        {
        }

        /// <summary>
        /// The base ignores assignments and always reports false.
        /// </summary>
        public virtual bool AnimateCamera
        {
            set
            {
                return;
            }
            get
            {
                return false;
            }
        }

        public virtual void ToggleCamera()
        {
        }

        [Category("BELTATRO Visual"), Description("Performance")]
        public abstract CFR CFR { get; set; }
        
        [Category("BELTATRO Visual"), Description("LOD clamping")]
        public abstract LOD LevelOfDetail { get; set; }
        /// <summary>
        /// Fits to EnvironmentObjects when the scene holds no visible, non-empty renderable other
        /// than its root; otherwise fits the whole scene. Like every Fit overload, it wraps the fit
        /// in Push/PopManipulatorsVisibility, then renders and raises OnCameraChanged.
        /// </summary>
        public void Fit()
        {
            this.PushManipulatorsVisibility(true);
            if(!Scene.Exists(br=>br != Scene && br.Visible && !br.IsEmpty()))
            {
                this.DoFit(EnvironmentObjects);
            }
            else
            {
                DoFit(Scene);
            }
            this.SetUpCamera();
            this.PopManipulatorsVisibility();
            this.Render();
            this.OnCameraChanged();
        }

        public void Fit(QUADATO.Harness.Graphics.Renderables.Common.IRenderable br)
        {
            this.PushManipulatorsVisibility(true);
            this.DoFit(br);
            this.SetUpCamera();
            this.PopManipulatorsVisibility();
            this.Render();
            this.OnCameraChanged();
        }

        /// <summary>
        /// Grows a box from Box.Invalid by each renderable's bounding box and fits that union. An
        /// empty list passes Box.Invalid to DoFit.
        /// </summary>
        public void Fit(List<QUADATO.Harness.Graphics.Renderables.Common.IRenderable> brs)
        {
            this.PushManipulatorsVisibility(true);
            Box bb = Box.Invalid;
            foreach (var br in brs)
                bb.Add(br.BoundingBox);
            this.DoFit(bb);
            this.SetUpCamera();
            this.PopManipulatorsVisibility();
            this.Render();
            this.OnCameraChanged();
        }

        /// <summary>
        /// Same union fit as the list overload, taken over the current members of the given
        /// selection set.
        /// </summary>
        public void Fit(SelectionSet ss)
        {
            this.PushManipulatorsVisibility(true);
            Box bb = Box.Invalid;
            foreach (var br in ss)
                bb.Add(br.BoundingBox);
            this.DoFit(bb);
            this.SetUpCamera();
            this.PopManipulatorsVisibility();
            this.Render();
            this.OnCameraChanged();
        }

        public void Fit(QUADATO.Harness.MathLib.Geometries.Rect win)
        {
            this.PushManipulatorsVisibility(true);
            this.DoFit(win);
            this.SetUpCamera();
            this.PopManipulatorsVisibility();
            this.Render();
            this.OnCameraChanged();
        }

        /// <summary>
        /// Unlike Fit, this only calls Camera.UpdateOnly instead of a full Render after the zoom.
        /// </summary>
        public void ZoomToPoint(int delta, Point point)
        {
            this.PushManipulatorsVisibility(true);
            this.DoZoomToPoint(delta, point);
            this.SetUpCamera();
            this.PopManipulatorsVisibility();
            this.Camera.UpdateOnly();
            this.OnCameraChanged();
        }

        /// <summary>
        /// Base no-ops; subclasses use the pair to hide manipulators while fitting and restore them
        /// afterwards, always called as push then pop.
        /// </summary>
        protected virtual void PushManipulatorsVisibility(bool hideall) { return; }
        protected virtual void PopManipulatorsVisibility() { return; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ForceFullUpdate { get; set; }

        [DefaultValue(0), Category("BELTATRO Visual"), Description("Culling threshold [pixels]")]
        public abstract int CullingThreshold { get; set; }

        [DefaultValue(false), Category("BELTATRO Visual"), Description("Occlusion culling")]
        public abstract bool OcclusionCulling { get; set; }

        [DefaultValue(true), Category("BELTATRO Visual"), Description("Segment Dislay Lists")]
        public abstract bool SDL { get; set; }

        [DefaultValue(false), Category("BELTATRO Visual"), Description("Backplane culling")]
        public abstract bool BackplaneCulling { get; set; }

        [DefaultValue(false), Category("BELTATRO Visual"), Description("Display statistics")]
        public abstract bool DisplayStatistics { get; set; }

        public abstract int TextGreekingThreshold { get; }

        public virtual void ActivateCFR()
        {
        }

        public virtual void DeactivateCFR()
        {
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControlSceneManager SceneManager
        {
            get { return this._scManager; }
            set { this._scManager = value; }
        }

        public bool DisplayWatermark { get; set; }

        /// <summary>
        /// Throws NotSupportedException unless a subclass overrides it, and so do DriverVersion and
        /// ZBufferDepth.
        /// </summary>
        public virtual bool AntialiasCapable
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public virtual string DriverVersion
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public virtual int ZBufferDepth
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectionSet SelectSet
        {
            get { return this._Selectset; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HighLightSet HighLightSet
        {
            get { return this._HighlightSet; }
        }

        #region implementation of the IOperator interface

        /// <summary>
        /// When the control is setting up the selection set, this method is responsible for selctiing the given model object
        /// using a high lighting mechanism.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool _SelectNode(QUADATO.Harness.Graphics.Renderables.Common.IRenderable node)
        {
            setHLColor(node, _ssColor);
            return true;
        }

        /// <summary>
        /// The hook used to deselect the given renderable node from the selection set
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool _DeSelectNode(QUADATO.Harness.Graphics.Renderables.Common.IRenderable node)
        {
            unsetColor(node);
            return true;
        }

        /// <summary>
        /// The hook used to highlight the given renderable node in the highlight set.
        /// </summary>
        /// <param name="node">The model to highlight</param>
        /// <returns></returns>
        public bool _HighlightNode(QUADATO.Harness.Graphics.Renderables.Common.IRenderable node)
        {
            setHLColor(node, _hlColor);
            return true;
        }

        /// <summary>
        /// After restoring colors, the node is repainted as selected if it is selected itself, is a
        /// coordinate system whose parent is selected, or has a selected ancestor. For a group G
        /// holding a selected child A, unhighlighting G restores both, and the ForEach below paints
        /// A in the selection color again.
        /// </summary>
        public bool _DeHighlightNode(QUADATO.Harness.Graphics.Renderables.Common.IRenderable node)
        {
            unsetColor(node);
            if(SelectSet.Selected(node) ||
                (node as R3DCoordinateSystemBase != null &&
                SelectSet.Selected(node.Parent)) || 
                isParentSS(node))
            {
                _SelectNode(node);
            }
            
            if((node as IRenderableGroup) != null ||
                (node as R3DFileRenderable) != null)
            {
                node.ForEach(delegate(IRenderable b)
                    {
                        if(this.SelectSet.Selected(b))
                        {
                            _SelectNode(b);
                        }
                    });                
            }
            return true;
        }

        /// <summary>
        /// Checks the node itself first, then its parents while each one is non-null, attached and
        /// not the scene root. With N under P under Scene, N and P are checked and Scene is not.
        /// </summary>
        private bool isParentSS(QUADATO.Harness.Graphics.Renderables.Common.IRenderable node)
        {
            QUADATO.Harness.Graphics.Renderables.Common.IRenderable tempR = node;
            do
            {
                if (_Selectset.Selected(tempR))
                    return true;
                tempR = tempR.Parent;
            } while (tempR != null && (tempR.Attached && tempR != Scene));
            return false;
        }

        /// <summary>
        /// Builds each color from c's channels plus the renderable's own alpha and texture, so
        /// transparent or textured nodes keep their look while highlighted.
        /// </summary>
        private void setHLColor(QUADATO.Harness.Graphics.Renderables.Common.IRenderable br, FlexColor c)
        {
            setRColor(br, new FlexColor(c, br.Color.A, br.Color.Texture, br.Color.Image), true);
            br.ForEach(delegate(QUADATO.Harness.Graphics.Renderables.Common.IRenderable b)
            {
                setRColor(b, new FlexColor(c, b.Color.A, b.Color.Texture, br.Color.Image), true);
            });
        }

        private void unsetColor(QUADATO.Harness.Graphics.Renderables.Common.IRenderable node)
        {
            setRColor(node, node.Color, false);
            node.ForEach(
                delegate(IRenderable b)
                {
                    setRColor(b, b.Color, false);
                });
        }

        /// <summary>
        /// Unattached renderables are skipped completely, including the OnChangedColor
        /// notification. Groups are not painted but are still notified. If OnChangingColor returns
        /// true, driver painting is skipped.
        /// </summary>
        private void setRColor(QUADATO.Harness.Graphics.Renderables.Common.IRenderable b, FlexColor c, bool set)
        {
            if (!b.Attached)
                return;
            GraphicsLibrary driver = GraphicsLibrary.Instance;
            if (!(b is QUADATO.Harness.Graphics.Renderables.Common.IRenderableGroup)  && !b.OnChangingColor(c, set))
            {
                driver.OpenSegment(b);
                // If CurrentContent is NONE, the color goes to ContentType instead, so a
                // renderable with no current content still gets painted.
                driver.SetColor(b.CurrentContent == GRAPH_TYPE.NONE ? b.ContentType : b.CurrentContent, c);

                // When both faces and edges are drawn, edges are reset to Gray80 after the color
                // call, so outlines stay gray under a selection or highlight color.
                if ((b.CurrentContent & (GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE)) == (GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE))
                    driver.SetColor(GRAPH_TYPE.EDGE, QUADATO.Harness.MathLib.Styling.FlexColor.Gray80);

                driver.CloseSegment();
            }
            b.OnChangedColor(c, set);
        }


        #region OperatorApi

        #region Selection Methods

        public abstract IEnumerable<QUADATO.Harness.Graphics.Renderables.Common.IRenderable> SelectByMouse(QUADATO.Harness.Graphics.Renderables.Common.IRenderable ir, QUADATO.Harness.MathLib.Point3 winPos);

        public abstract IEnumerable<QUADATO.Harness.Graphics.Renderables.Common.IRenderable> SelectByRay(QUADATO.Harness.Graphics.Renderables.Common.IRenderable ir, Ray ray);

        public abstract QUADATO.Harness.Graphics.Renderables.Common.RenderableList SelectByArea(QUADATO.Harness.Graphics.Renderables.Common.IRenderable ir, QUADATO.Harness.MathLib.Geometries.Rect winRect);

        /// <summary>
        /// Called by the constructor and by OnSettingsChanged before any node is repainted;
        /// _SelectNode reads _ssColor and _HighlightNode reads _hlColor.
        /// </summary>
        protected abstract void SetSelSetHighlightSetColors();

        #region selection by mouse
        /// <summary>
        /// Based on the pointer coordinates in the window space the control must be able to select the appropiate model 
        /// and center the camera on the outcome.
        /// NOTE: the returned vector is the selected model's bb center and not the intrsection point
        /// </summary>
        /// <param name="WindowPos">the window coordinates of the pointer location in pixels</param>
        public QUADATO.Harness.MathLib.Point3 SelectByMouse(QUADATO.Harness.MathLib.Point3 WindowPos, bool appendSelection, bool replace)
        {
            return SelectByMouse(WindowPos, appendSelection, replace, false);
        }

        /// <summary>
        /// Based on the pointer coordinates in the window space the control must be able to select the appropiate model 
        /// and center the camera on the outcome.
        /// NOTE: the returned vector is the selected model's bb center and not the intrsection point
        /// </summary>
        /// <param name="WindowPos">the window coordinates of the pointer location in pixels</param>
        public QUADATO.Harness.MathLib.Point3 SelectByMouse(QUADATO.Harness.MathLib.Point3 WindowPos, bool appendSelection, bool replace, bool selectRaw)
        {
            QUADATO.Harness.MathLib.Point3 returnPoint = QUADATO.Harness.MathLib.Point3.Invalid;
            QUADATO.Harness.Graphics.Renderables.Common.IRenderable result = null;

            QUADATO.Harness.Graphics.Renderables.Common.RenderableList rawResult, result2;
            this.innerSelectByMouse(WindowPos, out rawResult, out result2);

            SelectionSet ss = SelectSet;

            result = null;
            if (ss.RawSelection == null)
                ss.RawSelection = new Stack<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>();
            else
                ss.RawSelection.Clear();

            // Pushing from the last raw hit to the first leaves rawResult[0] on top of the stack.
            for (int i = rawResult.Count - 1; i >= 0; i--)
                ss.RawSelection.Push(rawResult[i]);

            for (int i = 0; i < result2.Count; i++)
            {
                IRenderable br = result2[i];
                if (!ss.CanSelect(br))
                    continue;
                result = br;
                break;
            }
            // With nothing selectable, the selection is cleared unless appendSelection is set, and
            // the control is re-rendered only if something was actually removed.
            if (result == null && !selectRaw)
            {
                if (ss.Count != 0 && !appendSelection)
                {
                    ss.Clear();
                    this.Render();
                }
                return returnPoint;
            }
            // In raw mode an empty result always clears the selection, even when appendSelection
            // is set.
            if (selectRaw)
            {
                for (int i = 0; i < rawResult.Count; i++)
                {
                    result = rawResult[i];
                    if (ss.CanSelect(result))
                        break;
                    result = null;
                }
                if (result == null)
                {
                    if (ss.Count != 0)
                    {
                        ss.Clear();
                        this.Render();
                    }
                    return returnPoint;
                }
            }

            if (SelectChanging != null && result != null)
            {
                var cA = new CancelableEventArgs<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>(result);
                SelectChanging(this, cA);
                if (cA.Cancel)
                {
                    if (ss.Selected(result))
                    {
                        ss.Remove(result);
                        this.Refresh();
                    }
                    return returnPoint;
                }
            }

            returnPoint = result.SubEntity.Center;

            // Examples with {A} selected. Clicking B without append gives {B}. Clicking A without
            // append or replace returns early without a refresh. With append and replace set,
            // clicking A removes it, so replace acts as a toggle.
            bool selected = ss.Selected(result);
            if (ss.Count == 0) //no model is selected
            {
                ss.Add(result);
            }
            else
            {
                if (!appendSelection) // not multiple selection        
                {
                    if (!selected || replace) // the model was found but not the same as the one in the selection set        
                    {
                        ss.Clear();
                        ss.Add(result);
                    }
                    else
                        return returnPoint;
                }
                else
                {
                    if (!replace)
                    {
                        if (!selected)
                            ss.Add(result);
                        else
                            return returnPoint;
                    }
                    else if (selected)
                        ss.Remove(result);
                    else
                        ss.Add(result);
                }
            }
            // Refresh forces an immediate repaint so the changed selection colors appear.
            this.Refresh();
            return returnPoint;
        }
       
        protected abstract void innerSelectByMouse(QUADATO.Harness.MathLib.Point3 winPos,
            out QUADATO.Harness.Graphics.Renderables.Common.RenderableList rawResult,
            out QUADATO.Harness.Graphics.Renderables.Common.RenderableList result);
        #endregion

        #region selection by area
        /// <summary>
        /// Select all models residing in the given window.        
        /// The provided ISelectSet object represents the selection set of the control. The control must be able to 
        /// change the selected items in it.
        /// </summary>
        /// <param name="winRect"></param>
        public void SelectByArea(QUADATO.Harness.MathLib.Geometries.Rect winRect)
        {
            QUADATO.Harness.Graphics.Renderables.Common.RenderableList collSelect = innerSelectByArea(winRect);
            SelectSet.RaiseSelChanged = false;

            SelectSet.RemoveItemsNotinList(collSelect);

            foreach (var r in collSelect)
            {
                // Null entries, already-selected entries and entries the set refuses are skipped,
                // so SelectChanging fires only for newly added candidates.
                if (r == null || SelectSet.Selected(r) || !SelectSet.CanSelect(r)) continue;
                if (SelectChanging != null)
                {
                    var cA = new CancelableEventArgs<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>(r);
                    SelectChanging(this, cA);
                    if (cA.Cancel)
                    {
                        if (SelectSet.Selected(r))
                            SelectSet.Remove(r);
                        continue; //next entry of collSelect
                    }
                }
                SelectSet.Add(r);
            }

            SelectSet.RaiseSelChanged = true;
            SelectSet.OnSelectionChanged(null);
            this.Refresh();
        }        
        protected abstract QUADATO.Harness.Graphics.Renderables.Common.RenderableList innerSelectByArea(Rect winRect);
        #endregion

        #region pointer selection

        public void HighLightByMouse(QUADATO.Harness.MathLib.Point3 WindowPos)
        {
            this.HighLightByMouse(WindowPos, false);
        }

        public void HighLightByMouse(QUADATO.Harness.MathLib.Point3 WindowPos, bool highlightRaw)
        {
            HighLightByMouse(WindowPos, highlightRaw, false);
        }

        /// <summary>
        /// Based on the pointer coordinates in the window space the control highlights the appropiate model.
        /// </summary>
        /// <param name="WindowPos">the window coordinates of the pointer location in pixels</param>
        public void HighLightByMouse(QUADATO.Harness.MathLib.Point3 WindowPos, bool highlightRaw, bool preventCtrlRefresh)
        {
            QUADATO.Harness.MathLib.Point3 returnPoint = QUADATO.Harness.MathLib.Point3.Invalid;
            QUADATO.Harness.Graphics.Renderables.Common.IRenderable result = null;

            QUADATO.Harness.Graphics.Renderables.Common.RenderableList rawResult, result2;
            this.innerSelectByMouse(WindowPos, out rawResult, out result2);

            // if post-selector-process is active, take the list of all renderables under mouse and take the guy with the highest SelectionPriority
            if (highlightRaw || _HighlightSet.IsRawPostSelector())
            {
                result2 = rawResult;
            }
            QUADATO.Harness.Graphics.Renderables.Common.IRenderable simpleResult = null;
            int maxPriority = Int32.MinValue;
            foreach (IRenderable br in result2)
            {
                simpleResult = br;
                if (HighLightSet.CanSelect(simpleResult))
                {
                    if (simpleResult.SelectionPriority > maxPriority)
                    {
                        result = simpleResult;
                        maxPriority = simpleResult.SelectionPriority;
                    }
                }
            }

            // The raw stack is rebuilt the same way as in SelectByMouse, with the first raw hit on
            // top.
            if (HighLightSet.RawSelection == null)
                HighLightSet.RawSelection = new Stack<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>();
            else
                HighLightSet.RawSelection.Clear();
            for (int i = rawResult.Count - 1; i >= 0; i--)
                HighLightSet.RawSelection.Push(rawResult[i]);

            if (HighlightChanging != null && result != null)
            {
                var cA = new CancelableEventArgs<QUADATO.Harness.Graphics.Renderables.Common.IRenderable>(result);
                HighlightChanging(this, cA);
                if (cA.Cancel)
                {
                    HighLightSet.Clear();
                    this.Refresh();
                    return;
                }
            }

            IRenderable oldHighLightRenderable = HighLightSet.SelectedItem;

            #region HighLightSet Update and Graphics Refresh

            bool cstate = (result != null && HighLightSet.CanSelect(result));

            // If the chosen renderable is already highlighted, nothing changes and no refresh
            // happens.
            if (cstate)
                if (HighLightSet.Selected(result))
                    return;

            // Taken term by term, this is true whenever the old or the new renderable is non-null,
            // so a refresh is skipped only when both are null. It is computed before an
            // unselectable result is replaced by null.
            bool updateGraphics = oldHighLightRenderable == null && result != null || oldHighLightRenderable != null && result == null || !HighLightSet.Selected(result) && result != null || oldHighLightRenderable != null && result != null;
            if (!cstate)
                result = null;
            // Receives null when no selectable candidate was found.
            HighLightSet.SetMouseHighlightNode(result);
            if (updateGraphics && !preventCtrlRefresh)
                this.Refresh();

            #endregion
        }
        #endregion

        public virtual void BeginShellSelection()
        {
        }

        public virtual void EndShellSelection()
        {
        }

        #region Manipulator Methods
        
        /// <summary>
        /// Calls the subclass hook twice: first off without a matrix change, then on with the given
        /// translation applied.
        /// </summary>
        public void ShowManipulator(IManipulator m, Vector3 transl)
        {
            this.ShowManipulator(m, transl, false, false);
            this.ShowManipulator(m, transl, true, true);
        }

        /// <summary>
        /// Calls the hook on without a matrix change, then off, both with a zero translation.
        /// </summary>
        public void HideManipulator(IManipulator m)
        {
            ShowManipulator(m, Vector3.Zero, true, false);
            ShowManipulator(m, Vector3.Zero, false, false);
        }

        protected abstract void ShowManipulator(IManipulator m, Vector3 transl, bool on, bool ChangeMatrix);
        #endregion

        public abstract void OnZoom();

        public abstract IRenderableGroup GetGroupRenderable();

        public event EventHandler<EventArgs<string>> DebugMessage;
        /// <summary>
        /// Raises DebugMessage only when someone is subscribed.
        /// </summary>
        protected void OnDebugMessage(string msg)
        {
            if (DebugMessage != null)
                this.DebugMessage(this, new EventArgs<string>(msg));
        }

        /// <summary>
        /// Throws NotImplementedException unless a subclass overrides it, as MemUsed does too.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long MemAlloc
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual long MemUsed
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public virtual void ShowRenderableTreeForm(bool sceneonly)
        {
        }

        #region settigs saving/loading

        public virtual void LoadSettings(Dictionary<string, object> data)
        {
        }

        /// <summary>
        /// The base has no settings to save and returns null, and LoadSettings above ignores its
        /// data.
        /// </summary>
        public virtual Dictionary<string, object> SaveSettings()
        {
            return null;
        }

        #endregion

        #endregion

        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Disposed and cleared by Dispose; SetUserControlFactory replaces it without disposing the
        /// previous factory.
        /// </summary>
        private UserControlFactory _userControlCreator;
        
        public void SetUserControlFactory(UserControlFactory ucc)
        {
            this._userControlCreator = ucc;
        }

        /// <summary>
        /// Returns null when no factory has been set; otherwise the factory builds the requested
        /// control with the given constructor arguments.
        /// </summary>
        public T UserControlFactory_Create<T>(UIObject requestedType, params object[] ctorParams) where T : class, IFlexDynamicControl
        {
            T crtObj = null;
            if (this._userControlCreator != null)
            {
                crtObj = this._userControlCreator.CreateUIControl<T>(requestedType, ctorParams);
            }
            return crtObj;
        }

        /// <summary>
        /// Adds the given flags to the root and every descendant, then updates the scene. Unlike
        /// OnSettingsChanged, it does not check Attached first.
        /// </summary>
        public void ForceUpdate(RenderableUpdateType updateType)
        {
            ((BaseRenderable_NI)Scene)._needUpdate |= updateType;
            Scene.ForEach(
                delegate(IRenderable br)
                {
                    ((BaseRenderable_NI)br)._needUpdate |= updateType;
                });
            Scene.Update(true, true, false);
        }

        /// <summary>
        /// The static UpdatePending subscription exists only while the control is visible, so a
        /// hidden control collects nothing. It is first added when the control becomes visible, not
        /// in the constructor.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {

                BaseRenderable_NI.UpdatePending -= new EventHandler(IRenderable_UpdatePending);
                _up_attached = false;
            }
            else if (!_up_attached)
            {
                BaseRenderable_NI.UpdatePending += new EventHandler(IRenderable_UpdatePending);
                _up_attached = true;
            }
        }

        /// <summary>
        /// Ignored before the first render, after disposal, with an empty selection, and for key
        /// points and grip points. Otherwise it walks up from the sender to the first selected
        /// ancestor below the scene root. With G selected and holding A and B, an update from A
        /// stores G, A and B; Render then skips G and repaints A and B.
        /// </summary>
        void IRenderable_UpdatePending(object sender, EventArgs e)
        {
            if (_firstRender || __disposed || this._Selectset.Count == 0
                || sender is IKeyPoint // may be addressed by sort of translator
                || sender.GetType() == typeof(IRenderable) //base types
                || sender is R2DGripPoint //and this too
                )
                return;
            IRenderable sub = sender as IRenderable;
            // Only the sender's own ID is checked here; renderables stored earlier through an
            // ancestor are simply overwritten under the same key later.
            if (_up_rend.ContainsKey(sub.ID))
                return;
            bool contains = _Selectset.Selected(sub);
            if(!contains)
                while (sub.Parent != Scene && sub.Parent != null)
                {
                    sub = sub.Parent;
                    contains = _Selectset.Selected(sub);
                    if (contains) break;
                }
            if (!contains)
                return;

            _up_rend[sub.ID] = sub;

            sub.ForEach(
                delegate(IRenderable B)
                {
                    _up_rend[B.ID] = B;
                }
            );
        }

        #region IGraphicsControl Members

        /// <summary>
        /// This and the other conversion methods below return Point3.Invalid unless a subclass
        /// overrides them.
        /// </summary>
        public virtual QUADATO.Harness.MathLib.Point3 WindowToPixel(QUADATO.Harness.MathLib.Point3 point)
        {
            return Point3.Invalid;
        }

        public virtual QUADATO.Harness.MathLib.Point3 WindowToViewpoint(QUADATO.Harness.MathLib.Point3 point)
        {
            return Point3.Invalid;
        }

        public virtual QUADATO.Harness.MathLib.Point3 WindowToWorld(QUADATO.Harness.MathLib.Point3 point)
        {
            return Point3.Invalid;
        }

        public virtual QUADATO.Harness.MathLib.Point3 WorldToPixel(QUADATO.Harness.MathLib.Point3 poiint)
        {
            return Point3.Invalid;
        }

        public virtual QUADATO.Harness.MathLib.Point3 WorldToViewpoint(QUADATO.Harness.MathLib.Point3 point)
        {
            return Point3.Invalid;
        }

        public virtual QUADATO.Harness.MathLib.Point3 WorldToWindow(QUADATO.Harness.MathLib.Point3 point)
        {
            return Point3.Invalid;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract float FPS { get; }

        #endregion
        #region IGraphicsControl Members
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRenderable TopMostObjects
        {
            // Read-only here; only a subclass can assign _TopMostObjects.
            get { return _TopMostObjects; }
        }

        public abstract Point3 PixelToWorld(Point3 point);

        public abstract Point3 PixelToWorld(Point3 point, Plane clipPlane);

        public abstract Point3 PixelToWorld(Point3 point, Ray clipRay);

        public abstract Point3 PixelToWindow(Point3 point);

        public abstract QUADATO.Harness.Core.Utils.FlexClipboard.Type SupportedClipBoardTypeIn { get; }

        public abstract QUADATO.Harness.Core.Utils.FlexClipboard.Type SupportedClipBoardTypeOut { get; }

        public bool FastTransparency
        {
            get;
            set;
        }

        #endregion

        #region IGraphicsControl Members


        /// <summary>
        /// These explicit interface members forward to the matching Control members, so callers
        /// using only the interface reach the Windows Forms implementation.
        /// </summary>
        Form QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl.FindForm()
        {
            return this.FindForm();
        }

        bool QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl.Focus()
        {
            return Focus();
        }

        #endregion

        #region IGraphicsControl Members


        int QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        int QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        Point QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl.PointToClient(Point p)
        {
            return PointToClient(p);
        }

        /// <summary>
        /// Subscriptions through the interface are attached directly to the control's own
        /// MouseHover event.
        /// </summary>
        event EventHandler QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl.MouseHover
        {
            add
            {
                this.MouseHover += value;
            }
            remove
            {
                this.MouseHover -= value;
            }
        }

        #endregion
    }
}
