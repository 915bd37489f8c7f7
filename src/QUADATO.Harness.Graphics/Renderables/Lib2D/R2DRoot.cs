using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Geometries;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    [Serializable]
    public abstract class R2DRoot : BaseTransform2DVHSyncRenderable {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="R2DRoot"/> class.
        /// </summary>
        public R2DRoot() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R2DRoot"/> class.
        /// </summary>
        /// <param name="register">if set to <c>true</c> [register].</param>
        public R2DRoot( bool register ) {
            // Registration only happens here when requested; the parameterless constructor never
            // calls Register.
            if( register ) {
                this.Register();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the bounding box.
        /// </summary>
        /// <value>The bounding box.</value>
        public override Box BoundingBox {
            get {
                // A root with no children returns Box.Invalid instead of the base box, so callers
                // get an invalid box when the root is empty.
                if( this.ChildCount <= 0 ) {
                    return Box.Invalid;
                }
                return base.BoundingBox;
            }
        }

        #endregion
    }
}
