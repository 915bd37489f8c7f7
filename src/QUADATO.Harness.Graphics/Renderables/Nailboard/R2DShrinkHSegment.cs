/*
 * Draws a harness segment with a gap cut out of its middle for a shrink marker. Each drawing step
 * of the base segment (main line, rim line, rim twist) first asks ComputeGapBorders for the two
 * points where the drawn line meets the gap edges. If both are valid, the piece is drawn in two
 * halves on either side of the gap; otherwise the base drawing is used unchanged. The gap uses the
 * same width rule as the shrink channel marker: 0.0025, or a third of the segment length when that
 * is smaller.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_shrhsegment")]
    public class R2DShrinkHSegment : R2DHSegment
    {
        public R2DShrinkHSegment()
        {
        }
        public R2DShrinkHSegment(HSegmentInfo segment, RimStyle rimStyle, SegHatchConfig segHatchCfg, float width, LPattern pattern, FlexColor color, QUADATO.Harness.Core.Appearance.Pattern fillPattern)
            : base(segment, rimStyle, segHatchCfg, width, pattern, color, fillPattern)
        {
        }

        protected override void InsertMainLine(Point3 startPt, Point3 endPt)
        {
            Point3 startPtX;
            Point3 endPtX;
            ComputeGapBorders(startPt, endPt, out startPtX, out endPtX);
            if (startPtX.IsValid() && endPtX.IsValid())
            {
                GraphicsLibrary.Instance.InsertLine(startPt, startPtX);
                GraphicsLibrary.Instance.InsertLine(endPtX, endPt);
            }
            else
                base.InsertMainLine(startPt, endPt);
        }

        protected override void InsertRimLine(Point3 startPt, Point3 endPt)
        {
            Point3 startPtX;
            Point3 endPtX;
            ComputeGapBorders(startPt, endPt, out startPtX, out endPtX);
            if (startPtX.IsValid() && endPtX.IsValid())
            {
                base.InsertRimLine(startPt, startPtX);
                base.InsertRimLine(endPtX, endPt);
            }
            else
                base.InsertRimLine(startPt, endPt);
        }

        protected override void InsertRimTwist(Point3 startPt, Point3 startPtIn, Point3 startPtOut, Point3 endPt, Vector3 dir, float rimHeight, float rimStep)
        {
            Point3 startPtX;
            Point3 endPtX;
            ComputeGapBorders(startPt, endPt, out startPtX, out endPtX);
            if (startPtX.IsValid() && endPtX.IsValid())
            {
                // The second half needs its own inner and outer points at the far gap border, set
                // rimHeight to either side of dir, because the passed-in ones belong to startPt.
                Point3 relativePoint1 = Math2D.GetRelativePoint(endPtX, (-dir.Y), dir.X, rimHeight);
                Point3 relativePoint2 = Math2D.GetRelativePoint(endPtX, dir.Y, (-dir.X), rimHeight);
                base.InsertRimTwist(startPt, startPtIn, startPtOut, startPtX, dir, rimHeight, rimStep);
                base.InsertRimTwist(endPtX, relativePoint1, relativePoint2, endPt, dir, rimHeight, rimStep);
            }
            else
                base.InsertRimTwist(startPt, startPtIn, startPtOut, endPt, dir, rimHeight, rimStep);
        }
        /// <summary>
        /// The gap is centred on the midpoint of _segment itself, not of the passed line, so main
        /// and rim lines share the same borders; e.g. a 0.012 segment puts them at 0.00475 and
        /// 0.00725 from its start.
        /// </summary>
        private void ComputeGapBorders(Point3 startPt, Point3 endPt, out Point3 startPtX, out Point3 endPtX)
        {
            Vector3 vector3 = new Vector3(_segment.StartPoint, _segment.EndPoint);
            float length = vector3.Length;
            float width = 0.0025f < length / 3.0f ? 0.0025f : length / 3f;
            Point3 relativePoint1 = Math2D.GetRelativePoint(_segment.StartPoint, vector3, (length - width) / 2f);
            Point3 relativePoint2 = Math2D.GetRelativePoint(_segment.StartPoint, vector3, (length + width) / 2f);
            // Finds where the given line meets each border, with the segment direction passed
            // along; callers check IsValid and draw the line whole when either point fails.
            startPtX = Math2D.GetCrossSectionsPoint(startPt, endPt, relativePoint1, vector3);
            endPtX = Math2D.GetCrossSectionsPoint(startPt, endPt, relativePoint2, vector3);
        }
    }
}
