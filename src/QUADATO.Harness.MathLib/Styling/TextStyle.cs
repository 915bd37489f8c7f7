using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Style of texts (e.g. of table cells): location, font, colour and line spacing.
    /// </summary>
    [Serializable]
    public class TextStyle
    {
        /// <summary>Horizontal location.</summary>
        public TxtHLocation HLocation;

        /// <summary>Vertical location.</summary>
        public TxtVLocation VLocation;

        /// <summary>Font.</summary>
        public FlexFont TextFont = FlexFont.Default;

        /// <summary>Colour.</summary>
        public FlexColor Color = FlexColor.Black;

        /// <summary>Line spacing.</summary>
        public FlexSpacing Spacing = FlexSpacing.Default;

        /// <summary>A copy of this style.</summary>
        public TextStyle Clone()
        {
            return (TextStyle)MemberwiseClone();
        }
    }
}
