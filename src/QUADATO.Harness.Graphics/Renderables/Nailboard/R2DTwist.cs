using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Channel renderable drawn with rectangular flaps. Everything except the rim style and the
    /// disabled flipping comes from R2DChannel.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_twistah")]
    public class R2DTwist : R2DChannel 
    {
        /// <summary>
        /// The rim style of this channel renderable is on <see cref="RimStyle.RectangularFlaps"/> to indicate a
        /// straightening twist of a wire bundle (opposing open flaps with dots)
        /// </summary>
        protected override RimStyle RIM_STYLE => RimStyle.RectangularFlaps;

        #region Constructors
        public R2DTwist(){}
        public R2DTwist(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, Core.Appearance.Pattern fillPattern, bool register) 
            : base(segmentInfos, segHatchCfg, fillPattern, register){}

        /// <summary>
        /// This overload passes null as the fill pattern to the base, so only the width, line
        /// pattern and color style it.
        /// </summary>
        public R2DTwist(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, 
            float width, LPattern pattern, FlexColor color, bool register) 
            : base(segmentInfos, segHatchCfg, null, width, pattern, color, register){}
        #endregion

        /// <summary>
        /// Flipping is disabled for channel segment renderables because at this level we don't have a direct connection
        /// to the parent harness to be flipped and the selection scene. The channel segments are merely parts of a
        /// larger, flippable, harness.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
