/*
 * Produces a 192×192 preview image of a stored part. CreateImage maps the fid to a GUIDVer and
 * hands it to a Scene3DWorker with two callbacks. ShouldAvoidNode drops pins whose IDs are in
 * RenderablesToHide, and CreatePreviewImage renders the assembled root. The graphics control and
 * the loading context are created on first use, reused by later calls and released by Dispose.
 * Null is returned when the storage has no fid map, the fid maps to an empty GUIDVer, no node
 * loads, or no control can be resolved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics
{

	public class PreviewImageCreator : Singleton<PreviewImageCreator>, IPreviewImageCreator, IDisposable
	{
		private IGraphicsControlForImport3DPreview _grControl;
		private LoadingContext _loadingContext;
		private HashSet<string> _renderablesNotToUse;

		private bool _disposed = false;

		public PreviewImageCreator()
		{
			_renderablesNotToUse = new HashSet<string>();
		}

		public Image CreateImage(IStorageRead storage, int fid)
		{
			if (storage is IStorageWithFidMap fidMap)
			{
				var gvr = fidMap.GetGuidVerFromFid(fid);
				if (gvr != GUIDVer.Empty)
				{
					// One loading context is kept across all calls to this instance.
					_loadingContext = _loadingContext ?? new LoadingContext("previewImage");
					using (var sceneWorker = new Scene3DWorker())
						return sceneWorker.PerformAction(storage, fid, gvr, CreatePreviewImage, ShouldAvoidNode, null);
				}
			}

			return null;
		}

		private bool ShouldAvoidNode(SceneNode sceneNode)
		{
			if (sceneNode.Renderable is R3DPin pin)
				return _renderablesNotToUse.Contains(pin.ID);
			return false;
		}

		private Image CreatePreviewImage(SceneNode node)
		{
			if (_grControl == null)
			{
				// Switches to the default graphics plugin before resolving, when no preview
				// control is registered.
				if (!SimpleIoCContainer.HasInstance(typeof(IGraphicsControlForImport3DPreview)))
				{ 
					GraphicCtrlLoader.ChangePlugin(DefaultGraphics.Plugin);
				}

				node.LoadingContext = _loadingContext;
				_grControl = SimpleIoCContainer.GetInstance<IGraphicsControlForImport3DPreview>();
				// Nothing is cached on failure, so the next call tries to resolve the control
				// again.
				if (_grControl == null)
					return null;
				_grControl.SetLoadingContext(_loadingContext);
				_grControl.Init();
			}

			return _grControl.GetPreviewImage(node, 192, 192);
		}

		public IEnumerable<string> RenderablesToHide
		{
			get
			{
				// The setter copies the input into a new set. Later changes to the source have no
				// effect, and duplicate IDs collapse.
				return _renderablesNotToUse.AsReadOnly();
			}
			set
			{
				_renderablesNotToUse = new HashSet<string>(value);
			}
		}

		~PreviewImageCreator()
		{
			Dispose(false);
		}

		/// <summary>
		/// Only Dispose() passes true. The finalizer passes false and leaves the managed control
		/// and context alone.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			if (disposing)
			{
				//dispose managed objects
				_grControl?.Dispose();
				_loadingContext?.Dispose();
			}
			_disposed = true;

			GC.SuppressFinalize(this);
		}
		public void Dispose()
		{
			Dispose(true);
		}
	}

}
