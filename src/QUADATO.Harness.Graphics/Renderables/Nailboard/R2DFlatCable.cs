/*
 * Draws a flat cable in 2D as outline lines, plus one segment-hatch child and one pattern-fill
 * child per segment, from a list of HFlatInfo nodes that form a tree. Each node names its parent
 * through PrevInd and stores, as PrevObesity, the width of the segment that reaches it. Create
 * starts at node 0 and passes the outline to CreateToSplit, which walks each chain, cuts corners
 * at fold nodes, and at Normal nodes splits the cable end among the children and recurses into
 * each. Every drawn segment places the next hatch/fill pair through CreateHatching, using a
 * counter shared across the recursion, so the child lists must hold at least one pair per segment.
 * A rim line next to one side follows the first wire and switches sides when a LeftUp or RightUp
 * fold turns the cable over.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Class representing the flat 2D cable.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_cable_f")]
    public class R2DFlatCable : BaseWorkStatic2DRenderable
    {
        /// <summary>
        /// Special hardcoded distance of the rims from the cable starting point. The reason is that some parts are hidden
        /// beneath the wire ends and some part.
        /// </summary>
        private const float RIM_DIST_WITHOUT_WIRES = 0.0025f;

        #region fields

        /// <summary>
        /// The flat infos.
        /// </summary>
        [SerializedAttribute("ptsf")]
        protected List<HFlatInfo> _flatInfos;

        /// <summary>
        /// The segment hatch configuration.
        /// </summary>
        [SerializedAttribute("seghatchf")]
        protected SegHatchConfig _segHCfg;

        /// <summary>
        /// The rim thickness. Distance from the cable border.
        /// </summary>
        [SerializedAttribute("w1width")]
        protected float _rimOffset;

        /// <summary>
        /// The fill pattern.
        /// </summary>
        [SerializedAttribute("fillpattern")]
        protected QUADATO.Harness.Core.Appearance.Pattern _fillPattern;
        #endregion

        #region renderables fields

        /// <summary>
        /// The segment hatch renderables.
        /// </summary>
        [NonSerialized]
        protected List<R2DSegmentHatch> _segHRndrs;

        /// <summary>
        /// The pattern fill renderables.
        /// </summary>
        [NonSerialized]
        protected List<R2DPatternFill> _pfHRndrs;
        #endregion

        #region properties

        /// <summary>
        /// Gets/sets the flat infos.
        /// </summary>
        public List<HFlatInfo> FlatInfos
        {
            get
            {
                return _flatInfos;
            }
            set
            {
                _flatInfos = value;
                // Tops up the hatch and fill children to one pair per segment of the new list. A
                // shorter list leaves the surplus children in place. Nothing is added while the
                // child lists are still null.
                AddMissingRenderables();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Gets/sets segment hatch configuration.
        /// </summary>
        public SegHatchConfig SegmentHatchConfig
        {
            get
            {
                return _segHCfg;
            }
            set
            {
                _segHCfg = value;
                // Pushes the new config to each existing hatch child, so the list must already
                // exist, as it does after a node-based constructor or AfterEstablished.
                foreach (var rs in _segHRndrs)
                {
                    rs.SegmentHatchConfig = value;
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Gets/sets the fill pattern.
        /// </summary>
        public QUADATO.Harness.Core.Appearance.Pattern FillPattern
        {
            get
            {
                return _fillPattern;
            }
            set
            {
                /* segment hatch disable! */
                if (_segHCfg != null)
                {
                    // Choosing a fill pattern switches the segment hatch off on the config object
                    // itself, which the hatch children were also given. A null config is skipped.
                    _segHCfg.Enabled = false;
                }

                _fillPattern = value;
                // The fill list is not serialized and is not built by the parameterless
                // constructor. When it is missing, it is created with one fill per segment before
                // the pattern is pushed.
                if (_pfHRndrs == null)
                {
                    InitFillPattern();
                }

                foreach (var rp in _pfHRndrs)
                {
                    rp.SetFillPattern(_fillPattern);
                }

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Standard one.
        /// </summary>
        public R2DFlatCable()
        {
            // The parameterless constructor turns child z-order off and builds no child lists;
            // AfterEstablished or the FillPattern setter creates them later.
            _childrenZOrder = false;
            _ContentType = GRAPH_TYPE.LINE;
        }

        /// <summary>
        /// Constructor for a 2D flat cable with fill pattern.
        /// </summary>
        /// <param name="flatInfos">The flat infos.</param>
        /// <param name="segHatchCfg">The segment hatch configuration.</param>
        /// <param name="fillPattern">The fill pattern.</param>
        /// <param name="w1Width">The width of the rim.</param>
        /// <param name="register">If true the renderable is registered.</param>
        public R2DFlatCable(List<HFlatInfo> flatInfos, SegHatchConfig segHatchCfg, QUADATO.Harness.Core.Appearance.Pattern fillPattern, float w1Width, bool register)
        {
            // Node-based cables keep child z-order on.
            _childrenZOrder = true;
            _flatInfos = flatInfos;
            _segHCfg = segHatchCfg;
            _rimOffset = w1Width;
            _ContentType = GRAPH_TYPE.LINE;
            _fillPattern = fillPattern;
            // Init reads _segHCfg and _fillPattern when it builds the children, so both are
            // assigned before this call. _flatInfos must be non-null here.
            Init();
            if (register)
            {
                Register();
            }
        }

        /// <summary>
        /// Constructor for a 2D flat cable with line pattern.
        /// </summary>
        /// <param name="flatInfos">The flat infos.</param>
        /// <param name="segHatchCfg">The segment hatch configuration.</param>
        /// <param name="w1Width">The width of the rim.</param>
        /// <param name="width">The line width.</param>
        /// <param name="pattern">The line pattern.</param>
        /// <param name="color">The color.</param>
        /// <param name="register">If true the renderable is registered.</param>
        public R2DFlatCable(List<HFlatInfo> flatInfos, SegHatchConfig segHatchCfg, float w1Width, float width, LPattern pattern, FlexColor color, bool register)
        {
            // This variant sets stroke width, pattern and color, and leaves _fillPattern null, so
            // every fill child starts with a null pattern and FillPattern reads null until it is
            // set.
            _childrenZOrder = true;
            _flatInfos = flatInfos;
            _segHCfg = segHatchCfg;
            _rimOffset = w1Width;
            _Width = width;
            _Pattern = pattern;
            _Color = color;
            _ContentType = GRAPH_TYPE.LINE;
            Init();
            if (register)
            {
                Register();
            }
        }

        /// <summary>
        /// Initializes the instances of the renderables.
        /// </summary>
        private void Init()
        {
            // Builds one hatch and one fill for each of the Count - 1 segments and adds them as
            // children alternately, hatch then fill. For example, 4 nodes give pairs 0 to 2. A
            // list of 0 or 1 nodes gives no pairs. Pair i is used by the i-th segment that
            // CreateToSplit draws.
            _segHRndrs = new List<R2DSegmentHatch>();
            _pfHRndrs = new List<R2DPatternFill>();
            for (int i = 0; i < _flatInfos.Count - 1; ++i)
            {
                var hRndr = new R2DSegmentHatch(_segHCfg);
                _segHRndrs.Add(hRndr);
                Add(hRndr);

                var pRndr = new R2DPatternFill(_fillPattern);
                _pfHRndrs.Add(pRndr);
                Add(pRndr);
            }
        }

        /// <summary>
        /// Grows the child lists to Count - 1 entries each after FlatInfos is replaced. It returns
        /// early if any list is null and never removes entries, so the lists can be longer than the
        /// segment count.
        /// </summary>
        private void AddMissingRenderables()
        {
            if (_flatInfos == null || _segHRndrs == null || _pfHRndrs == null)
            {
                return;
            }

            // Starting at the current count adds only the shortfall: with 2 existing pairs and 5
            // nodes, pairs 2 and 3 are added.
            for (int i = _segHRndrs.Count; i < _flatInfos.Count - 1; ++i)
            {
                var hRndr = new R2DSegmentHatch(_segHCfg);
                _segHRndrs.Add(hRndr);
                Add(hRndr);
            }

            for (int i = _pfHRndrs.Count; i < _flatInfos.Count - 1; ++i)
            {
                var pRndr = new R2DPatternFill(_fillPattern);
                _pfHRndrs.Add(pRndr);
                Add(pRndr);
            }
        }

        /// <summary>
        /// Replaces the fill list with Count - 1 new fills that hold the current pattern and adds
        /// each one as a child. It runs when the list is missing or when its length no longer
        /// matches the hatch list.
        /// </summary>
        private void InitFillPattern()
        {
            _pfHRndrs = new List<R2DPatternFill>();
            for (int i = 0; i < _flatInfos.Count - 1; ++i)
            {
                var pRndr = new R2DPatternFill(_fillPattern);
                _pfHRndrs.Add(pRndr);
                Add(pRndr);
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Create the polylines of the flat 2D cable.
        /// </summary>
        protected override void Create()
        {
            /* legacy mode applies when fill pattern is null or segment hatch config is legacy... */
            bool isLegacy = (FillPattern == null) || (SegmentHatchConfig.IsLegacy);
            base.Create();
            // Hatch and fill children are indexed by the same counter, so the two lists must pair
            // up one to one. On a mismatch, the fills are rebuilt from the node count.
            if (_segHRndrs.Count != _pfHRndrs.Count)
            {
                InitFillPattern();
            }

            // With fewer than two nodes there is no segment, so only what base.Create produced
            // remains.
            if (_flatInfos == null || _flatInfos.Count < 2)
            {
                return; // at least 2 points
            }

            // This width and pattern apply to every InsertLine below. Butt caps stop each line
            // exactly at its corner points, so adjoining lines meet without overshoot.
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Butt, LCap.Butt);
            if (_flatInfos.Count > 2)
            {
                /* fold line - first pair of splitted points */
                int hatchCnt = 0;
                var nextMyPts = GetNextMyPointInd(0);
                // The tree walk starts only when node 0 has exactly one child. With no child, or
                // with several, no outline is drawn for a cable of three or more nodes.
                if (nextMyPts.Count == 1)
                {
                    // Orientation 1 puts the rim next to the first (left) corner, and the rim is
                    // drawn from the start. Invalid last points make the first step measure from
                    // node 0's center and draw the start cap.
                    CreateToSplit(0, nextMyPts[0], 1, true, Point3.Invalid, Point3.Invalid, ref hatchCnt);
                }
            }
            else
            {
                /* degenerated case - just simple cable */
                float rndr1Ratio = _rimOffset / _flatInfos[1].PrevObesity;
                // The two-node case uses node 1's PrevObesity as the width. rndr1Ratio places the
                // rim as a fraction of that width: a rim offset of 0.5 on a width of 5 gives 0.1.
                var startCpt = _flatInfos[0].Center;
                var endCpt = _flatInfos[1].Center;

                var vec = new Vector3(startCpt, endCpt);
                // (-vec.Y, vec.X) is vec turned a quarter turn counterclockwise, so the l-points
                // lie left of the direction of travel and the r-points lie right of it, each half
                // the width from the centerline.
                var lnt = Math2D.GetRelativePoint(startCpt, -vec.Y, vec.X, _flatInfos[1].PrevObesity / 2);
                var rnt = Math2D.GetRelativePoint(startCpt, vec.Y, -vec.X, _flatInfos[1].PrevObesity / 2);
                var lnb = Math2D.GetRelativePoint(endCpt, -vec.Y, vec.X, _flatInfos[1].PrevObesity / 2);
                var rnb = Math2D.GetRelativePoint(endCpt, vec.Y, -vec.X, _flatInfos[1].PrevObesity / 2);

                /* base line */
                GraphicsLibrary.Instance.InsertLine(lnt, rnt);
                // Together with the previous line, these are the end caps at both centers; the two
                // side lines below close the rectangle.
                GraphicsLibrary.Instance.InsertLine(lnb, rnb);

                /* outer lines */
                GraphicsLibrary.Instance.InsertLine(lnt, lnb);
                GraphicsLibrary.Instance.InsertLine(rnt, rnb);

                // Orientation 1 measures the rim from the left corners toward the right ones.
                Create1stWireRim(lnt, rnt, lnb, rnb, rndr1Ratio, 1);

                // The only segment takes hatch/fill pair 0.
                CreateHatching(_segHRndrs[0], _pfHRndrs[0], startCpt, lnt, rnt, lnb, rnb);
            }
        }

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        public override void AfterEstablished()
        {
            // The three value holders on the segment hatch config are initialized before the
            // config is handed to the children below, so _segHCfg must be non-null here.
            _segHCfg.Angle_VH.Initialize();
            _segHCfg.LinesDistance_VH.Initialize();
            _segHCfg.LineWidth_VH.Initialize();
            // The child lists are not serialized, so they are rebuilt from Children. Following the
            // Children order keeps pair i aligned with segment i, in the order Init added them.
            _segHRndrs = new List<R2DSegmentHatch> { };
            _pfHRndrs = new List<R2DPatternFill> { };
            foreach (var rndr in Children)
            {
                // The match is on the exact type, so subclasses of R2DSegmentHatch or
                // R2DPatternFill are not collected.
                if (typeof(R2DSegmentHatch) == rndr.GetType())
                {
                    _segHRndrs.Add((R2DSegmentHatch)rndr);
                    ((R2DSegmentHatch)rndr).SegmentHatchConfig = _segHCfg;
                }

                if (typeof(R2DPatternFill) == rndr.GetType())
                {
                    R2DPatternFill rpf = rndr as R2DPatternFill;
                    if (rpf != null)
                    {
                        _pfHRndrs.Add(rpf);
                        rpf.SetFillPattern(_fillPattern);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the optimal hook up point.
        /// </summary>
        /// <param name="option">The hook-up option.</param>
        /// <returns>The point.</returns>
        public override Point3 GetOptimalHookUpPoint(HookUpOption option)
        {
            // A hook-up point exists only when node 0 has exactly one child; in every other case
            // Point3.Invalid is returned.
            var nPtInds = GetNextMyPointInd(0);
            if (nPtInds.Count == 1)
            {
                int iStart = 0;
                int iEnd = nPtInds[0];
                // e is the length of the first segment. el is 0.01, or half of e when e is 0.01 or
                // shorter.
                float e = (_flatInfos[iEnd].Center - _flatInfos[iStart].Center).ToVector3().Length;
                float el = (e > 0.01f) ? 0.01f : e / 2;

                // The target point lies el along the first segment and half its width to the left.
                // r is that point's distance from the start center (the hypotenuse), and gamma
                // turns the left-normal angle back toward the segment by atan(el / half width).
                float r = MathUtils.Sqrt((_flatInfos[iEnd].PrevObesity / 2f) * (_flatInfos[iEnd].PrevObesity / 2f) + el * el);
                // Worked case: a length of 0.1 and a width of 0.02 give el = 0.01, r = sqrt(0.0001
                // + 0.0001) ≈ 0.0141, and gamma = segment angle + π/4. A zero width skips the atan
                // term, which avoids a division by zero.
                float gamma = Math2D.GetAngleFromXAxis(_flatInfos[iStart].Center, _flatInfos[iEnd].Center) + MathUtils.HalfPI
                            - ((_flatInfos[iEnd].PrevObesity > 0) ? MathUtils.ATan((2 * el) / _flatInfos[iEnd].PrevObesity) : 0);

                var lp = Math2D.GetRelativePoint(_flatInfos[iStart].Center, r, gamma);

                // The geometry is built from raw node centers, so the result is mapped through the
                // renderable's transform matrix before it is returned.
                return _pTransform.Matrix * lp;
            }

            return Point3.Invalid;
        }

        /// <summary>
        /// Called during flip.
        /// </summary>
        /// <param name="flip">The flip.</param>
        /// <param name="center">The center.</param>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }

        /// <summary>
        /// Creates the special split point at the polygon vertion.
        /// </summary>
        /// <param name="prevInd">The previous index.</param>
        /// <param name="thisInd">The this index.</param>
        /// <param name="prevOrient">The previous orientation.</param>
        /// <param name="prevDraw1stWire">The previous draw first wire.</param>
        /// <param name="last1">The last1.</param>
        /// <param name="last2">The last2.</param>
        private void CreateToSplit(int prevInd, int thisInd, int prevOrient, bool prevDraw1stWire, Point3 last1, Point3 last2, ref int hatchCnt)
        {
            // Each pass draws one segment from the previous cut edge (last1, last2) to node
            // thisInd. A fold node with a child continues the loop. A fold node without children
            // closes the cable end. A Normal node hands each child to a recursive call. Setting
            // thisInd to -1 stops the loop.
            while (thisInd >= 0)
            {
                /* we can create splitted point */
                var prevCpt = ((last1.IsValid() && last2.IsValid())) ? Math2D.GetCenterPoint(last1, last2) : _flatInfos[prevInd].Center;
                var thisCpt = _flatInfos[thisInd].Center;

                var vec = new Vector3(prevCpt, thisCpt);
                // lt and rt lie at prevCpt, half of this segment's width to the left and to the
                // right. The width is the PrevObesity of the node that the segment reaches.
                var lt = Math2D.GetRelativePoint(prevCpt, -vec.Y, vec.X, _flatInfos[thisInd].PrevObesity / 2);
                var rt = Math2D.GetRelativePoint(prevCpt, vec.Y, -vec.X, _flatInfos[thisInd].PrevObesity / 2);

                // Only a segment leaving node 0 draws a start cap. Storing lt and rt here also
                // replaces the invalid last points of the first call, so the side lines below have
                // real start points.
                if (prevInd == 0)
                {
                    GraphicsLibrary.Instance.InsertLine(lt, rt);
                    last1 = lt;
                    last2 = rt;
                }

                var nextMyPts = GetNextMyPointInd(thisInd);
                // The rim fraction for this segment's width, used by every Create1stWireRim call
                // in this pass.
                float rndr1Ratio = _rimOffset / _flatInfos[thisInd].PrevObesity;

                // Every type other than Normal is treated as a fold that continues along the first
                // child only; any further children are not visited from here.
                if (_flatInfos[thisInd].Type != FoldType.Normal)
                {
                    if (nextMyPts.Count > 0)
                    {
                        int nextInd = nextMyPts[0];
                        var nextCPt = _flatInfos[nextInd].Center;
                        // angleN is the turn at thisCpt between the incoming and outgoing
                        // centerlines, wrapped into the range [0, 2π).
                        float angleN = AngleUtils.AngleWrapTo2Pi(Math2D.GetAngleFrom3Points(prevCpt, thisCpt, nextCPt));

                        var vecN = new Vector3(thisCpt, nextCPt);
                        var ltN = Math2D.GetRelativePoint(nextCPt, -vecN.Y, vecN.X, _flatInfos[nextInd].PrevObesity / 2);
                        var rtN = Math2D.GetRelativePoint(nextCPt, vecN.Y, -vecN.X, _flatInfos[nextInd].PrevObesity / 2);

                        // The fold geometry is built only when the angle is more than 0.001
                        // radians away from 0, π and 2π. Near those values the two segments lie
                        // along one line, the lines handed to GetCrossLinesPoint would be
                        // parallel, and the else branch squares the segment off at thisCpt
                        // instead.
                        if ((angleN > 0.001f) && (MathUtils.Abs(MathUtils.PI - angleN) > 0.001f) && (MathUtils2D.TwoPI - angleN > 0.001f))
                        {
                            /* add
                             * 
                             * 
                             *          (C)      (E)
                             *  (A)+-----+--------+
                             *     |     |angleN  |
                             *     |     |        |
                             *  (B)+-----+--------+(F)
                             *          (D)
                             */

                            /* compute the points */
                            var A = Math2D.GetCrossLinesPoint(lt, new Vector3(-vec.Y, vec.X, 0f), ltN, new Vector3(vecN.Y, -vecN.X, 0f));
                            // Each corner combines one side of this segment (through lt or rt,
                            // built from vec) with one side of the next segment (through ltN or
                            // rtN, built from vecN). A uses lt and ltN, B uses lt and rtN, C uses
                            // rt and ltN, and D uses rt and rtN.
                            var B = Math2D.GetCrossLinesPoint(lt, new Vector3(-vec.Y, vec.X, 0f), rtN, new Vector3(-vecN.Y, vecN.X, 0f));
                            var C = Math2D.GetCrossLinesPoint(rt, new Vector3(vec.Y, -vec.X, 0f), ltN, new Vector3(vecN.Y, -vecN.X, 0f));
                            var D = Math2D.GetCrossLinesPoint(rt, new Vector3(vec.Y, -vec.X, 0f), rtN, new Vector3(-vecN.Y, vecN.X, 0f));

                            /* left -> right order is smart, decide one is the next. */
                            bool isLR = true;
                            // The distance of A from lt is compared with the distance of D from rt
                            // to choose which side of the fold the outline follows. A tie keeps
                            // the left-to-right layout.
                            if ((A - lt).ToVector3().Length > (D - rt).ToVector3().Length)
                            {
                                isLR = false;
                            }

                            if (isLR)
                            {
                                // lastEnd2 is the end corner on the last2 side, used for the hatch
                                // quad. Bracket and Inverted move it to D.
                                var lastEnd2 = C;

                                /* (A) point */
                                GraphicsLibrary.Instance.InsertLine(last1, A);

                                /* (B) point */
                                GraphicsLibrary.Instance.InsertLine(last2, C);

                                /* first wire? */
                                if (prevDraw1stWire)
                                {
                                    // The rim covers the part of the segment before the fold, from
                                    // the previous edge to the A–C edge.
                                    Create1stWireRim(last1, last2, A, C, rndr1Ratio, prevOrient);
                                }

                                switch (_flatInfos[thisInd].Type)
                                {
                                    case FoldType.LeftUp:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(A, B);
                                            GraphicsLibrary.Instance.InsertLine(lastEnd2, B);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(A, C, B, C, rndr1Ratio, prevOrient);
                                            }

                                            // A LeftUp or RightUp fold turns the cable over, so
                                            // the rim moves to the other side for every later
                                            // segment of this chain and for the children reached
                                            // from it.
                                            prevOrient *= -1;
                                        }

                                        break;
                                    case FoldType.RightUp:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(A, C);
                                            GraphicsLibrary.Instance.InsertLine(C, B);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(B, C, B, A, rndr1Ratio, prevOrient);
                                            }

                                            prevOrient *= -1;
                                        }

                                        break;
                                    case FoldType.Bracket:
                                        {
                                            // Bracket keeps the orientation. It outlines A, C, D,
                                            // B, and its rim runs across the fold from the C–D
                                            // edge to the A–B edge. Inverted below draws the same
                                            // lines plus the diagonal A–D.
                                            GraphicsLibrary.Instance.InsertLine(A, C);
                                            GraphicsLibrary.Instance.InsertLine(C, D);
                                            GraphicsLibrary.Instance.InsertLine(D, B);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(C, D, A, B, rndr1Ratio, prevOrient);
                                            }

                                            lastEnd2 = D;
                                            break;
                                        }

                                    case FoldType.Inverted:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(A, C);
                                            GraphicsLibrary.Instance.InsertLine(C, D);
                                            GraphicsLibrary.Instance.InsertLine(D, B);

                                            GraphicsLibrary.Instance.InsertLine(A, D);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(C, D, A, B, rndr1Ratio, prevOrient);
                                            }

                                            lastEnd2 = D;
                                            break;
                                        }
                                }

                                // The hatch quad spans from the previous edge to the B/lastEnd2
                                // edge and takes the next pair. A and B then become the start edge
                                // of the following segment.
                                CreateHatching(_segHRndrs[hatchCnt], _pfHRndrs[hatchCnt], prevCpt, last1, last2, B, lastEnd2);
                                hatchCnt++;

                                last1 = A;
                                last2 = B;
                            }
                            else
                            {
                                // This mirrors the branch above. The sides run to D and B,
                                // lastEnd2 starts at B and moves to A for Bracket and Inverted,
                                // and C and D become the next start edge.
                                var lastEnd2 = B;

                                /* (A) point */
                                GraphicsLibrary.Instance.InsertLine(last2, D);

                                /* (B) point */
                                GraphicsLibrary.Instance.InsertLine(last1, B);

                                /* first wire? */
                                if (prevDraw1stWire)
                                {
                                    Create1stWireRim(last1, last2, B, D, rndr1Ratio, prevOrient);
                                }

                                switch (_flatInfos[thisInd].Type)
                                {
                                    case FoldType.LeftUp:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(D, C);
                                            GraphicsLibrary.Instance.InsertLine(C, B);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(B, D, B, C, rndr1Ratio, prevOrient);
                                            }

                                            prevOrient *= -1;
                                        }

                                        break;
                                    case FoldType.RightUp:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(D, B);
                                            GraphicsLibrary.Instance.InsertLine(C, B);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(B, C, D, C, rndr1Ratio, prevOrient);
                                            }

                                            prevOrient *= -1;
                                        }

                                        break;
                                    case FoldType.Bracket:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(D, B);
                                            GraphicsLibrary.Instance.InsertLine(B, A);
                                            GraphicsLibrary.Instance.InsertLine(A, C);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(A, B, C, D, rndr1Ratio, prevOrient);
                                            }

                                            lastEnd2 = A;
                                            break;
                                        }

                                    case FoldType.Inverted:
                                        {
                                            GraphicsLibrary.Instance.InsertLine(D, B);
                                            GraphicsLibrary.Instance.InsertLine(B, A);
                                            GraphicsLibrary.Instance.InsertLine(A, C);

                                            GraphicsLibrary.Instance.InsertLine(A, D);

                                            if (prevDraw1stWire)
                                            {
                                                Create1stWireRim(A, B, C, D, rndr1Ratio, prevOrient);
                                            }

                                            lastEnd2 = A;
                                            break;
                                        }
                                }

                                CreateHatching(_segHRndrs[hatchCnt], _pfHRndrs[hatchCnt], prevCpt, last1, last2, lastEnd2, C);
                                hatchCnt++;

                                last1 = C;
                                last2 = D;
                            }
                        }
                        else
                        {
                            /* add
                             * 
                             *          (C)      (E)
                             *  (A)+-----+--------+
                             *     | angleN        |
                             *     |               |
                             *  (B)+-------------- +(F)
                             *          (D)
                             */

                            var lta = Math2D.GetRelativePoint(thisCpt, -vec.Y, vec.X, _flatInfos[thisInd].PrevObesity / 2);
                            // Without a usable fold, the segment is squared off at thisCpt, using
                            // this segment's direction and width. That edge starts the next
                            // segment, and no line is drawn across it.
                            var rta = Math2D.GetRelativePoint(thisCpt, vec.Y, -vec.X, _flatInfos[thisInd].PrevObesity / 2);

                            /* (A) point */
                            GraphicsLibrary.Instance.InsertLine(last1, lta);

                            /* (B) point */
                            GraphicsLibrary.Instance.InsertLine(last2, rta);

                            /* first wire? */
                            if (prevDraw1stWire)
                            {
                                Create1stWireRim(last1, last2, lta, rta, rndr1Ratio, prevOrient);
                            }

                            CreateHatching(_segHRndrs[hatchCnt], _pfHRndrs[hatchCnt], prevCpt, last1, last2, lta, rta);
                            hatchCnt++;

                            last1 = lta;
                            last2 = rta;
                        }

                        // The walk moves on to the single child. Chains of folds are handled by
                        // this loop, not by recursion.
                        prevInd = thisInd; thisInd = nextInd;
                    }
                    else
                    {
                        /* add last point center and outer line */

                        /* 
                         * 
                         *  lt +-------
                         *     |      
                         *     |
                         *  rt +---------
                         */
                        var lta = Math2D.GetRelativePoint(thisCpt, -vec.Y, vec.X, _flatInfos[thisInd].PrevObesity / 2);
                        // A fold node with no children ends the cable: the sides run to a square
                        // edge at thisCpt, and an end cap closes it.
                        var rta = Math2D.GetRelativePoint(thisCpt, vec.Y, -vec.X, _flatInfos[thisInd].PrevObesity / 2);

                        GraphicsLibrary.Instance.InsertLine(last1, lta);
                        GraphicsLibrary.Instance.InsertLine(last2, rta);

                        /* the last line */
                        GraphicsLibrary.Instance.InsertLine(lta, rta);

                        if (prevDraw1stWire)
                        {
                            Create1stWireRim(last1, last2, lta, rta, rndr1Ratio, prevOrient);
                        }

                        /* remove */
                        thisInd = -1;

                        // Setting thisInd to -1 only ends the loop after this pass, so this last
                        // segment still gets its hatch pair.
                        CreateHatching(_segHRndrs[hatchCnt], _pfHRndrs[hatchCnt], prevCpt, last1, last2, lta, rta);
                        hatchCnt++;
                    }
                }
                else
                {
                    /* simple fold  - we can draw  */
                    var lta = Math2D.GetRelativePoint(thisCpt, -vec.Y, vec.X, _flatInfos[thisInd].PrevObesity / 2);
                    // A Normal node draws its incoming segment up to a square edge at thisCpt
                    // without a cap, then divides that edge among its children. With no children,
                    // the loop below draws nothing and the end stays open.
                    var rta = Math2D.GetRelativePoint(thisCpt, vec.Y, -vec.X, _flatInfos[thisInd].PrevObesity / 2);

                    GraphicsLibrary.Instance.InsertLine(last1, lta);
                    GraphicsLibrary.Instance.InsertLine(last2, rta);

                    if (prevDraw1stWire)
                    {
                        Create1stWireRim(last1, last2, lta, rta, rndr1Ratio, prevOrient);
                    }

                    CreateHatching(_segHRndrs[hatchCnt], _pfHRndrs[hatchCnt], prevCpt, last1, last2, lta, rta);
                    hatchCnt++;

                    /* next */
                    if (prevOrient == -1)
                    {
                        /* we need reverse the order! */
                        nextMyPts.Reverse();
                    }

                    // With orientation -1 the children were reversed above, so the slices are laid
                    // from the left side in reverse list order.
                    float dist = 0;
                    // hi picks the child that keeps the rim: index 0 for orientation 1, and the
                    // last index after the reversal otherwise. Either way it is the first child in
                    // list order. All other children are passed false.
                    int hi = (prevOrient == 1) ? 0 : (nextMyPts.Count - 1);
                    Point3 a, b;
                    b = Point3.Invalid;
                    for (int nC = 0; nC < nextMyPts.Count; ++nC)
                    {
                        int nP = nextMyPts[nC];
                        // Slices are cut from lta toward rta by the children's widths. For a width
                        // of 6 and children of widths 2 and 4, the first slice runs from +3 to +1
                        // and the second from +1 to rta at -3. The last slice always ends at rta,
                        // so it absorbs any difference between the widths.
                        dist += _flatInfos[nP].PrevObesity;

                        a = (nC > 0) ? b : lta;
                        b = (nC < nextMyPts.Count - 1) ? Math2D.GetRelativePoint(thisCpt, -vec.Y, vec.X, (_flatInfos[thisInd].PrevObesity / 2) - dist) : rta;

                        // Each child starts from its slice as the previous edge, with the current
                        // orientation. hatchCnt is passed by reference, so pairs keep being taken
                        // in depth-first order across all branches.
                        CreateToSplit(thisInd, nP, prevOrient, (nC == hi) ? prevDraw1stWire : false, a, b, ref hatchCnt);
                    }

                    /* removal */
                    thisInd = -1;
                }
            }
        }

        /// <summary>
        /// Create a polyline representing the cable rim (line next to the >> at the beginning of the cable.
        /// </summary>
        /// <param name="startPt1">The start point 1.</param>
        /// <param name="startPt2">The start point 2.</param>
        /// <param name="endPt1">The end point 1.</param>
        /// <param name="endPt2">The end point 2.</param>
        /// <param name="lnRatio">The line ratio.</param>
        /// <param name="orient">The orientation.</param>
        private void Create1stWireRim(Point3 startPt1, Point3 startPt2, Point3 endPt1, Point3 endPt2, float lnRatio, int orient)
        {
            // Draws one line across a quad, parallel to one of its sides. With orient 1 it
            // measures from the first point of each edge (startPt1, endPt1) toward the second; any
            // other value measures from the second point toward the first.
            Point3 start, sEnd, end, eEnd;
            if (orient == 1)
            {
                start = startPt1;
                sEnd = startPt2;
                end = endPt1;
                eEnd = endPt2;
            }
            else
            {
                start = startPt2;
                sEnd = startPt1;
                end = endPt2;
                eEnd = endPt1;
            }

            // sV and eV run along the start edge and the end edge of the quad, from the chosen
            // side to the other side.
            var sV = (Vector3)(sEnd - start);
            var eV = (Vector3)(eEnd - end);

            float dist1, dist2;
            // A positive ratio places the line at that fraction of each edge: a ratio of 0.1 on an
            // edge of length 5 gives 0.5. Otherwise the fixed distance of 0.0025 is used, or a
            // third of the edge when the edge is not longer than that; an edge of 0.0015 gives
            // 0.0005.
            if (lnRatio > 0)
            {
                dist1 = sV.Length * lnRatio;
                dist2 = eV.Length * lnRatio;
            }
            else
            {
                dist1 = (sV.Length > RIM_DIST_WITHOUT_WIRES) ? RIM_DIST_WITHOUT_WIRES : (sV.Length / 3);
                dist2 = (eV.Length > RIM_DIST_WITHOUT_WIRES) ? RIM_DIST_WITHOUT_WIRES : (eV.Length / 3);
            }

            /* simple at this moment */
            var fmid = Math2D.GetRelativePoint(start, sV.X, sV.Y, dist1);
            var tmid = Math2D.GetRelativePoint(end, eV.X, eV.Y, dist2);

            // Drawn with the line width and pattern that Create set.
            GraphicsLibrary.Instance.InsertLine(fmid, tmid);
        }

        /// <summary>
        /// Creates hatching.
        /// </summary>
        /// <param name="rndrHatch">The renderable hatch.</param>
        /// <param name="rndrFill">The renderable fill.</param>
        /// <param name="start">The main center point.</param>
        /// <param name="start1">The start left point.</param>
        /// <param name="start2">The start right point.</param>
        /// <param name="end1">The end left point.</param>
        /// <param name="end2">The end right point.</param>
        private void CreateHatching(R2DSegmentHatch rndrHatch, R2DPatternFill rndrFill, Point3 start, Point3 start1, Point3 start2, Point3 end1, Point3 end2)
        {
            // The end reference point is the midpoint of the end edge. The caller passes start,
            // which is the previous edge's midpoint or node 0's center.
            var endPt = Math2D.GetCenterPoint(end1, end2);

            // Both children receive the same four corner wrappers, in the order start2, start1,
            // end2, end1.
            var cp2 = new ComputesPts(start2);
            var cp1 = new ComputesPts(start1);
            var cp3 = new ComputesPts(end2);
            var cp4 = new ComputesPts(end1);

            /* disable cache processing */
            bool cache = RenderableConfig.Process_Dirty;
            // Process_Dirty is a shared configuration flag. It is switched off only while the
            // points and the width are pushed to the two children, then restored to its previous
            // value.
            RenderableConfig.Process_Dirty = false;

            rndrHatch.SetComputedPts(cp2, cp1, cp3, cp4, start, endPt);
            rndrFill.SetComputedPts(cp2, cp1, cp3, cp4, start, endPt);
            // The fill's width is the length of the start edge, the distance from start1 to
            // start2.
            rndrFill.SetObesity(Math3D.Distance(start1, start2));

            RenderableConfig.Process_Dirty = cache;
        }

        /// <summary>
        /// Gets the next my point ind.
        /// </summary>
        /// <param name="prevPtInd">The previous pt ind.</param>
        /// <returns>List of indexes.</returns>
        public List<int> GetNextMyPointInd(int prevPtInd)
        {
            // The children of a node are all entries whose PrevInd equals its index, returned in
            // list order. An empty result marks a node with no onward segment. Each call scans the
            // whole list.
            List<int> inds = new List<int>();

            for (int nC = 0; nC < _flatInfos.Count; ++nC)
            {
                if (_flatInfos[nC].PrevInd == prevPtInd)
                {
                    inds.Add(nC);
                }
            }

            return inds;
        }
        #endregion
    }
}
