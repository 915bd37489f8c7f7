using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Two-colour marking (e.g. of wires): major (base) colour and minor (stripe) colour.
    /// </summary>
    [Serializable]
    public struct FlexMultiColor
    {
        private FlexColor _major;
        private FlexColor _minor;

        /// <summary>Creates a marking of a base and a stripe colour.</summary>
        public FlexMultiColor(FlexColor major, FlexColor minor)
        {
            _major = major;
            _minor = minor;
        }

        /// <summary>Base colour.</summary>
        public FlexColor Major
        {
            get { return _major; }
            set { _major = value; }
        }

        /// <summary>Stripe colour; invalid when there is none.</summary>
        public FlexColor Minor
        {
            get { return _minor; }
            set { _minor = value; }
        }

        /// <summary>True when there is a valid stripe colour different from the base colour.</summary>
        public bool IsTrueMulticolor()
        {
            return _minor.IsValid() && _minor != _major;
        }
    }
}
