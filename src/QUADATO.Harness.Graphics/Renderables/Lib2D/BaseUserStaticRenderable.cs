/*
 * Base class for 2D renderables that the user cannot select or highlight, and that refuses
 * translate, rotate, scale, delete, group and both flip actions. The constructor and
 * SetDisabledActions together set these limits for every subclass.
 */
using System;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	[Serializable]
	public abstract class BaseUserStaticRenderable : BaseTransform2DVHSyncRenderable
	{
		/// <summary>
		/// Get and set pass straight to the base; the override adds an editor attribute that shows
		/// Name as read-only.
		/// </summary>
		[Editable(Name = "pgnName", Description = "pgdName", Category = "pgcGeneral", ReadOnly = true)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		public BaseUserStaticRenderable()
		{
			_Selectable = false;
			_Highlightable = false;
		}

		protected override void SetDisabledActions()
		{
			_disabledActions = RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Delete | RenderableActionType.Group | RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;
		}
	}
}
