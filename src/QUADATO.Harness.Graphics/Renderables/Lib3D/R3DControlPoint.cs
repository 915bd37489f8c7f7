/*
 * Abstract sphere-shaped control point whose center is the node translation and whose radius is
 * the uniform node scale. Both constructors disable rotation, scaling, grouping and
 * cut/copy/paste. The parameterized constructor creates the node through InitControlPoint, applies
 * only a valid center and a positive radius, and registers afterwards. Center is read as the net
 * origin and written by mapping a world point through the inverse of the parent's net transform.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;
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
	[Serializable]
	public abstract class R3DControlPoint : R3DBaseShell, IRSphere
	{
		[Serialized("center")]
		protected Point3 _center;
		[Serialized("radius")]
		protected ValueHolder _radius;

		[NonSerialized]
		public static readonly float RadiusRatio = 1.5f;

		public R3DControlPoint()
				: base()
		{
			DisabledActions |= RenderableActionType.Rotate | RenderableActionType.Scale
					| RenderableActionType.Group | RenderableActionType.CutCopyPaste;
		}

		protected R3DControlPoint(Point3 center, float radius, IRenderableParams param)
				: base(param)
		{
			DisabledActions |= RenderableActionType.Rotate | RenderableActionType.Scale
					| RenderableActionType.Group | RenderableActionType.CutCopyPaste;
			InitControlPoint(center, radius, param);
			// Registers only after the node exists and its center and size are set.
			Register();
		}

		/// <summary>
		/// Metoda zavolana po deserializaci.
		/// </summary>
		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			if (_radius != null)
				Radius = (float)_radius.NumVal;
		}

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			yield return new SphereGeometry();
		}

		#region public properties

		public Point3 Center
		{
			// Converts the world point into the parent's space so that NetOrigin then returns that
			// same point; Parent must be non-null.
			set => Translation = (Vector3)(Parent.GetNetTransform(true).Inverse() * value);
			get => NetOrigin;
		}

		[Editable(Name = "pgnRadius", Description = "pgdRadius",
			 Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH)]
		[ForceRefresh()]
		public virtual ValueHolder Radius_VH
		{
			set
			{
				// The sign is dropped in the holder itself, and all three axes take the same value
				// and unit so the sphere stays uniform.
				value.NumVal = Math.Abs(value.NumVal);
				var vx = (float)value.NumVal;
				_SceneNode.Scale_V3 = new ValueHolderLightVector(vx, vx, vx, value.UNIT);
			}
			get => _SceneNode.Scale_V3.X;
		}

		public virtual float Radius
		{
			set
			{
				var v = value;
				// Zero or negative radii are ignored.
				if (v <= 0)
					return;
				_SceneNode.Scale = new Vector3(v, v, v);
			}
			// Reads the X scale only; both setters keep X, Y and Z equal.
			get => _SceneNode.Scale.x;
		}

		#endregion public properties

		#region public methods

		public void InitControlPoint(Point3 center, float radius, IRenderableParams param)
		{
			CreateNode(param.LoadingContext);
			Selectable = Highlightable = true;
			SetProps(center, radius);
		}

		protected void SetProps(Point3 center, float radius)
		{
			SetProps(center, radius, radius, radius);
		}

		/// <summary>
		/// An invalid center leaves the translation unchanged, and the scale is set only when all
		/// three sizes are positive. So SetProps(center, 0) moves the point but keeps its size.
		/// </summary>
		protected void SetProps(Point3 center, float width, float depth, float height)
		{
			if (center.IsValid())
				_SceneNode.Translation = center;
			if (width > 0 && depth > 0 && height > 0)
				_SceneNode.Scale = new Vector3(width, depth, height);
		}

		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			// A single key point at the local origin, the sphere's center.
			_KeyPoints.Add(Point3.Zero);
		}
		#endregion public methods
	}
}
