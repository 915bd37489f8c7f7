/*
 * A serializable camera that zooms by scaling its view Width and Height by ZoomRatio, and forwards
 * zoom and update requests to an attached graphics control. Zoom(sgn) picks the direction from the
 * sign, and Zoom(sgn, ratio) applies a one-off ratio. ZoomIn, ZoomOut, Update and UpdateOnly all
 * call the control directly, so it must be set through the constructor or GraphicControl before
 * any of them run.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics
{
	[SerializedClass("camera")]
	[Serializable]
	public class Camera : CameraBase
	{
		[NonSerialized]
		protected IGraphicsControl _gc;

		[Serialized("zoom")]
		public float ZoomRatio = (float)(6.0 / 5.0);

		public Camera()
		{
		}

		public Camera(IGraphicsControl gc)
		{
			_gc = gc;
		}

		public override string ToString()
		{
			return string.Format("Pos : {0}  Target : {1} Up : {2} W, H {3}, {4}",
				Position.ToString(), Target.ToString(), Up.ToString(), Width, Height);
		}

		#region properties

		public virtual IGraphicsControl GraphicControl
		{
			get
			{
				return _gc;
			}
			set
			{
				_gc = value;
			}
		}

		#endregion

		public void Zoom(int sgn)
		{
			// Positive zooms out; zero and negative both zoom in.
			if (sgn > 0)
			{
				ZoomOut();
			}
			else
			{
				ZoomIn();
			}
		}

		public void Zoom(int sgn, float ZoomRat)
		{
			float oldZoom = ZoomRatio;
			ZoomRatio = ZoomRat;
			if (sgn > 0)
				ZoomOut();
			else
				ZoomIn();
			// Restores the stored ratio so the one-off value does not stay on the camera or get
			// serialized with it.
			ZoomRatio = oldZoom;
		}

		public virtual void ZoomIn()
		{
			Width /= ZoomRatio;
			Height /= ZoomRatio;
			_gc.OnZoom();
		}



		public virtual void ZoomOut()
		{
			Width *= ZoomRatio;
			Height *= ZoomRatio;
			_gc.OnZoom();
		}


		public virtual void Orbit(float theta, float psi)
		{
		} //in degrees

		public virtual void Roll(float degrees)
		{
		}

		public virtual void Dolly(Vector3 offset)
		{
		}

		public virtual void Synchronize()
		{
		}

		public void Update(bool smooth, bool render = true)
		{
			// The control takes the opposite of render as its third argument.
			_gc.UpdateCamera(smooth, false, !render);
		}

		public void UpdateOnly()
		{
			_gc.UpdateCamera(false, true, true);
		}

		public Vector3 AlignVector(Vector3 align)
		{
			// Flips align when it has a positive dot product with AsVector(), so the result never
			// points along the camera vector. A zero dot product keeps align unchanged.
			if (AsVector().DotProduct(align) > 0f)
			{
				return -1f * align;
			}
			return align;
		}
	}
}
