using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;

namespace QUADATO.Harness.Core.Appearance
{
    /// <summary>
    /// A fill pattern of the library for harness segments in 2D drawings: sets of hatch lines and outlines.
    /// </summary>
    [SerializedClass("pattern")]
    [Serializable]
    public class Pattern : AppearanceBase, ICloneable
    {
        [Serialized("lines")]
        private List<PatternLine> _lines = new List<PatternLine> { null, null };

        [Serialized("outlines")]
        private List<PatternOutline> _outlines = new List<PatternOutline>();

        /// <summary>
        /// The two sets of hatch lines; a set that is not there is null.
        /// </summary>
        public List<PatternLine> Lines
        {
            get { return _lines; }
        }

        /// <summary>
        /// The outlines.
        /// </summary>
        public List<PatternOutline> Outlines
        {
            get { return _outlines; }
        }

        /// <summary>
        /// Scales the pattern across the segment: offsets, heights and line widths of the outlines, and
        /// offsets, spacings and line widths of the hatch lines.
        /// </summary>
        public void ScaleH(float scale)
        {
            foreach (PatternOutline outline in _outlines.Where(o => o != null))
            {
                outline.Offset = Scale(outline.Offset, scale);
                outline.Height = Scale(outline.Height, scale);
                outline.Thickness = Scale(outline.Thickness, scale);
            }
            foreach (PatternLine line in _lines.Where(l => l != null))
            {
                line.Offset = Scale(line.Offset, scale);
                line.Spacing = Scale(line.Spacing, scale);
                line.Thickness = Scale(line.Thickness, scale);
            }
        }

        /// <summary>
        /// Creates a copy of the pattern with copies of its lines and outlines.
        /// </summary>
        public object Clone()
        {
            var copy = (Pattern)MemberwiseClone();
            copy._lines = _lines.Select(l => l?.Clone()).ToList();
            copy._outlines = _outlines.Select(o => o?.Clone()).ToList();
            return copy;
        }

        private static ValueHolderLight? Scale(ValueHolderLight? value, float scale)
        {
            if (!value.HasValue)
                return null;
            return new ValueHolderLight(value.Value.SIValue * scale, value.Value.Unit);
        }
    }
}
