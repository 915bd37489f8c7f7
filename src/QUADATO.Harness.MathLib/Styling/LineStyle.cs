using System;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Style of lines (e.g. of table borders): width, pattern and colour.
    /// </summary>
    [Serializable]
    public class LineStyle
    {
        /// <summary>Width in scene units.</summary>
        public float Width;

        /// <summary>Pattern.</summary>
        public LPattern Pattern = LPattern.Solid;

        /// <summary>Colour.</summary>
        public FlexColor Color = FlexColor.Black;

        /// <summary>A copy of this style.</summary>
        public LineStyle Clone()
        {
            return (LineStyle)MemberwiseClone();
        }
    }
}
