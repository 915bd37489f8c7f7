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

        /// <summary>Called with the placement before it is reset to identity (the owner took it into its points).</summary>
        public Action<Matrix4> BeforeReset;

        /// <summary>Sets the matrix; a reset to identity calls <see cref="BeforeReset"/> first.</summary>
        public override void Init(Matrix4 m)
        {
            if (m.IsIdentity() && !Matrix.IsIdentity())
                BeforeReset?.Invoke(Matrix);
            base.Init(m);
        }
    }
}
