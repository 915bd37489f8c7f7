/*
 * Draws a cable fork as a chain of child polyline segments. R2DChannel owns one R2DHSegment per
 * normal HSegmentInfo, plus optional R2DShrinkHSegment children for shrink segments, and its three
 * subclasses only choose a rim style and a serialization tag. Infos are stored in the channel's
 * local space: public accessors map them through _pTransform.Matrix on read and its inverse on
 * write, and each info list must stay index-aligned with its segment list. Style setters pass each
 * value on to the child segments. AfterEstablished rebuilds both lists from Children and hides
 * normal segments covered by a shrink segment, using ranges that AnalyzeShrinkSegments finds by
 * matching endpoints; the shrink insert and remove methods keep that hiding in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern;
using AppearancePattern = QUADATO.Harness.Core.Appearance.Pattern;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  #region R2DCableForkInsulator

  /// <summary>
  /// Insulator layer: a channel with a normal rim, serialized under the tag r2_cable_i.
  /// </summary>
  [Serializable]
  [SerializedClass("r2_cable_i")]
  public class R2DCableForkInsulator : R2DChannel
  {
    protected override RimStyle RIM_STYLE
    {
      get { return RimStyle.Normal; }
    }

    public R2DCableForkInsulator() { }
    public R2DCableForkInsulator(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, AppearancePattern fillPattern, bool register) :
      base(segmentInfos, segHatchCfg, fillPattern, register)
    { }
    public R2DCableForkInsulator(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, float width, LPattern pattern, FlexColor color, bool register) :
      base(segmentInfos, segHatchCfg, null, width, pattern, color, register)
    { }

    /// <summary>
    /// FlipPoints is an empty override here, so flipping leaves this channel's segment infos
    /// unchanged.
    /// </summary>
    public override void FlipPoints(FlipMethod flip, Point3 center) { }
  }

  #endregion

  #region R2DCableForkShield

  /// <summary>
  /// Shield layer; its first constructor passes null as the fill pattern, unlike the insulator and
  /// twist.
  /// </summary>
  [Serializable]
  [SerializedClass("r2_cable_s")]
  public class R2DCableForkShield : R2DChannel
  {
    protected override RimStyle RIM_STYLE
    {
      get { return RimStyle.Normal; }
    }

    public R2DCableForkShield() { }
    public R2DCableForkShield(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, bool register) :
      base(segmentInfos, segHatchCfg, null, register)
    { }
    public R2DCableForkShield(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, float width, LPattern pattern, FlexColor color, bool register) :
      base(segmentInfos, segHatchCfg, null, width, pattern, color, register)
    { }

    /// <summary>
    /// Same empty flip as the insulator.
    /// </summary>
    public override void FlipPoints(FlipMethod flip, Point3 center) { }
  }

  #endregion

  #region R2DCableForkTwist

  /// <summary>
  /// Twist layer, the only subclass whose RIM_STYLE is Twisted; every child receives that style at
  /// creation and again in AfterEstablished.
  /// </summary>
  [Serializable]
  [SerializedClass("r2_cable_t")]
  public class R2DCableForkTwist : R2DChannel
  {
    protected override RimStyle RIM_STYLE
    {
      get { return RimStyle.Twisted; }
    }

    public R2DCableForkTwist() { }
    public R2DCableForkTwist(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, AppearancePattern fillPattern, bool register) :
      base(segmentInfos, segHatchCfg, fillPattern, register)
    { }
    public R2DCableForkTwist(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, float width, LPattern pattern, FlexColor color, bool register) :
      base(segmentInfos, segHatchCfg, null, width, pattern, color, register)
    { }

    /// <summary>
    /// Same empty flip as the other layers.
    /// </summary>
    public override void FlipPoints(FlipMethod flip, Point3 center) { }
  }

  #endregion

  #region R2DChannel

  /// <summary>
  /// <para>Container for scalable (R2D) polyline segments.</para>
  /// </summary>
  [Serializable]
  public abstract class R2DChannel : BaseWorkStatic2DRenderable
  {
    /// <summary>Non-Optimized segments</summary>
    [NonSerialized]
    protected List<R2DHSegment> _segments;
    /// <summary>Shrink segment</summary>
    [NonSerialized]
    protected List<R2DShrinkHSegment> _segmentsX;

    #region Children
    /// <summary>
    /// The two info lists are the persisted geometry in local space; entry i of each belongs to
    /// entry i of _segments or _segmentsX, which are not serialized but rebuilt.
    /// </summary>
    [SerializedAttribute("segments")]
    protected List<HSegmentInfo> _segmentInfos;
    [SerializedAttribute("segmentsx")]
    protected List<HSegmentInfo> _segmentInfosX;
    [SerializedAttribute("seghatch")]
    protected SegHatchConfig _segHCfg;
    [SerializedAttribute("fillpattern")]
    protected AppearancePattern _fillPattern;
    #endregion

    /// <summary>
    /// Rim style handed to every child segment; each subclass fixes it.
    /// </summary>
    protected abstract RimStyle RIM_STYLE { get; }

    /// <summary>
    /// Reading yields new transformed copies; writing only takes effect with one entry per existing
    /// segment, as checked in SetSegmentInfos.
    /// </summary>
    public List<HSegmentInfo> NormalSegmentInfos
    {
      get { return GetSegmentInfos(_segmentInfos); }
      set { SetSegmentInfos(_segmentInfos, _segments, value); }
    }
    public List<HSegmentInfo> ShrinkSegmentInfos
    {
      get { return GetSegmentInfos(_segmentInfosX); }
      set { SetSegmentInfos(_segmentInfosX, _segmentsX, value); }
    }

    /// <summary>
    /// Gives an empty list when the infos are null, so the getters never return null.
    /// </summary>
    private List<HSegmentInfo> GetSegmentInfos(List<HSegmentInfo> segmentInfos)
    {
      List<HSegmentInfo> ret = new List<HSegmentInfo>();
      if (segmentInfos != null)
      {
        foreach (HSegmentInfo hsi in segmentInfos)
          ret.Add(hsi.Recompute(_pTransform.Matrix));
      }

      return ret;
    }
    /// <summary>
    /// All-or-nothing on count: if value, the info list and the segment list are not all the same
    /// length, nothing changes and no update is requested. Null entries keep the existing info.
    /// Each new info is mapped back through the inverse matrix so storage stays local, and the same
    /// object is handed to the matching segment.
    /// </summary>
    private void SetSegmentInfos<T>(List<HSegmentInfo> segmentInfos, List<T> segments, List<HSegmentInfo> value) where T : R2DHSegment
    {
      if (segmentInfos != null && segments != null && value.Count == segmentInfos.Count && value.Count == segments.Count)
      {
        for (int i = 0; i < value.Count; i++)
        {
          if (value[i] != null)
          {
            segmentInfos[i] = value[i].Recompute(_pTransform.Matrix.Inverse());
            segments[i].SegmentInfo = segmentInfos[i];
          }
        }
        _TryUpdate(RenderableUpdateType.Geometry);
      }
    }

    /// <summary>
    /// Replaces the hatch on every normal segment and, when shrink segments exist, on those too,
    /// then asks for a geometry update.
    /// </summary>
    public SegHatchConfig SegmentHatchConfig
    {
      get { return _segHCfg; }
      set
      {
        _segHCfg = value;
        foreach (R2DHSegment rdhs in _segments)
          rdhs.SegmentHatchConfig = value;
        if (_segmentsX != null)
        {
          foreach (R2DShrinkHSegment rdsh in _segmentsX)
            rdsh.SegmentHatchConfig = value;
        }
        _TryUpdate(RenderableUpdateType.Geometry);
      }
    }

    /// <summary>
    /// Disabled normal segments, the ones a shrink segment covers, keep their hidden fill; every
    /// shrink segment gets the pattern. A full update is requested, not geometry only.
    /// </summary>
    public AppearancePattern FillPattern
    {
      get { return _fillPattern; }
      set
      {
        _fillPattern = value;
        foreach (R2DHSegment rdhs in _segments)
        {
          if (!rdhs.Disable)
          {
            rdhs.PatternFill = value;
          }
        }
        if (_segmentsX != null)
        {
          foreach (R2DShrinkHSegment rdsh in _segmentsX)
          {
            rdsh.PatternFill = value;
          }
        }
        _TryUpdate(RenderableUpdateType.All);
      }
    }

    #region Read Only

    /// <summary>
    /// Read from the first normal info only; an empty list gives 0.
    /// </summary>
    public float Obesity
    {
      get
      {
        if (_segmentInfos.Count > 0)
          return _segmentInfos[0].Obesity;
        return 0;
      }
    }

    /// <summary>
    /// Only enabled normal segments count, so covered segments and shrink segments add nothing.
    /// </summary>
    public float Drawn2DLength
    {
      get
      {
        float ret = 0;  
        foreach (R2DHSegment rdhs in _segments)
        {
          if (!rdhs.Disable)
          {
            ret += rdhs.Drawn2DLength;
          }
        }
        return ret;
      }
    }

    #endregion

    /// <summary>
    /// Color, Pattern, Width_VH and Width work alike: store on the base renderable, then copy to
    /// each normal segment and to each shrink segment when that list exists.
    /// </summary>
    public override FlexColor Color
    {
      get => base.Color;
      set
      {
        base.Color = value;
        foreach (R2DHSegment rhsg in _segments)
          rhsg.Color = value;

        if (_segmentsX != null)
        {
          foreach (R2DShrinkHSegment rhsg in _segmentsX)
            rhsg.Color = value;
        }
      }
    }

    public override LPattern Pattern
    {
      get => base.Pattern;
      set
      {
        base.Pattern = value;
        foreach (R2DHSegment rhsg in _segments)
          rhsg.Pattern = value;

        if (_segmentsX != null)
        {
          foreach (R2DShrinkHSegment rhsg in _segmentsX)
            rhsg.Pattern = value;
        }
      }
    }

    public override ValueHolder Width_VH
    {
      get => base.Width_VH;
      set
      {
        base.Width_VH = value;
        foreach (R2DHSegment rhsg in _segments)
          rhsg.Width_VH = value;

        if (_segmentsX != null)
        {
          foreach (R2DShrinkHSegment rhsg in _segmentsX)
            rhsg.Width_VH = value;
        }
      }
    }

    public override float Width
    {
      get => base.Width;
      set
      {
        base.Width = value;
        foreach (R2DHSegment rhsg in _segments)
          rhsg.Width = value;

        if (_segmentsX != null)
        {
          foreach (R2DShrinkHSegment rhsg in _segmentsX)
            rhsg.Width = value;
        }
      }
    }

    /// <summary>
    /// Leaves both segment lists null; AfterEstablished later builds them from Children.
    /// </summary>
    public R2DChannel() : base()
    {
      _childrenZOrder = true;
      _ContentType = GRAPH_TYPE.LINE;
    }
    /// <summary>
    /// Builds one normal segment per info through Init, so segmentInfos must not be null; the
    /// shrink lists stay null until InsertNewShrinkHSegment or AfterEstablished creates them.
    /// </summary>
    public R2DChannel(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, AppearancePattern fillPattern, bool register) :
      base()
    {
      _childrenZOrder = true;
      _segmentInfos = segmentInfos;
      _segHCfg = segHatchCfg;
      _fillPattern = fillPattern;
      _ContentType = GRAPH_TYPE.LINE;
      Init(register);
      if (register)
        Register();
    }
    /// <summary>
    /// Width, pattern and color are stored before Init so each new segment is created with them.
    /// </summary>
    public R2DChannel(List<HSegmentInfo> segmentInfos, SegHatchConfig segHatchCfg, AppearancePattern fillPattern, float width, LPattern pattern, FlexColor color, bool register) :
      base()
    {
      _childrenZOrder = true;
      _segmentInfos = segmentInfos;
      _segHCfg = segHatchCfg;
      _fillPattern = fillPattern;
      _Width = width;
      _Pattern = pattern;
      _Color = color;
      _ContentType = GRAPH_TYPE.LINE;
      Init(register);
      if (register)
        Register();
    }

    /// <summary>
    /// Each segment gets the shared hatch config and fill pattern and becomes a child, so _segments
    /// starts in the same order as _segmentInfos.
    /// </summary>
    private void Init(bool register)
    {
      _segments = new List<R2DHSegment>();
      foreach (HSegmentInfo sinfo in _segmentInfos)
      {
        R2DHSegment seg = new R2DHSegment(sinfo, RIM_STYLE, _segHCfg, _Width, _Pattern, _Color, _fillPattern);
        _segments.Add(seg);
        Add(seg);
      }
    }

    #region overrides
    /// <summary>
    /// Re-links state from Children: _segHCfg must be non-null because its value holders are
    /// initialized first; children are sorted by exact type into the two lists, get rim style and
    /// hatch config, and are paired with infos in child order.
    /// </summary>
    public override void AfterEstablished()
    {
      _segHCfg.Angle_VH.Initialize();
      _segHCfg.LinesDistance_VH.Initialize();
      _segHCfg.LineWidth_VH.Initialize();

      // normalSeg and shirnkSeg count the children of each kind met so far and pick the info each
      // one receives; shrinkSegIdx is a forward-only cursor into the helpers, so coverage is only
      // detected when helpers follow the same order as the normal segments.
      int normalSeg = 0;
      int shirnkSeg = 0;
      int shrinkSegIdx = 0;

      _segments = new List<R2DHSegment>();
      _segmentsX = new List<R2DShrinkHSegment>();
      List<ShrinkSegmentHelper> shrinkSegments = AnalyzeShrinkSegments(_segmentInfos, _segmentInfosX);

      foreach (IRenderable irend in Children)
      {
        // An exact type test is needed because R2DShrinkHSegment is used as an R2DHSegment in this
        // class; an is-check would put shrink children into the normal list.
        if (typeof(R2DHSegment) == irend.GetType())
        {
          // When shrink helpers exist, the following test disables this child if normalSeg lies in
          // the current helper's range, where -1 leaves that side open. Example: five normal
          // segments and a helper with start 1 and end 2 disable segments 1 and 2; after segment 2
          // the cursor passes the helper, so 3 and 4 stay enabled.
          _segments.Add((R2DHSegment)irend);
          ((R2DHSegment)irend).RimSegStyle = RIM_STYLE;
          ((R2DHSegment)irend).SegmentHatchConfig = _segHCfg;
          // Improved Behaviour: Wenn der alle Teile eines Kabelsegments von einem Schrumpfkabel
          // überdeckt werden, wird das jeweilige Kabelsegment nicht mehr angezeigt
          if (shrinkSegments.Any())
          {
            // Exclude normal segments, the shrink lines cover exactly
            if (shrinkSegIdx < shrinkSegments.Count &&
              (((shrinkSegments[shrinkSegIdx].SegmentInfoStartIdx <= normalSeg)
              && (normalSeg <= shrinkSegments[shrinkSegIdx].SegmentInfoEndIdx))
              ||
              ((shrinkSegments[shrinkSegIdx].SegmentInfoStartIdx == -1)
              && (normalSeg <= shrinkSegments[shrinkSegIdx].SegmentInfoEndIdx))
              ||
              ((shrinkSegments[shrinkSegIdx].SegmentInfoStartIdx <= normalSeg)
              && (shrinkSegments[shrinkSegIdx].SegmentInfoEndIdx == -1)))
              )
            {
              ((R2DHSegment)irend).Disable = true;
            }
            else
              ((R2DHSegment)irend).Disable = false;

            // disable children
            foreach (var child in ((R2DHSegment)irend).Children)
            {
              // Hatch and pattern-fill children follow their segment's state so nothing of a
              // covered segment is drawn.
              var h = child as R2DSegmentHatch;
              var patternFill = child as R2DPatternFill;
              if (h != null)
              {
                h.Disable = ((R2DHSegment)irend).Disable;
              }

              if (patternFill != null)
              {
                patternFill.Disable = ((R2DHSegment)irend).Disable;
              }
            }
          }

          // Fill is reapplied only to visible segments; with no shrink helpers, Disable keeps
          // whatever value it already had.
          if (irend is R2DHSegment segment && !segment.Disable)
          {
            segment.PatternFill = _fillPattern;
          }

          // Pairs this child with the next normal info and advances normalSeg, which is why the
          // coverage test above uses the value from before the increment.
          if (normalSeg < _segmentInfos.Count)
            ((R2DHSegment)irend).SegmentInfo = _segmentInfos[normalSeg++];
          // Moves to the next helper once its end lies behind the segment just handled; a helper
          // whose end is -1 is never passed and so disables every later segment.
          if ((shrinkSegIdx < shrinkSegments.Count) &&
            (shrinkSegments[shrinkSegIdx].SegmentInfoEndIdx != -1) &&
            (shrinkSegments[shrinkSegIdx].SegmentInfoEndIdx < normalSeg))
            shrinkSegIdx++;
        }
        // Shrink children are never hidden here; they only get rim style, hatch and the next
        // shrink info in order.
        if (typeof(R2DShrinkHSegment) == irend.GetType())
        {
          _segmentsX.Add((R2DShrinkHSegment)irend);
          ((R2DShrinkHSegment)irend).RimSegStyle = RIM_STYLE;
          ((R2DShrinkHSegment)irend).SegmentHatchConfig = _segHCfg;
          if (shirnkSeg < _segmentInfosX.Count)
            ((R2DShrinkHSegment)irend).SegmentInfo = _segmentInfosX[shirnkSeg++];
        }
      }
    }

    /// <summary>
    /// Uses the last visible normal segment, else the last visible shrink segment, and relies on
    /// each segment list being index-aligned with its info list; returns Point3.Invalid when
    /// neither list yields one.
    /// </summary>
    public override Point3 GetOptimalHookUpPoint(HookUpOption option)
    {
      HSegmentInfo hsLastNormal = null;
      if (_segmentInfos != null)
      {
        for (int i = _segmentInfos.Count - 1; i >= 0; i--)
        {
          if (!_segments[i].Disable)
          {
            hsLastNormal = _segmentInfos[i];
            break;
          }
        }
      }

      HSegmentInfo hsLast = hsLastNormal;

      if (hsLast == null && _segmentInfosX != null)
      {
        for (int i = _segmentInfosX.Count - 1; i >= 0; i--)
        {
          if (!_segmentsX[i].Disable)
          {
            hsLast = _segmentInfosX[i];
            break;
          }
        }
      }

      if (hsLast != null)
      {
        // halflen is capped at 0.01, and a segment of length 0.01 or less uses half its length.
        // dist is the hypotenuse of half the obesity and halflen, and the arctangent plus a right
        // angle turns the segment direction past its perpendicular. Example: length 5, obesity 2
        // gives halflen 0.01, dist = sqrt(1.0001) ≈ 1.00005 and an added angle of about 1.581 rad;
        // with obesity 0 or less the direction is kept unchanged.
        float length = (hsLast.EndPoint - hsLast.StartPoint).ToVector3().Length;
        float halflen = length > 0.01f ? 0.01f : length / 2;
        float dist = MathUtils.Sqrt(hsLast.Obesity * hsLast.Obesity / 4 + halflen * halflen);
        float angle = Math2D.GetAngleFromXAxis(hsLast.StartPoint, hsLast.EndPoint) + (hsLast.Obesity > 0 ? MathUtils.ATan(2 * halflen / hsLast.Obesity) + MathUtils.PI / 2 : 0);
        // The point is found relative to EndPoint in local space and then mapped out through the
        // channel matrix.
        return _pTransform.Matrix * hsLast.EndPoint.GetRelativePoint(dist, angle);
      }

      return Point3.Invalid;
    }

    /// <summary>
    /// Returns limit points of the HSegmentWork at the specified index.
    /// </summary>
    /// <param name="index">Index of HSegmentWork</param>
    /// <param name="startInfo">outgoing start point of the streight line area</param>
    /// <param name="endInfo">outgoing end point of the streight line area</param>
    public void GetStreightLimitPoints(int index, out CurvePts startInfo, out CurvePts endInfo)
    {
      // Both outputs stay invalid for an index past the last normal segment; otherwise the
      // segment's limits are passed through the channel matrix.
      startInfo = CurvePts.Invalid;
      endInfo = CurvePts.Invalid;
      if (index < _segments.Count)
      {
        _segments[index].GetStreightLimitPoints(out startInfo, out endInfo);
        startInfo.Recompute(_pTransform.Matrix);
        endInfo.Recompute(_pTransform.Matrix);
      }
    }


    ///<summary>
    ///Inserts a new HSegmentWork at the specified position. 
    /// Information will added to HSegmentInfos. 
    /// Existing information is automatically moved.
    ///</summary>
    public void InsertNewNormalHSegment(int index)
    {
      InsertNewHSegment(index, _segmentInfos, _segments, true);
    }

    /// <summary>
    /// Creates both shrink lists when either is missing, inserts a placeholder shrink segment, then
    /// hides normal segments startSegInd through endSegInd inclusive along with their hatch and
    /// fill children; those indices must be valid positions in _segments.
    /// </summary>
    public void InsertNewShrinkHSegment(int index, int startSegInd, int endSegInd)
    {
      if (_segmentInfosX == null || _segmentsX == null)
      {
        _segmentInfosX = new List<HSegmentInfo>();
        _segmentsX = new List<R2DShrinkHSegment>();
      }
      InsertNewHSegment(index, _segmentInfosX, _segmentsX, false);

      for (int segInd = startSegInd; segInd <= endSegInd; segInd++)
      {
        _segments[segInd].Disable = true;
        foreach (var child in _segments[segInd].Children)
        {
          var h = child as R2DSegmentHatch;
          var patternFill = child as R2DPatternFill;
          if (h != null)
          {
            h.Disable = true;
          }

          if (patternFill != null)
          {
            patternFill.Disable = true;
          }
        }
      }
    }

    /// <summary>
    /// Inserts new point in to specified list at specified position.
    /// </summary>
    /// <typeparam name="T"><paramref name="segments"/> argument should inherit from <see cref="R2DHSegment"/></typeparam>
    /// <param name="index">position of inserting</param>
    /// <param name="segmentInfos">list of segment infos</param>
    /// <param name="segments">list of segments</param>
    /// <param name="normalSeg">specified segment should be normal segment or not</param>
    private void InsertNewHSegment<T>(int index, List<HSegmentInfo> segmentInfos, List<T> segments, bool normalSeg) where T : R2DHSegment
    {
      // The new info is a zero-length placeholder at the origin with empty relation lists; real
      // geometry has to be written afterwards, for example through the info setters, whose count
      // check this insertion keeps satisfied.
      HSegmentInfo hsi = new HSegmentInfo(Point3.Zero, Point3.Zero, 0, 0, new List<SegPointRel>(), new List<SegPointRel>(), 0);
      // Does nothing when the lists are out of step or index is past the end; an index equal to
      // Count appends.
      if ((segmentInfos.Count == segments.Count) && (index <= segmentInfos.Count))
      {
        T hseg;
        // The as-cast gives null if the created type does not fit T, so normalSeg must match the
        // list that is passed.
        if (normalSeg)
          hseg = new R2DHSegment(hsi, RIM_STYLE, _segHCfg, _Width, _Pattern, _Color, _fillPattern) as T;
        else
          hseg = new R2DShrinkHSegment(hsi, RIM_STYLE, _segHCfg, _Width, _Pattern, _Color, _fillPattern) as T;

        // Segment and info go in at the same index so the lists stay aligned, and Add makes the
        // segment a child of the channel.
        segments.Insert(index, hseg);
        segmentInfos.Insert(index, hsi);
        Add(hseg);
      }
    }

    /// <summary>
    /// Removes a R2DHSegment at the specified position. 
    /// Information will removed in HSegmentInfos too. 
    /// Existing information is automatically moved.
    /// </summary>
    public void RemoveNormalHSegment(int index)
    {
      RemoveHSegment(index, _segmentInfos, _segments);
    }

    /// <summary>
    /// Undoes InsertNewShrinkHSegment for the range: hatches come back on every re-enabled segment,
    /// but fill children come back only when the channel has a fill pattern.
    /// </summary>
    public void RemoveShrinkHSegment(int index, int startSegInd, int endSegInd)
    {
      RemoveHSegment(index, _segmentInfosX, _segmentsX);
      for (int segInd = startSegInd; segInd <= endSegInd; segInd++)
      {
        _segments[segInd].Disable = false;
        foreach (var child in _segments[segInd].Children)
        {
          var h = child as R2DSegmentHatch;
          var patternFill = child as R2DPatternFill;
          if (h != null)
          {
            h.Disable = false;
          }

          if (patternFill != null && FillPattern != null)
          {
            patternFill.Disable = false;
          }
        }
      }
      // Empty shrink lists are reset to null, which the style setters and AnalyzeShrinkSegments
      // treat as having no shrink segments.
      if (_segmentInfosX.Count == 0 || _segmentsX.Count == 0)
      {
        _segmentInfosX = null;
        _segmentsX = null;
      }

    }
    /// <summary>
    /// Removes element from list by specified position.
    /// </summary>
    /// <typeparam name="T"><paramref name="segs"/> argument should inherit from <see cref="R2DHSegment"/></typeparam>
    /// <param name="index">position of removing</param>
    /// <param name="segInfos">list of segment infos</param>
    /// <param name="segs">list of segments</param>
    private void RemoveHSegment<T>(int index, List<HSegmentInfo> segInfos, List<T> segs) where T : R2DHSegment
    {
      // Same alignment guard as insertion; the segment is detached from Children and disposed
      // while it is still reachable at index, and only then dropped from the list.
      if ((segInfos.Count == segs.Count) && (index < segInfos.Count))
      {
        segInfos.RemoveAt(index);
        Remove(segs[index]);
        segs[index].Dispose();
        segs.RemoveAt(index);
      }
    }
    #endregion

    /// <summary>
    /// Returns one helper per shrink info, in shrink order, holding the range of normal segment
    /// indices it covers; the result is empty when either list is null or there are no shrink
    /// infos.
    /// </summary>
    private List<ShrinkSegmentHelper> AnalyzeShrinkSegments(List<HSegmentInfo> normalSegments, List<HSegmentInfo> shrinkSegments)
    {
      List<ShrinkSegmentHelper> shelpers = new List<ShrinkSegmentHelper>();
      if (normalSegments == null || shrinkSegments == null || shrinkSegments.Count == 0)
        return shelpers;

      // fills startIdx endIdx
      for (int i = 0; i < shrinkSegments.Count; i++)
      {
        HSegmentInfo shext = shrinkSegments[i];

        ShrinkSegmentHelper sh = new ShrinkSegmentHelper(i);

        // Endpoints are compared with Point3 ==, the first clause that fits wins for each normal
        // segment, and later matches overwrite earlier ones. Example: normals A 0→10, B 10→20, C
        // 20→30 and a shrink 10→20: A's end sets start 1, B's start sets start 1 again, and C's
        // start sets end 2−1 = 1, giving range 1 to 1.
        for (int j = 0; j < normalSegments.Count; j++)
        {
          HSegmentInfo seg = normalSegments[j];

          if (seg.StartPoint == shext.StartPoint)
          {
            sh.SegmentInfoStartIdx = j;
            continue;
          }

          // A normal segment starting where the shrink ends means the one before it is the last
          // covered.
          if (seg.StartPoint == shext.EndPoint)
          {
            sh.SegmentInfoEndIdx = j - 1;
            continue;
          }


          if (seg.EndPoint == shext.EndPoint)
          {
            sh.SegmentInfoEndIdx = j;
            continue;
          }

          // A normal segment ending where the shrink starts means coverage begins with the next
          // one.
          if (seg.EndPoint == shext.StartPoint)
          {
            sh.SegmentInfoStartIdx = j + 1;
            continue;
          }
        }
        shelpers.Add(sh);
      }

      // if startIdx or endIdx is -1 then check neibor if shrink line
      var shelpersWithMin1 = shelpers.Where(item => item.SegmentInfoStartIdx == -1 || item.SegmentInfoEndIdx == -1);
      // Second pass for ranges with a -1 bound: where this shrink touches another one end to
      // start, the bound is taken just past that neighbour's end or just before its start, and it
      // is assigned on any such touch, even if it was already set.
      foreach(var shelper in shelpersWithMin1)
      {
        HSegmentInfo shext = shrinkSegments[shelper.ShrinkSegmentInfoIdx];

        for (int i = 0; i < shrinkSegments.Count; i++)
        {
          if (shelper.ShrinkSegmentInfoIdx != i)
          {
            HSegmentInfo shextCompare = shrinkSegments[i];

            if (shext.StartPoint == shextCompare.EndPoint)
            {
              shelper.SegmentInfoStartIdx = shelpers[i].SegmentInfoEndIdx+1;
              continue;
            }

            if (shext.EndPoint == shextCompare.StartPoint)
            {
              shelper.SegmentInfoEndIdx = shelpers[i].SegmentInfoStartIdx-1;
              continue;
            }
          }
        }
      }

      return shelpers;
    }
  }

  #endregion

}
