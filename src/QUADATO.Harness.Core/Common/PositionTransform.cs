using System;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// The placement of a renderable in its parent (moved, rotated and scaled by the user).
    /// </summary>
    public class PositionTransform : RenderableTransform
    {
        /// <summary>Creates an identity placement.</summary>
        public PositionTransform(Func<Matrix4> parentNet, Action changed)
            : base(parentNet, changed)
        {
        }
    }
}
