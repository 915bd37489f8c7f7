using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// One stripe of a striped (twisted) texture.
    /// </summary>
    [Serializable]
    public struct StripeParams
    {
        private FlexColor _color;

        /// <summary>Colour of the stripe.</summary>
        public FlexColor Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
