using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Fill of closed figures: on or off, face pattern and its two colours.
    /// </summary>
    [Serializable]
    public struct FlexFill
    {
        /// <summary>No fill.</summary>
        public static readonly FlexFill Default = new FlexFill(false);

        private bool _enable;
        private FPattern _pattern;
        private FlexColor _backgroundColor;
        private FlexColor _fillColor;

        /// <summary>Creates a solid fill without own colours (the figure's colour is used).</summary>
        public FlexFill(bool enable)
            : this(enable, FPattern.SOLID, FlexColor.Invalid, FlexColor.Invalid)
        {
        }

        /// <summary>Creates a fill.</summary>
        public FlexFill(bool enable, FPattern pattern, FlexColor backgroundColor, FlexColor fillColor)
        {
            _enable = enable;
            _pattern = pattern;
            _backgroundColor = backgroundColor;
            _fillColor = fillColor;
        }

        /// <summary>True when the figure is filled.</summary>
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        /// <summary>Face pattern.</summary>
        public FPattern Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }

        /// <summary>Colour behind the pattern.</summary>
        public FlexColor BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        /// <summary>Colour of the pattern.</summary>
        public FlexColor FillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; }
        }
    }
}
