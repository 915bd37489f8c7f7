/*
 * Renders a flat multi-wire path (a ribbon of wires laid side by side) whose shape comes from
 * branches of FlatControlPoint items held in a FlatPathGeometryInterpolated. Colors, the required
 * minimum bend radius and the bend-highlight switch are kept in FlatPathND data on the scene node;
 * changing a color or the wire count rebuilds the style from that data. When the geometry is first
 * created, any legacy serialized point list and branch index table are converted into geometry
 * branches, fork split offsets, terminal markers and chord lengths. Editing methods address points
 * by branch id and index, hit testing finds the segment under a shell point, and a child sleeve
 * renderable shows the bends that are tighter than allowed, refreshed on every geometry update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using Point3 = QUADATO.Harness.MathLib.Point3;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D {

    /// <summary>
    /// Renderable representing one wire or a set of equal wires. The wire can be described by an unlimited number of
    /// control points and can attach to other flatpaths only by specifying appropriate branch id.
    /// </summary>
    [Serializable]
    [SerializedClass("r3_fpath")]
    public class R3DFlatPath:R3DFlatPathBase<FlatPathGeometryInterpolated>,IBendCheckingRnd
    #region serializable
    // new data classes
    {
      #region Nested #############################################################
      /// <summary>
      /// Flat path node data
      /// </summary>
      [SerializedClass("r3_fpath_nd")]
      public class FlatPathND
      {
        /// <summary>
        /// Requested min bend radius
        /// </summary>
        [Serialized("minbendreq")]
        public float MinBendRadiusRequired = 0f;

        /// <summary>
        /// Color
        /// </summary>
        [Serialized("col")]
        public FlexColor Color;

        /// <summary>
        /// Stripe color
        /// </summary>
        [Serialized("scol")]
        public FlexColor StripeColor;

        /// <summary>
        /// Defaults to true; read and written through BendHighlighting, which creates or destroys
        /// the highlight sleeve.
        /// </summary>
        [Serialized("hlbends")]
        public bool HighlightBends = true;
      }    

      #region flat point classes

      /// <summary>
      /// Legacy serialized point form, read only while converting old data into FlatControlPoint
      /// objects in TransformFlatPoint and ConvertOldData.
      /// </summary>
      [Serializable]
      public abstract class FlatPointBase
      {
        /// <summary>
        /// Widts of all branches
        /// </summary>
        [Serialized("fpb_ws")]
        public RealList Widths;

        #region private fields used for serialization
        /// <summary>
        /// These fields have no setters in the class; their values arrive only through
        /// deserialization.
        /// </summary>
        [Serialized("fpb_h")]
        protected float _height;
        [Serialized("fpb_c")]
        protected Point3 _center;
        [Serialized("fpb_sv")]
        protected Vector3Pair _startVectors;
        [Serialized("fpb_ev")]
        protected Vector3Pair _endVectors;
        #endregion

        /// <summary>
        /// path to normal fpath used for interpolation
        /// </summary>
        [Serialized("fpb_prePath")]
        public InterpolatedFlatPath PrecedingPath;

        #region accessors for data fields
        /// <summary>
        /// getter of point center
        /// </summary>
        public Point3 Center { get { return _center; } }
        /// <summary>
        /// getter of flatpoint Width
        /// </summary>
        public float Width { get { return Widths[0]; } }
        /// <summary>
        /// property with line height
        /// </summary>
        public float Height
        {
          get { return _height; }
        }
        #endregion

        /// <summary>
        /// Not serialized, so each freshly loaded point starts as true.
        /// </summary>
        [NonSerialized]
        public bool Dirty = true;

        public FlatPointBase() { ;}

        #region getters of vector3pairs

        /// <summary>
        /// vector3 ip triplet for an ingoing line
        /// </summary>
        public Vector3Pair OrientationIn
        {
          get
          {
            return _startVectors;
          }
        }

        /// <summary>
        /// vector3 ip triplet for an outgoing line
        /// </summary>
        public Vector3Pair OrientationOut
        {
          get
          {
            return _endVectors;
          }
        }
        #endregion
      }

      [Serializable]
      [SerializedClass("flatPtPlain")]
      public class FlatPointPlain : FlatPointBase
      {
        public FlatPointPlain() { ;}
      }

      [Serializable]
      [SerializedClass("flatPtFold")]
      public class FlatPointFolded : FlatPointBase
      {
        public FlatPointFolded() { ;}

        #region serialized properties

        /// <summary>
        /// Picks the Up or Down variant of the fold type when the point is converted.
        /// </summary>
        [Serialized("fup")]
        protected bool _bendUp;
        #endregion

        #region getters for data fields
        /// <summary>
        /// Max allowed bend radius
        /// </summary>
        public float BendRadius { get; set; }

        /// <summary>
        /// getter of bend direction
        /// </summary>
        public bool BendUp
        {
          get
          {
            return _bendUp;
          }
        }
        #endregion
      }

      /// <summary>
      /// Derives from FlatPointFolded, so its bend direction is read through a cast to
      /// FlatPointFolded during conversion.
      /// </summary>
      [Serializable]
      [SerializedClass("flatPtDFold")]
      public class FlatPointDoubleFolded : FlatPointFolded
      {
        public FlatPointDoubleFolded() { ;}
      }

      /// <summary>
      /// Its Widths list holds one width per attached branch; during conversion, index 0 belongs to
      /// the incoming branch and the remaining indices to the outgoing branches, in the order they
      /// were met.
      /// </summary>
      [Serializable]
      [SerializedClass("flatPtFork")]
      public class FlatPointForked : FlatPointBase
      {
        public FlatPointForked() { ;}
      }



      [Serializable]
      [SerializedClass("flatpath_ifp")]
      public class InterpolatedFlatPath : R3DPolycylinderInterpolated.InterpolatedPath
      {
        public InterpolatedFlatPath() : base() { ;}
      }
      #endregion

      #region FlatPoint containers

      /// <summary>
      /// Container for the legacy point instances; the integer lists in the branch table index into
      /// this list.
      /// </summary>
      [Serializable]
      [SerializedClass("fplist")]
      public class FlatPointList : List<FlatPointBase>
      {
        public FlatPointList() { ;}
      }
      #endregion

      #region Dictionaries
      [Serializable]
      [SerializedClass("ilDict")]
      public class IntListDict : Dictionary<int, IntList>
      {
        public IntListDict() { ;}

        public IntListDict(int capacity):base(capacity) { ;}

        public IntListDict(IDictionary<int,IntList> collection):base(collection) { ;}
      }

      /// <summary>
      /// Maps a legacy branch id to the ordered indices of that branch's points in the legacy point
      /// list.
      /// </summary>
      [Serializable]
      [SerializedClass("silDict")]
      public class StringIntListDict : Dictionary<string, IntList>
      {
        public StringIntListDict() { ;}

        public StringIntListDict(int capacity)
          : base(capacity)
        { ;}

        public StringIntListDict(IDictionary<string, IntList> collection)
          : base(collection)
        { ;}
      } 
      #endregion

      /// <summary>
      /// Bundles a control point with its branch id, its index in that branch and the following
      /// point of the same branch; the last point of a branch carries null as its next point.
      /// </summary>
      private class FPInfo : Tuple<FlatControlPoint,string,int,FlatControlPoint>
      {
        public FPInfo(FlatControlPoint fp,string branch,int index,FlatControlPoint nextPT) : base(fp,branch,index,nextPT)
        { ;}

        public FlatControlPoint FlatPoint { get { return Item1; } }
        public string Branch { get { return Item2; } }
        public int BranchIndex { get { return Item3; } }
        public FlatControlPoint NextFlatPoint { get { return Item4; } }
      }

      #endregion

      /// <summary>
      /// Legacy data; when it and __ptsBranch are both present, CreateGeometries converts them into
      /// a new geometry.
      /// </summary>
      [Serialized("PtsList")]
      protected FlatPointList __ptsInst;

      [Serialized("PtsBranch")]
      protected StringIntListDict __ptsBranch;

      /// <summary>
      /// Nullable, so a path loaded without a stored stripe color falls back to its main color in
      /// AfterDeserialize.
      /// </summary>
      [Serialized("scol")]
      protected FlexColor? _stripeColor;
    #endregion
    #region public declatarion ##################################################



    public const float MagicPointCoef_W = 1.1f;
    public const float MagicPointCoef_H_30 = 1.3f;
    public const float MagicPointCoef_H = 1.75f;
    public const float MagicPointCoef_D = 3.5f;

    /// <summary>
    /// The getter returns FlexColor.Invalid when the node has no path data. The setter goes through
    /// Data, which supplies a default instance when none exists, stores it with Node.SetData and
    /// rebuilds the style, so the first assignment also creates the node data.
    /// </summary>
    public override FlexColor Color
    {
      get
      {
        FlatPathND data = Node.GetData<FlatPathND>(SceneNodeDataType.FlatPath);
        if(data != null)
          return data.Color;

        return FlexColor.Invalid;
      }
      set
      {
        FlatPathND data = Data;
        if(data.Color == value)
          return;

        data.Color = value;
        Node.SetData(data, SceneNodeDataType.FlatPath);
        Style = GetStyle(data, WireCount);
      }
    }

    /// <summary>
    /// Works like Color; when both colors end up equal, GetStyle produces a plain single-color
    /// style rather than a striped texture.
    /// </summary>
    public FlexColor StripeColor
    {
      get
      {
        FlatPathND data = Node.GetData<FlatPathND>(SceneNodeDataType.FlatPath);
        if(data != null)
          return data.StripeColor;

        return FlexColor.Invalid;
      }
      set
      {
        FlatPathND data = Data;
        if(data.StripeColor == value)
          return;

        data.StripeColor = value;
        Node.SetData(data, SceneNodeDataType.FlatPath);
        Style = GetStyle(data, WireCount);
      }
    }

    /// <summary>
    /// gets or sets wirecount of curve 
    /// </summary>
    public int WireCount
    {
      // Reports the total wire count of the first branch info, or 0 when there is no geometry or
      // no branch info.
      get { return _geometry==null ? 0 : _geometry.GetBranchInfos().FirstOrDefault()?.TotalCount ?? 0; }
      // Writes the same total to every branch and then rebuilds the style, because the stripe
      // texture depends on the wire count.
      set
      {
        if (_geometry == null)
          return;

        foreach (BranchInfo branchinfo in _geometry.GetBranchInfos())
          branchinfo.TotalCount = value;

        Style = GetStyle(Data, value);
      }
    }

    /// <summary>
    /// Falls back to a new default instance that is not stored on the node; Color and StripeColor
    /// store their changes back with Node.SetData.
    /// </summary>
    private FlatPathND Data
    {
      get { return Node.GetData<FlatPathND>(SceneNodeDataType.FlatPath) ?? new FlatPathND(); }
    }

    private Style GetStyle(FlatPathND data, int wcnt)
    {
      return GetStyle(data.Color, data.StripeColor, wcnt);
    }

    /// <summary>
    /// Equal colors give a cached solid style. Otherwise a one-row texture alternates major and
    /// minor colors across the wires; a non-positive count is treated as 20, so wCount 0 yields a
    /// 20-wire stripe pattern.
    /// </summary>
    private Style GetStyle(FlexColor major, FlexColor minor, int wCount)
    {
      if (major == minor)
        return _SceneNode.LoadingContext.StyleCache.FindOrCreateStyle(major);

      if (wCount <= 0)
        wCount = 20;

      return MultiColorTextureGenerator.GetOneRowMulticolorTexture(_SceneNode.LoadingContext,
        major, minor, 1, wCount);
    }
    #endregion

    #region constructors


    /// <summary>
    /// ctor for deserialize
    /// </summary>
    protected R3DFlatPath()
    {
      // Blocks whole-object transforms, grouping, grips, copy and flipping, so the shape changes
      // only through the control-point methods.
      DisabledActions = RenderableActionType.Translate | RenderableActionType.Rotate |
      RenderableActionType.Scale | RenderableActionType.Group | RenderableActionType.ShowGrips |
        RenderableActionType.CutCopyPaste | RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;
    }

    /// <summary>
    /// The colors are assigned through their properties so that the node data and the style are
    /// created before Register is called.
    /// </summary>
    public R3DFlatPath(FlexColor color, FlexColor stripeColor, IRenderableParams param): base(param)
    {
      DisabledActions = RenderableActionType.Translate | RenderableActionType.Rotate |
          RenderableActionType.Scale | RenderableActionType.Group | RenderableActionType.ShowGrips |
          RenderableActionType.CutCopyPaste | RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;

      Color = color;
      StripeColor = stripeColor;
      Register();
    }
    #endregion

    #region RenderableBase overrides
    public override void AfterDeserialize()
    {
      base.AfterDeserialize();
      // Uses the stored stripe color if one was deserialized, otherwise the main color, which
      // yields the plain style.
      StripeColor = _stripeColor ?? Color;
    }

    protected override RENDERABLE_TYPE RenderableType
    {
      get { return RENDERABLE_TYPE.r3_fpath; }
    }

    /// <summary>
    /// Keeps an existing geometry. A new one is filled from legacy data only when both the legacy
    /// point list and the branch table were deserialized.
    /// </summary>
    protected override IEnumerable<Geometry> CreateGeometries()
    {
      if (_geometry == null)
      {
        // create new geometry
        _geometry = new FlatPathGeometryInterpolated();

        // convert old version
        if (__ptsBranch != null && __ptsInst != null)
          ConvertOldData();
      }

      yield return _geometry;
    }
    protected override void AfterCreateGeometries()
    {
      // Hooks geometry update notifications before the base step runs.
      GeometryUpdated_Hook();

      base.AfterCreateGeometries();
    }
    protected override void SetUpGeometries()
    {
      if (_geometry != null)
        return;
      // Adopts the first scene-node geometry whose type is exactly FlatPathGeometryInterpolated,
      // then hooks its updates.
      _geometry = _SceneNode.Geometries.ExactType<FlatPathGeometryInterpolated>().FirstOrDefault();
      GeometryUpdated_Hook();
    }
    #endregion

    #region conversion
    /// <summary>
    /// Rebuilds the legacy data as geometry branches: it converts every point, links the points of
    /// each branch in order, records split info at forks, computes the fork offsets, and finally
    /// marks terminals and chord lengths once all branches exist.
    /// </summary>
    private void ConvertOldData()
    {
      FlatControlPoint nextPT = null;
      FlatControlPoint prevPT;
      Dictionary<FlatControlPoint, List<string>> forkDict = new Dictionary<FlatControlPoint, List<string>>();
      // Kept parallel to __ptsInst, so the indices in each branch list address both arrays.
      FlatControlPoint[] fpints = new FlatControlPoint[__ptsInst.Count];

      for (int idx = 0; idx < __ptsInst.Count; idx++)
        fpints[idx] = TransformFlatPoint(__ptsInst[idx]);

      // For each fork, collects the ids of the branches attached to it; their position in the list
      // selects the matching entry of the legacy fork's Widths.
      foreach (FlatControlPoint fpf in fpints.Where(fp => fp.Type == FoldType.Fork))
        forkDict.Add(fpf, new List<string>());

      // Maps each converted fork back to its index, so the legacy FlatPointForked and its Widths
      // can be reached again later.
      Dictionary<FlatControlPoint, int> forkpointAtIndex =
        new Dictionary<FlatControlPoint, int>(forkDict.Count);

      for (int idx = 0; idx < fpints.Length; idx++)
        if (forkDict.ContainsKey(fpints[idx]))
          forkpointAtIndex.Add(fpints[idx], idx);

      foreach (KeyValuePair<string, IntList> branch in __ptsBranch)
      {
        prevPT = fpints[branch.Value[0]];
        // A branch whose first point is a fork leaves that fork, so its first successor must be
        // recorded as an outgoing split branch.
        bool next = prevPT.Type == FoldType.Fork;


        // Counts and start index are left at zero here; FillBranchInfo computes them later.
        _geometry.AddBranchInfo(new BranchInfo(branch.Key, 0, 0, 0));

        foreach (int ptindex in branch.Value.Skip(1))
        {
          nextPT = fpints[ptindex];

          _geometry.AddPointAfter(prevPT, nextPT, branch.Key);

          if(next)
          {
            // Outgoing split entry: it uses the width of the branch's first real point and is
            // flagged false, unlike the incoming entry below.
            prevPT.SplitInfo[branch.Key] = new FlatControlPoint.SplitPointInfo.BranchInfo(nextPT.Width, 0f, false);
            forkDict[prevPT].Add(branch.Key);
            next = false;
          }

          prevPT = nextPT;
        }

        // After the loop prevPT and nextPT are the same last point; a branch ending at a fork is
        // the fork's incoming branch.
        if(nextPT!=null && nextPT.Type == FoldType.Fork)
        {
          prevPT.SplitInfo[branch.Key] = new FlatControlPoint.SplitPointInfo.BranchInfo(nextPT.Width, 0f, true);
          // Inserted at position 0 so that the incoming branch lines up with Widths[0] of the
          // legacy fork.
          forkDict[prevPT].Insert(0, branch.Key);
        }
      }

      foreach (KeyValuePair<FlatControlPoint, List<string>> typelistpair in forkDict)
      {
        FlatControlPoint forkpoint = typelistpair.Key;
        FlatPointForked fpf = (FlatPointForked)__ptsInst[forkpointAtIndex[forkpoint]];

        // Lays the outgoing branches side by side from the upper edge downward. Example: fork
        // width 10 with Widths[1]=4 and Widths[2]=6 gives offsets 5-2=3 and then 1-3=-2, so the
        // two branches span 5..1 and 1..-5.
        float posOffset = forkpoint.Width * 0.5f;
        for (int idx = 1; idx < typelistpair.Value.Count; idx++)
        {
          float width = fpf.Widths[idx];
          forkpoint.SplitInfo[typelistpair.Value[idx]].Offset = posOffset - 0.5f * width;
          posOffset -= width;
        }
      }

      FindTerminalPoints();
      ComputeTaus();
    }

    /// <summary>
    /// A point that starts some branch but ends none, or ends one but starts none, is an open end
    /// and becomes Terminal; a fork both ends its incoming branch and starts its outgoing ones, so
    /// it keeps its type.
    /// </summary>
    private void FindTerminalPoints()
    {
      var startpoints = _geometry.GetBranches().Select(b => _geometry.GetBranchPoints(b).First());
      var endpoints = _geometry.GetBranches().Select(b => _geometry.GetBranchPoints(b).Last());
      foreach (var terminalPoint in startpoints.SymmetricDifference(endpoints))
        terminalPoint.Type = FoldType.Terminal;
    }

    private void ComputeTaus()
    {
      // Stores each segment's chord length on both of its endpoints. Example: points at x=0, 3 and
      // 7 give TauOut 3 on the first point, TauIn 3 and TauOut 4 on the middle point, and TauIn 4
      // on the last. Branches with fewer than two points are skipped.
      foreach (FlatControlPoint[] branch in _geometry.GetBranches().Select(b => _geometry.GetBranchPoints(b).OfType<FlatControlPoint>().ToArray()))
      {
        if (branch.Length < 2)
          continue;

        branch[0].TauOut = Math3D.Distance(branch[0].Coordinates, branch[1].Coordinates);
        for (int i = 1; i < branch.Length - 1; ++i)
        {
          branch[i].TauIn = branch[i - 1].TauOut;
          branch[i].TauOut = Math3D.Distance(branch[i].Coordinates, branch[i + 1].Coordinates);
        }
        branch[branch.Length - 1].TauIn = branch[branch.Length - 2].TauOut;
      }
    }

    /// <summary>
    /// Maps the legacy point class and bend direction to a FoldType and copies center, width,
    /// height and both orientations; it returns null for any unrecognized class.
    /// </summary>
    private FlatControlPoint TransformFlatPoint(FlatPointBase fpb)
    {
      Point3 center = fpb.Center;
      FoldType foldType;
      float flatWidth = fpb.Width;
      float flatHeight = fpb.Height;
      Vector3Pair startOrientation = fpb.OrientationIn;
      Vector3Pair endOrientation = fpb.OrientationOut;
      if (Utils.IsTypeof<FlatPointPlain>(fpb))
        foldType = FoldType.Plain;
      else if(Utils.IsTypeof<FlatPointFolded>(fpb))
        foldType = ((FlatPointFolded)fpb).BendUp? FoldType.SingleFoldUp:FoldType.SingleFoldDown;
      else if (Utils.IsTypeof<FlatPointDoubleFolded>(fpb))
        foldType = ((FlatPointFolded)fpb).BendUp ? FoldType.DoubleFoldUp : FoldType.DoubleFoldDown;
      else if (Utils.IsTypeof<FlatPointForked>(fpb))
        foldType = FoldType.Fork;
      else
        return null;

      return new FlatControlPoint(foldType, center, startOrientation, flatWidth, flatHeight) { OrientationOut = endOrientation };
    }

    #endregion

    #region internal methods


    /// <summary>
    /// Transforms the orientation to XY plane
    /// </summary>
    /// <param name="o">Orientation</param>
    /// <returns>Orientation oriented to x-y plane</returns>
    public static Vector3Pair TransformToXYplane(Vector3Pair o)
    {
      // Invalid orientations are returned unchanged.
      if (!o.IsValid()) return o;

      // Drops the Z component of the direction and renormalizes it; the normal becomes +Z or -Z
      // following the sign of its former Z component.
      o.Direction.z = 0;
      o.Direction.Normalize();
      o.Normal = MathUtils.Sgn(o.Normal.z) * Vector3.UnitZ;
      return o;
    }

    #endregion

    #region bend highlight

    /// <summary>
    /// Obtains reference to highlight sleeve node if any
    /// </summary>
    private R3DFlatPathBendHighlight HighlightSleeve
    {
      get
      {
        // The sleeve is looked up among the child renderables each time rather than kept in a
        // field.
        return Node.SubNodes.Select(n => n.Renderable).OfType<R3DFlatPathBendHighlight>().FirstOrDefault();
      }
    }

    /// <summary>
    /// Refreshes the sleeve with exceeded bends
    /// </summary>
    private void UpdateBendHighlight()
    {
      // Does nothing while highlighting is off or no sleeve exists; otherwise it hands the sleeve
      // the current set of over-bent segments.
      if (!BendHighlighting)
        return;

      R3DFlatPathBendHighlight highLightSleeve = HighlightSleeve;
      if (highLightSleeve == null)
        return;

      highLightSleeve.PathPoints = GetExceededBends();
    }

    /// <summary>
    /// Creates and adds highlight sleeve
    /// </summary>
    private void CreateHLSleeve()
    {
      // Returns early when a sleeve already exists, so only one is ever added, or when there is no
      // geometry yet.
      if (HighlightSleeve != null)
        return;
      if (_geometry == null)
        return;

      R3DFlatPathBendHighlight newSleeve = new R3DFlatPathBendHighlight(Color,RenderableParams);
      newSleeve.TransferSelection = true;

      Add(newSleeve);
      // The update hook is attached before the change notification is raised, so that notification
      // is already handled through GeometryUpdated.
      GeometryUpdated_Hook();
      _geometry.RaisePropertyChanged("HighlightBends enabled");
    }

    /// <summary>
    /// Removes and destroys highlight sleeve
    /// </summary>
    private void DestroyHLSleeve()
    {
      R3DFlatPathBendHighlight sleeve = HighlightSleeve;
      if (sleeve == null)
        return;
      if (_geometry == null)
        return;

      // The sleeve is detached from this node before it is disposed, and the update hook is
      // removed afterwards.
      Remove(sleeve);

      sleeve.Dispose();
      GeometryUpdated_Unhook();      
    }

    /// <summary>
    /// Gets all bends which exceed the max.allowed value
    /// </summary>
    /// <returns>Enumeration of interpolated points (per segment)</returns>
    private IEnumerable<List<FlatPoint>> GetExceededBends()
    {
      // Enlarges each highlighted point by 12% in width and height so the sleeve encloses the wire
      // it marks.
      float wCoef = 1.12f;
      float hCoef = 1.12f;

      foreach (string branch in _geometry.GetBranches())
      {
        FlatPoint[] interpolatedPoints = _geometry.GetBranchPoints(branch).GetTrajectory(InterpolatorBase.SimpleInterpolator).ToArray();
        if (interpolatedPoints.IsNullOrEmpty())
          continue;
        // The first interpolated point's height stands for the whole branch; the limit is
        // MinBendRadiusRequired times that height, so a requirement of 5 on a 0.8-high path flags
        // radii below 4.
        float height = interpolatedPoints.First().Height;

        float worstBend;
        foreach (IEnumerable<FlatPoint> exceededSegment in R3DPolycylinderBendChecking.GetExceededBends(interpolatedPoints, height, MinBendRadiusRequired * height, out worstBend))
          yield return exceededSegment.Select(fp => fp.GetMagnifiedPoint(wCoef,hCoef)).ToList();
      }
    }

    #endregion
    #region predefined shapes

    public float Length
    {
      get
      {
        return ComputeLength();
      }
    }

    [NonSerialized]
    protected float _minBendPhys;

    [NonSerialized]
    protected Point3ListList _brokenParts;

    public float MinBendRadiusPhysical
    {
      get { return _minBendPhys; }
    }

    /// <summary>
    /// Stored relative to the path height and multiplied by it in GetExceededBends. The setter
    /// notifies the geometry of the change.
    /// </summary>
    [Editable(Name = "pgnMaxBendRadius",Description = "pgdMaxBendRadius",Category = "pgcAdvanced",UnitClass = UNIT_CLASS.NONE)]
    public float MinBendRadiusRequired
    {
      get { return Data.MinBendRadiusRequired; }
      set
      {
        Data.MinBendRadiusRequired = value;
        _geometry.RaisePropertyChanged("MinbendRadius");
      }
    }

    [Editable(Name = "pgnHighlightBends", Description = "pgdHighlightBends", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.NONE)]
    public bool BendHighlighting
    {
      get { return Data.HighlightBends; }
      // Stores the flag and then creates or removes the sleeve, so the visible highlight follows
      // the flag.
      set
      {
        Data.HighlightBends = value;

        if(value)
          CreateHLSleeve();
        else DestroyHLSleeve();
      }
    }

    /// <summary>
    /// Sums the point counts of all branches.
    /// </summary>
    public int CPCount { get { return _geometry.GetBranches().Select(GetPointCount).Sum(); } }

    private float ComputeLength()
    {
      return 0f;
    }

    /// <summary>
    /// gets angle on point in radians
    /// </summary>
    public float GetAngleOnPoint(string branchID, int index)
    {
      FlatControlPoint fp = GetPoint(branchID, index);

      if (fp!=null)
      {
        Vector3Pair inVectors = fp.OrientationIn;
        Vector3Pair outVectors = fp.OrientationOut;

        // For a single fold the outgoing direction is first rotated so the outgoing normal meets
        // the incoming normal, or its negation when the normals face apart, and the in-plane angle
        // is then measured; the sign follows the rotation axis against the incoming normal.
        if (fp.IsSingleFolded)
        {
          Matrix4 rm;

          if (inVectors.Normal.DotProduct(outVectors.Normal) > 0)
            rm = Matrix4.FromRotation(outVectors.Normal, inVectors.Normal);
          else rm = Matrix4.FromRotation(outVectors.Normal, -inVectors.Normal);

          Vector3 axis = new Vector3();
          
          float angle1 = Math3D.GetAngleAndAxis(inVectors.Direction, rm*outVectors.Direction, ref axis, inVectors.Normal);

          return axis.DotProduct(inVectors.Normal) > 0 ? angle1 : -angle1;
        }
        else if (fp.IsDoubleFolded)
        {
          // For a double fold the directions are compared directly, around the outgoing normal,
          // with the same sign rule.
          Vector3 axis = new Vector3();
          float angle = Math3D.GetAngleAndAxis(inVectors.Direction, outVectors.Direction, ref axis, outVectors.Normal);

          return axis.DotProduct(inVectors.Normal) > 0 ? angle : -angle;
        }
      }
      // Missing points, and points that are neither single nor double folded, report 0.
      return 0f;
    }

    public float GetDistanceBetweenPoints(string branch, int index1, int index2)
    {
      double distance = 0;

      // Any negative index gives 0; the two indices are then swapped if needed, so the order of
      // arguments does not matter.
      if (index1 < 0 || index2 < 0)
      {
        return 0f;
      }

      if (index2 < index1)
      {
        var temp = index1;
        index1 = index2;
        index2 = temp;
      }

      var points = _geometry.GetBranchPoints(branch).OfType<FlatControlPoint>().ToList();

      // Each segment counts half the own length of both endpoints plus the length of its
      // interpolated polyline. Example: indices 2 and 4 sum the segments 2→3 and 3→4, and the loop
      // also stops at the end of the list.
      for (var index = index1; index < index2 && index < points.Count; index++)
      {
        distance += (0.5 * points[index].GetPointLenght());
        if (points[index].Interpolated != null)
          distance += points[index].Interpolated.Select(fp => fp.Coordinates).ToPoint3List().ComputeLength();
        if ((index + 1) < points.Count)
          distance += (0.5 * points[index + 1].GetPointLenght());
      }

      return (float)distance;
    }

    /// <summary>
    /// Changes the fold type of a control point
    /// </summary>
    public void ChangeFoldType(string branch, int index, FoldType toFoldType, bool force = false)
    {
      FlatControlPoint fp = GetPoint(branch, index);
      // The force flag is passed straight on to the geometry's type change.
      _geometry.ChangePointType(fp, toFoldType, force);
    }

    public Point3List GetPointPos(string branch, int index)
    {
      // Missing neighbours are reported as Point3.Invalid rather than dropped, so positions in the
      // result stay aligned.
      return _geometry.GetPointsAround(GetPoint(branch, index)).Select(fp => fp != null ? fp.Coordinates : Point3.Invalid).ToPoint3List();
    }

    public void AddControlPoint(BranchInfo branch,Point3 point, FoldType type, Vector3Pair orientationIn, Vector3Pair orientationOut,
      float width, float height, FlatControlPoint prevFP = null)
    {
      FlatControlPoint newpt = CreateFlatPoint(point, type, orientationIn, orientationOut, width, height);

      // Registers the branch before the point is added, so a new branch id can be started this
      // way.
      _geometry.AddBranchInfo(branch);

      // Without an explicit predecessor the point is appended after the branch's last point; on an
      // empty branch the predecessor stays null.
      if (prevFP == null)
        prevFP = _geometry.GetBranchPoints(branch.ID).OfType<FlatControlPoint>().LastOrDefault();

      _geometry.AddPointAfter(prevFP, newpt, branch.ID);

      // The predecessor is flagged Dirty because its outgoing segment now ends at a different
      // point.
      if (prevFP != null)
        prevFP.Dirty = true;
    }

    public void InsertControlPoint(string branch, int index, Point3 point, FoldType type, Vector3Pair orientationIn, Vector3Pair orientationOut)
    { 
      // The new point inherits the width and height of the branch it is inserted into.
      GetBranchSize(branch, out float width, out float height);

      FlatControlPoint newpt = CreateFlatPoint(point, type, orientationIn, orientationOut, width, height);
      _geometry.InsertPoint(branch, index, newpt);

      // The point before the insertion position now leads to the new point, so it is flagged
      // Dirty.
      if (index > 0)
        SetDirty(branch,index - 1);
    }

    public void RemoveControlPointAt(string branch, int index)
    {
      FlatControlPoint fp = GetPoint(branch, index);
      _geometry.RemovePoint(fp);

      // The removed point's predecessor now connects to a different point and is flagged Dirty.
      if (index > 0)
        SetDirty(branch, index - 1);
    }

    private FlatControlPoint CreateFlatPoint(Point3 point, FoldType type, Vector3Pair orientationIn, Vector3Pair orientationOut, float width = -1f, float height = -1f)
    {
      FlatControlPoint retVal = new FlatControlPoint(type, point, orientationIn, width, height) { OrientationOut = orientationOut };
      // For folded types the bend direction is derived from the two orientations rather than
      // passed in.
      if (retVal.IsFolded)
        retVal.FoldInfo.BendUp = FlatUtils.GetFoldUpFromOrientations(orientationIn, orientationOut);

      return retVal;
    }

    public void SetPointPosition(string branch,int index, Point3 center)
    {
      FlatControlPoint fpc = GetPoint(branch, index);
      if (fpc == null)
        return;

      // After the move, the chord lengths of both adjacent segments are recomputed so they agree
      // with what ComputeTaus would give.
      fpc.Coordinates = center;

      FlatControlPoint prev = GetPoint(branch, index - 1);
      FlatControlPoint next = GetPoint(branch, index + 1);

      float dist;
      if(prev!=null)
      {
        dist = Math3D.Distance(prev.Coordinates, fpc.Coordinates);
        prev.TauOut = dist;
        fpc.TauIn = dist;
      }

      if (next != null)
      {
        dist = Math3D.Distance(fpc.Coordinates, next.Coordinates);
        fpc.TauOut = dist;
        next.TauIn = dist;
      }
    }

    public void SetPointOrientationIn(string branch,int index, Vector3Pair orientation)
    {
      FlatControlPoint fp = GetPoint(branch, index);
      if (fp != null)
        fp.OrientationIn = orientation;
    }

    public void SetPointOrientationOut(string branch,int index, Vector3Pair orientation)
    {
      FlatControlPoint fp = GetPoint(branch, index);
      if (fp != null)
        fp.OrientationOut = orientation;
    }

    public FlatControlPoint GetPoint(string branch, int index)
    {
      List<FlatControlPoint> branchPts = _geometry.GetBranchPoints(branch).OfType<FlatControlPoint>().ToList();
      // Returns null for any index outside the branch, including -1, which SetPointPosition relies
      // on for the first and last point.
      if (branchPts.Count > index && index >= 0)
        return branchPts[index];

      return null;
    }

    private void SetDirty(string branch, int index)
    {
      FlatControlPoint fp = GetPoint(branch, index);
      if (fp != null)
        fp.Dirty = true;
    }

    public int GetNearestSegment(Point3 shellPoint, out OrientedPoint newCPposition, out string branchName, float eps)
    {
      // Outputs are reset first, so a miss returns -1 with an invalid position and an empty branch
      // name.
      newCPposition = OrientedPoint.Invalid;
      branchName = string.Empty;

      IEnumerable<FPInfo> allFpi = _geometry.GetBranches().
                                   SelectMany((b) => 
                                   {
                                     List<FlatControlPoint> fpi = _geometry.GetBranchPoints(b).OfType<FlatControlPoint>().ToList();
                                     int idx = 0;
                                     // Arguments are evaluated left to right, so idx++ passes the
                                     // current index and fpi[idx] then reads the following point.
                                     // Example: for points A, B and C the entries are (A,0,B),
                                     // (B,1,C) and (C,2,null).
                                     return fpi.Take(fpi.Count - 1).Select(fp => new FPInfo(fp, b, idx++, fpi[idx])).Append(new FPInfo(fpi[fpi.Count-1],b,fpi.Count-1,null));
                                   }
                                   );

      // Groups the points by their distance to the shell point and sorts the groups ascending, so
      // segments starting nearest to it are tested first; points at equal distance share one
      // group.
      var dictionary = allFpi.ToLookup(fpi => Math3D.Distance(shellPoint,fpi.FlatPoint.Coordinates))
                                .ToDictionary(g => g.Key, g => g.ToList())
                                .ToSortedDictionary();

      foreach(var entry in dictionary)
      {
        foreach(FPInfo fpi in entry.Value)
        {
          FlatControlPoint fpToConvert;
          // At a split point the interpolation is held by the per-branch point, so that point's
          // segment is tested.
          if (!fpi.FlatPoint.IsSplitPoint)
            fpToConvert = fpi.FlatPoint;
          else fpToConvert = fpi.FlatPoint.SplitInfo.GetBranchPoint(fpi.Branch);

          // A missing interpolation is treated as empty, and null and duplicate points are removed
          // before testing.
          List<FlatPoint> interpolated = fpToConvert.Interpolated.EmptyIfNull().WhereNotNull().Distinct().ToList();
          
          if (IsShellPointOnSegment(interpolated,shellPoint, out newCPposition, eps,fpi.FlatPoint.Height))
          {
            branchName = fpi.Branch;
            // Returns the index just after the segment's start point, which is where a new point
            // would be inserted. Example: a hit on the segment leaving point 2 returns 3.
            return fpi.BranchIndex + 1;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Walks consecutive interpolated points and stops at the first pair whose surface contains the
    /// shell point; fewer than two points never match.
    /// </summary>
    private bool IsShellPointOnSegment(IList<FlatPoint> flatpoints, Point3 shellPt, out OrientedPoint newCPpos, float eps, float planeEps)
    {
      newCPpos = OrientedPoint.Invalid;

      if(flatpoints.Count < 2)
        return false;

      FlatPoint prevPt = flatpoints[0];
      for (int i = 1; i < flatpoints.Count; i++)
      {
        FlatPoint nextPt = flatpoints[i];
        if (IsShellPointBetweenPoints(prevPt, nextPt, shellPt, eps, planeEps))
        {
          // The projection of the shell point onto the segment determines where the new oriented
          // point is interpolated between the pair.
          float dotP = ComputeProjectionCoeficient(prevPt, nextPt, shellPt);
          float dummy = 0.0f;
          newCPpos = OrientedPoint.InterpolateOP(prevPt, nextPt, dotP, ref dummy);
          break;
        }
        prevPt = nextPt;
      }
      return newCPpos.IsValid();
    }

    private bool IsShellPointBetweenPoints(FlatPoint p1, FlatPoint p2, Point3 shellPt, float eps, float planeEps)
    {
      // Corners 0-3 come from the first point's profile and 4-7 from the second. Each of the four
      // side faces joins corners i and i+1 with their counterparts and is split into two
      // triangles.
      Point3[] prof = new Point3[8];
      Array.Copy(p1.Profile, 0,     prof, 0, 4);
      Array.Copy(p2.Profile, 0,     prof, 4, 4);

      return Math3D.IsPointInTriangle(prof[0], prof[1], prof[5], shellPt,eps,planeEps) ||
             Math3D.IsPointInTriangle(prof[0], prof[5], prof[4], shellPt,eps,planeEps) ||

             Math3D.IsPointInTriangle(prof[1], prof[2], prof[6], shellPt,eps,planeEps) ||
             Math3D.IsPointInTriangle(prof[1], prof[6], prof[5], shellPt,eps,planeEps) ||

             Math3D.IsPointInTriangle(prof[2], prof[3], prof[7], shellPt,eps,planeEps) ||
             Math3D.IsPointInTriangle(prof[2], prof[7], prof[6], shellPt,eps,planeEps) ||

             Math3D.IsPointInTriangle(prof[3], prof[0], prof[4], shellPt, eps, planeEps) ||
             Math3D.IsPointInTriangle(prof[3], prof[4], prof[7], shellPt, eps, planeEps);
    }

    /// <summary>
    /// This function computes a dot product of the two straight line formed by p1 and p2 
    /// </summary>
    public float ComputeProjectionCoeficient(OrientedPoint p1, OrientedPoint p2, Point3 shellPt)
    {
      // Gives the signed distance from p1 to the shell point's projection along p1→p2. Example: p1
      // (0,0,0), p2 (10,0,0) and shell (3,2,0) give 3.
      Vector3 v = new Vector3(p1.Coordinates, p2.Coordinates);
      v.Normalize();
      Vector3 planeStartToShell = new Vector3(p1.Coordinates, shellPt);
      return v.DotProduct(planeStartToShell);
    }

    public IEnumerable<IPoint3> GetInterpolatedIPoints(string branch, int segmentID)
    {
      FlatControlPoint startPt = GetPoint(branch, segmentID);
      FlatControlPoint endPt = GetPoint(branch, segmentID + 1);

      // When the start point is folded, the end point's incoming trajectory is left out.
      if (endPt != null && startPt.IsFolded)
        endPt = null;

      InterpolatorBase interpolator = InterpolatorBase.SimpleInterpolator;

      // Joins the start's outgoing trajectory, its inner interpolated points and the end's
      // incoming trajectory, then applies the net transform.
      return interpolator.GetPointTrajectoryOut(startPt).Concat(startPt.Interpolated.EmptyIfNull().Skip(1, 1)).Concat(interpolator.GetPointTrajectoryIn(endPt)).Transform(this.GetNetTransform(true));
    }

    public int GetPointCount(string branchID)
    {
      return _geometry.GetBranchPoints(branchID).Count();
    }

    public void RemoveBranch(string branchID)
    {
      _geometry.RemoveBranch(branchID);
    }

    public void FillBranchInfo(float width, int wireCount)
    {
      BranchInfo bi;
      Dictionary<string, BranchInfo> bidict = _geometry.GetBranchInfos().ToDictionary(sbi => sbi.ID);
      foreach (string branch in _geometry.GetBranches())
      {
        GetBranchSize(branch, out float w,out float h);
        bi = bidict[branch];
        // Each branch gets a share of the wires proportional to its width. Example: width 10, 20
        // wires and a branch 4 wide give 8 wires.
        bi.Count = (int)Math.Round((w / width) * wireCount);
        bi.TotalCount = wireCount;

        _geometry.AddBranchInfo(bi);
      }

      // At each fork that ends a branch, the outgoing branches are ordered by descending offset
      // and given consecutive start indices. Example: offsets 3 and -2 with counts 8 and 12 give
      // start indices 0 and 8.
      _geometry.GetBranches().Select(b => _geometry.GetBranchPoints(b).Last()).Where(fp => fp.Type == FoldType.Fork).OfType<FlatControlPoint>().ForEach(sp =>
      {
        int wc = 0;
        sp.SplitInfo.OutBranches.OrderBy(t => -t.Item1.Offset).ForEach(t =>
        {
          bi = bidict[t.Item2];
          bi.StartIndex = wc;
          wc += bi.Count;
        });
      });
    }

    public IEnumerable<FlatControlPoint> GetBranchPoints(string branchID)
    {
      return _geometry.GetBranchPoints(branchID).OfType<FlatControlPoint>();
    }

    #endregion
    #region shell

    public override bool ExportMeAsShell { get { return true; } }
    protected override void CreateShell(float quality) { ;}
    protected override void GeometryUpdated(Geometry geometry)
    {
      // The highlight sleeve is refreshed before the base update runs.
      UpdateBendHighlight();
      base.GeometryUpdated(geometry);
    }
    #endregion
  }
}
