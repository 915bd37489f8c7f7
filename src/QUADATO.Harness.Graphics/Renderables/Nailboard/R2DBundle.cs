/*
 * Persisted as "r2_bundle": a channel variant that forwards every constructor to R2DChannel,
 * reports the workplace rim style and ignores flip requests.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_bundle")]
    public class R2DBundle : R2DChannel
    {
        /// <summary>
        /// Overrides the channel's rim style with WORKPLACE, where R2DCable returns CABLE from the
        /// same property.
        /// </summary>
        protected override RimStyle RIM_STYLE
        {
            get { return RimStyle.WORKPLACE; }
        }

        public R2DBundle() : base()
        {
        }

        /// <summary>
        /// The fill pattern is passed through here, whereas the cable constructors always pass
        /// null.
        /// </summary>
        public R2DBundle(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, Core.Appearance.Pattern fillPattern, bool register)
            : base(segmentInfos, segHatchCfg, fillPattern, register)
        {
        }

        public R2DBundle(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, Core.Appearance.Pattern fillPattern, float width, LPattern pattern, FlexColor color, bool register)
            : base(segmentInfos, segHatchCfg, fillPattern, width, pattern, color, register)
        {
        }

        /// <summary>
        /// Because the base is not called, a flip leaves the bundle's points unchanged.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // nothing: must be prevented
        }
    }
}
