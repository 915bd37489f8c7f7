using System;
using System.Collections.Generic;
using System.Drawing;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public class EmptyGraphicsControl : GraphicsControl_New
    {
		public EmptyGraphicsControl()
      : base()
		{
			// The base's _sceneNode is the only state this control sets up. It holds the node
			// named "Scene" created under RootSceneNode.
			_sceneNode = RootSceneNode.CreateNewNode("Scene", true);
		}
		#region not implemented members

		/// <summary>
		/// There is no camera node, so callers must handle null here.
		/// </summary>
		public override IRenderable CameraNode => null;

		protected override void DoFit(SceneNode node)
		{
		}

    /// <summary>
    /// Returns the camera it was given, unchanged, so fitting never moves the view.
    /// </summary>
    public override CameraBase GetFittedCamera(IRenderable rnd, CameraBase cam)
    {
      return cam;
    }

    protected override void DoFit(IRenderable br)
		{
		}

		protected override void DoFit(Box bb)
		{

		}
		protected override void DoFit(Rect win)
		{

		}
		protected override void DoZoomToPoint(int delta, Point point)
		{
		}
		/// <summary>
		/// Does nothing, so camera updates requested through the public API have no effect.
		/// </summary>
		public override void UpdateCamera(bool smooth, bool camonly, bool blockRender)
		{
		}
		/// <summary>
		/// Lets a derived class still run the base camera update on purpose, bypassing the empty
		/// override above.
		/// </summary>
		protected void BaseUpdateCamera(bool smooth, bool camonly, bool blockRender)
		{
			base.UpdateCamera(smooth, camonly, blockRender);
		}
		public override void SetUpCamera()
		{
		}
		protected void BaseSetUpCamera()
		{
			base.SetUpCamera();
		}
		/// <summary>
		/// Always reports orthographic. The setter drops the value, so reading it after assigning
		/// perspective still gives orthographic.
		/// </summary>
		public override ProjectionMode Projection
		{
			get { return ProjectionMode.orthographic; }
			set { }
		}
		/// <summary>
		/// These setters ignore their value and the getters return fixed defaults, so settings
		/// applied to this control do not stick.
		/// </summary>
		public override CFR CFR { get => null; set { } }
    public override LOD LevelOfDetail { get => default(LOD); set { } }
    public override int CullingThreshold { get => 0; set { } }
    public override bool BackplaneCulling { get => false; set { } }
    public override bool OcclusionCulling { get => false; set { } }
    public override bool SDL { get => true; set { } }
    public override bool DisplayStatistics { get => false; set { } }
    /// <summary>
    /// A get-only auto-property with no initializer, so it always reads 0.
    /// </summary>
    public override int TextGreekingThreshold { get; }
    /// <summary>
    /// An iterator that only does yield break, so callers get an empty sequence rather than null.
    /// </summary>
    public override IEnumerable<IRenderable> SelectByMouse(IRenderable ir, MathLib.Point3 winPos)
		{
			yield break;
		}
		public override IEnumerable<IRenderable> SelectByRay(IRenderable ir, MathLib.Ray ray)
		{
			yield break;
		}
		public override void SaveScene(SaveSceneParams saveParams)
		{
		}
		/// <summary>
		/// No preview image exists, so callers must check for null.
		/// </summary>
		public override System.Drawing.Image GetPreviewImage(System.Drawing.Size size, CameraBase cam, IRenderable rnd)
		{
			return null;
		}
		public override RenderableList SelectByArea(IRenderable ir, Rect winRect)
		{
			return new RenderableList();
		}
		/// <summary>
		/// Both out lists are new empty instances, never null, so callers can enumerate them
		/// directly.
		/// </summary>
		protected override void innerSelectByMouse(Point3 winPos, out RenderableList rawResult, out RenderableList result)
		{
      result = new RenderableList();
      rawResult = new RenderableList();
		}
    protected override RenderableList innerSelectByArea(Rect winRect)
    {
      return new RenderableList();
    }
    protected override void ShowManipulator(IManipulator m, Vector3? transl, bool on) {}
    public override IRenderableGroup GetGroupRenderable()
		{
			return null;
		}
		protected override void _SetRenderMode()
		{
		}
		public override float FPS
		{
			get { return 0f; }
		}
		public override QUADATO.Harness.Core.Utils.FlexClipboard.Type SupportedClipBoardTypeIn
		{
			get { return QUADATO.Harness.Core.Utils.FlexClipboard.Type.NULL; }
		}
		public override QUADATO.Harness.Core.Utils.FlexClipboard.Type SupportedClipBoardTypeOut
		{
			get { return QUADATO.Harness.Core.Utils.FlexClipboard.Type.NULL; }
		}
		public override void OnCameraChanged() {}
    protected override void DoRender(bool fullRender)
    {
    }
    protected override void SetSelSetHighlightSetColors()
    {
    }

    /// <summary>
    /// Point3.Invalid means no conversion is possible; callers should test for it before using the
    /// result.
    /// </summary>
    public override Point3 PixelToWorld(Point3 point) => Point3.Invalid;

    public override Point3 PixelToWorld(Point3 point, Plane clipPlane) => Point3.Invalid;

    public override Point3 PixelToWorld(Point3 point, Ray clipRay) => Point3.Invalid;

    public override Point3 PixelToWindow(Point3 point) => Point3.Invalid;

    #endregion not implemented members

    /// <summary>
    /// Fixed at 1.0 (square) whatever the control's real size.
    /// </summary>
    public override double GetWindowAspectRatio()
    {
      return 1.0;
    }
  }
}
