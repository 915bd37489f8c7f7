/*
 * Text-bearing counterpart of the static 2D base: an abstract renderable on the 2D text base whose
 * SetDisabledActions blocks translate, rotate, scale, delete, group and both flips.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    public abstract class BaseWorkStatic2DTextRenderable : BaseTransform2DTextRenderable
    {
        public BaseWorkStatic2DTextRenderable() : base()
        {
        }

        /// <summary>
        /// this type can be used in CWS only
        /// </summary>
        protected override void SetDisabledActions()
        {
            // Same seven flags as BaseWorkStatic2DRenderable, so text and non-text static items
            // refuse the same user actions; the assignment overwrites whatever the base set.
            _disabledActions = RenderableActionType.Translate |
                RenderableActionType.Rotate |
                RenderableActionType.Scale |
                RenderableActionType.Delete |
                RenderableActionType.Group |
                RenderableActionType.FlipVertical |
                RenderableActionType.FlipHorizontal;
        }
    }
}
