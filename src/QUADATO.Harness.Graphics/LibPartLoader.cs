using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Serializers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics
{
	/// <summary> Utility functions for loading the graphics and other 3D data of lib parts.</summary>
	public static class LibPartLoader
	{
		public static int LoadEntityGraphicsImage(ControlSceneManager realCSM, LoadingContext context, int APIpartStorageID, IStorageRead storage, IRenderable parent,
			bool renumberRends, out Dictionary<string, string> renumberDict, GUIDVer partGV)
		{
			return LoadEntityGraphics3D(realCSM, context, APIpartStorageID, storage, parent, renumberRends, out renumberDict, partGV);
		}

		/// <summary> Loads the 3D representation of the part from its part storage, using the LoadContext for bookeeping.</summary>
		/// <param name="realCSM">The scene to add the child renderables to.</param>
		/// <param name="context">The load context to use.</param>
		/// <param name="APIpartStorageID">Storage ID of the opened part.</param>
		/// <param name="storage">The storage to use to access chunks for reading.</param>
		/// <param name="parent">The parent renderable to which the 3D representation should be added.</param>
		/// <param name="renumberRends">Whether to automatically renumber the renderables.</param>
		/// <param name="renumberDict">Returns the renumber dictionary of the load.</param>
		/// <param name="partGV">Guid-version of the part.</param>
		/// <returns>Number of loaded nodes.</returns>
		public static int LoadEntityGraphics3D(ControlSceneManager realCSM, LoadingContext context, int APIpartStorageID, IStorageRead storage, IRenderable parent,
			bool renumberRends, out Dictionary<string, string> renumberDict, GUIDVer? partGV = null, bool releaseFileOnDispose = true, 
			SerializerLifetime serializerLifetime = SerializerLifetime.NextUpdate, bool registr = true)
		{
			// A null storage also gives null here, so it takes the old SceneLoader path. Only
			// parts carrying a "NEW_SER_FLAG" buffer use SceneLoaderStd.
			if (storage?.StorageGetDataBuffer(APIpartStorageID, "NEW_SER_FLAG") == null)
			{
				//OLD way, must use Sceneloader
				var tmpCSMAdd = new ControlSceneManager(parent);
				// Makes the context reachable through the static hook while the old loader runs;
				// it is cleared again before returning.
				LoadingContext.GetLoadingContextFunc = () => context;
				int cnt = tmpCSMAdd.LoadEntityGraphics(APIpartStorageID, storage, parent, "MainStruct", false, renumberRends, out renumberDict, partGV.ToString());
				//Get op of temorary CSM
				if (realCSM != null)
				{
					// Dirty management moves from the temporary manager to realCSM; without
					// realCSM it is only removed.
					tmpCSMAdd.RemoveDirtyManagement(parent);
					realCSM.AddDirtyManagement(parent);
				}
				else
				{
					tmpCSMAdd.RemoveDirtyManagement(parent);
				}
				if (parent is BaseRenderable_New par)
				{
					// Stamps the context on the parent's node and all nodes below it.
					par.Node.AllSubNodesWithThis().ForEach(n => n.LoadingContext = context);
				}
				LoadingContext.GetLoadingContextFunc = null;
				return cnt;
			}
			else
			{
				// The out parameter must be assigned on every path; it is replaced with the
				// loader's dictionary after AddToScene.
				renumberDict = null;
				var m_Loader_Serializer = new SceneLoaderStd(storage, "MainStruct", true, null)
				{
					FID = APIpartStorageID,
					Part = partGV,
					ForceRenumber = renumberRends,
				};
				m_Loader_Serializer.LoadData(serializerLifetime, registr, context);
				m_Loader_Serializer.AddToScene(parent, out var shouldScale);
				renumberDict = m_Loader_Serializer.RndRenumberDict;
				// A loader without nodes counts as zero loaded nodes.
				if (m_Loader_Serializer.Nodes == null) return 0;
				return m_Loader_Serializer.Nodes.Count();
			}
		}

		/// <summary>Loads the 2D representation of the part from its part storage.</summary>
		/// <param name="realCSM">The scene to add the child renderables to.</param>
		/// <param name="APIpartStorageID">Storage ID of the opened part.</param>
		/// <param name="storage">The storage to use to access chunks for reading.</param>
		/// <param name="parent">The parent renderable to which the 2D representation should be added.</param>
		/// <param name="renumberRends">Whether to automatically renumber the renderables.</param>
		/// <param name="renumberDict">Returns the renumber dictionary of the load.</param>
		/// <param name="partGV">Guid-version of the part.</param>
		/// <param name="wndID">wnd-id for which the 2D representation should be loaded.</param>
		/// <returns>Number of nodes in the structure for the particular wnd-id.</returns>
		public static int LoadEntityGraphics2D(ControlSceneManager realCSM, int APIpartStorageID, IStorageRead storage, IRenderable parent,
			bool renumberRends, out Dictionary<string, string> renumberDict, string partGV, string wndID)
		{
			var tmpCSMAdd = new ControlSceneManager(parent);
			var wid = wndID;
			// "2D" selects the "MainStruct" structure; any other wnd-id names its structure
			// directly.
			if (wid == "2D")
				wid = "MainStruct";
			int cnt = tmpCSMAdd.LoadEntityGraphics(APIpartStorageID, storage, parent, wid, false, renumberRends, out renumberDict, partGV);
			//Get op of temorary CSM
			if (realCSM != null)
			{
				tmpCSMAdd.RemoveDirtyManagement(parent);
				realCSM.AddDirtyManagement(parent);
				return cnt;
			}
			else
			{
				tmpCSMAdd.RemoveDirtyManagement(parent);
				return cnt;
			}
		}



		/// <summary>
		/// Opens the entity for writing, and loads and saves it again only when the provider
		/// requires that or imported 3D geometry is still unsaved.
		/// </summary>
		public static void ForceLibEntityLoadSave(LibEntity entity, ILibraryProvider provider)
		{
			if (provider == null)
			{
				RedPillMod.Fail("developer.one", "Library provider is null. It not possible to save enetity!");
				return;
			}
			if (!provider.SupportedFeatures.HasFlag(SupportedFeatures.CanAutoSaveAfterLoad))
			{
				RedPillMod.FailByPET("Library provider doesn't require Save of entity before usage. But it was called !");
				return;
			}
			if (provider.IsLibraryReadOnly) return;
			var store = provider.GetStorageReadWrite();
			// -1 when there is no read-write storage.
			int fID = store?.StorageOpenWrite(entity.GuidVer) ?? -1;
			bool saveGeometry = false;
			if (provider.SupportedFeatures.HasFlag(SupportedFeatures.MayContainGeometry))
			{
				// Geometry counts as unsaved only when the storage can report import state and the
				// file opened.
				if (store is IStorageWithGeometryImport sImp && fID >= 0)
				{
					saveGeometry = !sImp.StorageIs3DGeometryImported(fID);
				}
			}
			if (provider.IsSaveNeedAfterLoad(entity) || saveGeometry)
			{
				// A missing file is reported through the assert.
				RedPillMod.Assert((fID >= 0), "developer.two", ("ForceLibEntityLoadSave: File not found '{0}'").FormatMe(((entity.GuidVer).ToStringEx("NULL"))), true);
				entity.Load(fID, store, null);
				// The scene is rewritten after Load and before entity.Save, and only when the file
				// has a "MainStructnodes.dat" chunk.
				if (store?.StorageGetAllChunks(fID)?.EmptyIfNull().Contains("MainStructnodes.dat") == true)
				{
					if (entity is ILibEntityWithQuadatoImport lei)
					{
						Importers.QuadatoImportedGraphicsSaver.Save3DScene(lei, provider, fID);
					}
				}
				entity.Save(fID, store);
				store?.StorageClose(fID, true);
			}
			else
			{
				// Nothing was written, so the file is closed without the flag passed after a save.
				store?.StorageClose(fID);
			}
		}

		/// <summary>Gets the path information of the leading paths of the provided renderable root.</summary>
		public static IEnumerable<PathInfo> GetLeadingPathInfos(IRenderable root)
		{
			return root.ChildrenFlat().OfType<R3DLeadingPath>().Select(rLP => new PathInfo(rLP.ID, rLP.StartPointID, rLP.EndPointID));
		}

	}
}
