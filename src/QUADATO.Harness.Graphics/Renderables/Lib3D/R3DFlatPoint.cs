/*
 * A box-shaped oriented control point. Its width, height and depth are stored in the scene node's
 * scale, and the depth is always twice the height. Its orientation is exposed as a vector pair in
 * parent-world terms and stored as a local rotation away from the default pair.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	using QUADATO.Harness.Common;
	using QUADATO.Harness.Common.Persistence;
	using QUADATO.Harness.Core;
	using QUADATO.Harness.Graphics.Geometrics;
	using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
	using QUADATO.Harness.MathLib;
	using System;
	using System.Collections.Generic;

	[Serializable]
	[SerializedClass("r3_fp")]
	public class R3DFlatPoint : R3DOrientedControlPoint
	{
		public static readonly Vector3Pair DEFAULT_ORIENTATION = Vector3Pair.UnitYZ;

		public const float DEPTH_HEIGHT_FACTOR = 2f;

		[Serialized("w")]
		protected float _w;

		[Serialized("h")]
		protected float _h;

		[Serialized("orient")]
		protected Vector3Pair _orientationPair;

		public R3DFlatPoint() : base() { }

		public R3DFlatPoint(Point3 center, float width, float height, Vector3Pair orientation, IRenderableParams param) : base(center, width, orientation.Normal, param)
		{
			Width = width;
			Height = height;
			Orientation_V3Pair = orientation;
		}

		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			if (_radius != null)
			{
				float h = 1.3461539f;
				// Resizes from the serialized width and height. The height is multiplied by a
				// fixed factor, and the depth is kept at twice that scaled height.
				SetSize(_w, h * _h, DEPTH_HEIGHT_FACTOR * h * _h);
			}
		}
		protected override IEnumerable<Geometry> CreateGeometries()
		{
			yield return new BoxCenteredGeometry();
		}

		protected override RENDERABLE_TYPE RenderableType
		{
			get { return RENDERABLE_TYPE.r3_fp; }
		}

		public float Height
		{
			get { return Size.Z; }
			// Setting the height also resets the depth to twice the new value. The Depth setter
			// itself does nothing.
			set { SetSize(Width, value, DEPTH_HEIGHT_FACTOR * value); }
		}

		public float Width
		{
			get { return Size.X; }
			set { SetSize(value, Height, Depth); }
		}

		public virtual float Depth
		{
			get { return DEPTH_HEIGHT_FACTOR * Height; }
			set { }
		}

		private Vector3 Size
		{
			get { return _SceneNode.Scale; }
			set { _SceneNode.Scale = value; }
		}

		public Vector3Pair Orientation_V3Pair
		{
			get { return ParentNetTransform * DEFAULT_ORIENTATION; }
			// Applying the inverse of the parent's transform makes the local rotation produce the
			// requested world pair. The getter applies the parent transform again.
			set { _SceneNode.Orientation = (ParentNetTransform.Inverse() * Matrix4.FromRotation(DEFAULT_ORIENTATION, value)).Rotation; }
		}

		private Matrix4 ParentNetTransform
		{
			get
			{
				if (_SceneNode != null && _SceneNode.Parent != null)
					return _SceneNode.Parent.NetMatrix;
				// A node that is detached, or has no parent, uses the identity, so the local and
				// world orientation are then the same.
				return Matrix4.Identity;
			}
		}

		protected void SetSize(float width, float height, float depth)
		{
			// Scale axes are X for width, Y for depth and Z for height, which is why Height reads
			// Size.Z.
			Size = new Vector3(width, depth, height);
		}

		public override bool ExportMeAsShell
		{
			get { return true; }
		}
	}
}
