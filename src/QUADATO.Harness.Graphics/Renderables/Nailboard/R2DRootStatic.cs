/*
 * A static root segment that cannot be moved, rotated, scaled, deleted, grouped or flipped. Its
 * key points add those that FindExtremeKeyPoints picks from its transform children's key points.
 * Its hook-up point is the highest of its key points, mapped through _pTransform.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Represents a static root segment in a 2D rendering context.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_rootst")]
    public class R2DRootStatic : R2DRoot
    {
        public R2DRootStatic() : base()
        {
        }

        public R2DRootStatic(bool register) : this()
        {
            if (register)
            {
                Register();
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            var spts = new Point3List();
            // Only children of type BaseTransformRenderable_NI contribute; OfType skips all
            // others.
            foreach (var segment in Children.OfType<BaseTransformRenderable_NI>())
            {
                spts.AddRange(segment.KeyPoints);
            }
            _KeyPoints.AddRange(FindExtremeKeyPoints(spts));
        }

        /// <summary>
        /// this type can be used in CWS only
        /// </summary>
        protected override void SetDisabledActions()
        {
            _disabledActions = RenderableActionType.Translate |
                RenderableActionType.Rotate |
                RenderableActionType.Scale |
                RenderableActionType.Delete |
                RenderableActionType.Group |
                RenderableActionType.FlipVertical |
                RenderableActionType.FlipHorizontal;
        }

        public override Point3 GetOptimalHookUpPoint(HookUpOption option)
        {
            // call this method only after Rebuild

            if (_KeyPoints != null && _KeyPoints.Count > 0)
            {
                // Starting at float.MinValue lets any finite Y win. The strict comparison keeps
                // the first of tied points, so key points (0,1), (2,3), (4,3) give (2,3).
                Point3 topPoint = new Point3(0, float.MinValue, 0);
                foreach (Point3 pt in _KeyPoints)
                {
                    if (pt.Y > topPoint.Y)
                        topPoint = pt;
                }

                return _pTransform.Matrix * topPoint;
            }

            // Reached when _KeyPoints is null or has no entries.
            return base.GetOptimalHookUpPoint(option);
        }

        /// <summary>
        /// Empty override, so a flip leaves the root's points unchanged.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // do nothing: must be prevented
        }
    }
}
