/*
 * Draws highlight tubes as polycylinder geometries, one per list of control points, on a scene
 * node that is hidden from the tree. The ControlPoints setter reconciles the cached `_geometries`
 * list with the incoming lists. It reshapes existing tubes in order, creates tubes for extra
 * lists, and destroys tubes that are no longer needed from the end. Radius is stored in `_rad`,
 * pushed to every cached tube, and used for any tube created later. GetHighlightColor gives a
 * contrasting colour for a base colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable, SerializedClass("r3_pcm")]
	public class R3DPolycylinderHighlight : R3DBaseTransformRenderable, IPropagatePropStopper
	{
		public const float RadiusCoef = 1.12f;
		#region Fields
		
		[Serialized("ctpts")]
		protected Point3ListList _ctrlPnts;
		[Serialized("rad")]
		protected ValueHolder _radius;
		[Serialized("cap")]
		protected CAP_MODE _cap;
		[Serialized("radii")]
		protected RealList _radii;
		private float _rad;
		private List<PolycylinderGeometry> _geometries;
		
		#endregion

		#region Contructors

		protected R3DPolycylinderHighlight()
		{
			ContentType = GRAPH_TYPE.FACE;
		}
		
		public R3DPolycylinderHighlight(float radius, IRenderableParams param)
				: base(param)
		{
			// Stored before any geometry exists, so tubes created later through ControlPoints take
			// this radius.
			_rad = radius;

			Register();

			if (Name == null)
				GenerateName();

			TransferSelection = true;
			TreeNodeVisible = false;
		}

		#endregion

		#region R3DBaseTransformRenderable Implementation

		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_pcm;

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			// Starts with no tubes; they appear only when ControlPoints is assigned.
			return Enumerable.Empty<PolycylinderGeometry>();
		}

		protected override void SetUpGeometries()
		{
			if (_geometries == null)
				_geometries = Node.Geometries.OfType<PolycylinderGeometry>().ToList();
		}

		protected override string GetGeneratedName(string defaultName = null)
		{
			return "Rnd: Polycylinder Highlight";
		}

		#endregion

		#region Public Properties

		public IEnumerable<Point3List> ControlPoints
		{
			// Reads from the node's geometries rather than the cache, so it reflects whatever
			// PolycylinderGeometry objects the node holds.
			get => Node.Geometries.OfType<PolycylinderGeometry>().Select(pg => pg.ControlPoints.Select(cp => cp.Position).ToPoint3List());
			set
			{
				if (value == null)
					return;

				if (_geometries == null)
					_geometries = new List<PolycylinderGeometry>();

				var arr = value.ToList();
				// Both sides empty means there is nothing to reconcile.
				if (_geometries.Count == arr.Count && arr.Count == 0)
					return;

				// Example: two tubes and five lists update two tubes and create three. Four tubes
				// and one list update one tube and destroy the last three.
				var cnt = _geometries.Count < arr.Count ? _geometries.Count : arr.Count;

				int i = 0, j = 0;
				for (; i < cnt; ++i, ++j)
					_geometries[i].ControlPoints = arr[j].ToPolycylinderPoints();

				if (j < arr.Count)
				{
					for (; j < arr.Count; ++j)
						CreateGeometry(arr[j], _rad);
				}
				else
				{
					var cnt1 = _geometries.Count - i;
					// Always removes the current last tube, so the tubes that were just updated at
					// the front are kept.
					for (var j0 = 0; j0 < cnt1; ++j0)
						DestroyGeometry(_geometries[_geometries.Count - 1]);
				}
			}
		}

		public float Radius
		{
			get => _rad;
			set
			{
				_rad = value;
				if (_geometries == null)
					return;

				foreach (var geom in _geometries)
					geom.Radius = value;
			}
		}

		#endregion

		public FlexColor TrueColor { get => Color; set => Color = value; }

		public bool HasAnyPoints
		{
			get => Node.Geometries.OfType<PolycylinderGeometry>().SelectMany(pg => pg.ControlPoints).Any();
		}

		#region Private Methods

		PolycylinderGeometry CreateGeometry(IEnumerable<MathLib.Point3> points, float radius)
		{
			// Uses `_rad`, not the `radius` argument.
			var g = new PolycylinderGeometry(points, _rad);

			_geometries.Add(g);
			Node.Geometries.Add(g);

			// Besides the local list and the node, the new tube is also registered in the loading
			// context's geometry cache.
			Node.LoadingContext.GeometryCache.Register(g);
			return g;
		}

		void DestroyGeometry(PolycylinderGeometry g)
		{
			Node.Geometries.Remove(g);
			_geometries.Remove(g);
		}

		#endregion

		#region Public Methods

		public static FlexColor GetHighlightColor(FlexColor col)
		{
			// `&&` binds tighter than `||`, so grey or invalid colours give red with the same
			// alpha. Example: (0.5,0.5,0.5) gives red; (0.2,0.6,1.0) gives (0.8,0.4,0.0).
			if (col.R == col.B && col.R == col.G || !col.IsValid())
				return new FlexColor(FlexColor.Red, col.A);

			return new FlexColor(1 - col.R, 1 - col.G, 1 - col.B, col.A);
		}
		#endregion

		#region IPropagatePropStopper Members

		public bool CanSetProp(string propname)
		{
			// Blocks only propagation of the "material" property to this highlight.
			return !propname.Match("material");
		}

		#endregion
	}
}
