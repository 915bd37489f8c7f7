/*
 * A control point with a direction. Its constructors set the scene node's orientation, using zero
 * when no rotation is given. The Orientation property converts between a direction vector,
 * measured from unit Z, and the rotation.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	using QUADATO.Harness.Common;
	using QUADATO.Harness.Common.Persistence;
	using QUADATO.Harness.Core;
	using QUADATO.Harness.Graphics.Geometrics;
	using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
	using QUADATO.Harness.MathLib;
	using QUADATO.Harness.MathLib.Utils;
	using System;

	[Serializable]
	[SerializedClass("r3_ocp")]
	public class R3DOrientedControlPoint : R3DControlPoint
	{
		[Serialized("orientation")]
		protected Vector3 _orientation = Vector3.UnitZ;

		protected R3DOrientedControlPoint() { }

		public R3DOrientedControlPoint(Point3 center, float radius, IRenderableParams param) : this(center, radius, Vector3.Zero, param) { }

		public R3DOrientedControlPoint(Point3 center, float radius, Vector3 rotation, IRenderableParams param) : base(center, radius, param)
		{
			_SceneNode.Orientation = rotation;
		}

		protected override RENDERABLE_TYPE RenderableType
		{
			get { return RENDERABLE_TYPE.r3_ocp; }
		}

		public Vector3 Orientation
		{
			// Reading passes the current rotation and unit Z to GetOrientation. Writing converts
			// the direction back into a rotation through GetRotation.
			get { return GetOrientation(Rotation, Vector3.UnitZ); }
			set { Rotation = GetRotation(value); }
		}
	}
}
