using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Appearance
{
    /// <summary>
    /// A set of parallel hatch lines of a fill pattern. Unset values are null.
    /// </summary>
    [SerializedClass("patternline")]
    [Serializable]
    public class PatternLine
    {
        /// <summary>True when the lines are drawn.</summary>
        [Serialized("en")]
        public bool? Enabled { get; set; }

        /// <summary>Angle of the lines (radians).</summary>
        [Serialized("ang")]
        public ValueHolderLight? Angle { get; set; }

        /// <summary>Distance between the lines.</summary>
        [Serialized("sp")]
        public ValueHolderLight? Spacing { get; set; }

        /// <summary>Width of the lines.</summary>
        [Serialized("th")]
        public ValueHolderLight? Thickness { get; set; }

        /// <summary>Offset of the first line.</summary>
        [Serialized("off")]
        public ValueHolderLight? Offset { get; set; }

        /// <summary>Colour of the lines.</summary>
        [Serialized("col")]
        public Color3? Color { get; set; }

        /// <summary>
        /// Creates a copy of the line set.
        /// </summary>
        public PatternLine Clone()
        {
            return (PatternLine)MemberwiseClone();
        }
    }
}
