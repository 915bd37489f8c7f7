/*
 * Loads the scene structure of one stored part, gathers its loaded nodes under a fresh root, runs
 * a caller's function on that root and then tears the scene down. It returns the function's
 * result, or defaultValue when the GUIDVer is empty or nothing loads. Nodes matched by shouldAvoid
 * are removed from the loader and disposed before the function runs. The worker's own
 * LoadingContext is created on the first load and kept until Dispose, while each call creates and
 * disposes a separate root context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics
{

	public class Scene3DWorker : IDisposable
	{
		private LoadingContext _loadingContext;
		private bool _disposed = false;

		public Scene3DWorker()
		{
		}

		public T PerformAction<T>(IStorageRead storage, int fid, GUIDVer guidver, Func<SceneNode, T> action, Predicate<SceneNode> shouldAvoid, T defaultValue)
		{
			if (guidver != GUIDVer.Empty)
			{
				var sceneLoader = new SceneLoaderStd(storage, "MainStruct", false)
				{
					Part = guidver,
					FID = fid,
                    ForceRenumber = false,
				};
                _loadingContext = _loadingContext ?? new LoadingContext("previewImage");
				sceneLoader.LoadData(SerializerLifetime.NextUpdate, true, _loadingContext);
				if (sceneLoader.Nodes.Any())
				{
					// Gives each loaded node a reference back to the loader that produced it.
					sceneLoader.Nodes.ForEach(snode => snode.Loader = sceneLoader);
					SceneNode root = null;
					LoadingContext rootContext = new LoadingContext("loadQuadatoGeometry");
					root = SceneNode.CreateNewNode(rootContext);
	
					// Iterates over a copy, because RemoveNode changes sceneLoader.Nodes inside
					// the loop.
					var nodes = sceneLoader.Nodes.ToList();
						
					foreach (var node in nodes)
					{
						if (shouldAvoid(node) == true)
						{
							sceneLoader.RemoveNode(node);
                            node.Dispose();
                        }
                        else
                        {
                            root.Add(node);
                        }
                    }	
					sceneLoader.Nodes.ForEach(root.Add);
					var result = action(root);
	
					// Teardown happens only after the action has produced its result.
					DisposeNodes(root);
					// because of some leaking resources
                    rootContext.Dispose();
                    sceneLoader.Dispose();
					return result; 

				}
			}

			return defaultValue;
		}

        /// <summary>
        /// Collects the tree level by level, breadth-first, then disposes in reverse order.
        /// Children go before their parents and the root goes last: root→A→B is gathered as [root,
        /// A, B] and disposed as B, A, root.
        /// </summary>
        private void DisposeNodes(SceneNode root)
	    {
	        var nodesToDispose = new List<SceneNode>();
            var queue = new List<SceneNode> {root};
            var oldNodes = new List<SceneNode>();
	        while (queue.Count > 0)
	        {
	            oldNodes.Clear();
	            oldNodes.AddRange(queue);

	            queue.Clear();

	            foreach (var node in oldNodes)
	            {
	                nodesToDispose.Add(node);
	                queue.AddRange(node.Children);
	            }
	        }

	        for (int i = nodesToDispose.Count - 1; i >= 0; i--)
	        {
	            nodesToDispose[i].Dispose();
	        }
	    }

		~Scene3DWorker()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			// Makes repeated calls a no-op.
			if (_disposed)
				return;
			if (disposing)
			{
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
