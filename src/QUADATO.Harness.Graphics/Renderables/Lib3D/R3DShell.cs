/*
 * A 3D shell renderable whose mesh comes either from arrays merged in before attachment or, when
 * loaded, from cached imported geometry plus optional BREP geometries. CreateGeometries registers
 * an ImportedShellGeometry under the shell's id in the loading context's cache, along with any
 * BREP geometries backed by STEP or export-list data. AfterDeserialize installs an
 * R3DShellSceneLoader that fills these geometries' readers from stored binary data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Interfaces;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable]
	[SerializedClass("r3_shell")]
	public class R3DShell : R3DBaseShell
	{
		ImportedGeometryReference _geom;
		BREPGeometryReference[] _stepGeom;
		/// <summary>
		/// Shared by every R3DShell: it maps a shell geometry id to the ids of BREP geometries
		/// already registered for it, so a later shell with the same id finds them in the cache
		/// instead of creating new ones.
		/// </summary>
		static Dictionary<Guid, List<Guid>> _oldStepGeoms;
		protected R3DShell()
		{
			Init();
		}
		protected R3DShell(Point3[] points, int[] faces, Vector3[] normals, TCoord[] tcoords, IRenderableParams param)
			: base(param)
		{
			_points = points;
			_faces = faces;
			_normals = normals;
            _tcoords = tcoords;
			Init();
		}

		void Init()
		{
			VertexKeyPoints = true;
			DelayedKeyPoints = false;
			OwnCalculateKeyPoints = true;
		}

		public override bool GenerateSafetyData
		{
			get
			{
				return true;
			}
		}

		public override Point3 GetKeyPointPosition(int index)
		{
			// Key point positions are read from the stored file entity for this node, and
			// KeyPointsTransform below returns identity.
			return R3DFileEntity.GetKeyPointPosition(Node, index);
		}

		protected override Matrix4 KeyPointsTransform
		{
			get { return Matrix4.Identity; }
		}

		public override void AfterClone(
			Renderables.Common.IRenderable orig)
		{
			base.AfterClone(orig);
			ReaderStream = null;
		}

		public void Merge(Point3[] points, int[] faces, Vector3[] normals)
		{
            // Attached shells ignore merges, since their raw arrays are cleared in AfterCreate.
            if (Attached)
            {
                return;
            }
			if (_points != null)
			{
				// New face indices are shifted by the existing point count: with 4 points already
				// held, incoming [3,0,1,2] becomes [3,4,5,6]. Shifting a copy leaves the caller's
				// array unchanged.
				int offset = _points.Length;
				var nfaces = new List<int>(faces);
				int ptr = 0;
				while (ptr < nfaces.Count)
				{
					int vcount = nfaces[ptr];
					for (int li=1; li<=vcount; ++li)
						nfaces[ptr+li] += offset;
					ptr += vcount+1;
				}
				var list = new List<Point3>(_points);
				list.AddRange(points);
				_points = list.ToArray();
				var list2 = new List<int>(_faces);
				list2.AddRange(nfaces);
				_faces = list2.ToArray();

				// Normals are appended only if both sides have them, and texture coordinates are
				// never merged.
				if (_normals != null && normals != null)
				{
					var list3 = new List<Vector3>(_normals);
					list3.AddRange(normals);
					_normals = list3.ToArray();
				}
			}
			else
			{
				_points = points;
				_faces = faces;
				_normals = normals;
			}
		}

		protected override QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE RenderableType
		{
            get
            {
                return QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE.r3_shell; 
            }
		}

		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			// The scene loader is installed only when _geom has already been set by this point.
			if (_geom != null)
				_SceneNode.Loader = new R3DShellSceneLoader() { Renderable = this };
			// restore Translation
			Translation = _pTransform.Translation;
		}	

		protected override IEnumerable<Geometry> CreateGeometries()
		{			
			// This block runs once per instance, and later enumerations skip it and yield the same
			// references.
			if (_geom == null)
			{
				IEnumerable<BREPGeometry> breps = null;
				if (_oldStepGeoms == null)
					_oldStepGeoms = new Dictionary<Guid,List<Guid>>();
				// The cache key is the original load GUID when present, otherwise the shell's own
				// id. An existing cache entry of the right type is reused; otherwise a new one is
				// registered.
				Guid id = Guid.Parse(_OriginalGUIDForLoad ?? _ID);
				ImportedShellGeometry g = (_SceneNode.LoadingContext.GeometryCache[id]) as ImportedShellGeometry;
				if (g == null)
				{
					g = new ImportedShellGeometry(id);
					_SceneNode.LoadingContext.GeometryCache.Register(g);
				}
				_geom = new ImportedGeometryReference(g);
				if (_oldStepGeoms.ContainsKey(id))
				{
					List<Guid> l = _oldStepGeoms[id];
					var stepgeoms = _SceneNode.LoadingContext.GeometryCache.Find(l).OfType<BREPGeometry>();
					breps = stepgeoms;
				}
				if (breps==null)
				{
					// A STEP guid gives a single STEP-list geometry. Otherwise each export-list
					// entry gets one CascadeBREP geometry, so three entries give indices 0, 1 and
					// 2, which the scene loader uses to pick the compressed BRep data.
					if (_STEPguid != null)
						breps = new BREPGeometry[] { new BREPGeometry { Type = BREPGeometryType.STEPList } };
					else if (_exportList != null && _exportList.Count > 0)
					{
                        var l = new List<BREPGeometry>();
						for (int i = 0; i < _exportList.Count; ++i)
						{
							BREPGeometry g1 = (new BREPGeometry { Type = BREPGeometryType.CascadeBREP, ExportListIndex = i });
							l.Add(g1);
						}
						breps = l;
					}
					if (breps != null)
					{
						// in first occurence - we can register data readers
						_SceneNode.LoadingContext.GeometryCache.Register(breps);
						_oldStepGeoms[id] =
							breps.Select(b => b.ID).ToList();
					} 
				}
				if (breps != null)
				{
					_stepGeom = breps
						.Select(bs => new BREPGeometryReference(bs))
						.ToArray();
					_SceneNode.LoadingContext.GeometryCache.Register(_stepGeom);
				}
			}
			// The imported shell geometry is always yielded first, followed by any BREP
			// references.
			yield return _geom;
			if (_stepGeom != null)
			{
				foreach (var bg in _stepGeom)
					yield return bg;
			}
		}
	}
}
