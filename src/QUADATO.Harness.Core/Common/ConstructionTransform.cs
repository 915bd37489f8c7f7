using System;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// The frame in which a renderable builds its geometry; applied before the <see cref="PositionTransform"/>.
    /// </summary>
    public class ConstructionTransform : RenderableTransform
    {
        /// <summary>Whether the frame was set by <see cref="Init(Matrix4)"/> (geometry built in place).</summary>
        private bool _inPlace;

        /// <summary>Creates an identity frame.</summary>
        public ConstructionTransform(Func<Matrix4> parentNet, Action changed)
            : base(parentNet, changed)
        {
        }

        /// <summary>Where geometry built in place has the origin of the frame: the translation last given to <see cref="Init(Matrix4)"/>.</summary>
        public Vector3 GeometryOrigin { get; private set; }

        /// <summary>Sets the frame of geometry built in place (its origin is taken out when drawing).</summary>
        public override void Init(Matrix4 m)
        {
            GeometryOrigin = m.Translation;
            _inPlace = true;
            base.Init(m);
        }

        /// <summary>Moves the frame of geometry built in place to where the given placement, taken into its points, put it.</summary>
        public void TakePlacement(Matrix4 placement)
        {
            if (_inPlace)
                Init(Matrix4.FromTranslation((placement * Matrix).Translation));
        }
    }
}
