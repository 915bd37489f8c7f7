using System;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/// <summary>
	/// Ovladaci bod, ktery necte z matice HitTestu informaci o natoceni
	/// pouziti napr. pri BATCH editaci ovladacich bodu
	/// </summary>
	[Serializable]
	[SerializedClass("r3_ncp")]
	public class R3DNonOrientedControlPoint : R3DControlPoint
	{
		public R3DNonOrientedControlPoint() : base()
		{
			Init();
		}

		public R3DNonOrientedControlPoint(Point3 center, float radius, IRenderableParams param)
				: base(center, radius, param)
		{
			Init();
		}

		/// <summary>
		/// Both constructors run this. The rotate, scale and quality actions are always added to
		/// the flags the base constructor already set, so they stay disabled however the point is
		/// created.
		/// </summary>
		private void Init()
		{
			DisabledActions |= RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Quality;
		}

		/// <summary>
		/// Override abstraktni properties <see cref="R3DRenderable.TypeOfRenderable" />
		/// </summary>
		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_ncp;
	}
}
