using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Appearance
{
    /// <summary>
    /// An outline of a fill pattern: shapes repeated along both sides of a segment. Unset values are null.
    /// </summary>
    [SerializedClass("patternoutline")]
    [Serializable]
    public class PatternOutline
    {
        /// <summary>True when the outline is drawn.</summary>
        [Serialized("en")]
        public bool? Enabled { get; set; }

        /// <summary>True when the base line under the shapes is drawn.</summary>
        [Serialized("base")]
        public bool? Baseline { get; set; }

        /// <summary>Shape repeated along the outline.</summary>
        [Serialized("type")]
        public OutlineType? OutlineType { get; set; }

        /// <summary>Offset of the outline from the side of the segment.</summary>
        [Serialized("off")]
        public ValueHolderLight? Offset { get; set; }

        /// <summary>Line width of the outline.</summary>
        [Serialized("th")]
        public ValueHolderLight? Thickness { get; set; }

        /// <summary>Length of one shape along the outline.</summary>
        [Serialized("w")]
        public ValueHolderLight? Width { get; set; }

        /// <summary>Height of the shapes across the outline.</summary>
        [Serialized("h")]
        public ValueHolderLight? Height { get; set; }

        /// <summary>Space between two shapes.</summary>
        [Serialized("sp")]
        public ValueHolderLight? Spacing { get; set; }

        /// <summary>Colour of the outline.</summary>
        [Serialized("col")]
        public Color3? Color { get; set; }

        /// <summary>
        /// Creates a copy of the outline.
        /// </summary>
        public PatternOutline Clone()
        {
            return (PatternOutline)MemberwiseClone();
        }
    }
}
