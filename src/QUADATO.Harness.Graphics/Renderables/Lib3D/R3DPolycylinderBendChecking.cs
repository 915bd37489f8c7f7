/*
 * Polycylinder that checks its interpolated path for bends tighter than a required minimum and
 * copies the offending stretches into a child R3DPolycylinderHighlight. That child is drawn 12%
 * thicker in a derived color. The minimum and the highlight flag live in scene-node data reached
 * through NodeData_Polycylinder. The serialized fields _minBendReq and _hlbends are copied into it
 * in AfterDeserialize. Each geometry update reruns GetExceededBends, refreshes the child's points
 * and MinBendRadiusPhysical. Toggling BendHighlighting creates or removes the child, and style
 * changes rebuild its style.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D;

using System;
using System.Collections.Generic;
using System.Linq;

using Harness.Common;
using Harness.Common.Extensions;
using Harness.Common.Persistence;
using Harness.Core;
using Harness.Core.Attributes;
using Harness.Core.Props;
using Harness.Graphics.Geometrics;
using Harness.Graphics.Geometrics.Geometries;
using Harness.Graphics.Geometrics.Geometries.Base;
using Harness.Graphics.Interfaces;
using Harness.Graphics.Renderables.Common;
using Harness.MathLib;
using Harness.MathLib.Algorithms;
using Harness.MathLib.Extensions;
using Harness.MathLib.Lists;
using Harness.MathLib.Styling;
using Harness.MathLib.Utils;

[Serializable]
[SerializedClass("r3_pcbc")]
public class R3DPolycylinderBendChecking: R3DPolycylinderInterpolated, IBendCheckingRnd
{
    /// <summary>
    /// Node-data variant that stores the two bend-checking settings with the scene node.
    /// </summary>
    [SerializedClass("r3_pcbc_nd")]
    public class PCylinderBCdata: PCylinderData
    {
        [QUADATO.Harness.Common.Persistence.SerializedAttribute("minbendreq")]
        protected float _minBendReq;

        public float MinBendRadiusRequired
        {
            get
            {
                return _minBendReq;
            }
            set
            {
                _minBendReq = value;
                return;
            }
        }

        /// <summary>
        ///     Indicator whether the renderable should highlight the bends with
        ///     radius below <see cref="P:QUADATO.Harness.Graphics.Renderables.Lib3D.R3DPolycylinderBendChecking.PCylinderBCdata.MinBendRadiusRequired"/>.
        /// </summary>
        public bool HighlightBends
        {
            get
            {
                return _hlbends;
            }
            set
            {
                _hlbends = value;
                return;
            }
        }

        [QUADATO.Harness.Common.Persistence.SerializedAttribute("hlbends")]
        protected Boolean _hlbends = true;

        public PCylinderBCdata()
        {
            return;
        }
    }

    [SerializedAttribute("minbendreq")]
    protected float _minBendReq;

    /// <seealso cref="P:QUADATO.Harness.Graphics.Renderables.Lib3D.R3DPolycylinderBendChecking.MinBendRadiusPhysical" />
    [NonSerialized]
    protected float _minBendPhys;

    [NonSerialized]
    protected Point3ListList _brokenParts;

    [SerializedAttribute("hlbends")]
    protected Boolean _hlbends = true;

    /// <summary>
    /// Cache for the node data, filled on the first access to NodeData_Polycylinder.
    /// </summary>
    [NonSerialized]
    protected PCylinderBCdata _nData;

    protected R3DPolycylinderBendChecking()
    {
        InitializeRemovedFields();
        return;
    }

    public R3DPolycylinderBendChecking(float radius, PathInterpolationAlg alg, IRenderableParams param): base(radius, alg, param)
    {
        // Enabling highlighting here calls CreateHLCyl. That call does nothing while _geometry is
        // still null.
        BendHighlighting = true;
        GeometryUpdated_Hook();
        InitializeRemovedFields();
        return;
    }

    /// <summary>
    /// Both constructors register "maxdiam" as a removed field of type ValueHolder.
    /// </summary>
    private void InitializeRemovedFields()
    {
        ((IWithRemovedFields)this).AddRemovedField("maxdiam", typeof(ValueHolder), null, null);
        return;
    }

    protected override RENDERABLE_TYPE RenderableType
    {
        get
        {
            return RENDERABLE_TYPE.r3_pcbc;
        }
    }

    public override void AfterFullLoad()
    {
        // Uses the serialized fields, not node data. The child is rebuilt only when highlighting
        // is on and the minimum is positive.
        if (_hlbends && _minBendReq > 0)
        {
            CreateHLCyl();
        }
        base.AfterFullLoad();
        return;
    }

    protected override void GeometryUpdated(Geometry geometry)
    {
        // The highlight points are refreshed before the base class handles the update.
        UpdateBendHighlight();
        base.GeometryUpdated(geometry);
        return;
    }

    /// <summary>
    ///     Physical value of minimal calculated bend radius
    /// </summary>
    public float MinBendRadiusPhysical
    {
        get
        {
            return _minBendPhys;
        }
    }

    /// <summary>
    ///     The user-specified maximal radius value.
    /// </summary>
    [Editable(Name = "pgnMaxBendRadius", Description = "pgdMaxBendRadius", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.UNT_LENGTH)]
    public float MinBendRadiusRequired
    {
        get
        {
            return NodeData_Polycylinder.MinBendRadiusRequired;
        }
        set
        {
            // Negative input is stored as 0. The outvector coefficient depends on this minimum, so
            // it is pushed to the geometry again.
            NodeData_Polycylinder.MinBendRadiusRequired = MathUtils.Max(value, 0);
            _geometry.OutvectorCoeficient = OutvectorCoeficient;
            _geometry.RaisePropertyChanged("MinbendRadius");
            return;
        }
    }

    /// <summary>
    ///     Indicator whether the renderable should highlight the bends with
    ///     radius below <see cref="P:QUADATO.Harness.Graphics.Renderables.Lib3D.R3DPolycylinderBendChecking.MinBendRadiusRequired"/>.
    /// </summary>
    [Editable(Name = "pgnHighlightBends", Description = "pgdHighlightBends", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.UNT_LENGTH)]
    public bool BendHighlighting
    {
        get
        {
            return NodeData_Polycylinder.HighlightBends;
        }
        set
        {
            NodeData_Polycylinder.HighlightBends = value;
            // Creating is a no-op if a child already exists; turning off removes and disposes the
            // child.
            if (value)
            {
                CreateHLCyl();
            }
            else
            {
                DestroyHLCyl();
            }
            return;
        }
    }

    protected PCylinderBCdata NodeData_Polycylinder
    {
        get
        {
            // Order of lookup: the cached field, then the scene node's data, and otherwise new
            // data that the setter also stores on the node.
            if (_nData == null)
            {
                _nData = _SceneNode.GetData<PCylinderBCdata>(SceneNodeDataType.PolyCylinder);
                if (_nData == null)
                {
                    NodeData_Polycylinder = CreateNodeData() as PCylinderBCdata;
                }
            }
            return _nData;
        }
        set
        {
            _nData = value;
            _SceneNode.SetData(_nData, SceneNodeDataType.PolyCylinder);
            return;
        }
    }

    protected override float OutvectorCoeficient
    {
        get
        {
            // A near-zero radius or minimum falls back to the base coefficient.
            if (Radius < 0.00001f || MinBendRadiusRequired < 0.00001f)
            {
                return base.OutvectorCoeficient;
            }
            // Example: a minimum of 8 gives (16)^0.25 = 2.
            return (float)Math.Pow(MinBendRadiusRequired * 2, .25f);
        }
    }

    public override float Radius
    {
        get
        {
            return base.Radius;
        }
        set
        {
            base.Radius = value;
            var hh = HighlightCyl;
            if (hh != null)
            {
                // The highlight is kept 12% thicker than the cylinder, e.g. radius 2 gives 2.24.
                hh.Radius = value * 1.12f;
            }
            return;
        }
    }

    public bool HasExceededBends
    {
        get
        {
            var sub = HighlightCyl;
            return sub != null && sub.HasAnyPoints;
        }
    }

    public R3DPolycylinderHighlight HighlightCyl
    {
        get
        {
            // First sub-node whose renderable is a highlight cylinder, or null if there is none.
            return Node.SubNodes.Select(n => n.Renderable).OfType<R3DPolycylinderHighlight>().FirstOrDefault();
        }
    }

    public override void AfterDeserialize()
    {
        base.AfterDeserialize();
        NodeData_Polycylinder.HighlightBends = _hlbends;
        NodeData_Polycylinder.MinBendRadiusRequired = MathUtils.Max(_minBendReq, 0);
        UpdateHLStyle();
        return;
    }

    protected override PCylinderData CreateNodeData()
    {
        return new PCylinderBCdata() ;
    }

    protected override void OnStyleChanged()
    {
        UpdateHLStyle();
        base.OnStyleChanged();
        return;
    }

    private void UpdateBendHighlight()
    {
        if (!BendHighlighting)
        {
            return;
        }

        var cyl = HighlightCyl;
        if (cyl == null)
        {
            return;
        }

        var rad = Radius;
        // The threshold is the required value times the diameter. For a required value of 4 and
        // radius 1, bends under 8 are reported.
        cyl.ControlPoints = GetExceededBends(_geometry.PolycylinderPoints, rad, MinBendRadiusRequired * 2 * rad, out _minBendPhys)
                .Select(pl => pl.ToPoint3List());
        cyl.Radius = rad * 1.12f;
        return;
    }

    private static float BendEpsilon = 0.0001f;

    /// <summary>
    /// Computes the bend radius at each interior point from its two neighbours. A bend fails when
    /// that radius minus the tube radius is below the minimum minus BendEpsilon. Consecutive
    /// failures are merged into one list because lastBroken = i+1 equals the next i. For points
    /// 0..5, failures at 2 and 3 give [1,2,3,4], while failures at 1 and 4 give [0,1,2] and
    /// [3,4,5]. A minimum at or below BendEpsilon reports nothing, but the real minimum radius is
    /// still tracked.
    /// </summary>
    public static List<IEnumerable<T>> GetExceededBends<T>(IEnumerable<T> interpolatedPoints, float radius, float minimalBendRadius, out float minimalBendRaidusReal) where T: IPoint3
    {
        minimalBendRaidusReal = float.MaxValue;
        var result = new List<IEnumerable<T>>();
        // Null input becomes empty. With fewer than three points the result is empty and the real
        // minimum stays float.MaxValue.
        var ps = interpolatedPoints.EmptyIfNull().ToArray();
        if (ps == null || ps.Length < 3)
        {
            return result;
        }

        List<T> broken = null;
        T prev, cur, nxt;
        var lastBroken = -1;
        for (var i = 1; i < ps.Length - 1; i++)
        {
            prev = ps[i - 1];
            cur = ps[i];
            nxt = ps[i + 1];
            var rad = BundleDiameter.BendRadius(prev.Coordinates, cur.Coordinates, nxt.Coordinates);
            if (minimalBendRadius > BendEpsilon && rad - radius < minimalBendRadius - BendEpsilon)
            {
                if (lastBroken < i - 1)
                {
                    broken = new List<T>();
                    result.Add(broken);
                }

                // Shared endpoints of overlapping triples are skipped by equality. The next point
                // is always new at this stage.
                if (!broken.Contains(prev))
                {
                    broken.Add(prev);
                }

                if (!broken.Contains(cur))
                {
                    broken.Add(cur);
                }

                broken.Add(nxt);
                lastBroken = i + 1;
            }
            minimalBendRaidusReal = rad < minimalBendRaidusReal ? rad : minimalBendRaidusReal;
        }
        return result;
    }

    private void CreateHLCyl()
    {
        if (HighlightCyl != null || _geometry == null)
        {
            return;
        }

        // Needs an existing geometry. The child starts 12% thicker and gets its style right after
        // being added.
        var n = new R3DPolycylinderHighlight(Radius * 1.12f, RenderableParams) ;
        Add(n);
        n.TransferSelection = true;
        UpdateHLStyle();
        _geometry.RaisePropertyChanged("BendHighlight");
        return;
    }

    private void DestroyHLCyl()
    {
        var n = HighlightCyl;
        // The change is announced whenever geometry exists, even if there is no child to remove.
        _geometry?.RaisePropertyChanged("BendHighlight");
        if (n == null || _geometry == null)
        {
            return;
        }

        Remove(n);
        n.Dispose();
        return;
    }

    private void UpdateHLStyle()
    {
        var cyl = HighlightCyl;
        if (cyl == null || Style == null)
        {
            return;
        }

        // A separate style named after this renderable's ID is built for each update.
        var hlStyle = new Style("hlCyl_" + ID) ;
        // Plain red is used when there is no diffuse color or it is textured. Otherwise the color
        // is derived from the cylinder's diffuse.
        hlStyle.Diffuse = Style.Diffuse == null || Style.DiffuseTexture != null ? FlexColor.Red : R3DPolycylinderHighlight.GetHighlightColor(Style.Diffuse.Value);
        // Black ambient, emissive and specular with no mirror leave the diffuse as the only color
        // term, and alpha follows the cylinder.
        hlStyle.Ambient = hlStyle.Emissive = hlStyle.Specular = FlexColor.Black;
        hlStyle.Alpha = Style.Alpha;
        hlStyle.Mirror = 0;
        cyl.Style = hlStyle;
        return;
    }
}
