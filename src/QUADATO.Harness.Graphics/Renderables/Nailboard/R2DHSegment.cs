/*
 * Draws one straight band segment of width Obesity between the start and end points of an
 * HSegmentInfo, and shapes each end to meet the other segments listed in its StartRelations and
 * EndRelations. Create calls ComputeTerminalPoints once per end, which gives two ComputesPts per
 * end (one per band edge) holding a cross point and optional bend data. From these it draws arcs,
 * the two edge lines, an optional rim and the closing lines at each end. The same four points feed
 * the computed 2D length, the cached bend info read by GetStreightLimitPoints, and the hatch and
 * pattern-fill child renderables. _segment must be set before Create or Update2DLength runs,
 * because both read it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern;
using AppearancePattern = QUADATO.Harness.Core.Appearance.Pattern;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Serialized band renderable that owns an optional R2DSegmentHatch child and an optional
    /// R2DPatternFill child. Both receive the corner points this class computes in Create.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_hsegment")]
    public class R2DHSegment : BaseWorkStatic2DRenderable
    {

        /// <summary>
        /// Persisted copy of the segment's ValidBendR. When it is false, Create draws with a
        /// continuous pattern and in red, and passes the flag on to the pattern fill.
        /// </summary>
        [Serialized("bendcheck")]
        protected bool _validBendR;

        /// <summary>
        /// Persisted user colour, kept apart from _Color because Create overwrites _Color with red
        /// while the bend is invalid and has to restore it once the bend becomes valid again.
        /// </summary>
        [Serialized("hcolor")]
        protected FlexColor _color;

        /// <summary>
        /// Persisted fill pattern. The R2DPatternFill child that draws it is not serialized and is
        /// re-linked by AfterEstablished.
        /// </summary>
        [Serialized("fillpattern")]
        protected AppearancePattern _FillPattern;

        /// <summary>
        /// Child references are not serialized. AfterEstablished recovers them from Children, and
        /// the default constructor leaves them null.
        /// </summary>
        [NonSerialized]
        protected R2DSegmentHatch _segHatch;

        [NonSerialized]
        protected R2DPatternFill _patternFillRnd;

        [NonSerialized]
        protected HSegmentInfo _segment;

        [NonSerialized]
        protected RimStyle _rimStyle;

        /// <summary>
        /// Centre-line length of the drawn band, written only by Set2DLength when all four cross
        /// points are valid.
        /// </summary>
        [NonSerialized]
        protected float _2dLength;

        /// <summary>
        /// Start and end bend data cached by the last Create whose four cross points were all
        /// valid. It stays null before that, and GetStreightLimitPoints then reports
        /// CurvePts.Invalid.
        /// </summary>
        [NonSerialized]
        private Tuple<CurvePts, CurvePts> _bendInfos;


        public HSegmentInfo SegmentInfo
        {
            get { return _segment; }
            // A null segment is accepted but leaves _validBendR unchanged. Create still reads
            // _segment, so a real segment has to be set before the next geometry update.
            set
            {
                _segment = value;
                if ( _segment != null)
                {
                    _validBendR = value.ValidBendR;
                }
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public SegHatchConfig SegmentHatchConfig
        {
            // Write-only, and it does nothing while no hatch child exists, as after the default
            // constructor until AfterEstablished links one.
            set
            {
                if (_segHatch != null) {
                    _segHatch.SegmentHatchConfig = value;
                }
            }
        }

        public AppearancePattern PatternFill
        {
            get
            {
                return _FillPattern;
            }
            // A non-null pattern creates the fill child on first use and then hands it the
            // pattern. Null removes and forgets the child. Either way a full update is requested,
            // because the child set may have changed.
            set
            {
                _FillPattern = value;
                if (_FillPattern != null)
                {
                    if (_patternFillRnd == null) Init(value);
                    if (_patternFillRnd != null) {
                        _patternFillRnd.SetFillPattern(_FillPattern);
                    }
                } else {
                    if (_patternFillRnd != null) {
                        Remove(_patternFillRnd);
                    }
                    _patternFillRnd = null;
                }
                _TryUpdate(RenderableUpdateType.All);
            }
        }

        public RimStyle RimSegStyle
        {
            set
            {
                _rimStyle = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public override FlexColor Color
        {
            // The setter writes both the base colour and _color, so the colour survives Create
            // temporarily forcing red for an invalid bend.
            get => base.Color;
            set
            {
                base.Color = value;
                _color = value;
            }
        }

        public float Drawn2DLength => _2dLength;

        public bool IsPatternSetInParentChannel
        {
            // Walks up the parent chain until an R2DChannel is found, casting each parent to
            // IChildOf<IRenderable> to step further. It returns false when the chain ends without
            // a channel.
            get
            {
                IRenderable parent = Parent;
                while (parent != null && !(parent is R2DChannel))
                {
                    parent = ((IChildOf<IRenderable>)parent).Parent;
                }
                R2DChannel channel = parent as R2DChannel;
                if (channel != null)
                {
                    return channel.FillPattern != null;
                }
                return false;
            }
        }

        /// <summary>
        /// Leaves the hatch and fill children unset. _segment must still be assigned through
        /// SegmentInfo before drawing.
        /// </summary>
        public R2DHSegment()
        {
            _Selectable = true;
            _Highlightable = true;
            _TransferSelectionAct = true;
            _childrenZOrder = true;
            _ContentType = GRAPH_TYPE.LINE;
        }

        /// <summary>
        /// Stores styling and geometry directly, without triggering updates, then creates and adds
        /// the hatch child and the pattern-fill child.
        /// </summary>
        public R2DHSegment( HSegmentInfo segment, RimStyle rimStyle,
                            SegHatchConfig segHatchCfg, float width, LPattern pattern,
                            FlexColor color, AppearancePattern fillPattern)
        {
            _childrenZOrder = true;
            _validBendR = true;
            _segment = segment;
            _rimStyle = rimStyle;
            _Width = width;
            _Pattern = pattern;
            _Color = color;
            _color = color;
            _TransferSelectionAct = true;
            _TreeNodeVisible = false;
            _ContentType = GRAPH_TYPE.LINE;
            _Selectable = true;
            _Highlightable = true;
            _FillPattern = fillPattern;
            Init(segHatchCfg);
            Init(fillPattern);
        }

        /// <summary>
        /// Creates the hatch child from the config and adds it as a child renderable. The field and
        /// the child list refer to the same object.
        /// </summary>
        private void Init(SegHatchConfig segHatchCfg)
        {
            _segHatch = new R2DSegmentHatch(segHatchCfg);
            Add(_segHatch);
        }

        /// <summary>
        /// Creates the pattern-fill child and adds it to the children, so PatternFill can later
        /// remove it again.
        /// </summary>
        private void Init(AppearancePattern pattern)
        {
            _patternFillRnd = new R2DPatternFill(pattern);
            Add(_patternFillRnd);
        }

        protected override void Create()
        {
            // Base drawing happens first, and the band geometry is then appended to it.
            base.Create();

            // The band's own outline is hidden when an enclosing channel already has a fill
            // pattern, unless the hatch config is legacy. Without a hatch child the outline always
            // shows.
            bool isLineVisible = true;
            if (_segHatch != null)
            {
                isLineVisible = !IsPatternSetInParentChannel || _segHatch.SegmentHatchConfig.IsLegacy;
            }

            // The start end is computed with the start point as master. The end end uses the end
            // point as master with startPoint false, which swaps its two outputs so that cpts1 and
            // cpts3 lie on one edge of the band and cpts2 and cpts4 on the other.
            ComputesPts cpts1, cpts2;
            ComputeTerminalPoints(_segment.StartPoint, _segment.EndPoint, _segment.StartBendRadius,
                                  _segment.StartRelations, out cpts1, out cpts2, true);
            ComputesPts cpts3, cpts4;
            ComputeTerminalPoints(_segment.EndPoint, _segment.StartPoint, _segment.EndBendRadius,
                                  _segment.EndRelations, out cpts3, out cpts4, false);

            // If any cross point is invalid, nothing is drawn, and the cached bend info, the 2D
            // length, the colour and the children all keep their previous state.
            if (cpts1.CrossPt.IsValid() && cpts2.CrossPt.IsValid() && cpts3.CrossPt.IsValid() && cpts4.CrossPt.IsValid())
            {
                if (isLineVisible)
                {
                    GraphicsLibrary.Instance.SetLineWidth(_Width);

                    // A segment whose bend radius is flagged invalid is drawn with a continuous
                    // line whatever its configured pattern.
                    if (_validBendR)
                    {
                        GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.None, LCap.None);
                    }
                    else
                    {
                        GraphicsLibrary.Instance.SetLinePattern(LPattern.Continuous, LCap.None, LCap.None);
                    }
                }

                // The arcs are always evaluated, because their swept angles go into CurvePts even
                // when the outline is hidden. They are only drawn when draw is true.
                float bendSegment1 = InsertEllipticalArc(ref cpts1, isLineVisible);
                float bendSegment3 = InsertEllipticalArc(ref cpts3, isLineVisible);

                if (isLineVisible)
                {
                    // First edge line, from the start corner to the end corner on the same side.
                    InsertMainLine(cpts1.GetLineEndPt(), cpts3.GetLineEndPt());
                }

                float bendSegment2 = InsertEllipticalArc(ref cpts2, isLineVisible);
                float bendSegment4 = InsertEllipticalArc(ref cpts4, isLineVisible);

                if (isLineVisible)
                {
                    InsertMainLine(cpts2.GetLineEndPt(), cpts4.GetLineEndPt());

                    InsertRim(cpts1, cpts2, cpts3, cpts4);

                    // ShowLine marks a corner where the band end stays open, for example a free
                    // end or a width step. A closing line then joins the segment's end point to
                    // that cross point.
                    if (cpts1.ShowLine)
                    {
                        GraphicsLibrary.Instance.InsertLine(_segment.StartPoint, cpts1.CrossPt);
                    }
                    if (cpts2.ShowLine)
                    {
                        GraphicsLibrary.Instance.InsertLine(_segment.StartPoint, cpts2.CrossPt);
                    }
                    if (cpts3.ShowLine)
                    {
                        GraphicsLibrary.Instance.InsertLine(_segment.EndPoint, cpts3.CrossPt);
                    }
                    if (cpts4.ShowLine)
                    {
                        GraphicsLibrary.Instance.InsertLine(_segment.EndPoint, cpts4.CrossPt);
                    }
                }

                // Each CurvePts records the end point plus, for each edge, the bend point, the
                // radius and the swept arc angle. A bend angle is NaN where that edge has no arc.
                CurvePts startInfo = new CurvePts(_segment.StartPoint, cpts1.BendPt, cpts1.BendR, bendSegment1,
                                                               cpts2.BendPt, cpts2.BendR, bendSegment2);
                CurvePts endInfo = new CurvePts(_segment.EndPoint, cpts3.BendPt, cpts3.BendR, bendSegment3,
                                                             cpts4.BendPt, cpts4.BendR, bendSegment4);
                _bendInfos = new Tuple<CurvePts, CurvePts>(startInfo,endInfo);

                Set2DLength(cpts1, cpts2, cpts3, cpts4);
                // Red flags an invalid bend radius. The stored _color is used otherwise.
                _Color = _validBendR ? _color : FlexColor.Red;

                // The construction frame is a pure translation to the midpoint of the segment.
                Construction.Init(Matrix4.FromTranslation((Vector3)((_segment.StartPoint + _segment.EndPoint) / 2f)));

                // Process_Dirty is switched off while the children receive their points and is
                // restored to its previous value afterwards, so the flag's state outside Create is
                // unchanged.
                bool inCreateProcess = RenderableConfig.Process_Dirty;
                RenderableConfig.Process_Dirty = false;

                if (_segHatch != null)
                {
                    // The hatch gets the same four corners and end points as the outline, so it
                    // follows the same corner shapes.
                    _segHatch.SetComputedPts(cpts1, cpts2, cpts3, cpts4, _segment.StartPoint, _segment.EndPoint);
                }

                if (_patternFillRnd != null)
                {
                    _patternFillRnd.SetValidBR(_validBendR);
                    _patternFillRnd.SetObesity(_segment.Obesity);
                    _patternFillRnd.SetComputedPts(cpts1, cpts2, cpts3, cpts4, _segment.StartPoint, _segment.EndPoint);
                }

                RenderableConfig.Process_Dirty = inCreateProcess;
            }
        }

        /// <summary>
        /// Re-links the child fields from the child list. If several children of one type exist,
        /// the last one wins.
        /// </summary>
        public override void AfterEstablished()
        {
            foreach (IRenderable r in Children)
            {
                if (r is R2DSegmentHatch)
                {
                    _segHatch = (R2DSegmentHatch)r;
                }
                if (r is R2DPatternFill)
                {
                    _patternFillRnd = (R2DPatternFill)r;
                }
            }
        }

        /// <summary>
        /// Flipping is ignored for this renderable.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            return;
        }

        /// <summary>
        /// Repeats Create's corner computation without drawing anything, only to refresh
        /// Drawn2DLength. As in Create, invalid cross points leave the old length in place.
        /// </summary>
        public void Update2DLength()
        {
            ComputesPts cpts1, cpts2;
            ComputeTerminalPoints(_segment.StartPoint, _segment.EndPoint, _segment.StartBendRadius,
                                  _segment.StartRelations, out cpts1, out cpts2, true);
            ComputesPts cpts3, cpts4;
            ComputeTerminalPoints(_segment.EndPoint, _segment.StartPoint, _segment.EndBendRadius,
                                  _segment.EndRelations, out cpts3, out cpts4, false);

            if (cpts1.CrossPt.IsValid() && cpts2.CrossPt.IsValid() && cpts3.CrossPt.IsValid() && cpts4.CrossPt.IsValid())
            {
                Set2DLength(cpts1, cpts2, cpts3, cpts4);
            }
        }

        /// <summary>
        /// Returns copies of the cached bend data, recomputed with the current placement matrix.
        /// Both outputs are CurvePts.Invalid until a successful Create has filled _bendInfos.
        /// </summary>
        public void GetStreightLimitPoints( out CurvePts startInfo, out CurvePts endInfo)
        {
            startInfo = CurvePts.Invalid;
            endInfo = CurvePts.Invalid;
            if (_bendInfos != null) {
                startInfo = _bendInfos.Item1;
                startInfo.Recompute(_pTransform.Matrix);
                endInfo = _bendInfos.Item2;
                endInfo.Recompute(_pTransform.Matrix);
            }
        }

        /// <summary>
        /// Computes the two edge corners at the end called master, with slave as the far end. The A
        /// side is offset by the perpendicular (Y, −X) of the master→slave direction and the B side
        /// by (−Y, X), each by half the band width. Outputs come back as (A, B) for the start point
        /// and as (B, A) for the end point.
        /// </summary>
        private void ComputeTerminalPoints(Point3 master, Point3 slave, float masterBR, List<SegPointRel> masterRels,
                                           out ComputesPts cpts1, out ComputesPts cpts2, bool startPoint)
        {
            // NaN marks "not yet known" for the neighbour widths and bend data. The corner
            // rounding further down chooses firstObesity when it is set and falls back to
            // secondObesity otherwise.
            float halfObesity = _segment.Obesity / 2f;
            float firstObesity = float.NaN;
            float secondObesity = float.NaN;
            SegPointRel otherSegment = SegPointRel.Invalid;
            Vector3 myDir = new Vector3(master, slave);
            ComputesPts cptsA = new ComputesPts(Point3.Invalid, Point3.Invalid, Point3.Invalid, float.NaN, false);
            ComputesPts cptsB = new ComputesPts(Point3.Invalid, Point3.Invalid, Point3.Invalid, float.NaN, false);
            Tuple<bool, int, int> specialPosition = new Tuple<bool, int, int>(false, int.MinValue, int.MinValue);
            int sortedPrev = int.MinValue;
            int sortedNext = int.MinValue;
            float myAngle, deltaAngle;
            Point3 myPt, otherPt;
            Vector3 otherDir;

            // Each relation gets Angle set to the direction from master to its position, measured
            // from the x axis. Sorting and the turn tests below depend on these angles.
            List<SegPointRel> rels = new List<SegPointRel>();
            foreach (SegPointRel rel in masterRels)
            {
                SegPointRel relWithAngle = rel;
                relWithAngle.Angle = Math2D.GetAngleFromXAxis(master, rel.Position);
                rels.Add(relWithAngle);
            }

            switch (rels.Count)
            {
                // A free end gives a square cut: both corners sit half a width to each side of
                // master, and ShowLine closes the end.
                case 0:
                    cptsA.ShowLine = cptsB.ShowLine = true;
                    cptsA.CrossPt = Math2D.GetRelativePoint(master, myDir.Y, -myDir.X, halfObesity);
                    cptsB.CrossPt = Math2D.GetRelativePoint(master, -myDir.Y, myDir.X, halfObesity);
                    break;

                case 1:
                    // deltaAngle is the neighbour's direction relative to this segment, wrapped to
                    // a full turn, so a value under π counts as a left turn.
                    myAngle = Math2D.GetAngleFromXAxis(master, slave);
                    deltaAngle = AngleUtils.AngleWrapTo2Pi(rels[0].Angle - myAngle);
                    otherSegment = rels[0];
                    firstObesity = rels[0].Obesity;
                    if (IsDistinctDirection(deltaAngle))
                    {
                        bool leftTurn = deltaAngle < (float)Math.PI;
                        // The outer edge of a bend runs around the inner one, offset by the
                        // half-widths of both segments. For example, masterBR 2 with widths 1 and
                        // 1 gives an outer radius of 3.
                        float outerBendR = masterBR + (_segment.Obesity + rels[0].Obesity) / 2f;
                        otherDir = new Vector3(master, rels[0].Position);

                        myPt = Math2D.GetRelativePoint(master, myDir.Y, -myDir.X, halfObesity);
                        otherPt = Math2D.GetRelativePoint(master, -otherDir.Y, otherDir.X, rels[0].Obesity / 2f);
                        // Intersects this segment's A-side edge with the neighbour's opposite-side
                        // edge to get the mitre point. If no intersection exists, the plain offset
                        // point is used instead.
                        cptsA.CrossPt = Math2D.GetCrossLinesPoint(myPt, new Vector3(myDir.Y, -myDir.X, 0f),
                                                                  otherPt, new Vector3(otherDir.Y, -otherDir.X, 0f));
                        if (cptsA.CrossPt.IsValid())
                        {
                            cptsA.BendR = leftTurn ? outerBendR : masterBR;
                            // With a positive bend radius, ReduceForBend converts the mitre into
                            // an arc. Without one, ValidLimits stops the mitre from reaching past
                            // this segment's own far end.
                            if (masterBR > 0f)
                            {
                                ReduceForBend(myAngle, rels[0].Angle, ref cptsA);
                            }
                            else
                            {
                                ValidLimits(master, slave, myDir.Y, -myDir.X, ref cptsA);
                            }
                        }
                        else
                        {
                            cptsA.CrossPt = myPt;
                        }

                        myPt = Math2D.GetRelativePoint(master, -myDir.Y, myDir.X, halfObesity);
                        otherPt = Math2D.GetRelativePoint(master, otherDir.Y, -otherDir.X, rels[0].Obesity / 2f);
                        cptsB.CrossPt = Math2D.GetCrossLinesPoint(myPt, new Vector3(myDir.Y, -myDir.X, 0f),
                                                                  otherPt, new Vector3(otherDir.Y, -otherDir.X, 0f));
                        if (cptsB.CrossPt.IsValid())
                        {
                            cptsB.BendR = leftTurn ? masterBR : outerBendR;
                            if (masterBR > 0f)
                            {
                                ReduceForBend(myAngle, rels[0].Angle, ref cptsB);
                            }
                            else
                            {
                                ValidLimits(master, slave, -myDir.Y, myDir.X, ref cptsB);
                            }
                        }
                        else
                        {
                            cptsB.CrossPt = myPt;
                        }
                    }
                    else
                    {
                        // A neighbour running straight on or straight back gets a square cut.
                        // ShowLine is set only when the widths differ, so that the step between
                        // them is closed.
                        cptsA.CrossPt = Math2D.GetRelativePoint(master, myDir.Y, -myDir.X, halfObesity);
                        cptsA.ShowLine = cptsB.ShowLine = _segment.Obesity != rels[0].Obesity;
                        cptsB.CrossPt = Math2D.GetRelativePoint(master, -myDir.Y, myDir.X, halfObesity);
                    }
                    break;

                default:
                    {
                        // These defaults wrap around: if no relation's angle exceeds myAngle, prev
                        // is the last and next the first. For example, with sorted angles 1.0,
                        // 2.0, 4.0 and myAngle 3.0, the loop picks prev = 1 (angle 2.0) and next =
                        // 2 (angle 4.0). The A side then meets prev and the B side meets next.
                        int prevIndex = rels.Count - 1;
                        int nextIndex = 0;
                        myAngle = Math2D.GetAngleFromXAxis(master, slave);
                        rels.Sort(CompareAPoint);
                        for (int idx = 0; idx < rels.Count; idx++)
                        {
                            if (myAngle < rels[idx].Angle)
                            {
                                prevIndex = idx != 0 ? idx - 1 : rels.Count - 1;
                                nextIndex = idx;
                                break;
                            }
                        }
                        // The indices found by the sort are kept, because EvaluateSpecialPosition
                        // may replace prevIndex and nextIndex below.
                        sortedPrev = prevIndex;
                        sortedNext = nextIndex;

                        if (rels.Count == 2)
                        {
                            // With exactly two neighbours and no bend radius (zero or NaN), a
                            // special arrangement can fix which neighbour both sides meet. It can
                            // also return −1 for both, which means both sides get a square cut.
                            specialPosition = EvaluateSpecialPosition(master, slave, _segment.Obesity, rels);
                            if (specialPosition != null && specialPosition.Item1)
                            {
                                if (RealExtension.EqualsWithEps(masterBR, 0f, 1e-05f) || RealExtension.IsNaN(masterBR))
                                {
                                    prevIndex = specialPosition.Item2;
                                    nextIndex = specialPosition.Item3;
                                }
                            }
                        }

                        // Both indices being −1 comes only from the special-position result, and
                        // then this side is cut square and closed.
                        if (prevIndex == nextIndex && prevIndex == -1)
                        {
                            cptsA.CrossPt = Math2D.GetRelativePoint(master, myDir.Y, -myDir.X, halfObesity);
                            cptsA.ShowLine = true;
                        }
                        else
                        {
                            myPt = Math2D.GetRelativePoint(master, myDir.Y, -myDir.X, halfObesity);
                            deltaAngle = AngleUtils.AngleWrapTo2Pi(rels[prevIndex].Angle - myAngle);
                            firstObesity = rels[prevIndex].Obesity;
                            otherSegment = rels[prevIndex];
                            if (IsDistinctDirection(deltaAngle))
                            {
                                otherDir = new Vector3(master, rels[prevIndex].Position);
                                otherPt = Math2D.GetRelativePoint(master, -otherDir.Y, otherDir.X, rels[prevIndex].Obesity / 2f);
                                cptsA.CrossPt = Math2D.GetCrossLinesPoint(myPt, new Vector3(myDir.Y, -myDir.X, 0f),
                                                                          otherPt, new Vector3(otherDir.Y, -otherDir.X, 0f));
                                if (cptsA.CrossPt.IsValid())
                                {
                                    cptsA.BendR = masterBR;
                                    if (masterBR > 0f)
                                    {
                                        ReduceForBend(myAngle, rels[prevIndex].Angle, ref cptsA);
                                    }
                                    else
                                    {
                                        ValidLimits(master, slave, myDir.Y, -myDir.X, ref cptsA);
                                    }
                                }
                                else
                                {
                                    cptsA.CrossPt = myPt;
                                    cptsA.ShowLine = _segment.Obesity != rels[prevIndex].Obesity;
                                }
                            }
                            else
                            {
                                cptsA.CrossPt = myPt;
                                cptsA.ShowLine = _segment.Obesity != rels[prevIndex != -1 ? prevIndex : sortedPrev].Obesity;
                            }

                            // A corner that did not receive an arc is reworked by
                            // RecalculateCorner, which handles width changes and sharp or wide
                            // angles between the two segments.
                            if (!IsBended(cptsA))
                            {
                                cptsA = RecalculateCorner(master, slave, _segment.Obesity, rels[prevIndex], cptsA, true);
                            }
                        }

                        if (prevIndex == nextIndex && prevIndex == -1)
                        {
                            cptsB.CrossPt = Math2D.GetRelativePoint(master, -myDir.Y, myDir.X, halfObesity);
                            cptsB.ShowLine = true;
                        }
                        else
                        {
                            myPt = Math2D.GetRelativePoint(master, -myDir.Y, myDir.X, halfObesity);
                            deltaAngle = AngleUtils.AngleWrapTo2Pi(rels[nextIndex].Angle - myAngle);
                            secondObesity = rels[nextIndex].Obesity;
                            if (IsDistinctDirection(deltaAngle))
                            {
                                otherDir = new Vector3(master, rels[nextIndex].Position);
                                otherPt = Math2D.GetRelativePoint(master, otherDir.Y, -otherDir.X, rels[nextIndex].Obesity / 2f);
                                cptsB.CrossPt = Math2D.GetCrossLinesPoint(myPt, new Vector3(myDir.Y, -myDir.X, 0f),
                                                                          otherPt, new Vector3(otherDir.Y, -otherDir.X, 0f));
                                if (cptsB.CrossPt.IsValid())
                                {
                                    cptsB.BendR = masterBR;
                                    if (masterBR > 0f)
                                    {
                                        ReduceForBend(myAngle, rels[nextIndex].Angle, ref cptsB);
                                    }
                                    else
                                    {
                                        ValidLimits(master, slave, -myDir.Y, myDir.X, ref cptsB);
                                    }
                                }
                                else
                                {
                                    cptsB.CrossPt = myPt;
                                    cptsB.ShowLine = _segment.Obesity != rels[nextIndex].Obesity;
                                }
                            }
                            else
                            {
                                cptsB.CrossPt = myPt;
                                cptsB.ShowLine = _segment.Obesity != rels[nextIndex != -1 ? nextIndex : sortedNext].Obesity;
                            }

                            if (!IsBended(cptsB))
                            {
                                cptsB = RecalculateCorner(master, slave, _segment.Obesity, rels[nextIndex], cptsB, false);
                            }
                        }
                        break;
                    }
            }

            // A further pass runs for one or two neighbours when neither side is bent.
            // otherSegment is valid only when a neighbour was recorded for the A side.
            if (otherSegment.Position.IsValid() && (rels.Count == 1 || rels.Count == 2) &&
                !IsBended(cptsA) && !IsBended(cptsB))
            {
                SegmentCorners[] corners = SegmentCorners.CreateForTwoSegments(master, slave, _segment.Obesity, otherSegment);
                Vector3 crossDir = new Vector3(master, cptsA.CrossPt);
                float normalAngle = corners[0].Vector.OrientedAngleToOtherVector(corners[0].VectorNormal);
                float crossAngle = corners[0].Vector.OrientedAngleToOtherVector(crossDir);
                bool swapped = false;
                // If the A cross point lies on the opposite side of the first corner set's normal,
                // A and B are swapped so that the rounding below can treat A as the outside
                // corner. The swap is undone at the end.
                if (crossAngle * normalAngle < 0f)
                {
                    SwapComputesPts(ref cptsA, ref cptsB);
                    swapped = true;
                }

                if (rels.Count == 1)
                {
                    // A rotation near zero means the neighbour continues straight on, and then the
                    // corners are left as they are. A NaN rotation falls back to a square end on
                    // both sides.
                    float rotation = AngleToRotate(master, slave, otherSegment.Position);
                    if (!RealExtension.IsCloseToZero(rotation, 1e-05f))
                    {
                        if (!RealExtension.IsNaN(rotation))
                        {
                            float otherObesity = float.IsNaN(firstObesity) ? secondObesity : firstObesity;
                            if (RealExtension.EqualsWithEps(_segment.Obesity, otherObesity))
                            {
                                // Equal widths are rounded about master only when the two
                                // directions have a defined bisector, so an undefined bisector
                                // leaves the corner unchanged.
                                if (Math2D.GetVectorsAxisVector(corners[0].Vector, corners[1].Vector).IsNaN() == false)
                                {
                                    cptsA = CalculateRoundedCornerForSameObesity(corners[0], corners[1]);
                                }
                            }
                            else
                            {
                                RoundOuterCorner(corners, master, rotation, otherObesity, ref cptsA, ref cptsB);
                            }
                        }
                        else
                        {
                            cptsA.CrossPt = corners[0].MasterOutsideCorner;
                            cptsB.CrossPt = corners[0].MasterInnerCorner;
                            cptsA.ShowLine = true;
                            cptsB.ShowLine = true;
                        }
                    }
                }
                else if (specialPosition.Item1)
                {
                    float rotation = AngleToRotate(master, slave, otherSegment.Position);
                    if (!RealExtension.IsCloseToZero(rotation, 1e-05f))
                    {
                        // The names are used as they stand: halfCircle holds π/2 and quarterCircle
                        // holds π/4. Rotations inside ±π/2 count as shallow turns handled by edge
                        // intersections, and larger ones are rounded as in the single-neighbour
                        // case.
                        float halfCircle = (float)Math.PI / 2;
                        float quarterCircle = (float)Math.PI / 4;
                        if (rotation > -halfCircle && rotation < halfCircle)
                        {
                            Point3 outerCross = Math2D.GetLineLineIntersection(corners[0].MasterOutsideCorner, corners[0].SlaveOutsideCorner,
                                                                               corners[1].MasterOutsideCorner, corners[1].SlaveOutsideCorner);
                            Point3 innerCross = Math2D.GetLineLineIntersection(corners[0].MasterInnerCorner, corners[0].SlaveInnerCorner,
                                                                               corners[1].MasterInnerCorner, corners[1].SlaveInnerCorner);
                            // For the wider segment, an intersection that falls off its own edges
                            // means the edges no longer meet cleanly. Within ±π/4 the end is then
                            // cut square, and otherwise the raw outer and inner intersections are
                            // used.
                            if (_segment.Obesity > otherSegment.Obesity)
                            {
                                if (!Math2D.IsPointOnLineSegment(outerCross, corners[0].MasterOutsideCorner, corners[0].SlaveOutsideCorner) ||
                                    !Math2D.IsPointOnLineSegment(innerCross, corners[1].MasterInnerCorner, corners[1].SlaveInnerCorner))
                                {
                                    if (rotation > -quarterCircle && rotation < quarterCircle)
                                    {
                                        cptsA.CrossPt = corners[0].MasterOutsideCorner;
                                        cptsB.CrossPt = corners[0].MasterInnerCorner;
                                        cptsA.ShowLine = true;
                                        cptsB.ShowLine = true;
                                    }
                                    else
                                    {
                                        cptsA.CrossPt = outerCross;
                                        cptsB.CrossPt = innerCross;
                                    }
                                }
                            }
                            else if ((!Math2D.IsPointOnLineSegment(outerCross, corners[1].MasterOutsideCorner, corners[1].SlaveOutsideCorner) ||
                                      !Math2D.IsPointOnLineSegment(innerCross, corners[0].MasterInnerCorner, corners[0].SlaveInnerCorner)) &&
                                     rotation > -quarterCircle && rotation < quarterCircle)
                            {
                                // For the narrower segment within ±π/4, both corners move to the
                                // edge intersections with ShowLine false. They stay unchanged if
                                // either intersection is invalid.
                                CalculateCrossPoints(corners[0].MasterOutsideCorner, corners[0].SlaveOutsideCorner,
                                                     corners[1].MasterOutsideCorner, corners[1].SlaveOutsideCorner,
                                                     corners[0].MasterInnerCorner, corners[0].SlaveInnerCorner,
                                                     corners[1].SlaveInnerCorner, corners[1].MasterInnerCorner,
                                                     false, ref cptsA, ref cptsB);
                            }
                        }
                        else if (!RealExtension.IsNaN(rotation))
                        {
                            float otherObesity = float.IsNaN(firstObesity) ? secondObesity : firstObesity;
                            if (RealExtension.EqualsWithEps(_segment.Obesity, otherObesity))
                            {
                                cptsA = CalculateRoundedCornerForSameObesity(corners[0], corners[1]);
                            }
                            else
                            {
                                RoundOuterCorner(corners, master, rotation, otherObesity, ref cptsA, ref cptsB);
                            }
                        }
                        else
                        {
                            cptsA.CrossPt = corners[0].MasterOutsideCorner;
                            cptsB.CrossPt = corners[0].MasterInnerCorner;
                            cptsA.ShowLine = true;
                            cptsB.ShowLine = true;
                        }
                    }
                }

                if (swapped)
                {
                    SwapComputesPts(ref cptsA, ref cptsB);
                }
            }

            // The end point's outputs are reversed so that, seen from the start, output 1 always
            // lies on the same band edge at both ends.
            if (startPoint)
            {
                cpts1 = cptsA;
                cpts2 = cptsB;
                return;
            }
            cpts1 = cptsB;
            cpts2 = cptsA;
        }

        /// <summary>
        /// Returns false when deltaAngle is within 0.005 rad of 0, π or 2π, meaning the neighbour
        /// runs collinear. For example, 3.14 gives |π − 3.14| ≈ 0.0016, so the neighbour is treated
        /// as a straight continuation.
        /// </summary>
        private static bool IsDistinctDirection(float deltaAngle)
        {
            return deltaAngle > 0.005f && MathUtils.Abs((float)Math.PI - deltaAngle) > 0.005f &&
                   2 * (float)Math.PI - deltaAngle > 0.005f;
        }

        /// <summary>
        /// Rounds the A corner when one neighbour has a different width. A rotation of about π
        /// (folding back) gets a square end. The wider segment first tries the two-circle geometry
        /// from CalculateRoundEdgeForDifferentObesity and otherwise falls back to a single arc
        /// about master.
        /// </summary>
        private void RoundOuterCorner(SegmentCorners[] corners, Point3 master, float rotation, float otherObesity,
                                      ref ComputesPts cptsA, ref ComputesPts cptsB)
        {
            if (RealExtension.EqualsWithEps(rotation, (float)Math.PI))
            {
                cptsA.CrossPt = corners[0].MasterOutsideCorner;
                cptsA.ShowLine = true;
                cptsB.CrossPt = corners[0].MasterInnerCorner;
                cptsB.ShowLine = true;
            }
            else if (_segment.Obesity > otherObesity)
            {
                RoundedEdgeGeometry geometry = CalculateRoundEdgeForDifferentObesity(corners[0], corners[1]);
                if (geometry.Success == false)
                {
                    // In the fallback, the outer edge lines of both segments are cut with the
                    // circle of half this width about master. Of two hits, the one farther from
                    // the relevant outside corner is kept, and that hit becomes BendPt or CrossPt.
                    Point3[] hits = Math3D.IntersectLineAndCircle(corners[0].MasterOutsideCorner, corners[0].SlaveOutsideCorner, master, _segment.Obesity / 2f);
                    if (hits.Length == 2)
                    {
                        cptsA.BendPt = Math3D.Distance(corners[0].SlaveOutsideCorner, hits[0]) >= Math3D.Distance(corners[0].SlaveOutsideCorner, hits[1]) ? hits[0] : hits[1];
                    }
                    else if (hits.Length == 1)
                    {
                        cptsA.BendPt = hits[0];
                    }

                    hits = Math3D.IntersectLineAndCircle(corners[1].SlaveOutsideCorner, corners[1].MasterOutsideCorner, master, _segment.Obesity / 2f);
                    if (hits.Length == 2)
                    {
                        cptsA.CrossPt = Math3D.Distance(hits[0], corners[1].SlaveOutsideCorner) >= Math3D.Distance(hits[1], corners[1].SlaveOutsideCorner) ? hits[0] : hits[1];
                    }
                    else if (hits.Length == 1)
                    {
                        cptsA.CrossPt = hits[0];
                    }

                    cptsA.BendC = master;
                    cptsA.BendR = _segment.Obesity / 2f;
                }
                else
                {
                    cptsA.MakeRounded(geometry, true);
                }
            }
            else
            {
                // When this segment is the narrower one, the neighbour becomes the wider partner.
                // The fallback then only moves CrossPt onto the neighbour-width circle and adds no
                // arc data.
                RoundedEdgeGeometry geometry = CalculateRoundEdgeForDifferentObesity(corners[1], corners[0]);
                if (geometry.Success == false)
                {
                    Point3[] hits = Math3D.IntersectLineAndCircle(corners[0].MasterOutsideCorner, corners[0].SlaveOutsideCorner, master, otherObesity / 2f);
                    if (hits.Length == 2)
                    {
                        cptsA.CrossPt = Math3D.Distance(hits[0], corners[0].SlaveOutsideCorner) >= Math3D.Distance(hits[1], corners[0].SlaveOutsideCorner) ? hits[0] : hits[1];
                    }
                    else if (hits.Length == 1)
                    {
                        cptsA.CrossPt = hits[0];
                    }
                }
                else
                {
                    cptsA.MakeRounded(geometry, false);
                }
            }
        }

        private enum SegmentSide
        {
            Outer,
            Inner
        }

        /// <summary>
        /// Compares two relations by direction and width. Directions match within _AngleDiff
        /// radians, and either direction can first be reversed by adding π. Wider returns −1 for
        /// equal widths, 0 when the first is wider and 1 when the second is.
        /// </summary>
        private struct SegmentPosition
        {
            /// <summary>
            /// Static, so AngleDifference changes the tolerance for every comparison in the
            /// process.
            /// </summary>
            private static float _AngleDiff = 0.08726647f;

            private bool _SameDirection;
            private bool _OpositeDirection;
            private bool _SameObesity;
            private bool _FirstWider;

            public SegmentPosition(SegPointRel FirstSegment, SegPointRel SecondSegment, bool TurnFirst, bool TurnSecond)
            {
                float FirstSegmentAngle = TurnFirst == false ? FirstSegment.Angle
                                                            : AngleUtils.AngleWrapTo2Pi(FirstSegment.Angle + (float)Math.PI);
                float SecondSegmentAngle = TurnSecond == false ? SecondSegment.Angle
                                                        : AngleUtils.AngleWrapTo2Pi(SecondSegment.Angle + (float)Math.PI);
                _SameDirection = RealExtension.EqualsWithEps(FirstSegmentAngle, SecondSegmentAngle, _AngleDiff);
                // Opposite direction means one angle equals the other plus π, wrapped, within the
                // same tolerance.
                _OpositeDirection = RealExtension.EqualsWithEps(FirstSegmentAngle,
                                                AngleUtils.AngleWrapTo2Pi(SecondSegmentAngle + (float)Math.PI),
                                                _AngleDiff);
                _SameObesity = RealExtension.EqualsWithEps( FirstSegment.Obesity, SecondSegment.Obesity);
                if (_SameObesity == false)
                {
                    _FirstWider = FirstSegment.Obesity > SecondSegment.Obesity;
                }
                else
                {
                    _FirstWider = false;
                }
            }

            public static float AngleDifference 
            { 
                get { return _AngleDiff;} 
                set { _AngleDiff = AngleUtils.AngleWrapTo2Pi(value); } 
            }

            public bool SameDirection => _SameDirection;

            public bool OpositeDirection => _OpositeDirection;

            public bool SameObesity => _SameObesity;

            public int Wider
            {
                get
                {
                    if (_SameObesity) return -1;

                    return _FirstWider ? 0 : 1;
                }
            }
        }

        /// <summary>
        /// The four corners of one segment's band: master and slave ends, each offset half the
        /// width along VectorNormal (outside) and along the reversed normal (inner).
        /// </summary>
        private struct SegmentCorners
        {
            private Point3 _Master;
            private Point3 _Slave;
            private Point3 _MasterOutsideCorner;
            private Point3 _MasterInnerCorner;
            private Point3 _SlaveOutsideCorner;
            private Point3 _SlaveInnerCorner;
            private Vector3 _Vector;
            private Vector3 _VectorNormal;
            private Vector3 _VectorNormalOpposite;
            private float _Obesity;

            public SegmentCorners(Point3 Master, Point3 Slave, Vector3 Vector, Vector3 VectorNormal, float Obesity)
            {
                float ObesityHalf = Obesity * 0.5f;
                _Obesity = Obesity;
                _Vector = Vector;
                _VectorNormal = VectorNormal;
                _VectorNormalOpposite = _VectorNormal.Rotate2D(Math.PI);
                _Master = Master;
                _Slave = Slave;
                _MasterOutsideCorner = Math2D.GetRelativePoint(Master, _VectorNormal, ObesityHalf);
                _MasterInnerCorner = Math2D.GetRelativePoint(Master, _VectorNormalOpposite, ObesityHalf);
                _SlaveOutsideCorner = Math2D.GetRelativePoint(Slave, _VectorNormal, ObesityHalf);
                _SlaveInnerCorner = Math2D.GetRelativePoint(Slave, _VectorNormalOpposite, ObesityHalf);
            }

            /// <summary>
            /// Builds corners for this segment (index 0, vector from slave to master) and for the
            /// neighbour (index 1). The sign of AngleToRotate decides which way each normal is
            /// rotated by π/2, and the two normals are always rotated in opposite directions.
            /// </summary>
            public static SegmentCorners[] CreateForTwoSegments(Point3 Master, Point3 Slave, float Obesity, SegPointRel OtherSegment)
            {
                SegmentCorners[] result = new SegmentCorners[2];
                Vector3 MyVector = new Vector3(Slave, Master);
                Vector3 OtherSegmentVector = new Vector3(OtherSegment.Position, Master);
                OtherSegmentVector.Rotate2D(Math.PI);
                Vector3 MyVectorNormal, OtherSegmentVectorNormal;
                if (AngleToRotate(Master, Slave, OtherSegment.Position) > 0)
                {
                    MyVectorNormal = MyVector.Rotate2D(-1 * (Math.PI / 2));
                    OtherSegmentVectorNormal = OtherSegmentVector.Rotate2D(Math.PI / 2);
                }
                else
                {
                    MyVectorNormal = MyVector.Rotate2D(Math.PI / 2);
                    OtherSegmentVectorNormal = OtherSegmentVector.Rotate2D(-1 * (Math.PI / 2));
                }

                result[0] = new SegmentCorners(Master, Slave, MyVector, MyVectorNormal, Obesity);
                result[1] = new SegmentCorners(Master, OtherSegment.Position, OtherSegmentVector, OtherSegmentVectorNormal, OtherSegment.Obesity);
                return result;
            }

            public Point3 Master
            {
                get { return _Master; }
                set { _Master = value; }
            }

            public Point3 Slave
            {
                get { return _Slave; }
                set { _Slave = value; }
            }

            public float Obesity
            {
                get { return _Obesity; }
                set { _Obesity = value; }
            }

            public Point3 MasterOutsideCorner
            {
                get { return _MasterOutsideCorner; }
                set { _MasterOutsideCorner = value; }
            }

            public Point3 MasterInnerCorner
            {
                get { return _MasterInnerCorner; }
                set { _MasterInnerCorner = value; }
            }

            public Point3 SlaveOutsideCorner
            {
                get { return _SlaveOutsideCorner; }
                set { _SlaveOutsideCorner = value; }
            }

            public Point3 SlaveInnerCorner
            {
                get { return _SlaveInnerCorner; }
                set { _SlaveInnerCorner = value; }
            }

            public Vector3 Vector
            {
                get { return _Vector; }
                set { _Vector = value; }
            }

            public Vector2 Vector2 => new Vector2(_Vector);

            public Vector3 VectorNormal
            {
                get { return _VectorNormal; }
                set { _VectorNormal = value; }
            }

            public Vector2 VectorNormal2 => new Vector2(_VectorNormal);

            public Vector3 VectorNormalOpposite
            {
                get { return _VectorNormalOpposite; }
                set { _VectorNormalOpposite = value; }
            }

            public Vector2 VectorNormalOpposite2 => new Vector2(_VectorNormalOpposite);

            /// <summary>
            /// Coordinates are scaled by 1000 to make small values readable. Only the master, slave
            /// and outside corners are printed.
            /// </summary>
            public override string ToString()
            {
                StringBuilder Out = new StringBuilder();
                Out.Append("Master ").AppendLine((R2DHSegment.MultiplyByThousand(_Master)).ToString());
                Out.Append("Slave ").AppendLine((R2DHSegment.MultiplyByThousand(_Slave)).ToString());
                Out.Append("MasterOutside ").AppendLine((R2DHSegment.MultiplyByThousand(_MasterOutsideCorner)).ToString());
                Out.Append("SlaveOutside ").AppendLine((R2DHSegment.MultiplyByThousand(_SlaveOutsideCorner)).ToString());

                return Out.ToString();
            }
        }

        /// <summary>
        /// Result of CalculateRoundEdgeForDifferentObesity. When Success is false, every point is
        /// Invalid and both radii are NaN.
        /// </summary>
        internal struct RoundedEdgeGeometry
        {
            private bool _Success;
            private Point3 _BendPtWiderSegment;
            private Point3 _BendPtNarrowerSegment;
            private Point3 _CrossPtNarrowerSegment;
            private Point3 _BendCWider;
            private Point3 _BendCNarrower;
            private float _BendRNarrower;
            private float _BendRWider;

            public Point3 BendCWider
            {
                get { return _BendCWider; }
                set { _BendCWider = value; }
            }
            public RoundedEdgeGeometry(bool Success, Point3 BendPtWider, Point3 BendPtNarrower, Point3 CrossPtNarrower,
                                       Point3 BendCWider, Point3 BendCNarrower, float BendRWider, float BendRNarrower)
            {
                _Success = Success;
                _BendPtWiderSegment = BendPtWider;
                _BendPtNarrowerSegment = BendPtNarrower;
                _CrossPtNarrowerSegment = CrossPtNarrower;
                _BendCWider = BendCWider;
                _BendCNarrower = BendCNarrower;
                _BendRWider = BendRWider;
                _BendRNarrower = BendRNarrower;
            }
            public bool Success => _Success;

            public float BendRNarrower 
            { 
                get { return _BendRNarrower;} 
                set { _BendRNarrower = value; } 
            }

            public float BendRWider 
            { 
                get { return _BendRWider;}
                set { _BendRWider = value; }
            }

            public Point3 BendPtWiderSegment 
            { 
                get { return _BendPtWiderSegment;} 
                set { _BendPtWiderSegment = value; } 
            }
            public Point3 BendPtNarrowerSegment 
            { 
                get { return _BendPtNarrowerSegment;}
                set { _BendPtNarrowerSegment = value; }
            }
            public Point3 CrossPtNarrowerSegment 
            { 
                get { return _CrossPtNarrowerSegment; } 
                set { _CrossPtNarrowerSegment = value; }
            }
            public Point3 BendCNarrower 
            { 
                get { return _BendCNarrower;}
                set { _BendCNarrower = value; }
            }
        }

        /// <summary>
        /// Overridable hook for drawing each of the two band edges.
        /// </summary>
        protected virtual void InsertMainLine(Point3 startPt, Point3 endPt)
        {
            GraphicsLibrary.Instance.InsertLine(startPt, endPt);
        }

        /// <summary>
        /// Draws a circular arc about BendC from the cross point to the bend point. It returns the
        /// swept angle in radians, or NaN when the corner has no complete bend data.
        /// </summary>
        private float InsertEllipticalArc( ref ComputesPts cpts, bool draw)
        { 
            if (cpts.BendC.IsValid() && cpts.BendPt.IsValid() && !Single.IsNaN(cpts.BendR))
            {
                float Angle1 = Math2D.GetAngleFromXAxis( cpts.BendC, cpts.CrossPt);
                float Angle2 = Math2D.GetAngleFromXAxis( cpts.BendC, cpts.BendPt);

                // Orders the two angles so that the counter-clockwise sweep from Angle1 to Angle2
                // is at most π. For example, 0.2 and 6.0 give a wrapped difference of 5.8, so they
                // are swapped, and the returned sweep is wrap(0.2 − 6.0) ≈ 0.48.
                if (AngleUtils.AngleWrapTo2Pi(Angle2-Angle1) > Math.PI)
                {
                    float tmp = Angle2;
                    Angle2 = Angle1;
                    Angle1 = tmp;
                }
                if (draw)
                {
                    // Both axis points lie BendR from the centre, making the ellipse a circle. The
                    // start and end angles are passed as fractions of a full turn.
                    GraphicsLibrary.Instance.InsertEllipticalArc(cpts.BendC,
                                                                new Point3(cpts.BendC.X + cpts.BendR,
                                                                           cpts.BendC.Y, 0),
                                                                new Point3(cpts.BendC.X,
                                                                           cpts.BendC.Y + cpts.BendR, 0),
                                                                Angle1 / ((float)Math.PI * 2),
                                                                Angle2 / ((float)Math.PI * 2));
                }
                return AngleUtils.AngleWrapTo2Pi(Angle2 - Angle1); 
            }
            return Single.NaN;
        }

        private void InsertRim(ComputesPts cptsS1, ComputesPts cptsS2, ComputesPts cptsE1, ComputesPts cptsE2)
        {
            // The rim is drawn beside the band edges at an eighth of the width. For example, width
            // 0.8 gives a rim height of 0.1.
            if (_rimStyle == RimStyle.None) return;

            float rimHeight = _segment.Obesity / 8;

            Vector3 drawDir = (Vector3)(_segment.EndPoint - _segment.StartPoint);

            Point3 p11Rim = cptsS1.GetRimPt(_segment.StartPoint, cptsE1.CrossPt, rimHeight), // Out
                   p12Rim = cptsS2.GetRimPt(_segment.StartPoint, cptsE2.CrossPt, rimHeight), // In
                   p21Rim = cptsE1.GetRimPt(_segment.EndPoint, cptsS1.CrossPt, rimHeight), // Out
                   p22Rim = cptsE2.GetRimPt(_segment.EndPoint, cptsS2.CrossPt, rimHeight); // In

            // If the rim at one end collapses onto the segment's end point on both sides, the
            // other end's rim starts from the line end points instead.
            if (p11Rim == p12Rim && p11Rim == _segment.StartPoint)
            {
                p21Rim = cptsE1.GetLineEndPt();
                p22Rim = cptsE2.GetLineEndPt();
            }
            else if (p21Rim == p22Rim && p21Rim == _segment.EndPoint)
            {
                p11Rim = cptsS1.GetLineEndPt();
                p12Rim = cptsS2.GetLineEndPt();
            }

            switch (_rimStyle)
            {
                case RimStyle.Line:
                    {
                        // Line style: each rim line is pushed one more rim height outwards, the
                        // first edge along the left normal of the drawing direction and the second
                        // along the right.
                        p11Rim = Math2D.GetRelativePoint(p11Rim, -drawDir.Y, drawDir.X, rimHeight);
                        p12Rim = Math2D.GetRelativePoint(p12Rim, drawDir.Y, -drawDir.X, rimHeight);
                        p21Rim = Math2D.GetRelativePoint(p21Rim, -drawDir.Y, drawDir.X, rimHeight);
                        p22Rim = Math2D.GetRelativePoint(p22Rim, drawDir.Y, -drawDir.X, rimHeight);

                        InsertRimLine(p11Rim, p21Rim);
                        InsertRimLine(p12Rim, p22Rim);
                        break;
                    }
                case RimStyle.Twist:
                    {
                        // Twist style: the offsets on both sides of each rim start point form the
                        // outer rails of the zigzag.
                        Point3 p11Rim2 = Math2D.GetRelativePoint(p11Rim, -drawDir.Y, drawDir.X, rimHeight);
                        Point3 p12Rim2 = Math2D.GetRelativePoint(p12Rim, drawDir.Y, -drawDir.X, rimHeight);

                        Point3 p11Rim3 = Math2D.GetRelativePoint(p11Rim, drawDir.Y, -drawDir.X, rimHeight);
                        Point3 p12Rim3 = Math2D.GetRelativePoint(p12Rim, -drawDir.Y, drawDir.X, rimHeight);

                        InsertRimTwist(p11Rim, p11Rim2, p11Rim3, p21Rim, drawDir, rimHeight, rimHeight);
                        InsertRimTwist(p12Rim, p12Rim2, p12Rim3, p22Rim, drawDir, rimHeight, rimHeight);
                        break;
                    }
            }
        }

        protected virtual void InsertRimLine(Point3 startPt, Point3 endPt) 
        {
            GraphicsLibrary.Instance.InsertLine(startPt, endPt);
        }

        /// <summary>
        /// Builds a zigzag polyline along dir, one vertex per rimStep. The choose sequence visits
        /// the centre, out, centre and in rails in that order (0, 1, 0, −1) and repeats. deltaStep
        /// centres the pattern: for a length of 1.05 and a step of 0.1, it places 11 vertices from
        /// 0.025 to 1.025.
        /// </summary>
        protected virtual void InsertRimTwist (Point3 startPt, Point3 startPtIn, Point3 startPtOut, Point3 endPt, Vector3 dir, float rimHeight, float rimStep)
        { 
            Point3List list = new Point3List();
            float len = (endPt - startPt).ToVector3().Length;
            // The cast truncates, so a length shorter than one step still yields one vertex at
            // half the length.
            int countStep = (int)(len / rimStep);
            float deltaStep = (len - rimStep * countStep) / 2;
            int choose = 0, go = 1;

            for (int i = 0; i <= countStep; i++)
            { 
                switch (choose)
                {
                    case -1:
                        list.Add(Math2D.GetRelativePoint(startPtIn, dir.X, dir.Y, rimStep * i + deltaStep));
                        break;
                    case 0:
                        list.Add(Math2D.GetRelativePoint(startPt, dir.X, dir.Y, rimStep * i + deltaStep));
                        break;
                    case 1:
                        list.Add(Math2D.GetRelativePoint(startPtOut, dir.X, dir.Y, rimStep * i + deltaStep));
                        break;
                }
                if (MathUtils.Abs(choose) == 1) go *= -1;
                choose += go;
            }

            if (list.Any())
            { 
                GraphicsLibrary.Instance.InsertPolyline(list.ToArray());
            }
        }

        /// <summary>
        /// Ascending order by Angle, used to sort the relations before neighbours are looked up by
        /// angle.
        /// </summary>
        private int CompareAPoint(SegPointRel ap1, SegPointRel ap2)
        {
            if (ap1.Angle < ap2.Angle)
            {
                return -1;
            }
            if (ap1.Angle > ap2.Angle)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Keeps the corner from overshooting. If the cross point lies farther from master than
        /// this side's offset of the far end, and the three points form an angle under π/2, the
        /// corner is clamped to that far-end offset.
        /// </summary>
        private void ValidLimits(Point3 master, Point3 slave, float vX, float vY, ref ComputesPts cpts)
        {
            Point3 limitPts = Math2D.GetRelativePoint(slave, vX, vY, _segment.Obesity / 2);
            Vector3 vSeg = (Vector3)(cpts.CrossPt - master);
            Vector3 vLimit = (Vector3)(limitPts - master);
            if ((vSeg.Length > vLimit.Length) && (Math2D.GetAngleFrom3Points(master, cpts.CrossPt, limitPts) < Math.PI / 2))
            {
                cpts.CrossPt = limitPts;
            }
        }

        /// <summary>
        /// Turns a mitre into a fillet of radius BendR. BendPt is the tangent point on this
        /// segment, at R·tan((π − angle)/2) back along myAngle, and BendC lies R/cos of the same
        /// angle from the mitre along the acute bisector. For a right angle both factors give R and
        /// R·√2. Near-zero turns leave both points Invalid.
        /// </summary>
        private void ReduceForBend(float myAngle, float nextAngle, ref ComputesPts cpts)
        {
            cpts.BendC = cpts.BendPt = Point3.Invalid;
            float angle = AngleUtils.AngleWrapTo2Pi(nextAngle - myAngle);
            if (MathUtils.Abs(angle) > 0.001f && ((2 * Math.PI) - angle) > 0.001f)
            {
                float arcAngle = ((float)Math.PI - angle) / 2;
                float arcAxisAngle = Math2D.GetAngleAcuteAxis(nextAngle, myAngle);
                float pointDist = MathUtils.Abs(cpts.BendR * MathUtils.Tan(arcAngle));
                cpts.BendPt = Math2D.GetRelativePoint(cpts.CrossPt, pointDist, myAngle);
                float cos = MathUtils.Cos(arcAngle);

                // Guards the division: the centre stays Invalid when the cosine is near zero.
                if (MathUtils.Abs(cos) > 0.001f)
                {
                    pointDist = MathUtils.Abs(cpts.BendR / cos);
                    cpts.BendC = Math2D.GetRelativePoint(cpts.CrossPt, pointDist, arcAxisAngle);
                }
            }
        }

        private void Set2DLength(ComputesPts cptsS1, ComputesPts cptsS2, ComputesPts cptsE1, ComputesPts cptsE2)
        {
            // Each end contributes its measured point: the midpoint of the two edge line ends when
            // the end has at most one relation and both edges agree on being bent or not, and the
            // raw end point otherwise. For a free straight segment both midpoints equal the end
            // points, so the length is the plain distance between them.
            _2dLength = 0;
            bool sameBendedValue = _segment.StartRelations.Count <= 1 && ComputesPtsBothBendedOrUnbended(cptsS1, cptsS2);
            bool sameBendedValueEnd = _segment.EndRelations.Count <= 1 && ComputesPtsBothBendedOrUnbended(cptsE1, cptsE2);
            Point3 pStart = sameBendedValue ? Math2D.GetCenterPoint(cptsS1.GetLineEndPt(), cptsS2.GetLineEndPt()) : _segment.StartPoint;
            Point3 pEnd = sameBendedValueEnd ? Math2D.GetCenterPoint(cptsE1.GetLineEndPt(), cptsE2.GetLineEndPt()) : _segment.EndPoint;
            _2dLength += new Vector3(pStart, pEnd).Length;

            if (sameBendedValue)
            {
                // When both edges carry arcs, the centre line adds an arc of averaged radius and
                // averaged centre. A wrapped angle above π/2 is replaced by 2π minus it.
                if (cptsS1.BendC.IsValid() && cptsS1.BendPt.IsValid() && !Single.IsNaN(cptsS1.BendR) &&
                    cptsS2.BendC.IsValid() && cptsS2.BendPt.IsValid() && !Single.IsNaN(cptsS2.BendR))
                {

                    Point3 pBendCenter = Math2D.GetCenterPoint(cptsS1.BendC, cptsS2.BendC);
                    Point3 pBendPt = Math2D.GetCenterPoint(cptsS1.CrossPt, cptsS2.CrossPt);
                    float bendR = (cptsS1.BendR + cptsS2.BendR) / 2;
                    float angle1 = Math2D.GetAngleFromXAxis(pBendCenter, pBendPt);
                    float angle2 = Math2D.GetAngleFromXAxis(pBendCenter, pStart);
                    float deltaAngle = AngleUtils.AngleWrapTo2Pi(angle1 - angle2);
                    if (deltaAngle > Math.PI / 2)
                    {
                        deltaAngle = 2 * (float)Math.PI - deltaAngle;
                    }
                    _2dLength += bendR * deltaAngle;
                }
            }

            if (sameBendedValueEnd)
            {
                if (cptsE1.BendC.IsValid() && cptsE1.BendPt.IsValid() && !Single.IsNaN(cptsE1.BendR) &&
                    cptsE2.BendC.IsValid() && cptsE2.BendPt.IsValid() && !Single.IsNaN(cptsE2.BendR))
                {
                    Point3 pBendCenter = Math2D.GetCenterPoint(cptsE1.BendC, cptsE2.BendC);
                    Point3 pBendPt = Math2D.GetCenterPoint(cptsE1.CrossPt, cptsE2.CrossPt);
                    float bendR = (cptsE1.BendR + cptsE2.BendR) / 2;
                    float angle1 = Math2D.GetAngleFromXAxis(pBendCenter, pBendPt);
                    float angle2 = Math2D.GetAngleFromXAxis(pBendCenter, pEnd);

                    float deltaAngle = AngleUtils.AngleWrapTo2Pi(angle2 - angle1);
                    if (deltaAngle > Math.PI / 2)
                    {
                        deltaAngle = 2 * (float)Math.PI - deltaAngle;
                    }

                    _2dLength += bendR * deltaAngle;
                }
            }
        }

        /// <summary>
        /// True when both edges carry arcs or neither does, so the centre line can be measured
        /// through the midpoint of the two edges.
        /// </summary>
        private static bool ComputesPtsBothBendedOrUnbended(ComputesPts PointA, ComputesPts PointB)
        {
            return
            (IsBended(PointA) && IsBended(PointB)) || (IsBended(PointA) == false && IsBended(PointB) == false);
        }

        /// <summary>
        /// Rounds the outer corner of two equal-width segments about their shared master: the arc
        /// has radius half the width and starts at master's outside corner. The cross point lies on
        /// the bisector of the two directions.
        /// </summary>
        private static ComputesPts CalculateRoundedCornerForSameObesity(SegmentCorners Master, SegmentCorners Slave)
        {
            Vector3 Bisector = Math2D.GetVectorsAxisVector(Master.Vector, Slave.Vector);
            float Radius = 0.5f * Master.Obesity;
            return new ComputesPts()
            {
                CrossPt = Math3D.GetRelativePoint(Master.Master, Bisector, Radius),
                BendPt = Master.MasterOutsideCorner,
                BendC = Master.Master,
                BendR = Radius
            };
        }

        /// <summary>
        /// Refines a corner that received no arc. It tests whether the current line end lies beyond
        /// the relevant edge ends, moves CrossPt to a corner point or an edge intersection within a
        /// π/4 rotation, and rounds around master for rotations beyond ±π/2. IsAPoint selects which
        /// edge is tested when this segment is the wider one. If no case matches, Corner is
        /// returned unchanged.
        /// </summary>
        private static ComputesPts RecalculateCorner(Point3 Master, Point3 Slave, float Obesity, SegPointRel OtherSegment, ComputesPts Corner, bool IsAPoint)
        {
            SegmentCorners[] Corners = SegmentCorners.CreateForTwoSegments(Master, Slave, Obesity, OtherSegment);
            float AngleToRotate = R2DHSegment.AngleToRotate(Master, Slave, OtherSegment.Position);
            float QuarterOfCircle = (float)Math.PI / 4;
            float HalfOfCircle = (float)Math.PI / 2;
            if (Obesity < OtherSegment.Obesity)
            {
                // Wyrób 1.5-2.5 powyżej 0 - linia
                if (AngleToRotate >= 0)
                {
                    //łączenie lini wyrobu o szerokości 1.5 z linią wyrobu o szerokości 2.5
                    if (Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[1].MasterOutsideCorner, Corners[1].SlaveOutsideCorner), Corners[1].SlaveOutsideCorner, Corner.GetLineEndPt()))
                    {
                        if (AngleToRotate < QuarterOfCircle)
                        {
                            Corner.CrossPt = Math2D.GetLineLineIntersection(Corners[0].MasterOutsideCorner, Corners[0].SlaveOutsideCorner, Corners[1].MasterInnerCorner, Corners[1].MasterOutsideCorner);
                            return Corner;
                        }
                    }

                    //łączenie lini wyrobu o szerokości 1.5 z linią wyrobu o szerokości 2.5
                    else if (Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[0].MasterInnerCorner, Corners[0].SlaveInnerCorner), Corners[0].SlaveInnerCorner, Corner.GetLineEndPt()))
                    {
                        Corner.CrossPt = Corners[0].MasterInnerCorner;
                        return Corner;
                    }
                }

                // Wyrób 1.5-2.5 poniżej 0 - linia
                else
                {
                    //łączenie lini wyrobu o szerokości 1.5 z linią wyrobu o szerokości 2.5
                    if (Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[0].MasterInnerCorner, Corners[0].SlaveInnerCorner), Corners[0].SlaveInnerCorner, Corner.GetLineEndPt()))
                    {
                        if (AngleToRotate > -QuarterOfCircle)
                        {
                            Corner.CrossPt = Math2D.GetLineLineIntersection(Corners[0].MasterInnerCorner, Corners[0].SlaveInnerCorner, Corners[1].MasterInnerCorner, Corners[1].MasterOutsideCorner);
                            return Corner;
                        }
                    }

                    //łączenie lini wyrobu o szerokości 1.5 z linią wyrobu o szerokości 2.5
                    else if ((Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[1].MasterOutsideCorner, Corners[1].SlaveOutsideCorner), Corners[1].SlaveOutsideCorner, Corner.GetLineEndPt()))
                             && (AngleToRotate < QuarterOfCircle))
                    {
                        Corner.CrossPt = Corners[0].MasterOutsideCorner;
                        return Corner;
                    }
                }
            }

            // Wyrób 2.5-1.5 poniżej 0 - linia
            //łączenie lini wyrobu o szerokości 2.5 z linią wyrobu o szerokości 1.5
            else if (AngleToRotate > 0)
            {
                if (((IsAPoint && Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[1].MasterInnerCorner, Corners[1].SlaveInnerCorner), Corners[1].SlaveInnerCorner, Corner.GetLineEndPt()))
                     || (IsAPoint == false && Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[0].MasterOutsideCorner, Corners[0].SlaveOutsideCorner), Corners[0].SlaveOutsideCorner, Corner.GetLineEndPt())))
                    && AngleToRotate < QuarterOfCircle)
                {
                    if (IsAPoint)
                        Corner.CrossPt = Corners[0].MasterInnerCorner;
                    else
                        Corner.CrossPt = Corners[0].MasterOutsideCorner;
                    Corner.ShowLine = true;
                    return Corner;
                }
            }

            //Wyrób 2.5-1.5 powyżej 0 - linia
            //łączenie lini wyrobu o szerokości 2.5 z linią wyrobu o szerokości 1.5
            else if (AngleToRotate < 0)
            {
                if (((IsAPoint && Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[0].MasterOutsideCorner, Corners[0].SlaveOutsideCorner), Corners[0].SlaveOutsideCorner, Corner.GetLineEndPt()))
                     || (IsAPoint == false && Math3D.IsPointOnRayBeyondPoint(new Ray(Corners[1].MasterInnerCorner, Corners[1].SlaveInnerCorner), Corners[1].SlaveInnerCorner, Corner.GetLineEndPt())))
                    && AngleToRotate > -QuarterOfCircle)
                {
                    if (IsAPoint)
                        Corner.CrossPt = Corners[0].MasterOutsideCorner;
                    else
                        Corner.CrossPt = Corners[0].MasterInnerCorner;

                    Corner.ShowLine = true;
                    return Corner;
                }
            }

            else
            {
                // Wyrób 2.5-1.5 wyrównany - linia
                bool FromOuterCorner = Math3D.Distance(Corner.GetLineEndPt(), Corners[0].MasterOutsideCorner) <
                                       Math3D.Distance(Corner.GetLineEndPt(), Corners[0].MasterInnerCorner);
                // With the two segments aligned, the corner nearer to the current line end decides
                // which edge is tested and which corner point is used.
                Point3 masterCorner = FromOuterCorner ? Corners[0].MasterOutsideCorner : Corners[0].MasterInnerCorner;
                Point3 slaveCorner = FromOuterCorner ? Corners[0].SlaveOutsideCorner : Corners[0].SlaveInnerCorner;
                if (Math3D.IsPointOnRayBeyondPoint(new Ray(masterCorner, slaveCorner), slaveCorner, Corner.GetLineEndPt()))
                {
                    if (AngleToRotate < QuarterOfCircle)
                    {
                        Corner.CrossPt = masterCorner;
                        Corner.ShowLine = true;
                        return Corner;
                    }
                }
            }

            if (AngleToRotate > HalfOfCircle || AngleToRotate < -HalfOfCircle)
            {
                //Both Round
                // Who is first?
                bool FromOuterCorner = Math3D.Distance(Corner.GetLineEndPt(), Corners[0].MasterOutsideCorner) < Math3D.Distance(Corner.GetLineEndPt(), Corners[0].MasterInnerCorner);
                if (FromOuterCorner)
                {
                    //łączenie koła i przekątnej o tej samej szerokości
                    if (RealExtension.EqualsWithEps(Obesity, OtherSegment.Obesity))
                    {
                        if (Math2D.GetVectorsAxisVector(Corners[0].Vector, Corners[1].Vector).IsNaN() == false)
                        {
                            Corner = CalculateRoundedCornerForSameObesity(Corners[0], Corners[1]);
                        }
                    }

                    //Drugi odcinek leży na ten sam kierunek
                    else if (RealExtension.EqualsWithEps(AngleToRotate, (float)Math.PI))
                    {
                        Corner.CrossPt = Corners[0].MasterOutsideCorner;
                        Corner.ShowLine = true;
                        Corner.ShowLine = true;
                    }

                    //łączenie koła o większej szerokości z kołem o mniejszej szerokości
                    else if (Obesity > OtherSegment.Obesity)
                    {
                        // Same fallback as RoundOuterCorner: try the two-circle geometry, and
                        // otherwise arc around master with radius half this width through hits on
                        // the outer edge lines.
                        RoundedEdgeGeometry result = CalculateRoundEdgeForDifferentObesity(Corners[0], Corners[1]);
                        if (result.Success == false)
                        {
                            Point3[] I = Math3D.IntersectLineAndCircle(Corners[0].MasterOutsideCorner, Corners[0].SlaveOutsideCorner, Master, Obesity / 2);
                            if (I.Length == 2)
                            {
                                Corner.BendPt = Math3D.Distance(Corners[0].SlaveOutsideCorner, I[0]) >= Math3D.Distance(Corners[0].SlaveOutsideCorner, I[1]) ? I[0] : I[1];
                            }
                            else if (I.Length == 1)
                            {
                                Corner.BendPt = I[0];
                            }

                            I = Math3D.IntersectLineAndCircle(Corners[1].SlaveOutsideCorner, Corners[1].MasterOutsideCorner, Master, Obesity / 2);
                            if (I.Length == 2)
                            {
                                Corner.CrossPt = Math3D.Distance(I[0], Corners[1].SlaveOutsideCorner) >= Math3D.Distance(I[1], Corners[1].SlaveOutsideCorner) ? I[0] : I[1];
                            }
                            else if (I.Length == 1)
                            {
                                Corner.CrossPt = I[0];
                            }

                            Corner.BendC = Master;
                            Corner.BendR = Obesity / 2;
                        }
                        else
                        {
                            Corner.MakeRounded(result, true);
                        }
                    }

                    //łączenie koła o mniejszej szerokości z kołem o większej szerokości
                    else
                    {
                        RoundedEdgeGeometry result = CalculateRoundEdgeForDifferentObesity(Corners[1], Corners[0]);
                        if (result.Success == false)
                        {
                            Point3[] I = Math3D.IntersectLineAndCircle(Corners[0].MasterOutsideCorner, Corners[0].SlaveOutsideCorner, Master, OtherSegment.Obesity / 2);
                            if (I.Length == 2)
                            {
                                Corner.CrossPt = Math3D.Distance(I[0], Corners[0].SlaveOutsideCorner) >= Math3D.Distance(I[1], Corners[0].SlaveOutsideCorner) ? I[0] : I[1];
                            }
                            else if (I.Length == 1)
                            {
                                Corner.CrossPt = I[0];
                            }
                        }
                        else
                        {
                            Corner.MakeRounded(result, false);
                        }
                    }
                }
            }

            return Corner;
        }

        /// <summary>
        /// A corner counts as bent only when the bend centre and bend point are neither Zero nor
        /// Invalid and the radius is not zero.
        /// </summary>
        private static bool IsBended(ComputesPts CompPts)
        {
            if (!Point3Equals(CompPts.BendC, Point3.Zero) && !Point3Equals(CompPts.BendC, Point3.Invalid) &&
                !Point3Equals(CompPts.BendPt, Point3.Zero) && !Point3Equals(CompPts.BendPt, Point3.Invalid) &&
                !CompPts.BendR.EqualsWithEps(0))
            {
                return true;
            }
            return false;
        }

        private static bool Point3Equals(Point3 A, Point3 B)
        {
            return FloatEqual(A.x, B.x) && FloatEqual(A.y, B.y) && FloatEqual(A.z, B.z);
        }

        /// <summary>
        /// NaN equals NaN here, unlike plain ==, so whole points with NaN coordinates can be
        /// compared.
        /// </summary>
        private static bool FloatEqual(float A, float B)
        {
            if (A.IsNaN() && B.IsNaN())
            {
                return true;
            }
            return A == B;
        }

        /// <summary>
        /// Sets both cross points from two line-line intersections at once, or neither of them if
        /// either intersection is invalid, so a half-updated pair never occurs.
        /// </summary>
        private static void CalculateCrossPoints(Point3 CptsAPoint1, Point3 CptsAPoint2, Point3 CptsAPoint3, 
                                                Point3 CptsAPoint4, Point3 CptsBPoint1, Point3 CptsBPoint2, 
                                                Point3 CptsBPoint3, Point3 CptsBPoint4, bool ShowLine, 
                                                ref ComputesPts CptsA, ref ComputesPts CptsB)
        {
            Point3 A = Math2D.GetLineLineIntersection(CptsAPoint1, CptsAPoint2, CptsAPoint3, CptsAPoint4);
            Point3 B = Math2D.GetLineLineIntersection(CptsBPoint1, CptsBPoint2, CptsBPoint3, CptsBPoint4);
            if (!Point3Equals(A, Point3.Invalid) && !Point3Equals(B, Point3.Invalid))
            {
                CptsA.CrossPt = A;
                CptsB.CrossPt = B;
                CptsA.ShowLine = ShowLine;
                CptsB.ShowLine = ShowLine;
            }
        }

        private static string RoundEdgeToString(Tuple<bool, Point3, Point3, Point3, Point3> RoundEdge)
        {
            StringBuilder Out = new StringBuilder();
            Out.Append("MasterBend = ").AppendLine(MultiplyByThousand(RoundEdge.Item2).ToString());
            Out.Append("SlaveBend = ").AppendLine(MultiplyByThousand(RoundEdge.Item3).ToString());
            Out.Append("CrossPoint = ").AppendLine(MultiplyByThousand(RoundEdge.Item4).ToString());
            Out.Append("SlaveCircleCenter = ").AppendLine(MultiplyByThousand(RoundEdge.Item5).ToString());
            return Out.ToString();
        }

        /// <summary>
        /// Fits two tangent arcs where a wider and a narrower segment meet. The wider arc sits on
        /// the shared master with radius half its width. The narrower arc's centre is found by
        /// cutting the narrow centre line with that circle nearest the outer-edge intersection,
        /// nudging the point 1% of the narrow radius along its normal, and stepping back along the
        /// narrow direction by its radius.
        /// </summary>
        private static RoundedEdgeGeometry CalculateRoundEdgeForDifferentObesity(SegmentCorners Master, SegmentCorners Slave)
        {
            // Master ma zawsze mieć szerokość większą od Slave
            if (Master.Obesity < Slave.Obesity)
            {
                SegmentCorners _R = Master;
                Master = Slave;
                Slave = _R;
            }

            float CirclePt1R = Math3D.Distance(Master.MasterOutsideCorner, Master.MasterInnerCorner) * 0.5f;
            float CirclePt2R = Math3D.Distance(Slave.MasterOutsideCorner, Slave.MasterInnerCorner) * 0.5f;
            Point3[] Points = Math3D.IntersectLineAndCircle(Slave.Master, Slave.Slave, Master.Master, CirclePt1R);

            Point3 Pt1 = Point3.Invalid;
            Point3 Pt2 = Point3.Invalid;
            Point3 Pt3 = Point3.Invalid;

            // If the narrow centre line misses the wide circle, or the narrow outer edge misses
            // the second circle, the result is a failure and callers use their fallback.
            if (Points.Length == 0)
            {
                return new RoundedEdgeGeometry(false, Point3.Invalid, Point3.Invalid, Point3.Invalid, Point3.Invalid, Point3.Invalid, Single.NaN, Single.NaN);
            }

            Point3 IntersectionPoint = Math3D.IntersectTwoLines(Master.SlaveOutsideCorner, Master.MasterOutsideCorner,
                                                                Slave.SlaveOutsideCorner, Slave.MasterOutsideCorner);
            Pt3 = Math3D.GetNearestPoint(IntersectionPoint, Points);
            Pt1 = Master.MasterOutsideCorner;
            Pt3 = Math3D.GetRelativePoint(Pt3, Slave.VectorNormal, CirclePt2R * 0.01f);
            Point3 SlaveCircleCenter = Math3D.GetRelativePoint(Pt3, Slave.Vector.Rotate2D(Math.PI), CirclePt2R);
            Points = Math3D.IntersectLineAndCircle(Slave.MasterOutsideCorner, Slave.SlaveOutsideCorner, SlaveCircleCenter, CirclePt2R);
            if (Points.Length == 1)
            {
                Pt2 = Points[0];
            }
            else if (Points.Length == 2)
            {
                Pt2 = Math3D.GetNearestPoint(IntersectionPoint, Points);
            }
            else if (Points.Length == 0)
            {
                return new RoundedEdgeGeometry(false, Point3.Invalid, Point3.Invalid, Point3.Invalid, Point3.Invalid, Point3.Invalid, Single.NaN, Single.NaN);
            }

            return new RoundedEdgeGeometry(true, Pt1, Pt2, Pt3, Master.Master, SlaveCircleCenter, Master.Obesity * 0.5f, Slave.Obesity * 0.5f);
        }

        private static void SetPoint(ComputesPts ComputesPoints, SegmentCorners Corners,
                                     SegmentSide SegmentSide, bool ShowLine)
        {
            if (SegmentSide == SegmentSide.Outer)
            {
                ComputesPoints.CrossPt = Corners.MasterOutsideCorner;
            }
            else
            {
                ComputesPoints.CrossPt = Corners.MasterInnerCorner;
            }
            ComputesPoints.ShowLine = ShowLine;
        }

        /// <summary>
        /// Swaps two corner results in place, letting rounding code treat A as the outside side.
        /// </summary>
        private static void SwapComputesPts(ref ComputesPts A, ref ComputesPts B)
        {
            ComputesPts T = A;
            A = B;
            B = T;
            return;
        }

        /// <summary>
        /// Oriented angle from this segment's direction carried on past master (slave → master) to
        /// the neighbour's direction (master → other). It is 0 when the neighbour continues
        /// straight on and ±π when it folds back along this segment, and its sign gives the turn
        /// side.
        /// </summary>
        private static float AngleToRotate(Point3 Master, Point3 Slave, Point3 OtherSegmentSlave)
        {
            Vector3 MyVector = new Vector3(Slave, Master);
            Vector3 SecondVector = new Vector3(Master, OtherSegmentSlave);
            MyVector = MyVector.ScaleTo(1000f);
            SecondVector.ScaleTo(1000f);
            return MyVector.OrientedAngleToOtherVector(SecondVector);
        }

        /// <summary>
        /// Creates a relation at StartPoint with the given width, whose angle points towards
        /// EndPoint.
        /// </summary>
        private static SegPointRel CreateSegPointRel(Point3 StartPoint, Point3 EndPoint, float Obesity)
        {
            return new SegPointRel(StartPoint, Obesity, Math2D.GetAngleFromXAxis(StartPoint, EndPoint));
        }

        /// <summary>
        /// Detects arrangements of exactly two neighbours in which directions line up. The result
        /// is (true, i, i) when both sides meet neighbour i, (true, −1, −1) when neither side
        /// should meet a neighbour, and (false, MinValue, MinValue) when nothing special applies.
        /// Any count other than two returns null.
        /// </summary>
        private static Tuple<bool, int, int> EvaluateSpecialPosition(Point3 StartPoint, Point3 EndPoint, float Obesity, List<SegPointRel> ConnectedSegments)
        {
            // Only positions with exactly two connected segments are evaluated.
            if (ConnectedSegments == null || ConnectedSegments.Count != 2)
            {
                return null;
            }

            
            SegPointRel MyLine = CreateSegPointRel(StartPoint, EndPoint, Obesity);

            SegmentPosition Position0m = new SegmentPosition(MyLine, ConnectedSegments[0],false, false);
            SegmentPosition Position1m = new SegmentPosition(MyLine, ConnectedSegments[1],false,false);
            SegmentPosition PositionBoth = new SegmentPosition(ConnectedSegments[0], ConnectedSegments[1],false,false);

            // The two neighbours overlap each other. A neighbour of this segment's width takes
            // both sides, with neighbour 0 checked first.
            if (PositionBoth.SameDirection)
            {
                if (Position0m.SameObesity)
                {
                    return new Tuple<bool, int, int>(true, 0, 0);
                }

                if (Position1m.SameObesity)
                {
                    return new Tuple<bool, int, int>(true, 1, 1);
                }

                return new Tuple<bool, int, int>(true, -1, -1);
            }

            // The neighbours form a straight line through master. If one of them runs along this
            // segment, the other is used when its width matches this one.
            if (PositionBoth.OpositeDirection)
            {
                if (Position0m.SameDirection)
                {
                    if (Position1m.SameObesity)
                    {
                        return new Tuple<bool, int, int>(true, 1, 1);
                    }

                    return new Tuple<bool, int, int>(true, -1, -1);
                }

                if (Position1m.SameDirection)
                {
                    if (Position0m.SameObesity)
                    {
                        return new Tuple<bool, int, int>(true, 0, 0);
                    }

                    return new Tuple<bool, int, int>(true, -1, -1);
                }

            }
            else if (Position0m.SameDirection || Position1m.SameDirection)
            {
                if (PositionBoth.SameObesity)
                {
                    return new Tuple<bool, int, int>(true, -1, -1);
                }

                if (Position0m.SameObesity)
                {
                    return new Tuple<bool, int, int>(true, 0, 0);
                }

                if (Position1m.SameObesity)
                {
                    return new Tuple<bool, int, int>(true, 1, 1);
                }

                return new Tuple<bool, int, int>(true, -1, -1);
            }

            return new Tuple<bool, int, int>(false, int.MinValue, int.MinValue);
        }

        /// <summary>
        /// Scales by 1000 only for the text dumps above.
        /// </summary>
        private static Point3 MultiplyByThousand(Point3 Point)
        {
            return new Point3(Point.X * 1000, Point.Y * 1000, Point.Z * 1000);
        }

    }
}
