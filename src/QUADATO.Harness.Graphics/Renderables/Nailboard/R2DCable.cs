/*
 * Persisted as "r2_cable": a channel variant with the cable rim style, no fill pattern from its
 * constructors, and no flipping. Each constructor registers a handler that maps a value stored
 * under the removed field name "segmentInfos" onto _segmentInfos.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Represents a renderable cable within a nailboard.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_cable")]
    public class R2DCable : R2DChannel
    {
        protected override RimStyle RIM_STYLE
        {
            get { return RimStyle.CABLE; }
        }

        public R2DCable() : base()
        {
            InitializeRemovedFields();
        }

        /// <summary>
        /// Passes null as the fill pattern, so these constructors never give a cable one.
        /// </summary>
        public R2DCable(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, bool register)
            : base(segmentInfos, segHatchCfg, null, register)
        {
            InitializeRemovedFields();
        }

        public R2DCable(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, float width, LPattern pattern, FlexColor color, bool register)
            : base(segmentInfos, segHatchCfg, null, width, pattern, color, register)
        {
            InitializeRemovedFields();
        }

        private void InitializeRemovedFields()
        {
            // The value is cast with as, so a value of another type sets _segmentInfos to null
            // instead of throwing.
            this.AddRemovedField("segmentInfos", typeof(List<HSegmentInfo>), value =>
            { _segmentInfos = value as List<HSegmentInfo>; });
        }

        /// <summary>
        /// Because the base is not called, the cable's points stay unchanged on a flip.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // nothing: must be prevented
        }
    }
}
