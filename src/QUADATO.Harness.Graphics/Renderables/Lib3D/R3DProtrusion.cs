/*
 * Extrudes a cross-section polygon by a height into a single ProtrusionGeometry, placed by the
 * scene node's rotation and translation. The constructor moves the world-space base points into
 * the node's local space, so the geometry holds local coordinates. After deserialization, the
 * origin is rebuilt from the parent and child transforms when both exist. The serialized
 * cross-section and height only seed the geometry when no geometry object exists yet. Key points
 * add each cross-section vertex and its copy lifted to Height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable, SerializedClass("r3_protr")]
	public class R3DProtrusion : R3DOrientedShell
	{
		#region Fields 

		[Serialized("orig")]
		private Point3 _origin;

		[Serialized("h")]
		private ValueHolder _height;
		[Serialized("xsec")]
		private Point3List _Xsection;

		private ProtrusionGeometry _geometry;

		#endregion

		#region Constructors

		protected R3DProtrusion()
		{
		}

		public R3DProtrusion(Point3List basePoints, float height, Vector3 rotation, Point3 origin, IRenderableParams param)
			: base(rotation, true, param)
		{
			// The translation must be set before the inverse matrix is taken, so that the local
			// cross-section is measured from the origin. Example: with no rotation, origin
			// (10,0,0) and base point (12,3,0) give local (2,3,0).
			_SceneNode.Translation = origin;

			_geometry.CrossSection = _SceneNode.Matrix.Inverse() * basePoints;
			_geometry.Height = height;
		}
		#endregion

		#region ISerializer Members

		public override void AfterDeserialize()
		{
			if (_pTransform != null && _cTransform != null)
			{
				// The combined matrix of the two transforms gives the origin, which is then
				// reapplied to the node only after the base step has run.
				_origin = (_pTransform.Matrix * _cTransform.Matrix).Translation;
			}

			base.AfterDeserialize();

			_SceneNode.Translation = _origin;
		}

		#endregion

		#region R3DBaseTransformRenderable Implementation

		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_protr;

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			if (_geometry == null)
			{
				//used for transition to serializable counterpart
				if (_Xsection != null && _height != null)
					_geometry = new ProtrusionGeometry(_Xsection, _height);
				else
					_geometry = new ProtrusionGeometry(new Point3List(), 0);
			}

			yield return _geometry;
		}

		protected override void SetUpGeometries()
		{
			if (_geometry != null)
				return;

			// Looks for the exact type only, so geometries derived from ProtrusionGeometry are
			// ignored.
			_geometry = _SceneNode.Geometries.ExactType<ProtrusionGeometry>().FirstOrDefault();
		}

		#endregion

		#region Editable properties

		[Editable(Name = "pgnHeight", Description = "pgdHeight", Category = "pgcAdvanced", UnitClass = QUADATO.Harness.Common.UNIT_CLASS.LENGTH)]
		public ValueHolder Height_VH { get => (ValueHolder)_geometry.Height_V; set { _geometry.Height_V = value; } }

		#endregion

		public float Height { get => _geometry.Height; set => _geometry.Height = value; }

		public override bool ExportMeAsShell => true;

		#region Creation methods

		protected override void CreateShell(float quality)
		{
		}

		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();

			// Without a geometry, only the base key points are kept.
			if (_geometry == null) return;

			_KeyPoints.Capacity = _geometry.CrossSection.Count;
			for (var i = 0; i < _geometry.CrossSection.Count; ++i)
			{
				var pt = _geometry.CrossSection[i];
				_KeyPoints.Add(pt);
				// Vertices go in bottom/top pairs. Example: a four-point square adds eight key
				// points after the base ones, with each top copy at z = Height in local space.
				_KeyPoints.Add(new Point3(pt.x, pt.y, Height));
			}
		}
		#endregion
	}
}
