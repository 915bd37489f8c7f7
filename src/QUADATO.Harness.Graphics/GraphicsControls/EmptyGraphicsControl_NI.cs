/*
 * A graphics control that renders nothing. Every override either does nothing or returns a fixed
 * neutral value: null, an empty list, Point3.Invalid, zero, false or 1.0. Property setters throw
 * the assigned value away, so reading a property back never reflects a write. Callers of this
 * control must handle null cameras, groups, images and CFR, and must check for Point3.Invalid
 * instead of expecting real coordinates. Two protected helpers let subclasses still reach the base
 * camera update and the base camera setup, which the empty SetUpCamera override would otherwise
 * hide.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class EmptyGraphicsControl_NI : Graphics.NonInclude.GraphicsControl_NI
    {
        /// <summary>
        /// There is no camera node, so any code that walks or transforms the camera must handle
        /// null.
        /// </summary>
        public override IRenderable CameraNode { get { return null; } }

        protected override void DoFit(IRenderable br) { }

        protected override void DoFit(Box bb) { }

        protected override void DoFit(Rect win) { }
        protected override void DoZoomToPoint(int delta, System.Drawing.Point point) { }

        /// <summary>
        /// Passes both flags through unchanged to UpdateCamera, so a subclass can call the camera
        /// update under a name of its own.
        /// </summary>
        protected void BaseUpdateCamera(bool smooth, bool camonly) => UpdateCamera(smooth, camonly);

        /// <summary>
        /// Camera setup is deliberately empty here; a subclass that needs the real setup calls
        /// BaseSetUpCamera below.
        /// </summary>
        public override void SetUpCamera() { }
        /// <summary>
        /// Calls base.SetUpCamera directly, skipping the empty override above.
        /// </summary>
        protected void BaseSetUpCamera() => base.SetUpCamera();

        /// <summary>
        /// Always reads PARALLEL; assigning any other mode has no effect.
        /// </summary>
        public override ProjectionMode Projection { get => ProjectionMode.PARALLEL; set { } }

        public override CFR CFR { get => null; set { } }
        public override LOD LevelOfDetail { get => default(LOD); set { } }
        public override Int32 CullingThreshold { get => 0; set { } }
        public override Boolean BackplaneCulling { get => false; set { } }
        public override Boolean OcclusionCulling { get => false; set { } }
        /// <summary>
        /// SDL reads true while every other culling or display flag reads false, and all of these
        /// setters ignore the value assigned.
        /// </summary>
        public override Boolean SDL { get => true; set { } }
        public override Boolean DisplayStatistics { get => false; set { } }
        public override Int32 TextGreekingThreshold => 0;

        #region Selection
        /// <summary>
        /// Each selection call returns a new empty list, so a caller that changes the result does
        /// not affect any later result.
        /// </summary>
        public override IEnumerable<IRenderable> SelectByMouse(IRenderable ir, Point3 winPos) => new RenderableList();

        public override IEnumerable<IRenderable> SelectByRay(IRenderable ir, Ray ray) => new RenderableList();

        public override RenderableList SelectByArea(IRenderable ir, Rect winRect) => new RenderableList();

        /// <summary>
        /// This is a public method of this class, not an override, and it also returns a new empty
        /// list.
        /// </summary>
        public RenderableList SelectByShell(IRenderable ir, Point3[] points, int[] faces) => new RenderableList();

        /// <summary>
        /// Both out parameters must be assigned before returning, so each gets its own empty list.
        /// </summary>
        protected override void innerSelectByMouse(Point3 winPos, out RenderableList rawResult, out RenderableList result)
        {
            result = new RenderableList();
            rawResult = new RenderableList();
        }

        protected override RenderableList innerSelectByArea(Rect winRect) => new RenderableList();
        #endregion

        #region Manipulator
        protected override void ShowManipulator(IManipulator m, Vector3 transl, bool on, bool ChangeMatrix)
        {

        }
        #endregion ManipulatorRegion

        #region Render Evoke Triggered by Timer GlControl.Render
        public override void OnZoom() { }

        public override void SaveScene(SaveSceneParams saveParams) { }

        public override IRenderableGroup GetGroupRenderable() => null;

        protected override void _SetRenderMode() { }

        /// <summary>
        /// Return the current framerate in frames/sec.
        /// </summary>
        public override Single FPS => 0.0f;
        #endregion

        /// <summary>
        /// Parts are the only clipboard type this control accepts and offers, in both directions.
        /// </summary>
        public override FlexClipboard.Type SupportedClipBoardTypeIn => FlexClipboard.Type.PARTS;
        public override FlexClipboard.Type SupportedClipBoardTypeOut => FlexClipboard.Type.PARTS;

        public override void ForceInit() { }
        /// <summary>
        /// Returns the camera it was given, unchanged and unfitted.
        /// </summary>
        public override CameraBase GetFittedCamera(IRenderable rnd, CameraBase cam) => cam;
        public override System.Drawing.Image GetPreviewImage(Size size, CameraBase cam, IRenderable rnd) => null;
        /// <summary>
        /// Every pixel conversion overload returns Point3.Invalid, whatever point, plane or ray it
        /// is given.
        /// </summary>
        public override Point3 PixelToWorld(Point3 point) => Point3.Invalid;
        public override Point3 PixelToWorld(Point3 point, Plane clipPlane) => Point3.Invalid;
        public override Point3 PixelToWorld(Point3 point, Ray clipRay) => Point3.Invalid;
        public override Point3 PixelToWindow(Point3 point) => Point3.Invalid;

        #region AditionalMethods
        /// <summary>
        /// A fixed aspect ratio of 1.0 is reported, as if the window were square.
        /// </summary>
        public override double GetWindowAspectRatio() { return 1.0; }

        public override void OnCameraChanged() { }

        protected override void DoRender(bool fullRender) { }

        protected override void SetSelSetHighlightSetColors() { }
        #endregion
    }
}
