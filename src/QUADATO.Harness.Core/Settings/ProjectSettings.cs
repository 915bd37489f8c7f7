using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// Settings of a project: the global, rotation and shrink grids of its 2D drawings.
    /// </summary>
    [Serializable]
    public class ProjectSettings
    {
        /// <summary>Width of a cell of the global 2D grid (metres).</summary>
        public ValueHolder GridCellWidth2D { get; set; } = new ValueHolder(0.01, UNIT.MM);

        /// <summary>Height of a cell of the global 2D grid (metres).</summary>
        public ValueHolder GridCellHeight2D { get; set; } = new ValueHolder(0.01, UNIT.MM);

        /// <summary>Line width of the global 2D grid.</summary>
        public float GridLineWidth2D { get; set; }

        /// <summary>Line pattern of the global 2D grid.</summary>
        public EPattern GridLinePattern2D { get; set; } = EPattern.Solid;

        /// <summary>Line colour of the global 2D grid.</summary>
        public FlexColor GridLineColor2D { get; set; } = new FlexColor(0.75f, 0.75f, 0.75f);

        /// <summary>Angle between the rays of the local rotation grid (radians).</summary>
        public ValueHolder LRotGridAngleSpacing2D { get; set; } = new ValueHolder(Math.PI / 12, UNIT.DEG);

        /// <summary>Line width of the local rotation grid.</summary>
        public float LRotGridLineWidth2D { get; set; }

        /// <summary>Line pattern of the local rotation grid.</summary>
        public EPattern LRotGridLinePattern2D { get; set; } = EPattern.Solid;

        /// <summary>Line colour of the local rotation grid.</summary>
        public FlexColor LRotGridLineColor2D { get; set; } = new FlexColor(0.75f, 0.75f, 0.75f);

        /// <summary>Angle between the rays of the local shrink grid (radians).</summary>
        public ValueHolder LShrGridAngleSpacing2D { get; set; } = new ValueHolder(Math.PI / 12, UNIT.DEG);

        /// <summary>Ratio (percent) of the local shrink grid.</summary>
        public ValueHolder LShrGridPercentRatio2D { get; set; } = new ValueHolder(10.0);

        /// <summary>Multiple ratio of the local shrink grid.</summary>
        public int LShrGridMultipleRatio2D { get; set; } = 1;

        /// <summary>Line width of the local shrink grid.</summary>
        public float LShrGridLineWidth2D { get; set; }

        /// <summary>Line pattern of the local shrink grid.</summary>
        public EPattern LShrGridLinePattern2D { get; set; } = EPattern.Solid;

        /// <summary>Line colour of the local shrink grid.</summary>
        public FlexColor LShrGridLineColor2D { get; set; } = new FlexColor(0.75f, 0.75f, 0.75f);
    }
}
