using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// Hatching of harness segments in a 2D drawing: angle and distance of the lines, their width,
    /// pattern and colour, and whether lines cross.
    /// </summary>
    [SerializedClass("seghatchcfg")]
    [Serializable]
    public class SegHatchConfig
    {
        [Serialized("en")]
        private bool _enabled;

        [Serialized("ang")]
        private ValueHolder _angle = new ValueHolder(Math.PI / 4, UNIT.DEG);

        [Serialized("dist")]
        private ValueHolder _linesDistance = new ValueHolder(0.001, UNIT.MM);

        [Serialized("lw")]
        private ValueHolder _lineWidth = new ValueHolder(0.0, UNIT.MM);

        [Serialized("col")]
        private FlexColor _color = new FlexColor(0f, 0f, 0f);

        [Serialized("lp")]
        private LPattern _linePattern = LPattern.Solid;

        [Serialized("cross")]
        private bool _cross;

        [Serialized("legacy")]
        private bool _isLegacy;

        /// <summary>True when segments are hatched.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>Angle of the hatch lines (radians).</summary>
        public float Angle
        {
            get { return (float)_angle.NumVal; }
            set { _angle.NumVal = value; }
        }

        /// <summary>Angle of the hatch lines, with its unit.</summary>
        public ValueHolder Angle_VH
        {
            get { return _angle; }
            set { _angle = value ?? new ValueHolder(0.0, UNIT.DEG); }
        }

        /// <summary>Distance between the hatch lines (metres).</summary>
        public float LinesDistance
        {
            get { return (float)_linesDistance.NumVal; }
            set { _linesDistance.NumVal = value; }
        }

        /// <summary>Distance between the hatch lines, with its unit.</summary>
        public ValueHolder LinesDistance_VH
        {
            get { return _linesDistance; }
            set { _linesDistance = value ?? new ValueHolder(0.0, UNIT.MM); }
        }

        /// <summary>Width of the hatch lines, with its unit.</summary>
        public ValueHolder LineWidth_VH
        {
            get { return _lineWidth; }
            set { _lineWidth = value ?? new ValueHolder(0.0, UNIT.MM); }
        }

        /// <summary>Colour of the hatch lines.</summary>
        public FlexColor Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>Pattern of the hatch lines.</summary>
        public LPattern LinePattern
        {
            get { return _linePattern; }
            set { _linePattern = value; }
        }

        /// <summary>True when a second set of lines crosses the first at a right angle.</summary>
        public bool Cross
        {
            get { return _cross; }
            set { _cross = value; }
        }

        /// <summary>True when the hatch comes from the older settings (before fill patterns), so its lines are kept.</summary>
        public bool IsLegacy
        {
            get { return _isLegacy; }
            set { _isLegacy = value; }
        }
    }
}
