using System;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// Settings of the design studio: backgrounds of its views, the defaults of BOM annotations and
    /// the settings of the open project.
    /// </summary>
    [Serializable]
    public class StudioSettings
    {
        private static readonly StudioSettings _instance = new StudioSettings();

        /// <summary>
        /// The studio settings.
        /// </summary>
        public static StudioSettings Instance
        {
            get { return _instance; }
        }

        /// <summary>True when the axis triad is shown in 3D views.</summary>
        public bool AxisTriadVisible { get; set; } = true;

        /// <summary>True when the navigation cube is shown in 3D views.</summary>
        public bool NavigationCubeVisible { get; set; } = true;

        /// <summary>Background colour of cable drawings.</summary>
        public FlexColor BackgroundCableDrawingColor1 { get; set; } = new FlexColor(1f, 1f, 1f);

        /// <summary>Background colour of nailboards.</summary>
        public FlexColor BackgroundNBColor1 { get; set; } = new FlexColor(1f, 1f, 1f);

        /// <summary>First (top) background colour of the workdesk.</summary>
        public FlexColor BackgroundDSKColor1 { get; set; } = new FlexColor(0.85f, 0.9f, 1f);

        /// <summary>Second (bottom) background colour of the workdesk.</summary>
        public FlexColor BackgroundDSKColor2 { get; set; } = new FlexColor(1f, 1f, 1f);

        /// <summary>First (top) background colour of the workspace.</summary>
        public FlexColor BackgroundWSPColor1 { get; set; } = new FlexColor(0.85f, 0.9f, 1f);

        /// <summary>Second (bottom) background colour of the workspace.</summary>
        public FlexColor BackgroundWSPColor2 { get; set; } = new FlexColor(1f, 1f, 1f);

        /// <summary>Frame of new BOM annotations.</summary>
        public AnnotationFrameType BomAnFrameType { get; set; } = AnnotationFrameType.Rectangle;

        /// <summary>End of the leader line of new BOM annotations.</summary>
        public AnnotationEndType BomAnEndType { get; set; } = AnnotationEndType.Arrow;

        /// <summary>Settings of the open project; null when no project is open.</summary>
        public ProjectSettings Project { get; set; }
    }
}
