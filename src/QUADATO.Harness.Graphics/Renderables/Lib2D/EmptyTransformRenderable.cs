/*
 * Concrete transform renderable that adds nothing to its base.
 */
using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	public class EmptyTransformRenderable : BaseTransformRenderable_NI
	{
	}
}
