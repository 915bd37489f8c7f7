using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    /// <summary>
    /// Renderables derived from this class can be moved without changing the appearance. On the other side modification of position
    /// is not allowed as it would change the appearance (position would be independent from the given coordinates).
    /// </summary>
    public abstract class BaseTransform2DFixedGripRenderable : BaseTransform2DGripRenderable
    {
        /// <summary>
        /// Nothing to set up here; the grips are built in CreateGripPoints.
        /// </summary>
        protected BaseTransform2DFixedGripRenderable()
        {
        }

        protected override void CreateGripPoints()
        {
            // The base grips come first and the move grip is appended after them. UpdateGripPoints
            // then runs so the new grip is included.
            base.CreateGripPoints();
            /// always provide a position grip so the renderable can be moved (often the only way to do so...)
            AddGripPoint(Point3.Zero, Grip2DOption.MoveAll);
            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // as this renderable is not resizable and movable without changing the appearance this method will do nothing
        }
        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // only move option is supported, although multi selection is always with modify for reposition and rotate this condition
            // will handle all of them as there is only the translation able to change the position after the initial setting.
            if (RGrip.Options == Grip2DOption.MoveAll)
            {
                // Only the translation changes. The local point coordinates stay fixed, so the
                // shape looks the same at the new place.
                Translation = WLocation;
            }

            // The base still runs for every grip option, after the translation has been set.
            base.ModifyPoint(RGrip, WLocation);
        }
    }
}
