using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Width Card</summary>
	public class RendWidth
	{
		///<summary>The width card renderable</summary>
		public BaseTransform2DVHSyncRenderable Rend;

		///<summary>Constructor</summary>
		///<param name="r">The renderable to represent</param>
		public RendWidth(BaseTransform2DVHSyncRenderable r)
		{
			// Keeps the given renderable by reference; a null argument is stored unchanged.
			Rend = r;
		}
	}
}
