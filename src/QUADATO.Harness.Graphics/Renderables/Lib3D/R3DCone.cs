/*
 * Represents a cone whose base radius is held twice, as the node's X and Y scale, with height as
 * the Z scale and position and rotation as the node translation and orientation. The radius and
 * height setters, whether plain floats or unit holders, each rebuild the whole scale so X and Y
 * stay equal. AfterDeserialize first computes _center from the two transform matrices, then
 * rebuilds the scale and translation from it when a radius holder was serialized.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable()]
	[SerializedClass("r3_cone")]
	public class R3DCone : R3DOrientedShell
	{
		[Serialized("center")]
		protected Point3 _center;
		[Serialized("radius")]
		protected ValueHolder _radius;
		[Serialized("height")]
		protected ValueHolder _height;

		protected R3DCone()
		{
		}

		public R3DCone(Point3 center, float radius, float height, bool register, IRenderableParams param) :
				this(center, radius, height, Vector3.Zero, register, param)
		{
		}

		/// <summary>
		/// Konstruktor kuzelu
		/// </summary>
		public R3DCone(Point3 center, float radius, float height, Vector3 rotation, bool register, IRenderableParams param)
				: base(rotation, register, param)
		{
			_SceneNode.Scale = new Vector3(radius, radius, height);
			_SceneNode.Translation = center;
		}

		public override void AfterDeserialize()
		{
			// _center is computed before base.AfterDeserialize runs and is applied to the node
			// only when _radius is present; _height is then read without its own null check.
			_center = (_pTransform.Matrix * _cTransform.Matrix).Translation;
			base.AfterDeserialize();
			if (_radius != null)
			{
				_SceneNode.Scale_V3 = new ValueHolderLightVector((float)_radius.NumVal, (float)_radius.NumVal, (float)_height.NumVal, _radius.UNIT, _radius.UNIT, _height.UNIT);
				_SceneNode.Translation = _center;
			}
		}

		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_cone;

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			yield return new ConeGeometry();
		}

		#region properties

		[Editable(Name = "pgnRadius", Description = "pgdRadius",
			 Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH)]
		[ForceRefresh()]
		public ValueHolder Radius_VH
		{
			get => _SceneNode.Scale_V3.X;
			set
			{
				// The sign is dropped in the holder itself. X and Y both take the new value and
				// unit, while Z keeps its SI value and unit.
				value.NumVal = Math.Abs(value.NumVal);
				var xy = (ValueHolderLight)value;
				var z = _SceneNode.Scale_V3.Z;
				_SceneNode.Scale_V3 = new ValueHolderLightVector((float)xy, (float)xy, z.SIValue, value.UNIT, value.UNIT, z.Unit);
			}
		}

		[Editable(Name = "pgnHeight", Description = "pgdHeight",
			 Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH)]
		public ValueHolder Height_VH
		{
			get => _SceneNode.Scale_V3.Z;
			set
			{
				var z = (ValueHolderLight)value;
				// X and Y are both copied from the current X scale, so the radius is preserved
				// while Z changes.
				var t = _SceneNode.Scale_V3.X;
				_SceneNode.Scale_V3 = new ValueHolderLightVector((float)t, (float)t, z.SIValue, value.UNIT, value.UNIT, z.Unit);
			}
		}

		public float Radius
		{
			get => _SceneNode.Scale_V3.X.SIValue;
			set
			{
				// Values rejected by IsValid leave the cone unchanged; otherwise X and Y take the
				// radius and Z keeps the current height.
				if (!value.IsValid())
					return;

				var height = Height;
				var newRad = value;
				_SceneNode.Scale = new Vector3(newRad, newRad, height);
			}
		}

		public float Height
		{
			get => _SceneNode.Scale_V3.Z.SIValue;
			set
			{
				// Same guard as Radius; the current radius is written back to both X and Y.
				if (!value.IsValid())
					return;

				var newHeight = value;
				var rad = Radius;
				_SceneNode.Scale = new Vector3(rad, rad, newHeight);
			}
		}

		#endregion properties

		#region public methods

		/// <summary>
		/// Builds nothing; the cone's geometry is the ConeGeometry yielded by CreateGeometries.
		/// </summary>
		protected override void CreateShell(float quality)
		{
		}

		/// <summary>
		/// Adds two local points on the axis, at Z 0 and Z 1.
		/// </summary>
		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			_KeyPoints.Add(new Point3(0, 0, 0));
			_KeyPoints.Add(new Point3(0, 0, 1));
		}

		#endregion public methods
	}
}
