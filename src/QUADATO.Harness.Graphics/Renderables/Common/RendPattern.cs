using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Renderable Pattern</summary>
	public class RendPattern
	{
		///<summary>Renderable</summary>
		public BaseTransform2DVHSyncRenderable Rend;

		///<summary>Constructor</summary>
		///<param name="r">The renderable representing it</param>
		public RendPattern(BaseTransform2DVHSyncRenderable r)
		{
			// Keeps the reference as given; no copy is made.
			Rend = r;
		}
	}
}
