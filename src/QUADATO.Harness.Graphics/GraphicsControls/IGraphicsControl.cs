/*
 * Describes a graphics view as a set of named IRenderable layers, plus the switches, camera calls
 * and queries that act on them. Callers change rendering options through properties, drive redraws
 * through Render, ForceUpdate and the camera methods, and pick objects through the selection and
 * highlight members, which have cancelable changing events. Input reaches subscribers through the
 * on_ events, and settings travel as a string-keyed dictionary. The last members copy Windows
 * Forms control signatures, so an implementing control can satisfy them with the members it
 * inherits.
 */
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Common.Events;
using System;
using System.Collections.Generic;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Selection;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.NonInclude;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Core.UIFactory;
using QUADATO.Harness.Graphics.Renderables.Workdesk;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.LoadContext;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    /// <summary>
    /// Inheriting IWin32Window lets an implementation be passed wherever Windows Forms expects an
    /// owner window, and IDisposable lets a holder release it with Dispose or a using block.
    /// </summary>
    public interface IGraphicsControl : IDisposable, IWin32Window, IClipBoardSupport
    {
        #region Area
        /// <summary>
        /// Each area is a get-only IRenderable, so callers cannot swap a layer through this
        /// contract and can only work with the instance it returns.
        /// </summary>
        IRenderable EnvironmentObjects { get; }
        IRenderable CameraNode { get; }
        IRenderable KeyPoints { get; }
        IRenderable MetaGeometries { get; }
        IRenderable Manipulators { get; }
        IRenderable Scene { get; }
        IRenderable TopMostObjects { get; }
        IRenderable Construction { get; }
        IRenderable ConstructionLines { get; }
        IRenderable ConstructionMarkers { get; }
        IRenderable ConstructionVolumes { get; }
        IRenderable ConstructionVolWYSIWYG { get; }
        IRenderable ConstructionControlPathWYSIWYG { get; }
        IRenderable WindowSpace { get; }
        IRenderable WindowSpaceUniform { get; }
        #endregion
        #region Interaction
        /// <summary>
        /// ActivateCFR and DeactivateCFR are declared as a pair next to the settable CFR property
        /// below.
        /// </summary>
        void ActivateCFR();
        void DeactivateCFR();
        #endregion
        #region Property
        CFR CFR { get; set; }
        bool AllowRedraw { get; set; }
        bool AnimateCamera { get; set; }
        bool AntialiasCapable { get; }
        bool BackplaneCulling { get; set; }
        bool OcclusionCulling { get; set; }
        bool SDL { get; set; }
        LOD LevelOfDetail { get; set; }
        Int32 CullingThreshold { get; set; }
        ProjectionMode Projection { get; set; }
        RenderMode RenderMode { get; set; }
        /// <summary>
        /// TextGreekingThreshold is get-only, while CullingThreshold above it is settable.
        /// </summary>
        Int32 TextGreekingThreshold { get; }
        bool DisplayWatermark { get; set; }
        bool DisplayStatistics { get; set; }
        /// <summary>
        /// FPS, MemAlloc, MemUsed, DriverVersion and ZBufferDepth are get-only diagnostics, and the
        /// two memory values are Int64.
        /// </summary>
        Single FPS { get; }
        Int64 MemAlloc { get; }
        Int64 MemUsed { get; }
        String DriverVersion { get; }
        Int32 ZBufferDepth { get; }
        #endregion

        #region view methods
        /// <summary>
        /// Declared as a begin/end pair that takes no arguments and returns nothing.
        /// </summary>
        void BeginShellSelection();
        void EndShellSelection();
        /// <summary>
        /// Fit has five overloads: no argument, a window Rect, one renderable, a SelectionSet or a
        /// list of renderables.
        /// </summary>
        void Fit();
        void Fit(Rect win);
        void Fit(IRenderable br);
        void Fit(SelectionSet ss);
        void Fit(List<IRenderable> brs);

        /// <summary>
        /// Returns a CameraBase computed from rnd and cam, whereas the Fit overloads return
        /// nothing.
        /// </summary>
        CameraBase GetFittedCamera(IRenderable rnd, CameraBase cam);

        void Render();
        /// <summary>
        /// This overload takes a fullRender flag, while the parameterless Render above takes none.
        /// </summary>
        void Render(bool fullRender);

        /// <summary>
        /// ForceFullUpdate is a settable flag, separate from the ForceUpdate call that takes a
        /// RenderableUpdateType.
        /// </summary>
        bool ForceFullUpdate { get; set; }
        void ForceUpdate(RenderableUpdateType updateType);

        /// <summary>
        /// Forces initializing the scene
        /// </summary>
        void ForceInit();
        /// <summary>
        /// Shows given manipulator and translates it center to given vector
        /// </summary>
        void ShowManipulator(IManipulator m, Vector3 transl);

        /// <summary>
        /// Hides the given manipulator
        /// </summary>
        void HideManipulator(IManipulator m);

        #region selection and highlighting
        /// <summary>
        /// The property is get-only, so the highlight set instance cannot be replaced through this
        /// contract.
        /// </summary>
        HighLightSet HighLightSet { get; }

        /// <summary>
        /// Handlers receive the IRenderable in CancelableEventArgs, which lets them cancel the
        /// change.
        /// </summary>
        event EventHandler<CancelableEventArgs<IRenderable>> HighlightChanging;


        /// <summary>
        /// Highlights an object that lies below the given mousepos
        /// </summary>
        /// <param name="WindowPos">position of been tested with the mouse</param>
        void HighLightByMouse(Point3 WindowPos);

        /// <summary>
        /// Highlights an object that lies below the given mousepos
        /// </summary>
        /// <param name="WindowPos">position of been tested with the mouse</param>
        /// <param name="highlightRaw">if true don't get up to a top-level element, just highlights the lowest)</param>
        void HighLightByMouse(Point3 WindowPos, bool highlightRaw);


        /// <summary>
        /// Highlights an object that lies below the given mousepos
        /// </summary>
        /// <param name="WindowPos">position of been tested with the mouse</param>
        /// <param name="highlightRaw">if true don't get up to a top-level element, just highlights the lowest)</param>
        /// <param name="preventCtrlRefresh">Prevent highlighting only the one above the ctrlKey is pushed</param>
        void HighLightByMouse(Point3 WindowPos, bool highlightRaw, bool preventCtrlRefresh);

        #endregion

        #endregion

        #region settings
        /// <summary>
        /// LoadSettings takes, and SaveSettings returns, a Dictionary with string keys and object
        /// values, so stored values need casting back when loaded.
        /// </summary>
        void LoadSettings(Dictionary<string, object> data);
        Dictionary<string, object> SaveSettings();
        void InvokeSettingsChanged();
        IRenderableGroup GetGroupRenderable();
        #endregion

        #region events
        /// <summary>
        /// The joystick and mouse events use delegates that return EventResult; when there are
        /// several subscribers, a plain invoke of a multicast delegate returns only the last
        /// handler's result.
        /// </summary>
        event BasicJoystickDelegate on_JoystickMove;
        /// <summary>
        /// The key events use the standard KeyEventHandler, which returns nothing.
        /// </summary>
        event KeyEventHandler on_KeyDown;
        event KeyEventHandler on_KeyUp;
        /// <summary>
        /// HandledEventArgs carries the Keys value together with a Handled flag.
        /// </summary>
        event EventHandler<HandledEventArgs<Keys>> on_ProcessCmdKey;
        event BasicMouseDelegate on_MouseDown;
        event BasicMouseDelegate on_MouseMove;
        event BasicMouseDelegate on_MouseUp;
        event BasicMouseDelegate on_MouseWheel;

        event EventHandler<CancelableEventArgs<IRenderable>> SelectChanging;

        event EventHandler<EventArgs<String>> DebugMessage;
        #endregion

        #region Camera

        /// <summary>
        /// Shows the RenderableTreeForm for debugging purposes
        /// </summary>
        void ShowRenderableTreeForm(bool sceneonly);

        /// <summary>
        /// Gets or sets the current camera system in use.
        /// </summary>
        Camera Camera
        {
            get;
            set;
        }

        /// <summary>
        /// SetUpCamera, ToggleCamera and SynchronizeCamera take no arguments, and the Camera
        /// property above can also be set directly.
        /// </summary>
        void SetUpCamera();

        /// <summary>
        /// Toggle control to perspective/orthogonal camera mode.
        /// </summary>
        void ToggleCamera();

        void SynchronizeCamera();

        /// <summary>
        /// Uses plain EventHandler, so no camera is passed with the event.
        /// </summary>
        event EventHandler CameraUpdated;
        /// <summary>
        /// This overload has the same two flags as the next one, but no blockRender.
        /// </summary>
        void UpdateCamera(bool smooth, bool camonly);
        void UpdateCamera(bool smooth, bool camonly, bool blockRender);

        void OnCameraChanged();
        /// <summary>
        /// Takes an integer System.Drawing.Point, unlike the Point3 positions used by the selection
        /// and conversion methods.
        /// </summary>
        void ZoomToPoint(Int32 delta, System.Drawing.Point point);

        void OnZoom();
        #endregion

        #region Save

        /// <summary>
        /// Saves the current scene for export 
        /// </summary>
        /// <seealso cref="SaveSceneParams"/>
        void SaveScene(SaveSceneParams saveParams);
        #endregion

        #region Preview
        System.Drawing.Image GetPreviewImage(Size size, CameraBase cam, IRenderable rnd);
        #endregion
        #region Property
        /// <summary>
        /// Holds a manager to use in building a scene graph.
        /// </summary>
        /// <seealso cref="QUADATO.Harness.Graphics.GraphicsControls.ControlSceneManager"/>
        ControlSceneManager SceneManager
        {
            get;
            set;
        }
        #endregion

        #region Selecting

        SelectionSet SelectSet
        {
            get;
        }

        /// <summary>
        /// The Rect-only overload returns nothing, while the overload with a root IRenderable
        /// returns its hits as a RenderableList.
        /// </summary>
        void SelectByArea(Rect winRect);
        RenderableList SelectByArea(IRenderable ir, Rect winRect);

        /// <summary>
        /// These two overloads return a Point3; the overload that takes a root IRenderable returns
        /// the hit renderables instead.
        /// </summary>
        Point3 SelectByMouse(Point3 WindowPos, Boolean appendSelection, Boolean replace);
        Point3 SelectByMouse(Point3 WindowPos, Boolean appendSelection, Boolean replace, Boolean selectRaw);
        IEnumerable<IRenderable> SelectByMouse(IRenderable ir, Point3 winPos);

        /// <summary>
        /// Takes a Ray instead of a window position and returns an IEnumerable of renderables under
        /// ir.
        /// </summary>
        IEnumerable<IRenderable> SelectByRay(IRenderable ir, Ray ray);

        #endregion
        #region UserControlFactory
        void SetUserControlFactory(UserControlFactory ucc);

        /// <summary>
        /// T must be a reference type that implements IFlexDynamicControl, and ctorParams is a
        /// params array, so constructor arguments can be listed inline after requestedType.
        /// </summary>
        T UserControlFactory_Create<T>(UIObject requestedType, params Object[] ctorParams) where T : class, IFlexDynamicControl;
        #endregion

        #region other methods

        /// <summary>
        /// Takes two colors, main and minor.
        /// </summary>
        void SetBackGroundColor(FlexColor main, FlexColor minor);

        void AdjustNavigationElements(Boolean axisTriadVisible, Boolean navigationCubeVisible);
        #endregion
        #region interpolation

        /// <summary>
        /// The conversions name four spaces: pixel, window, viewpoint and world. PixelToWorld also
        /// has overloads that take a clip Plane or a clip Ray.
        /// </summary>
        Point3 PixelToWorld(Point3 point);
        Point3 PixelToWorld(Point3 point, Plane clipPlane);
        Point3 PixelToWorld(Point3 point, Ray clipRay);


        Point3 PixelToWindow(Point3 point);
        Point3 WindowToPixel(Point3 point);
        Point3 WindowToViewpoint(Point3 point);
        Point3 WindowToWorld(Point3 point);

        Point3 WorldToPixel(Point3 point);
        Point3 WorldToViewpoint(Point3 point);
        Point3 WorldToWindow(Point3 point);

        double GetWindowAspectRatio();
        #endregion

        #region nodes

        /// <summary>
        /// Each of these four node methods takes one IRenderable and returns a Boolean.
        /// </summary>
        Boolean _SelectNode(IRenderable node);
        Boolean _DeSelectNode(IRenderable node);

        Boolean _HighlightNode(IRenderable node);
        Boolean _DeHighlightNode(IRenderable node);

        #endregion


        /// <summary>
        /// FindForm, Cursor, Focus, Refresh, Height, Width, PointToClient and MouseHover match the
        /// signatures of Windows Forms Control members, so a class derived from Control can
        /// implement them with its inherited public members.
        /// </summary>
        Form FindForm();
        Cursor Cursor { get; set; }
        Boolean Focus();
        void Refresh();

        Int32 Height { get; set; }
        Int32 Width { get; set; }

        System.Drawing.Point PointToClient(System.Drawing.Point p);

        event EventHandler MouseHover;
        event EventHandler MouseLeft;
        LoadingContext LoadingContext { get; }

        bool FastTransparency { get; set; }
    }
}
