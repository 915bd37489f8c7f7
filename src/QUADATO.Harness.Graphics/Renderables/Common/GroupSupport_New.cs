using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Shared logic of the 3D groups: colour and disabled actions from the members, and key points of
    /// the member under the mouse (the first selectable renderable hit by the owner control).
    /// </summary>
    public class GroupSupport_New
    {
        /// <summary>The member whose key points were prepared last.</summary>
        private ITransformRenderable _nearest;

        /// <summary>The control showing the group.</summary>
        public IGraphicsControl Owner { get; set; }

        /// <summary>Colour of the first member; white for an empty group.</summary>
        public FlexColor Color(IEnumerable<IRenderable> children)
        {
            IRenderable first = children.FirstOrDefault();
            return first != null ? first.Color : FlexColor.White;
        }

        /// <summary>Actions disabled on any member.</summary>
        public RenderableActionType GetDisabledActions(IEnumerable<IRenderable> children)
        {
            RenderableActionType result = RenderableActionType.None;
            foreach (IRenderable c in children)
                result |= c.DisabledActions;
            return result;
        }

        /// <summary>Transform of the key points: the net transform of the member under the mouse, or identity.</summary>
        public Matrix4 KeyPointsTransform
        {
            get { return _nearest != null ? _nearest.GetNetTransform(true) : Matrix4.Identity; }
        }

        /// <summary>
        /// Key points of the member under the mouse (in its coordinates), or, when none is hit, the key
        /// points of all members in world coordinates.
        /// </summary>
        public List<Point3> PrepareKeyPoints(FMouseEventArgs e, IRenderable group)
        {
            ITransformRenderable nearest = GetNearestRenderable(group);
            if (nearest != null)
                return nearest.PrepareKeyPoints(e);
            return group.Children.SelectMany(c => c.GetKeyPointsPositions(e)).ToList();
        }

        /// <summary>The first selectable renderable of the group hit by the last ray of the owner control.</summary>
        public ITransformRenderable GetNearestRenderable(IRenderable group)
        {
            _nearest = null;
            if (Owner == null || Owner.HighLightSet.RawSelection == null)
                return null;
            foreach (IRenderable ren in Owner.HighLightSet.RawSelection)
            {
                if (!Owner.HighLightSet.CanSelect(ren) || !IsInside(ren, group))
                    continue;
                _nearest = ren as ITransformRenderable;
                break;
            }
            return _nearest;
        }

        /// <summary>Whether the renderable is the group or lies below it.</summary>
        private static bool IsInside(IRenderable ren, IRenderable group)
        {
            for (IRenderable r = ren; r != null; r = r.Parent)
            {
                if (r == group)
                    return true;
            }
            return false;
        }
    }
}
