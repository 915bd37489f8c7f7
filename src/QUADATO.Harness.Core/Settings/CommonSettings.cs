using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// Settings common to all views: sizes of manipulators and points, name separators and colours.
    /// </summary>
    [Serializable]
    public class CommonSettings
    {
        /// <summary>
        /// Size of manipulators and key points on the screen. Older and newer names of the same size
        /// have the same value.
        /// </summary>
        public enum ManipSize
        {
            /// <summary>Half of normal.</summary>
            TINY = 0,
            /// <summary>Three quarters of normal.</summary>
            SMALL = 1,
            /// <summary>Normal size.</summary>
            NORMAL = 2,
            /// <summary>One and a half of normal.</summary>
            BIG = 3,
            /// <summary>Twice normal.</summary>
            HUGE = 4,
            /// <summary>Half of normal (newer name).</summary>
            Small = TINY,
            /// <summary>Three quarters of normal (newer name).</summary>
            Half = SMALL,
            /// <summary>Normal size (newer name).</summary>
            Normal = NORMAL,
            /// <summary>One and a half of normal (newer name).</summary>
            High = BIG,
            /// <summary>Twice normal (newer name).</summary>
            Large = HUGE
        }

        /// <summary>
        /// Size of the manipulators.
        /// </summary>
        public ManipSize ManipulatorSize { get; set; } = ManipSize.NORMAL;

        /// <summary>
        /// Size of the key points.
        /// </summary>
        public ManipSize KeyPointRadius { get; set; } = ManipSize.NORMAL;

        /// <summary>
        /// Size of the grip points.
        /// </summary>
        public ManipSize GripPointSize { get; set; } = ManipSize.NORMAL;

        /// <summary>
        /// Separator between the type name and the number of generated names ("Line_1").
        /// </summary>
        public string NameSeparator { get; set; } = "_";

        /// <summary>
        /// Separator between the connection point designations of a pin.
        /// </summary>
        public string ConnPointDesignationsSeparator { get; set; } = ",";

        /// <summary>
        /// True when the graphics controls use display lists (SDL).
        /// </summary>
        public bool SDL { get; set; } = true;

        /// <summary>
        /// Default colour of objects without an own colour.
        /// </summary>
        public FlexColor DefaultColor { get; set; } = new FlexColor(0.7f, 0.7f, 0.7f);

        /// <summary>
        /// Size of the centre planes in 3D views (metres).
        /// </summary>
        public ValueHolder CenterPlaneSize3D { get; set; } = new ValueHolder(0.1, UNIT.MM);

        /// <summary>
        /// Font of the measures in 3D views.
        /// </summary>
        public FlexFont MeasureFont3D { get; set; } = FlexFont.Default;
    }
}
