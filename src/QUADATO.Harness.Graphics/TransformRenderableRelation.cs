/*
 * Defines a relation that is saved and loaded under the tag "reltransrnd". It resolves its target
 * by passing its stored ID to RenderableConfig.Find. Cloning creates a blank instance for the base
 * class to fill.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Relations;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics
{
	[SerializedClass("reltransrnd")]
	public class TransformRenderableRelation : BaseRelation
	{
		public TransformRenderableRelation() { }
		public TransformRenderableRelation(string ID, RelationType type) : base(ID, type) { }

		public override object GetObject()
		{
			return RenderableConfig.Find(_ID);
		}


		protected override BaseRelation CreateCloneInstance()
		{
			return new TransformRenderableRelation();
		}
	}
}
