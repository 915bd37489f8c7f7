/*
 * A control point that is marked as oriented and cannot be scaled or have its quality changed.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	using QUADATO.Harness.Common;
	using QUADATO.Harness.Common.Persistence;
	using QUADATO.Harness.Core;
	using QUADATO.Harness.Graphics.Geometrics;
	using QUADATO.Harness.MathLib;
	using QUADATO.Harness.MathLib.Utils;
	using System;

	[Serializable]
	[SerializedClass("r3_ep")]
	public class R3DEndPoint : R3DOrientedControlPoint
	{
		public R3DEndPoint()
		{
			this.Init();
		}

		public R3DEndPoint(Point3 center, float radius, IRenderableParams param) : base(center, radius, param)
		{
			this.Init();
		}

		private void Init()
		{
			// The flags are OR-ed in, so any actions the base constructor already disabled stay
			// disabled. Both constructors call Init, so either way of building the object ends
			// with the same disabled flags.
			this._disabledActions |= Renderables.Common.RenderableActionType.Scale | Renderables.Common.RenderableActionType.Quality;
		}

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_ep; }
        }
    }
}
