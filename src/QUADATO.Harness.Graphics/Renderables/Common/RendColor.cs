using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Renderable Color. RCMD, RC</summary>
	public class RendColor
	{
		///<summary>The color card</summary>
		public IRenderable Rend;

		///<summary>Constructor</summary>
		///<param name="r">The renderable to represent</param>
		public RendColor(IRenderable r)
		{
			// Keeps the given reference as is; null is not rejected.
			Rend = r;
		}
	}
}
