/*
 * Root symbol for a wire terminal that stores an initial rotation angle, persisted as
 * "initRotation".
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using System.Drawing;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [SerializedClass("r2_wt")]
    public class R2DWireTerminal : R2DRootSymbol
    {
        /// <summary>
        /// Zero unless set through the float constructor, the property or loaded data.
        /// </summary>
        [SerializedAttribute("initRotation")]
        protected float _initialRotation;

        public R2DWireTerminal()
        {
            Initialize();
        }

        /// <summary>
        /// this() runs Initialize first, so its zero is replaced by the given value.
        /// </summary>
        public R2DWireTerminal(float initialRotation)
              : this()
        {
            _initialRotation = initialRotation;
        }

        private void Initialize()
        {
            _initialRotation = 0;
        }

        /// <summary>
        /// Plain accessor with no checks and no update on change.
        /// </summary>
        public float InitialRotation
        {
            get
            {
                return _initialRotation;
            }
            set
            {
                _initialRotation = value;
            }
        }
    }
}
