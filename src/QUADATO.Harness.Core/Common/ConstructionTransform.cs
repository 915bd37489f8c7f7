using System;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// The frame in which a renderable builds its geometry; applied before the <see cref="PositionTransform"/>.
    /// </summary>
    public class ConstructionTransform : RenderableTransform
    {
        /// <summary>Creates an identity frame.</summary>
        public ConstructionTransform(Func<Matrix4> parentNet, Action changed)
            : base(parentNet, changed)
        {
        }
    }
}
