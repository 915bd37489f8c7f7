/*
 * Draws decorated outline strips along the two sides of a hatched control path segment. Create
 * reads the first outline entry of the parent hatch's pattern and stops when that entry is missing
 * or not enabled. It then walks the parent's bend points in pairs and forms one two-point segment
 * per side. When width plus spacing is positive, CreateOutlineType replaces each side segment with
 * a sampled shape (sawtooth, pulse, sine wave, dots and so on), offset to the side chosen by
 * CalculateOrientationOfOutline. DrawOutline emits the result as a polyline or as circles, and the
 * plain side segment is drawn as well when the baseline flag is set.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Common.Persistence;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass(@"r2dchtcoutln")]
    public class R2DCHatchOutline : BaseTransform2DLayerRenderable
    {
        public R2DCHatchOutline()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Line, face and edge are OR-ed into the content flags rather than assigned, so any
            // flags already set are kept.
            _ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
            TransferSelection = true;
        }

        protected override void Create()
        {
            base.Create();
            var pattern = ParentHatch.Pattern;
            float thickness = 0;
            float outlineWidth = 0, spaceWidth = 0;
            bool enableOutline = false;
            bool tufCheck = false;

            // Only the first outline entry is used. Every optional field below falls back to zero
            // or false when unset, so an entry with Enabled unset draws nothing.
            if (pattern.Outlines[0] == null)
            {
                return;
            }

            if (pattern.Outlines[0].Thickness.HasValue)
            {
                thickness = pattern.Outlines[0].Thickness.Value.SIValue;
            }

            if (pattern.Outlines[0].Enabled.HasValue)
            {
                enableOutline = pattern.Outlines[0].Enabled.Value;
            }

            if (pattern.Outlines[0].Baseline.HasValue)
            {
                tufCheck = pattern.Outlines[0].Baseline.Value;
            }

            // Here width and spacing only feed overallW, which decides whether the side segments
            // get decorated at all.
            if (pattern.Outlines[0].Width.HasValue)
            {
                outlineWidth = (float)pattern.Outlines[0].Width.Value;
            }

            if (pattern.Outlines[0].Spacing.HasValue)
            {
                spaceWidth = (float)pattern.Outlines[0].Spacing.Value;
            }

            if (!enableOutline)
            {
                return;
            }

            // Line width and a solid pattern with butt caps are set before any geometry is
            // inserted, so they cover the whole outline.
            GraphicsLibrary.Instance.SetLineWidth(thickness, true);
            GraphicsLibrary.Instance.SetLinePattern(LPattern.SOLID, LCap.BUTT, LCap.BUTT);
            float overallW = outlineWidth + spaceWidth;
            List<Point3> pnts1 = new List<Point3>();
            List<Point3> pnts2 = new List<Point3>();
            // Each bend point holds one point per side, and each pair of consecutive bend points
            // gives one segment per side; for example, 4 bend points give 3 iterations.
            var bendPoints = ParentHatch.CalculateDrawPoints();
            BendPoint prevBendPoint = bendPoints[0];

            for (int i = 1; i < bendPoints.Count; i++)
            {
                BendPoint bendPoint = bendPoints[i];

                pnts1.Clear();
                pnts2.Clear();

                // Both side lists start at the end whose Side1 point has the smaller x, so
                // sampling runs along increasing x. On equal x the current bend point comes first.
                if (prevBendPoint.Side1Point.x < bendPoint.Side1Point.x)
                {
                    pnts1.Add(prevBendPoint.Side1Point);
                    pnts1.Add(bendPoint.Side1Point);
                    pnts2.Add(prevBendPoint.Side2Point);
                    pnts2.Add(bendPoint.Side2Point);
                }
                else
                {
                    pnts1.Add(bendPoint.Side1Point);
                    pnts1.Add(prevBendPoint.Side1Point);
                    pnts2.Add(bendPoint.Side2Point);
                    pnts2.Add(prevBendPoint.Side2Point);
                }

                // With width plus spacing at zero or below, the raw two-point side segments are
                // drawn unchanged.
                if (overallW > 0)
                {
                    // Orientation is taken from the ordered lists, so the two sides always get
                    // opposite normal signs.
                    CalculateOrientationOfOutline(pnts1, pnts2, out int orientation1, out int orientation2);

                    var res1 = CreateOutlineType(pattern, pnts1, orientation1);
                    var res2 = CreateOutlineType(pattern, pnts2, orientation2);

                    // With the baseline flag set, the undecorated segments are drawn too. This has
                    // to happen before pnts1 and pnts2 are replaced by the decorated lists.
                    if (tufCheck)
                    {
                        DrawOutline(pattern, pnts1);
                        DrawOutline(pattern, pnts2);
                    }

                    pnts1 = res1;
                    pnts2 = res2;
                }

                DrawOutline(pattern, pnts1);
                DrawOutline(pattern, pnts2);

                prevBendPoint = bendPoint;
            }
        }

        /// <summary>
        /// By default Orientation of outer border is on positive side and inner border is on negative side.
        /// This method determines on which side of P0P1 the second border lies and sets the orientations accordingly.
        /// </summary>
        private void CalculateOrientationOfOutline(List<Point3> pts1, List<Point3> pts2, out int orientation1, out int orientation2)
        {
            Vector2 vec1 = new Vector2(pts1[0].ToPoint2(), pts1[1].ToPoint2());
            Vector2 vec2 = new Vector2(pts1[0].ToPoint2(), pts2[0].ToPoint2());

            // A non-negative angle, including 0 for collinear vectors, gives the first side +1 and
            // the second side -1.
            if (vec1.GetMinimalAngleTo(vec2) >= 0)
            {
                orientation1 = 1;
                orientation2 = -1;
            }
            else
            {
                orientation1 = -1;
                orientation2 = 1;
            }
        }
        /// <summary>
        /// Method creates a point list based on pattern attribute and path.
        /// </summary>
        /// <param name="normalSide">-1 for inner line
        ///                           1 for outer line</param>
        private List<Point3> CreateOutlineType(Pattern pattern, List<Point3> pnts, int normalSide)
        {
            // Tooth length and height default to 0.01 and spacing to 0 when the outline leaves
            // them unset.
            Point3ListUnique pList = new Point3ListUnique();
            float len = 0.01f;
            float hght = 0.01f;
            float spaceW = 0;

            if (pattern.Outlines[0].Width != null)
            {
                len = pattern.Outlines[0].Width.Value.SIValue;
            }

            if (pattern.Outlines[0].Height != null)
            {
                hght = pattern.Outlines[0].Height.Value.SIValue;
            }

            if (pattern.Outlines[0].Spacing != null)
            {
                spaceW = (float)pattern.Outlines[0].Spacing.Value;
            }

            // TypicalTypeC only draws straight pieces, so spacing just changes the number of
            // pieces. A spacing under 0.02 is raised to 0.1; with len 0.01 the period then becomes
            // 0.11.
            if (pattern.Outlines[0].OutlineType != null)
            {
                if (pattern.Outlines[0].OutlineType.Value == OutlineType.TypicalTypeC)
                {
                    if (spaceW < 0.02f)
                    {
                        spaceW = 0.1f;
                    }
                }
            }

            for (int i = 0; i < pnts.Count() - 1; i++)
            {
                Point3 startPoint = pnts[i];
                Point3 endPoint = pnts[i + 1];
                Vector3 vec = new Vector3(startPoint, endPoint);

                // vecN is perpendicular to vec in the xy plane with z dropped. normalSide flips
                // it, so the two sides are offset in opposite directions.
                var vecN = normalSide * (new Vector3(vec.y, -vec.x, 0f));

                float dist = Math3D.Distance(startPoint, endPoint);
                // One pattern period is tooth length plus spacing. A zero period is replaced by
                // 0.005 so the division below stays finite.
                float yWidth = len + spaceW;

                if (yWidth == 0f)
                {
                    yWidth = 0.005f;
                }
                
                int scCount = 0;

                if (dist != 0f && yWidth != 0f)
                {
                    // The period count rounds up. For example, dist 0.05 with len 0.01 and spacing
                    // 0.005 gives yWidth 0.015 and 0.05/0.015 = 3.33, so 4 periods starting at 0,
                    // 0.015, 0.03 and 0.045. A zero-length segment gets no periods.
                    scCount = (int)System.Math.Ceiling(dist / yWidth);
                }

                for (int j = 0; j < scCount; j++)
                {
                    float widht = j * yWidth;
                    var tp = new Point3(startPoint);

                    // The first period starts exactly at startPoint, without going through
                    // GetRelativePoint.
                    if (widht > 0)
                    {
                        tp = Math3D.GetRelativePoint(startPoint, vec, widht);
                    }

                    // A period start beyond the segment end stops sampling. If that happens at j
                    // == 0, the segment collapses to its two ends.
                    if (Math3D.Distance(startPoint, tp) > Math3D.Distance(startPoint, endPoint))
                    {
                        if (j == 0)
                        {
                            pList.Add(startPoint);
                        }

                        pList.Add(endPoint);
                        break;
                    }

                    // Each case appends one period's points starting at tp. The IsPointInDistance
                    // checks fall back to endPoint when a full tooth no longer fits before the
                    // segment end.
                    switch (pattern.Outlines[0].OutlineType)
                    {
                        // ObliqueTrackL is a sawtooth whose raised point sits above the start of
                        // the tooth and drops back to the base line len later.
                        case OutlineType.ObliqueTrackL:
                            pList.Add(tp);
                            if (IsPointInDistance(startPoint, endPoint , Math3D.GetRelativePoint(tp, vec, len)))
                            {
                                pList.Add(Math3D.GetRelativePoint(tp, vecN, hght));
                                var p1 = (Math3D.GetRelativePoint(tp, vec, len));

                                pList.Add((Math3D.Distance(startPoint, p1) > dist) ? endPoint : p1);
                            }
                            else
                            {
                                pList.Add(endPoint);
                            }
                            break;
                        // ObliqueTrackR puts the raised point above the far end p1 of the tooth
                        // instead.
                        case OutlineType.ObliqueTrackR:
                            pList.Add(tp);

                            if (IsPointInDistance(startPoint, endPoint, Math3D.GetRelativePoint(tp, vec, len)))
                            {
                                var p1 = (Math3D.GetRelativePoint(tp, vec, len));
                                if (Math3D.Distance(startPoint, p1) > dist) { p1 = endPoint; }

                                pList.Add(Math3D.GetRelativePoint(p1, vecN, hght));
                                pList.Add(p1);

                            }
                            else
                            {
                                pList.Add(endPoint);
                            }
                            break;
                        // DoubleObliqueTrack is a triangle with its peak above the midpoint of the
                        // tooth.
                        case OutlineType.DoubleObliqueTrack:
                            pList.Add(tp);
                            if (IsPointInDistance(startPoint, endPoint, Math3D.GetRelativePoint(tp, vec, len)))
                            {
                                var p1 = (Math3D.GetRelativePoint(tp, vec, len));
                                if (Math3D.Distance(startPoint, p1) > dist) { p1 = endPoint; }

                                var pn = Math2D.GetPointBetween(tp, p1);

                                pList.Add(Math3D.GetRelativePoint(pn, vecN, hght));
                                pList.Add(p1);

                            }
                            else
                            {
                                pList.Add(endPoint);
                            }
                            break;
                        // TypicalTypeA is a rectangular pulse of width len and height hght, traced
                        // base, up, across, down.
                        case OutlineType.TypicalTypeA:
                            pList.Add(tp);
                            if (IsPointInDistance(startPoint, endPoint, Math3D.GetRelativePoint(tp, vec, len)))
                            {
                                var p2 = Math3D.GetRelativePoint(tp, vecN, hght);
                                pList.Add(p2);
                                
                                var p1 = MakeCorrectDis(startPoint, endPoint, dist, Math3D.GetRelativePoint(tp, vec, len));
                                var p3 = Math3D.GetRelativePoint(p1, vecN, hght);

                                pList.Add(p3);
                                pList.Add(p1);
                            }
                            else
                            {
                                pList.Add(endPoint);
                            }
                            break;
                        // LineA yields only points, at the middle of each period of len plus
                        // spacing, with the period end clamped to the segment end. DrawOutline
                        // later turns these points into dots.
                        case OutlineType.LineA:
                            var p4 = MakeCorrectDis(startPoint, endPoint, dist, Math3D.GetRelativePoint(tp, vec, len + spaceW));
                            if (IsPointInDistance(startPoint, endPoint, p4))
                            {
                                var tP1 = Math2D.GetPointBetween(tp, p4);
                                pList.Add(tP1);
                            }
                            var tP2 = Math2D.GetPointBetween(tp, p4);
                            pList.Add(tP2);

                            break;
                        // TypicalTypeC repeats the segment's two ends for every period, which
                        // gives a straight line.
                        case OutlineType.TypicalTypeC:
                            pList.Add(startPoint);
                            pList.Add(endPoint);
                            break;
                        // TypicalTypeD is one full sine wave per period, built from two half waves
                        // of len/2 each. The second half wave has the normal reversed, and the
                        // period ends at tp + len, clamped.
                        case OutlineType.TypicalTypeD:
                            if (IsPointInDistance(startPoint, endPoint, Math3D.GetRelativePoint(tp, vec, len)))
                            {
                                var prp1 = Math3D.GetRelativePoint(tp, vec, len*0.5f);
                                pList.AddRange(GenerateSin(tp, (prp1), vecN, len * 0.5f, hght, startPoint, endPoint, dist));
                                var Np1 = Math3D.GetRelativePoint(prp1, vec, len * 0.5f);
                                pList.AddRange(GenerateSin(prp1, Np1, vecN * -1, len * 0.5f, hght, startPoint, endPoint, dist));
                                var p2 = MakeCorrectDis(startPoint, endPoint, dist, Math3D.GetRelativePoint(tp, vec, len));
                                pList.Add(p2);

                            } else
                            {
                                pList.Add(tp);
                                pList.Add(endPoint);
                            }
                            break;
                        // TypicalTypeB is a single half-sine bump spanning len, followed by its
                        // end point.
                        case OutlineType.TypicalTypeB:
                            if (IsPointInDistance(startPoint, endPoint, Math3D.GetRelativePoint(tp, vec, len)))
                            {
                                var p1 = Math3D.GetRelativePoint(tp, vec, len);
                                pList.AddRange(GenerateSin(tp, p1, vecN, len, hght, startPoint, endPoint, dist));

                                var p2 = MakeCorrectDis(startPoint, endPoint, dist, Math3D.GetRelativePoint(tp, vec, len));
                                pList.Add(p2);
                            }
                            else
                            {
                                pList.Add(tp);
                                pList.Add(endPoint);
                            }
                            break;
                        default:
                            break;
                    }
                   }
            }

            // The segment end is appended last so the list reaches it even when the final period
            // stopped short.
            if (pnts.Count > 0)
            {
                pList.Add(pnts.Last());
            }

            return pList.GetList();
        }

        /// <summary>
        /// Returns true only when p1 is strictly closer to sp than ep is. Only distances are
        /// compared, not direction.
        /// </summary>
        private bool IsPointInDistance(Point3 sp, Point3 ep, Point3 p1)
        {
            return Math3D.Distance(sp, ep) > Math3D.Distance(sp, p1);
        }

        /// <summary>
        /// Samples 12 points at i*width/12 along p1→p2, each clamped to ep and lifted along vN by
        /// hght*sin(15°·i). Angles run from 0° to 165°, so the return to the base line comes from
        /// the point the caller appends next. At i = 6 the lift is the full hght.
        /// </summary>
        private List<Point3> GenerateSin(Point3 p1, Point3 p2, Vector3 vN, float width, float hght, Point3 sp, Point3 ep, float length)
        {
            List<Point3> pnts = new List<Point3>();
            Vector3 vec = new Vector3(p1, p2);

            for (int i = 0; i < 12; i++)
            {
                var wd = width / 12;
                float cWD = wd * i;
                Point3 METC = Math3D.GetRelativePoint(p1, vec, cWD);
                // Clamping keeps samples from running past the segment end when a wave is cut
                // short.
                METC = MakeCorrectDis(sp, ep, length, METC);
                float sin = (float)System.Math.Sin(15 * System.Math.PI / 180 * i);

                Point3 temPnt = Math3D.GetRelativePoint(METC, vN, hght * sin);
                pnts.Add(temPnt);
            }
            return pnts;
        }

        /// <summary>
        /// Replaces p1 with ep when p1 lies farther from sp than ep does; only distances are
        /// compared.
        /// </summary>
        private Point3 MakeCorrectDis(Point3 sp, Point3 ep, float length, Point3 p1)
        {
            if (Math3D.Distance(sp, p1) > Math3D.Distance(sp, ep))
            {
                p1 = ep;
            }

            return p1;
        }

        private void DrawOutline(Pattern pattern, List<Point3> pts)
        {
            // The default height of 0.01 matches the one used in CreateOutlineType.
            float height = 0.01f;

            if (pattern.Outlines[0].Height != null)
            {
                height = pattern.Outlines[0].Height.Value.SIValue;
            }

            switch (pattern.Outlines[0].OutlineType)
            {
                // Draws a circle of radius height/2 at every point except the last. For decorated
                // lists, that last point is the segment end appended by CreateOutlineType.
                case OutlineType.LineA:
                    for (int i = 0; i < (pts.Count - 1); i++)
                    {
                        GraphicsLibrary.Instance.InsertCircle(pts[i], height * 0.5f);
                    }

                    break;
                default:
                    // Other types become one polyline that skips points failing IsValid. A
                    // single-point list draws nothing.
                    if(pts.Count > 1)
                    {
                        List<Point3> vpts = new List<Point3>();

                        for(int i =0; i < pts.Count; i++)
                        {
                            if(pts[i].IsValid())
                            {
                                vpts.Add(pts[i]);
                            }
                        }

                        if (vpts.Count > 0)
                        {
                            GraphicsLibrary.Instance.InsertPolyline(vpts.ToArray());
                        }
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// The as cast yields null when Parent is not an R2DcHatchedControlPathSegment.
        /// </summary>
        private R2DcHatchedControlPathSegment ParentHatch => Parent as R2DcHatchedControlPathSegment;
    }
}
