using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// Settings of the library editor: backgrounds and grids of its views, and the sizes, colours and
    /// name prefixes of handles, mounting points and pins.
    /// </summary>
    [Serializable]
    public class LibrarySettings
    {
        private static readonly LibrarySettings _instance = new LibrarySettings();

        /// <summary>
        /// The library settings.
        /// </summary>
        public static LibrarySettings Instance
        {
            get { return _instance; }
        }

        /// <summary>True when the axis triad is shown in 3D views.</summary>
        public bool AxisTriadVisible { get; set; } = true;

        /// <summary>True when the navigation cube is shown in 3D views.</summary>
        public bool NavigationCubeVisible { get; set; } = true;

        /// <summary>Background colour of 2D views.</summary>
        public FlexColor Background2DColor1 { get; set; } = new FlexColor(1f, 1f, 1f);

        /// <summary>First (top) background colour of 3D views.</summary>
        public FlexColor Background3DColor1 { get; set; } = new FlexColor(0.85f, 0.9f, 1f);

        /// <summary>Second (bottom) background colour of 3D views.</summary>
        public FlexColor Background3DColor2 { get; set; } = new FlexColor(1f, 1f, 1f);

        /// <summary>Size of the 2D background sheet.</summary>
        public BackgroundSize BackgroundSize2D { get; set; } = new BackgroundSize();

        /// <summary>Line width of the 2D background sheet.</summary>
        public float BackgroundLineWidth2D { get; set; }

        /// <summary>Line pattern of the 2D background sheet.</summary>
        public LPattern BackgroundLinePattern2D { get; set; } = LPattern.Solid;

        /// <summary>Line colour of the 2D background sheet.</summary>
        public FlexColor BackgroundLineColor2D { get; set; } = new FlexColor(0f, 0f, 0f);

        /// <summary>Width of a cell of the 2D grid (metres).</summary>
        public ValueHolder GridCellWidth2D { get; set; } = new ValueHolder(0.01, UNIT.MM);

        /// <summary>Height of a cell of the 2D grid (metres).</summary>
        public ValueHolder GridCellHeight2D { get; set; } = new ValueHolder(0.01, UNIT.MM);

        /// <summary>Line width of the 2D grid.</summary>
        public float GridLineWidth2D { get; set; }

        /// <summary>Line pattern of the 2D grid.</summary>
        public EPattern GridLinePattern2D { get; set; } = EPattern.Solid;

        /// <summary>Line colour of the 2D grid.</summary>
        public FlexColor GridLineColor2D { get; set; } = new FlexColor(0.75f, 0.75f, 0.75f);

        /// <summary>Size of the markers of connect points.</summary>
        public float ConnectPointSize { get; set; } = 1f;

        /// <summary>Colour of the end points of leading paths.</summary>
        public FlexColor DefaultEndPointColor { get; set; } = new FlexColor(1f, 0f, 0f);

        /// <summary>Size of handles (metres).</summary>
        public ValueHolder HandleSize { get; set; } = new ValueHolder(0.002, UNIT.MM);

        /// <summary>Colour of handles.</summary>
        public FlexColor HandleColor { get; set; } = new FlexColor(0f, 0.6f, 0f);

        /// <summary>Name prefix of handles.</summary>
        public string HandleNamePrefix { get; set; } = "H";

        /// <summary>Size of the main handle (metres).</summary>
        public ValueHolder MainHandleSize { get; set; } = new ValueHolder(0.003, UNIT.MM);

        /// <summary>Colour of the main handle.</summary>
        public FlexColor MainHandleColor { get; set; } = new FlexColor(0f, 0f, 0.8f);

        /// <summary>Name prefix of the main handle.</summary>
        public string MainHandleNamePrefix { get; set; } = "MH";

        /// <summary>Size of mounting points (metres).</summary>
        public ValueHolder MountingPointSize { get; set; } = new ValueHolder(0.002, UNIT.MM);

        /// <summary>Colour of mounting points.</summary>
        public FlexColor MountingPointColor { get; set; } = new FlexColor(0.8f, 0.4f, 0f);

        /// <summary>Name prefix of mounting points.</summary>
        public string MountingPointPrefix { get; set; } = "MP";

        /// <summary>Size of pins (metres).</summary>
        public ValueHolder PinSize { get; set; } = new ValueHolder(0.001, UNIT.MM);

        /// <summary>Name prefix of pins.</summary>
        public string PinNamePrefix { get; set; } = "Pin";
    }
}
